/*
 * Builds an envelope scan view that takes one ultrasound group's envelope data across all its
 * contexts and shows it on a context axis and one vertical axis. The vertical axis is either a
 * display range axis with reference amplitude indicators or an ultrasound axis with echo position
 * indicators. EnvelopeScan must be bound with BindToConfiguration before ConfigurePipeline,
 * because the pipeline setup reads the bound group. Pipeline cycle data then reaches a shared
 * adapter, which cycle handlers subscribe to. ContextAxisBinder keeps an axis's start and range
 * tied to values that subclasses derive from a context collection.
 * ScanPlanScanConfigurationFactory produces only scan plan configurations that target no group.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.InspectionToScan.Converter.Envelope;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Layout.Utils;
using Minoza.Model.Tool.Property;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Scans
{
	internal sealed class EnvelopeScan : PolylineScanBase, IEnvelopeScan, IConfigurableScan
	{
		#region Fields

		/// <summary>
		/// Used as the first key, with the group ID as the second, to pick the multi-context
		/// envelope C-scan data in ConfigurePipeline.
		/// </summary>
		private const uint NoDefectTypeFilter = 20;
		/// <summary>
		/// UpdateUltrasoundAxis takes the first available C-scan gate with this ID. If no gate
		/// matches, First throws InvalidOperationException.
		/// </summary>
		private const uint ActiveZoneGateId = 1;

		/// <summary>
		/// Lives as long as the scan. ConfigurePipeline registers its WriteData as the cycle data
		/// handler, SubscribeCycleHandler attaches handlers to it, and it also receives the
		/// percentage mode and the depth axis.
		/// </summary>
		private readonly EnvelopeCycleBusinessPipelineAdapter _envelopeCycleBusinessPipelineAdapter;

		/// <summary>
		/// Set by BindToConfiguration and cleared by UnbindConfiguration. ConfigurePipeline and
		/// both axis updates dereference it, so they only work while a configuration is bound.
		/// </summary>
		private IGroup _group;
		private IEnvelopeScanConfiguration _modelConfiguration;
		private IBusinessPipelineConfigurator _businessPipelineConfigurator;
		/// <summary>
		/// Kept so that UnbindConfiguration can remove the PropertyChanged handler attached at the
		/// end of BindToConfiguration.
		/// </summary>
		private IChoiceProperty<UltrasoundCorrectionType> _groupUltrasoundCorrectionType;

		/// <summary>
		/// Exposed read-only through EnvelopeOverlays. InitializeEnvelopeOverlays either hands it
		/// to the updater to fill or empties it.
		/// </summary>
		private readonly LocalObservableList<EnvelopeOverlay> _envelopeOverlays;

		/// <summary>
		/// Set by UpdateContextAxis only when the context axis is found. While it is null,
		/// InitializeEnvelopeOverlays empties the overlay list.
		/// </summary>
		private IInternalDisplayAxis _contextDisplayAxis;

		private readonly EnvelopeScanEnvelopeOverlaysUpdater _envelopeOverlaysUpdate = new EnvelopeScanEnvelopeOverlaysUpdater();

		private readonly DisposableComposite _disposables = new DisposableComposite();
		
		#endregion

		#region Properties

		public IObservableReadOnlyList<IEnvelopeOverlay> EnvelopeOverlays
		{
			get { return _envelopeOverlays; }
		}

		#endregion

		public EnvelopeScan(IDisplayAxisFactory displayAxisFactory, IZoomCommand zoomCommand) : base(displayAxisFactory, null, zoomCommand, null)
		{
			_envelopeCycleBusinessPipelineAdapter = new EnvelopeCycleBusinessPipelineAdapter();
			_envelopeOverlays = new LocalObservableList<EnvelopeOverlay>();
		}

		/// <summary>
		/// The owned composite is disposed only on an explicit Dispose call and not from a
		/// finalizer. The base class is disposed in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_disposables.Dispose();
			}
			base.Dispose(disposing);
		}

		public void SubscribeCycleHandler(TwoDimensionalCycleHandler cycleHandler)
		{
			_envelopeCycleBusinessPipelineAdapter.SubscribeCycleHandler(cycleHandler);
		}

		public void UnsubscribeCycleHandler(TwoDimensionalCycleHandler cycleHandler)
		{
			_envelopeCycleBusinessPipelineAdapter.UnsubscribeCycleHandler(cycleHandler);
		}

		#region Overrides of ModelScan

		/// <summary>
		/// Overlays need both angle limits and a context axis. Otherwise the list is emptied so
		/// that overlays from an earlier binding do not remain. This must run after
		/// InitializeAxisAndCursors, which sets _contextDisplayAxis.
		/// </summary>
		private void InitializeEnvelopeOverlays()
		{
			if (_modelConfiguration.FirstAngle == null || _modelConfiguration.LastAngle == null || _contextDisplayAxis == null)
			{
				_envelopeOverlays.Clear();
				return;
			}

			_envelopeOverlaysUpdate.BindToConfiguration(_envelopeOverlays, _contextDisplayAxis.ReferenceAxis, _modelConfiguration);
		}

		/// <summary>
		/// The order matters. _group must be set before InitializeAxisAndCursors, because both axis
		/// updates read it. Overlays come after the axes, indicators after the overlays, and the
		/// correction type subscription comes last, so its handler cannot run before the ultrasound
		/// axis exists.
		/// </summary>
		public void BindToConfiguration(IScanConfigurationFactory scanConfigurationFactory)
		{
			_modelConfiguration = CreateModelConfiguration<IEnvelopeScanConfiguration>(scanConfigurationFactory);

			GroupId.Value = _modelConfiguration.TargetGroup.ID;

			// AddPositionIndicators builds its indicators from EchoTolerance, so a missing
			// tolerance fails here, before any axis or indicator is created.
			if (ArePositionIndicatorsVisible.Value && _modelConfiguration.EchoTolerance == null)
			{
				throw new InvalidOperationException("Echo tolerance is needed if position indicators are visible.");
			}
			SetPolylineScanConfiguration(_modelConfiguration);

			_group = _modelConfiguration.TargetGroup;
			_groupUltrasoundCorrectionType = _group.FormationSettings.UltrasoundFormation.Value.AScanWindow.UltrasoundCorrectionType;

			InitializeAxisAndCursors();

			InitializeEnvelopeOverlays();

			AddReferenceAmplitudeIndicators();

			AddPositionIndicators();

			// The adapter takes the percentage mode as a float, so the configured value is cast.
			_envelopeCycleBusinessPipelineAdapter.SetPercentageMode((float)_modelConfiguration.PercentageMode.Value);

			BindToConfiguration();

			_groupUltrasoundCorrectionType.PropertyChanged += OnGroupUltrasoundCorrectionTypeChanged;
		}

		/// <summary>
		/// Unsubscribing first stops a correction type change from reaching UpdateUltrasoundAxis
		/// while the group and axes are being torn down. The null check lets this run on a scan
		/// that was never bound.
		/// </summary>
		public override void UnbindConfiguration()
		{
			if (_groupUltrasoundCorrectionType != null)
			{
				_groupUltrasoundCorrectionType.PropertyChanged -= OnGroupUltrasoundCorrectionTypeChanged;
			}

			base.UnbindConfiguration();

			_envelopeOverlaysUpdate.UnbindFromConfiguration();

			_group = null;
			ClearReferenceAmplitudeIndicators();
			_modelConfiguration = null;

			DisplayAxes.ClearAndDisposeElements();
			ClearAndDisposeCursors();
			Zoom.UnlinkAll();
		}

		/// <summary>
		/// Needs a prior BindToConfiguration, since it reads the group's ID, contexts and A-scan
		/// synchronization. The data source gets the envelope gate, the list of context IDs and the
		/// synchronization before the adapter's WriteData is registered. The accessor returned by
		/// that registration is then given to the adapter.
		/// </summary>
		public void ConfigurePipeline(IBusinessPipelineConfigurator pipelineConfigurator)
		{
			if (pipelineConfigurator == null) throw new ArgumentNullException("pipelineConfigurator");
			_businessPipelineConfigurator = pipelineConfigurator;
			var multiContextMaxData = pipelineConfigurator.MultiContextEnvelopeCScanData[NoDefectTypeFilter, _group.ID];
			multiContextMaxData.SetSourceGate(GateID.ENVELOPE);
			var contextIds = _group.FormationSettings.Contexts.Value.Select(context => context.ID).ToList();
			multiContextMaxData.SetContexts(contextIds);
			multiContextMaxData.SetAScanSynchronization(_group.AScanSynchronization.Value);
			var groupDataAccessor = multiContextMaxData.RegisterCycleDataHandler(new BusinessCycleDataHandler(_envelopeCycleBusinessPipelineAdapter.WriteData));

			_envelopeCycleBusinessPipelineAdapter.SetEnvelopeScanGroupDataAccessor(groupDataAccessor);
		}

		public void ReleasePipelineConfiguration()
		{
		}

		/// <summary>
		/// Reports the probe context angle axis plus the current vertical axis. Because
		/// GetVerticalAxisType is used, this throws when neither kind of indicator is visible.
		/// </summary>
		public override bool IsUsing(AxisType type)
		{
			return type == AxisType.ProbeContextAngle || type == GetVerticalAxisType();
		}

		#endregion
		#region Axis handling

		/// <summary>
		/// Recolors every axis element that has a ruler for the group's current correction type. It
		/// then binds the reference axis start and width to the active zone gate and passes that
		/// reference axis to the adapter as its depth axis. If no Ultrasound axis exists, it
		/// asserts in debug builds and returns without changing anything.
		/// </summary>
		private void UpdateUltrasoundAxis()
		{
			IInternalDisplayAxis axis;
			if (!DisplayAxes.InternalDataAxes.TryGetValue(AxisType.Ultrasound, out axis))
			{
				Debug.Assert(false, "Missing ment for this AxisType. This is look suspicious.");
				return;
			}

			Color amplitudeRulerColor = ColorUtils.GetUltrasoundAxisColor(_groupUltrasoundCorrectionType.Value).Color;

			foreach (var axisElement in axis.Elements)
			{
				if (!axisElement.HasRuler)
				{
					continue;
				}
				
				axisElement.Ruler.Color.Value = amplitudeRulerColor;
			}
			var activeZoneGate = _group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues.First(gate => gate.ID == ActiveZoneGateId);
			axis.InternalReferenceAxis.BindAll(activeZoneGate.Start, activeZoneGate.Width);

			_envelopeCycleBusinessPipelineAdapter.SetDepthAxis(axis.ReferenceAxis);
		}

		/// <summary>
		/// Linear groups use the range of the current context VPA, other groups the range of the
		/// current context angle. Start is the minimum and range is maximum minus minimum; for
		/// example, angles from 40 to 70 give a start of 40 and a range of 30.
		/// </summary>
		private void UpdateContextAxis()
		{
			IInternalDisplayAxis axis;
			var contextAxisType = _group.FormationSettings.Type.Value.IsLinear() ? AxisType.Contexts : AxisType.ProbeContextAngle;
			if (!DisplayAxes.InternalDataAxes.TryGetValue(contextAxisType, out axis))
			{
				Debug.Assert(false, "Missing AxisType for using.Please validate");
				return;
			}

			// Stored before the early return for linear groups, so InitializeEnvelopeOverlays sees
			// the axis whatever the group type.
			_contextDisplayAxis = axis;

			if (_group.FormationSettings.Type.Value.IsLinear())
			{
				var activeContextVpaProperty = _group.FormationSettings.UltrasoundFormation.Value.Contexts.ContextSelector.CurrentContextVPA;
				((IValueProperty<double>)axis.ReferenceAxis.Start).Value = activeContextVpaProperty.Minimum;
				((IValueProperty<double>)axis.ReferenceAxis.Range).Value = activeContextVpaProperty.Maximum - activeContextVpaProperty.Minimum;
				return;
			}

			var activeContextAngle = _group.FormationSettings.UltrasoundFormation.Value.Contexts.ContextSelector.CurrentContextAngle;
			((IValueProperty<double>)axis.ReferenceAxis.Start).Value = activeContextAngle.Minimum;
			((IValueProperty<double>)axis.ReferenceAxis.Range).Value = activeContextAngle.Maximum - activeContextAngle.Minimum;
		}

		/// <summary>
		/// Reference amplitude indicators take priority: if both flags are true, DisplayRange is
		/// chosen. If neither flag is set, no vertical axis can be chosen and the method throws.
		/// </summary>
		private AxisType GetVerticalAxisType()
		{
			if (AreReferenceAmplitudeIndicatorsVisible.Value)
			{
				return AxisType.DisplayRange;
			}
			if (ArePositionIndicatorsVisible.Value)
			{
				return AxisType.Ultrasound;
			}
			throw new InvalidOperationException("Unknown vertical axis type to use.");
		}

		#endregion
		#region Threshold handling

		/// <summary>
		/// Adds two indicators on the DisplayRange axis. Both use the same reference amplitude and
		/// tolerance, one with factor 1 and one with factor -1.
		/// </summary>
		private void AddReferenceAmplitudeIndicators()
		{
			if (!AreReferenceAmplitudeIndicatorsVisible.Value)
			{
				return;
			}

			var verticalAxis = DisplayAxes.DataAxes[AxisType.DisplayRange];

			var upThreshold = new NumericPropertyWithTolerance(_modelConfiguration.ReferenceAmplitude,
				_modelConfiguration.ReferenceAmplitudeTolerance, 1);
			var verticalMaxThresholdIndicator = new ReferenceAmplitudeIndicator(verticalAxis.ReferenceAxis, upThreshold, string.Empty, true);
			var downThreshold = new NumericPropertyWithTolerance(_modelConfiguration.ReferenceAmplitude,
				_modelConfiguration.ReferenceAmplitudeTolerance, -1);
			var verticalMinThresholdIndicator = new ReferenceAmplitudeIndicator(verticalAxis.ReferenceAxis, downThreshold, string.Empty, true);

			AddReferenceAmplitudeIndicator(verticalMaxThresholdIndicator);
			AddReferenceAmplitudeIndicator(verticalMinThresholdIndicator);
		}

		#endregion
		#region Position Indicator handling

		/// <summary>
		/// Each echo position yields a pair of horizontal indicators with factors 1 and -1 on the
		/// shared EchoTolerance, so three positions give six indicators. BindToConfiguration has
		/// already rejected a null tolerance when this path runs.
		/// </summary>
		private void AddPositionIndicators()
		{
			if (!ArePositionIndicatorsVisible.Value)
			{
				return;
			}

			var verticalAxis = DisplayAxes.DataAxes[AxisType.Ultrasound];

			foreach (var echoPosition in _modelConfiguration.EchoPositions)
			{
				var upThreshold = new NumericPropertyWithTolerance(echoPosition, _modelConfiguration.EchoTolerance, 1);
				var verticalMaxThresholdIndicator = new PositionIndicator(verticalAxis.ReferenceAxis, Orientation.Horizontal, upThreshold, string.Empty, true);
				var downThreshold = new NumericPropertyWithTolerance(echoPosition, _modelConfiguration.EchoTolerance, -1);
				var verticalMinThresholdIndicator = new PositionIndicator(verticalAxis.ReferenceAxis, Orientation.Horizontal, downThreshold, string.Empty, true);

				AddPositionIndicator(verticalMaxThresholdIndicator);
				AddPositionIndicator(verticalMinThresholdIndicator);
			}
		}

		#endregion

		/// <summary>
		/// Only a change of the "Value" property rebuilds the axis colors and gate binding; other
		/// property notifications are ignored.
		/// </summary>
		private void OnGroupUltrasoundCorrectionTypeChanged(object sender, PropertyChangedEventArgs e)
		{
			if (String.Equals(e.PropertyName, "Value", StringComparison.Ordinal))
			{
				UpdateUltrasoundAxis();
			}
		}

		/// <summary>
		/// The context axis type is picked by linearity in the same way as in UpdateContextAxis.
		/// Both axes share the group's zooms. The ultrasound axis is updated before the context
		/// axis.
		/// </summary>
		private void InitializeAxisAndCursors()
		{
			var groupZooms = _modelConfiguration.TargetGroup.Zooms;
			var contextAxisType = 
				_group.FormationSettings.Type.Value.IsLinear()
					? AxisType.Contexts
					: AxisType.ProbeContextAngle;
			CreateAxis(contextAxisType, groupZooms);
			var verticalAxisType = GetVerticalAxisType();
			CreateAxis(verticalAxisType, groupZooms);

			UpdateUltrasoundAxis();
			UpdateContextAxis();
		}
	}

	/// <summary>
	/// Subclasses decide how the context collection turns into start and range values. Bind ties
	/// the axis to properties built on those values, Unbind or Dispose releases them, and
	/// collection changes push fresh values to the axis.
	/// </summary>
	internal abstract class ContextAxisBinder : IDisposable
	{
		#region Fields
		private readonly IContextCollection _contextCollection;
		private BoundedValue<double> _startValue;
		private BoundedValue<double> _rangeValue;
		private NumericProperty<double> _startProperty;
		private NumericProperty<double> _rangeProperty;

		private readonly IInternalAxis _boundAxis;
		#endregion

		#region Methods to Implement
		protected abstract void UpdateContextCollection(IContextCollection contextCollection);
		protected abstract BoundedValue<double> CreateStartValue(BoundedValueBuilder<double> builder);
		protected abstract BoundedValue<double> CreateRangeValue(BoundedValueBuilder<double> builder);
		#endregion

		protected ContextAxisBinder(IInternalAxis axisTobind, IContextCollection contextCollection)
		{
			_boundAxis = axisTobind;
			_contextCollection = contextCollection;
		}

		/// <summary>
		/// The collection handler is attached and the subclass updates from the collection before
		/// the values are created, so CreateStartValue and CreateRangeValue see the current
		/// contexts. One pooled property builder is Reset between the start and range properties.
		/// </summary>
		public void Bind()
		{
			_contextCollection.CollectionChanged += OnContextCollectionchanged;
			UpdateContextCollection(_contextCollection);

			Action<string> propertyCreatedLogger = DiagnosticSingleton.HandlePropertyLogging;
			var methodLabel = "Bind";
			var valueBuilder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(propertyCreatedLogger, methodLabel);
			_startValue = CreateStartValue(valueBuilder);
			_rangeValue = CreateRangeValue(valueBuilder);
			var propertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(propertyCreatedLogger, methodLabel);
			_startProperty = propertyBuilder.Reset().SetSourceValue(_startValue).BuildResult("ContextAxisBinder_Start");
			_rangeProperty = propertyBuilder.Reset().SetSourceValue(_rangeValue).BuildResult("ContextAxisBinder_Range");
			_boundAxis.BindAll(_startProperty, _rangeProperty);
		}

		/// <summary>
		/// The null-conditional disposes let Unbind run again, for example Unbind followed by
		/// Dispose; the second pass disposes nothing because the fields are already null. The axis
		/// unbind and the handler removal still run on every call.
		/// </summary>
		public void Unbind()
		{
			_boundAxis.UnbindAll();
			_startProperty?.Dispose();
			_rangeProperty?.Dispose();
			_startProperty = null;
			_rangeProperty = null;
			_startValue = null;
			_rangeValue = null;

			_contextCollection.CollectionChanged -= OnContextCollectionchanged;
		}

		public void Dispose()
		{
			Unbind();
		}

		/// <summary>
		/// The subclass refreshes its state first. Both bounded values then raise change
		/// notifications so that the bound properties and the axis pick up the new start and range.
		/// </summary>
		private void OnContextCollectionchanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateContextCollection(_contextCollection);
			_startValue.NotifyValuePropertyChanged();
			_rangeValue.NotifyValuePropertyChanged();
		}
	}

	/// <summary>
	/// Only CreateNoGroup produces a configuration; both group-targeting methods always throw
	/// InvalidOperationException.
	/// </summary>
	internal sealed class ScanPlanScanConfigurationFactory : IScanConfigurationFactory
	{
		#region Fields
		private readonly Specimen.ISpecimen _specimen;
		private readonly Minoza.Model.UltrasoundTechnology.IInternalGroups _groups;
		private readonly IChoiceProperty<Probe.IProbeAssembly> _probeAssemblySelector;
		private readonly IValueProperty<bool> _isGroupProbeVisualizationModeCurrent;
		private readonly double _tfmZoneOfInfluenceAmplitudeAxisStart;
		private readonly double _tfmZoneOfInfluenceAmplitudeAxisRange;
		private readonly Minoza.Model.Display.Palette.IPalettes _tfmZoneOfInfluenceAmplitudePalettes;
		private Minoza.Model.Display.DisplaySettings _displaySettings;
		#endregion

		#region constructors 

		public ScanPlanScanConfigurationFactory(
			Specimen.ISpecimen specimen, IChoiceProperty<Probe.IProbeAssembly> probeAssemblySelector,
			Minoza.Model.UltrasoundTechnology.IInternalGroups groups,
			IValueProperty<bool> isGroupProbeVisualizationModeCurrent,
			double tfmZoneOfInfluenceAmplitudeAxisStart,
			double tfmZoneOfInfluenceAmplitudeAxisRange,
			Minoza.Model.Display.Palette.IPalettes tfmZoneOfInfluenceAmplitudePalettes,
			Minoza.Model.Display.DisplaySettings displaySettings)
		{
			specimen.ThrowIfNull();
			probeAssemblySelector.ThrowIfNull();
			groups.ThrowIfNull();
			tfmZoneOfInfluenceAmplitudePalettes.ThrowIfNull();

			_specimen = specimen;
			_groups = groups;
			_probeAssemblySelector = probeAssemblySelector;
			_displaySettings = displaySettings;

			_isGroupProbeVisualizationModeCurrent = isGroupProbeVisualizationModeCurrent;

			_tfmZoneOfInfluenceAmplitudeAxisStart = tfmZoneOfInfluenceAmplitudeAxisStart;
			_tfmZoneOfInfluenceAmplitudeAxisRange = tfmZoneOfInfluenceAmplitudeAxisRange;
			_tfmZoneOfInfluenceAmplitudePalettes = tfmZoneOfInfluenceAmplitudePalettes;
		}

		#endregion

		#region Implementation of IScanConfigurationFactory

		/// <summary>
		/// The double cast goes through IScanConfiguration. If T is a type the scan plan
		/// configuration does not implement, the cast throws InvalidCastException.
		/// </summary>
		public T CreateNoGroup<T>() where T : IScanConfiguration
		{
			return (T)(IScanConfiguration)CreateScanPlanConfiguration();
		}

		public T Create<T>(uint targetGroupId) where T : IScanConfiguration
		{
			throw new InvalidOperationException("This factory can only create configurations that target no group.");
		}

		public T CreateForCurrentGroup<T>(out uint currentGroupId) where T : IScanConfiguration
		{
			throw new InvalidOperationException("This factory can only create configurations that target no group.");
		}

		/// <summary>
		/// Each call builds a new configuration, and the TFM zone of influence amplitude axis start
		/// and range are copied into it from the constructor arguments.
		/// </summary>
		private IScanPlanConfiguration CreateScanPlanConfiguration()
		{
			var scanPlanConfiguration = new ScanPlanScanConfiguration(_specimen, _probeAssemblySelector, _groups,
				_isGroupProbeVisualizationModeCurrent, _tfmZoneOfInfluenceAmplitudePalettes, _displaySettings);
			scanPlanConfiguration.TFMZoneOfInfluenceAmplitudeAxisStart.Value = _tfmZoneOfInfluenceAmplitudeAxisStart;
			scanPlanConfiguration.TFMZoneOfInfluenceAmplitudeAxisRange.Value = _tfmZoneOfInfluenceAmplitudeAxisRange;
			return scanPlanConfiguration;
		}
		#endregion
	}
}
