/*
 * TFM A-scan that plots amplitude against depth inside the TFM computation zone.
 * BindToConfiguration(factory) must run first, because ConfigurePipeline reads the model
 * configuration it creates. That binding builds axes, cursors and grid, and keeps the zoom mode in
 * step with the configuration. ConfigurePipeline registers the adapter's Push as the handler for
 * the target group's end-scan data. The adapter then forwards cycles to handlers added through
 * SubscribeCycleHandler. Objects created per binding are collected in
 * _configurationBoundDisposables, which UnbindConfiguration disposes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Data;
using IAxis = Minoza.Model.Layout.Axes.IAxis;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Position;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Minoza.Model.Diagnostic;
using Minoza.Model.Tool;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Disposable;

namespace Minoza.Model.Layout.Scans
{
	internal class TFMAscan : PolylineScanBase, ITFMAscan
	{
		#region Business components

		IGrid ITFMAscan.Grid
		{
			get
			{
				return _grid;
			}
		}

		#endregion

		#region Private Fields

		private IBusinessPipelineConfigurator _businessPipelineConfigurator;
		private ITFMAscanConfiguration		_modelConfiguration;

		private readonly AxisType								_horizontalAxis = AxisType.Thickness;
		private readonly AxisType								_verticalAxis;

		private readonly TfmAscanPipelineAdapter _tfmAscanPipelineAdapter;
		private readonly DisposableComposite						_configurationBoundDisposables = new DisposableComposite();
		/// <summary>
		/// Exposed only through the explicit ITFMAscan.Grid implementation.
		/// </summary>
		private readonly Grid                 _grid = new Grid();

		private IDisplayAxis _depthAxis;
		private IDisplayAxis _amplitudeDisplayAxis;

		#endregion Private Fields

		#region Constructors

		public TFMAscan(IDisplayAxisFactory displayAxisFactory, ICursorFactory cursorFactory, IZoomCommand zoomCommand)
			: base(displayAxisFactory, cursorFactory, zoomCommand, null)
		{
			// One adapter for the scan's whole lifetime; later calls to ConfigurePipeline
			// reconfigure it rather than replace it.
			_tfmAscanPipelineAdapter = new TfmAscanPipelineAdapter();
		}

		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Order matters. The configuration is created first because every later step reads it, and
		/// axes come before the grid because InitializeGrid needs the depth and amplitude axes. The
		/// zoom mode takes the current value before the trigger keeps it updated.
		/// </summary>
		public void BindToConfiguration(IScanConfigurationFactory scanConfigurationFactory)
		{
			_modelConfiguration = CreateModelConfiguration<ITFMAscanConfiguration>(scanConfigurationFactory);

			GroupId.Value = _modelConfiguration.TargetGroup.ID;

			SetPolylineScanConfiguration(_modelConfiguration);
			InitializeAxisAndCursors();
			InitializeGrid();

			Zoom.IsZoomingModeEnabled.Value = _modelConfiguration.ZoomingModeStatus.Value;
			_configurationBoundDisposables.Add(PropertyChangeActionTriggerFactory
				.CreateValueActionTrigger(_modelConfiguration.ZoomingModeStatus, OnZoomingModeStatusChanged));

			// The base binding adds the group indicator and its trigger only if a group selector
			// and target group were set on the base.
			BindToConfiguration();
		}

		private void OnZoomingModeStatusChanged(bool b)
		{
			Zoom.IsZoomingModeEnabled.Value = b;
		}

		/// <summary>
		/// Requires BindToConfiguration to have run, since _modelConfiguration is dereferenced
		/// below. The end-scan configurator is looked up by frequency and the target group's ID.
		/// </summary>
		public void ConfigurePipeline(IBusinessPipelineConfigurator pipelineConfigurator)
		{
			if(pipelineConfigurator == null)
			{
				throw new ArgumentNullException("pipelineConfigurator");
			}

			_businessPipelineConfigurator = pipelineConfigurator;

			ITotalFocusingMethodEndScanDataConfigurator endScanDataConfigurator = _businessPipelineConfigurator.TotalFocusingMethodEndScanData[PipelineFrequency.TotalFocusingMethodEndScan, _modelConfiguration.TargetGroup.ID];
			IPositionAccessor depthPositionAccessor = _modelConfiguration.CreateDataCursorPosition(AxisType.Depth);
			_configurationBoundDisposables.Add(depthPositionAccessor);

			// Registering Push yields the data accessor that the adapter needs, so registration
			// must come before SetConfig.
			IGroupDataAccessor tfmDataAccessor = endScanDataConfigurator.RegisterCycleDataHandler(_tfmAscanPipelineAdapter.Push);
			_tfmAscanPipelineAdapter.SetConfig(tfmDataAccessor, depthPositionAccessor.Position, _modelConfiguration.InternalSpecimen, GetComputationZone());
			_tfmAscanPipelineAdapter.SetGroupDataAccessor(tfmDataAccessor);
		}

		private IComputationZone GetComputationZone()
		{
			return _modelConfiguration.TargetGroup.FormationSettings.TotalFocusingMethod.Value.ComputationZone;
		}

		public void ReleasePipelineConfiguration()
		{
			// Nothing for this scan !
		}

		/// <summary>
		/// The base clears the group trigger first. Then axes and cursors for both axis types are
		/// removed, and the display axes and per-binding objects are disposed.
		/// </summary>
		public override void UnbindConfiguration()
		{
			base.UnbindConfiguration();
			UnLinkAndRemoveAxisThenRemoveCursors(_horizontalAxis);
			UnLinkAndRemoveAxisThenRemoveCursors(_verticalAxis);

			DisplayAxes.ClearAndDisposeElements();
			_configurationBoundDisposables.Dispose();
		}

		public void SubscribeCycleHandler(TwoDimensionalCycleHandler cycleHandler)
		{
			_tfmAscanPipelineAdapter.AddSubscriber(cycleHandler);
		}

		public void UnsubscribeCycleHandler(TwoDimensionalCycleHandler cycleHandler)
		{
			_tfmAscanPipelineAdapter.RemoveSubscriber(cycleHandler);
		}

		public override bool IsUsing(AxisType type)
		{
			return type == _horizontalAxis || type == _verticalAxis;
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Unbinding runs before the base dispose, so configuration-bound objects are released
		/// before the cursors and observable values.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}
			UnbindConfiguration();
			base.Dispose(disposing);
		}

		#endregion

		#region Private Methods

		private void InitializeAxisAndCursors()
		{
			// Depth cursor positions drive the axis of type Thickness. TryGetValue leaves a field
			// null when the axis is missing, which makes InitializeGrid skip.
			IPositionPairWithDelta depthPositionAccessors = _modelConfiguration.CreateCursorPositionPair(AxisType.Depth);
			_configurationBoundDisposables.Add(depthPositionAccessors);
			CreateAxisAndCursors(AxisType.Thickness, depthPositionAccessors.Measure, depthPositionAccessors.Reference);
			DisplayAxes.DataAxes.TryGetValue(AxisType.Thickness, out _depthAxis);

			IPositionPairWithDelta amplitudePositionAccessors = _modelConfiguration.CreateCursorPositionPair(AxisType.Amplitude);
			_configurationBoundDisposables.Add(amplitudePositionAccessors);
			CreateAxisAndCursors(AxisType.Amplitude, amplitudePositionAccessors.Measure, amplitudePositionAccessors.Reference);
			DisplayAxes.DataAxes.TryGetValue(AxisType.Amplitude, out _amplitudeDisplayAxis);

			SetDepthAxisBounds();
		}

		/// <summary>
		/// The axis start is bound to the zone's DepthMinimum, and its range is a step property
		/// over a bounded value with no limits. That value is computed once here as max minus min,
		/// in the minimum's unit: a zone from 5 mm to 45 mm gives start 5 and range 40.
		/// </summary>
		private void SetDepthAxisBounds()
		{
			IInternalDisplayAxis internalDepthAxis = DisplayAxes.InternalDataAxes[AxisType.Thickness];
			IComputationZone computationZone = GetComputationZone();
			IBoundedValue<double> valueReferenceAxisRange =
				ValueBuilderPool.Instance
				.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
				.SetUnlimitedResolution()
				.SetDelegatedBoundary(() => double.MinValue, () => double.MaxValue)
				.SetValue(computationZone.DepthMaximum.Value - computationZone.DepthMinimum.Value)
				.SetUnitType(computationZone.DepthMinimum.Unit)
				.BuildResult();

			INumericProperty<double> depthStepProperty = PropertyBuilderPool.Instance
				.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
				.SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
				.AddUnitParameters(UnitType.Millimeter, ComputationZone.DefaultMetricIncrements, 1.0, 2)
				.AddUnitParameters(UnitType.Inch, ComputationZone.DefaultImperialIncrements, 0.05, 3)
				.SetSourceValue(valueReferenceAxisRange)
				.BuildResult();

			_configurationBoundDisposables.Add(depthStepProperty);
			_configurationBoundDisposables.Add(valueReferenceAxisRange);

			internalDepthAxis.InternalReferenceAxis.BindAll(computationZone.DepthMinimum, depthStepProperty);
		}

		/// <summary>
		/// Returns early if either display axis was not found.
		/// </summary>
		private void InitializeGrid()
		{
			if (_grid == null || _depthAxis == null || _amplitudeDisplayAxis == null)
			{
				return;
			}

			IAxis depthAxis = _depthAxis.ReferenceAxis;
			// Depth runs horizontally and amplitude vertically. Each grid definition takes its
			// start and end from the axis itself, so the grid follows the axis limits.
			_grid.HorizontalAxisDefinition = new AxisGridDefinition
			{
				AxisReference = depthAxis,
				Start = depthAxis.Start,
				End = depthAxis.End,
				LineStyle = LineStyle.Solid,
				BoundaryLineStyle = LineStyle.None
			};

			IAxis amplitudeAxis = _amplitudeDisplayAxis.ReferenceAxis;
			_grid.VerticalAxisDefinition = new AxisGridDefinition
			{
				AxisReference = amplitudeAxis,
				Start = amplitudeAxis.Start,
				End = amplitudeAxis.End,
				LineStyle = LineStyle.Solid,
				BoundaryLineStyle = LineStyle.None
			};

			_grid.BindVisibility(_modelConfiguration.ShowGrid);
			_grid.BindColor(_modelConfiguration.GridColor);
			// Horizontal cells come from the volumetric cell quantity; vertical cells come from
			// the amplitude cell quantity.
			_grid.BindHorizontalCellQuantity(_modelConfiguration.VolumetricCellQuantity);
			_grid.BindVerticalCellQuantity(_modelConfiguration.AmplitudeCellQuantity);
		}

		#endregion
	}
}
