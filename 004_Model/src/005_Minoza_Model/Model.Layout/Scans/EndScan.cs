/*
 * Builds an end view of one formation group, with a volumetric index axis, a volumetric depth
 * axis, two cursor pairs, an amplitude palette axis, a context cursor, a single gate A and a weld
 * overlay, and feeds cycle data to subscribers through a pipeline adapter. BindToConfiguration
 * must run before ConfigurePipeline, which throws otherwise. Binding creates the axes, registers
 * the adapter with the empty cycle publisher, and subscribes to configuration properties and to
 * the formation-changed event. UnbindConfiguration reverses those registrations, clears axes,
 * cursors and zoom links, and does nothing when unbound. Context, formation and unit system
 * changes all recompute the context cursor segments and the gate segments.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Display;
using Minoza.Model.Display.Colors;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using IAxis = Minoza.Model.Layout.Axes.IAxis;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Layout.Weld;
using Minoza.Model.Position;
using Minoza.Model.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.Zoom;
using RectificationType = Minoza.Model.UltrasoundTechnology.RectificationType;
using IContext = Minoza.Model.UltrasoundTechnology.IContext;

namespace Minoza.Model.Layout.Scans
{
	/// <summary>
	/// An extended <see cref="SurfaceScanBase" /> for EndScans.
	/// </summary>
	internal sealed class EndScan : SurfaceScanBase, IFormationScan, IConfigurableScan
	{
		/// <summary>
		/// Central data path: it collects percentage mode, horizontal axis, palette zoom limits,
		/// group data accessor and cycle handlers. It is registered with the empty cycle publisher
		/// under the target group ID while bound, and the pipeline writes cycles into it through
		/// WriteData.
		/// </summary>
		private readonly FormationCycleBusinessPipelineAdapter _pipelineAdapter = new FormationCycleBusinessPipelineAdapter();

		/// <summary>
		/// Collects the property triggers and cursor position pairs created during binding, so that
		/// UnbindConfiguration can dispose them all in one call.
		/// </summary>
		private readonly DisposableComposite _configurationBoundDisposables = new DisposableComposite();
		private readonly WeldOverlayHelper _weldOverlayHelper = new WeldOverlayHelper();
		/// <summary>
		/// Null while unbound; UnbindConfiguration uses null as its "not bound" test and
		/// ConfigurePipeline throws on it.
		/// </summary>
		private IEndScanConfiguration _currentScanConfiguration;

		/// <summary>
		/// Set from the configuration's TargetGroup on bind; supplies the pipeline group ID, the
		/// formation settings for gate A and the formation-changed event source.
		/// </summary>
		private IInternalGroup _group;
		/// <summary>
		/// Created anew on each bind and disposed on unbind.
		/// </summary>
		private ContextsWrapper _contextsWrapper;

		/// <summary>
		/// EndScan gates list.
		/// </summary>
		internal ObservableList<EndScanLayoutGate> Gates { get; } = new LocalObservableList<EndScanLayoutGate>();
        
		/// <summary>
		/// EndScan legs.
		/// </summary>
		internal ObservableList<ITwoDimensionalCursor> Legs { get; } = new LocalObservableList<ITwoDimensionalCursor>();

		/// <summary>
		/// EndScan ContextCursor.
		/// </summary>
		internal TwoDimensionalCursor ContextCursor
		{
			// Created on the first bind and then reused: later binds only retarget its axes, and
			// unbind clears its segments.
			get;
			private set;
		}

		/// <summary>
		/// Whether or not enabled gates are visible.
		/// </summary>
		internal ValueProperty<bool> AreEnabledGatesVisible { get; } = PropertiesUtils.CreateValueProperty(false);

		/// <summary>
		/// Whether or not legs are visible.
		/// </summary>
		internal ValueProperty<bool> AreLegsVisible { get; } = PropertiesUtils.CreateValueProperty(false);

		/// <summary>
		/// The explicit IFormationScan members expose the internal lists, properties and cursor
		/// through their read-only interface types without copying them.
		/// </summary>
		BaseUtil.Net.Collections.IObservableReadOnlyList<ITwoDimensionalGate> IFormationScan.Gates
		{
			get
			{
				return Gates;
			}
		}

		BaseUtil.Net.Collections.IObservableReadOnlyList<ITwoDimensionalCursor> IFormationScan.Legs
		{
			get
			{
				return Legs;
			}
		}

		BaseUtil.Net.Value.Presentation.IValueProperty<bool> IFormationScan.AreEnabledGatesVisible
		{
			get
			{
				return AreEnabledGatesVisible;
			}
		}

		BaseUtil.Net.Value.Presentation.IValueProperty<bool> IFormationScan.AreLegsVisible
		{
			get
			{
				return AreLegsVisible;
			}
		}

		ITwoDimensionalCursor IFormationScan.ContextCursor
		{
			get
			{
				return ContextCursor;
			}
		}

		/// <summary>
		/// The weld overlay members forward to the helper, which is bound to this scan's index and
		/// depth reference axes in BindToConfiguration.
		/// </summary>
		public IWeldOverlay WeldOverlay
		{
			get
			{
				return _weldOverlayHelper.WeldOverlay;
			}
		}

		public IValueProperty<bool> IsWeldOverlayVisible
		{
			get
			{
				return _weldOverlayHelper.IsWeldOverlayVisible;
			}
		}

		public IValueProperty<bool> IsCenterLineVisible
		{
			get
			{
				return _weldOverlayHelper.IsCenterLineVisible;
			}
		}

		/// <summary>
		/// Reads through the bound configuration on every access, so it is valid only while a
		/// configuration is bound.
		/// </summary>
		public IChoiceProperty<RectificationType> RectificationTypeChoiceProperty => _currentScanConfiguration.TargetGroup.AmplitudeSettings.RectificationType;

		/// <summary>
		/// Initializes a new instance of an EndScan.
		/// </summary>
		/// <param name="displayAxisFactory">The factory used to create axes.</param>
		/// <param name="cursorFactory">The factory used to create cursors.</param>
		/// <param name="zoomCommand">The command used to handle the zoom operation.</param>
		public EndScan(IDisplayAxisFactory displayAxisFactory, ICursorFactory cursorFactory, IZoomCommand zoomCommand) : base(displayAxisFactory, cursorFactory, zoomCommand, null)
		{

		}

		/// <summary>
		/// Order matters here: the target group must be set before the adapter is registered under
		/// TargetGroup.ID, and the axes must exist before the indicator, the reference axes, the
		/// context cursor and gate A can be built on them.
		/// </summary>
		public void BindToConfiguration(IScanConfigurationFactory scanConfigurationFactory)
		{
			if (scanConfigurationFactory == null)
			{
				throw new ArgumentNullException(nameof(scanConfigurationFactory));
			}

			// Throws ArgumentNullException for a null factory before any state is touched.
			_currentScanConfiguration = CreateModelConfiguration<IEndScanConfiguration>(scanConfigurationFactory);
            _group = _currentScanConfiguration.TargetGroup;
            SetTargetGroup(_currentScanConfiguration.TargetGroup, _currentScanConfiguration.CurrentGroup);
			_currentScanConfiguration.EmptyCyclePublisher.Add(TargetGroup.ID, _pipelineAdapter);

			// Creates the data axes and cursors, then the palette axis; the DisplayAxes lookups
			// below rely on these axes existing.
			InitializeAxisAndCursors();
			InitializePaletteAxis();

		    _contextsWrapper = new ContextsWrapper(_group);
			// Legs are enabled on the adapter; ConfigurePipeline caps the pipeline at two
			// volumetric legs per cycle.
			_pipelineAdapter.UseLegs = true;
			_pipelineAdapter.SetPercentageMode((float)_currentScanConfiguration.PercentageMode.Value);

			IInternalDisplayAxis volumetricIndexDisplayAxis = DisplayAxes.InternalDataAxes[AxisType.VolumetricIndex];

			// Add center line indicator on the volumetric index axis at position 0
			AxisIndicator centerLineIndicator = new AxisIndicator(UltrasoundColors.CenterLineColor)
			{
				Position = { Value = 0 }
			};

            // The indicator at 0 on the index axis marks the center line.
            volumetricIndexDisplayAxis.InternalElements.AddIndicator(centerLineIndicator);

			IAxis volumetricIndexReferenceAxis = volumetricIndexDisplayAxis.ReferenceAxis;
			IAxis volumetricDepthReferenceAxis = DisplayAxes.DataAxes[AxisType.VolumetricDepthFromSkip].ReferenceAxis;
			// The adapter uses the index reference axis as the horizontal axis of its output.
			_pipelineAdapter.SetHorizontalAxis(volumetricIndexReferenceAxis);
            _weldOverlayHelper.BindToConfiguration(volumetricIndexReferenceAxis, volumetricDepthReferenceAxis, _currentScanConfiguration.WeldSolid, _currentScanConfiguration.CustomWeldOverlay, _group, _currentScanConfiguration.ShowWeld, _currentScanConfiguration.ShowCenterLine);
            // Re-fits the index axis and refreshes the cursor and gate segments whenever the
            // formation changes; UnbindConfiguration removes this handler through the same
            // property path.
            _group.FormationSettings.UltrasoundFormation.Value.VolumeCorrectedBeamFormationPositioningProvider.FormationChanged += HandlePositioningProviderFormationChanged;

		    // For example, an FMCTFM formation gives the cursor FocusedVolumetricDepth; any other
		    // formation type gives RealVolumetricDepth.
		    AxisType volumetricDepthAxisType = (_group.FormationSettings.Type.Value == FormationType.FMCTFM ? AxisType.FocusedVolumetricDepth : AxisType.RealVolumetricDepth);
		    if (ContextCursor == null)
		    {
		        ContextCursor = new TwoDimensionalCursor(volumetricIndexReferenceAxis, volumetricDepthReferenceAxis, UltrasoundColors.DataCursorColor, CursorUsage.Independent, volumetricDepthAxisType);
		    }
		    else
		    {
		        ContextCursor.UpdateAxis(volumetricIndexReferenceAxis, volumetricDepthReferenceAxis, volumetricDepthAxisType);
		    }
		    // Needs a non-null ContextCursor and the configuration's current context, so it must
		    // come after the branch above.
		    UpdateContextCursorSegments();

			// Replaces the Gates list with a single gate A built on the current axes and provider.
			CreateGateA();

			base.BindToConfiguration();

            // Each trigger calls its handler when the watched property changes. All of them are
            // disposed together with the composite on unbind.
            _configurationBoundDisposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentScanConfiguration.PercentageMode, HandlePercentageModeChanged));
			_configurationBoundDisposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentScanConfiguration.ShowCursors, UpdateCursorsVisibility));
			_configurationBoundDisposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentScanConfiguration.ShowCursorValues, UpdateCursorLabelsVisibility));
		    _configurationBoundDisposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentScanConfiguration.CurrentContext, HandleContextChange));
			_configurationBoundDisposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Units.Instance.CurrentUnitSystem, HandleCurrentUnitSystemChange));

			// Applies the current cursor and label visibility right away from the configuration
			// values.
			UpdateCursorsVisibility(_currentScanConfiguration.ShowCursors.Value);
			UpdateCursorLabelsVisibility(_currentScanConfiguration.ShowCursorValues.Value);
		}

		/// <summary>
		/// Returns early when no configuration is bound, so a second call is a no-op.
		/// </summary>
		public override void UnbindConfiguration()
		{
		    if (_currentScanConfiguration == null)
		    {
		        return;
		    }

			base.UnbindConfiguration();

			// Removal uses TargetGroup.ID, the same key used at registration, before the
			// configuration reference is cleared below.
			_currentScanConfiguration.EmptyCyclePublisher.Remove(TargetGroup.ID, _pipelineAdapter);
            _group.FormationSettings.UltrasoundFormation.Value.VolumeCorrectedBeamFormationPositioningProvider.FormationChanged -= HandlePositioningProviderFormationChanged;
			_configurationBoundDisposables?.Dispose();
		    _contextsWrapper.Dispose();
			// Leaves the context cursor object in place for reuse on the next bind, but with no
			// segments.
			ContextCursor.SegmentsInternal.Clear();
			_currentScanConfiguration = null;
		    AreEnabledGatesVisible?.Dispose();
		    AreLegsVisible?.Dispose();
			// Drops any data the adapter cached for the unbound group.
			_pipelineAdapter.ClearCache();
            _weldOverlayHelper.UnbindConfiguration();
			// Axes, cursors and zoom links are cleared last, after everything that reads them has
			// been released.
			DisplayAxes.ClearAndDisposeElements();
			ClearAndDisposeCursors();
			Zoom.UnlinkAll();
		}

		/// <summary>
		/// The weld overlay helper is disposed only on an explicit dispose, before the base class
		/// releases its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_weldOverlayHelper?.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Requires a bound configuration, because the pipeline entry is looked up by the bound
		/// group's ID.
		/// </summary>
		public void ConfigurePipeline(IBusinessPipelineConfigurator pipelineConfigurator)
		{
			if (pipelineConfigurator == null)
			{
				throw new ArgumentNullException(nameof(pipelineConfigurator));
			}
			if (_currentScanConfiguration == null)
			{
				throw new InvalidOperationException("A valid scan configuration must be bound before attempting to configure the pipeline. Did you call BindToConfiguration()?");
			}

			// Selects the A-scan formation configurator for the EndScan frequency and this group.
			var groupPipelineConfigurator = pipelineConfigurator.AScanFormations[PipelineFrequency.EndScan, _group.ID];

			// Configure the position precision since the provider is able to provide real-volume data
			groupPipelineConfigurator.SetPositionCorrectionLevel(UltrasoundPositionCorrectionLevel.Volumetric);

			// Configure the maximum number of legs to be reported, to avoid over-allocation of the cycle buffer
			groupPipelineConfigurator.SetMaximumVolumetricLegCount(2);

			// Register the delegate method used to write cycle data
            IGroupDataAccessor groupDataAccessor = groupPipelineConfigurator.RegisterCycleDataHandler(_pipelineAdapter.WriteData);
			// The adapter keeps the accessor returned by the registration for use with the data
			// written to WriteData.
			_pipelineAdapter.SetFormationGroupDataAccessor(groupDataAccessor);
		}

		/// <summary>
		/// No pipeline state is released here; the adapter registration is undone in
		/// UnbindConfiguration.
		/// </summary>
		public void ReleasePipelineConfiguration()
		{
			// Nothing to do here
		}

		/// <summary>
		/// Handlers are stored by the adapter; a null handler throws instead of being forwarded.
		/// </summary>
		public void SubscribeCycleHandler(FormationCycleHandler cycleHandler)
		{
			if (cycleHandler == null)
			{
				throw new ArgumentNullException(nameof(cycleHandler));
			}

			_pipelineAdapter.SubscribeCycleHandler(cycleHandler);
		}

		public void UnsubscribeCycleHandler(FormationCycleHandler cycleHandler)
		{
			if (cycleHandler == null)
			{
				throw new ArgumentNullException(nameof(cycleHandler));
			}

			_pipelineAdapter.UnsubscribeCycleHandler(cycleHandler);
		}

		/// <summary>
		/// Only the two data axes created in InitializeAxisAndCursors are reported as used.
		/// </summary>
		public override bool IsUsing(AxisType type)
		{
			return type == AxisType.VolumetricDepthFromSkip || type == AxisType.VolumetricIndex;
		}

		/// <summary>
		/// Amplitude is the only palette created, in InitializePaletteAxis.
		/// </summary>
		public override bool IsUsing(PaletteType type)
		{
			return type == PaletteType.Amplitude;
		}

		/// <summary>
		/// When UseCurrentGroup is false the explicitly set GroupId wins; for example, with GroupId
		/// 3 the result is 3 whatever the target group is. Otherwise the result is the bound target
		/// group's ID.
		/// </summary>
		private uint GetGroupId()
		{
			if (!base.UseCurrentGroup)
			{
				return base.GroupId.Value;
			}

		    return _currentScanConfiguration.TargetGroup.ID;
		}

		private void CreateGateA()
		{
		    IAxis volumetricBaseDisplayAxis = DisplayAxes.DataAxes[AxisType.VolumetricIndex].ReferenceAxis;
			IAxis volumetricDepthDisplayAxis = DisplayAxes.DataAxes[AxisType.VolumetricDepthFromSkip].ReferenceAxis;
			IBeamFormationPositioningProvider beamFormationProvider = _group.InternalFormationSettings.GetInternalUltrasoundFormation().VolumeCorrectedBeamFormationPositioningProvider;
			ISynchronizedBusinessContextAndGateList synchronizedContextAndGateList = _group.InternalFormationSettings.GetInternalUltrasoundFormation().ContextsAndGates;
			// Built as a new list so that Swap replaces the whole content of Gates in one step.
			List<EndScanLayoutGate> gates = new List<EndScanLayoutGate>
			{
                new EndScanLayoutGate(GateID.A, volumetricBaseDisplayAxis, volumetricDepthDisplayAxis, beamFormationProvider, synchronizedContextAndGateList)
			};

		    Gates.Swap(gates);
		}

		private void UpdateGateSegments()
		{
            foreach (EndScanLayoutGate gate in Gates)
            {
                gate.UpdateSegments();
            }
        }

		/// <summary>
		/// Rebuilds the cursor segments from the positioning provider for the current context,
		/// keyed by leg order. For example, two returned positions become keys 0 and 1, each
		/// holding a copy of that position's start and end.
		/// </summary>
		private void UpdateContextCursorSegments()
		{
		    var newSegments = new Dictionary<int, TwoDimensionalSegment>();
            IReadOnlyList<TwoDimensionalSegment> contextPositions = _currentScanConfiguration.VolumeCorrectedBeamFormationPositioningProvider.GetContextPositions((int)_currentScanConfiguration.CurrentContext.Value.ID);

		    int legIndex = 0;
		    foreach (TwoDimensionalSegment contextPosition in contextPositions)
		    {
		        newSegments.Add(legIndex++, new TwoDimensionalSegment{Start = contextPosition.Start, End = contextPosition.End});
		    }

		    // Swap replaces all previous segments, so legs missing from the new result do not
		    // remain.
		    ContextCursor.SegmentsInternal.Swap(newSegments);
        }

		/// <summary>
		/// Sizes the index axis to the weld's left and right extents plus a margin on each side.
		/// For example, a left minimum of -30 mm and a right maximum of 25 mm with a 20 mm margin
		/// give a start of -50 and a range of 85. A side with no segments counts as 0.
		/// </summary>
		private void SetVolumetricIndexAxisFromWeldGeometry()
		{
			ITransformableWeldSolid weldSolid = _currentScanConfiguration.WeldSolid;

            var leftSideSegments = weldSolid.LeftSideSegments;
            var rightSideSegments = weldSolid.RightSideSegments;

            double minBoundingBoxIndexMin = leftSideSegments.Count == 0 ? 0 : BoundingBox.FromSegments(leftSideSegments).BoundingBoxIndexMin;
            double maxBoundingBoxIndexMax = rightSideSegments.Count == 0 ? 0 : BoundingBox.FromSegments(rightSideSegments).BoundingBoxIndexMax;

            // Calculate an offset so that the wedge can be scanned before and after the weld
            double offset = UnitUtils.Convert(20d, UnitType.Millimeter, Units.Instance.DistanceUnitType.Value);

            double minVolumetric = minBoundingBoxIndexMin - offset;
            double maxVolumetric = maxBoundingBoxIndexMax + offset;

            IAxis volumetricIndexAxis = DisplayAxes.DataAxes[AxisType.VolumetricIndex].ReferenceAxis;
            volumetricIndexAxis.Start.Value = minBoundingBoxIndexMin - offset;
            volumetricIndexAxis.Range.Value = maxVolumetric - minVolumetric;
		}

        /// <summary>
        /// Binds the depth axis range to the specimen's wall thickness, or to its diameter for a
        /// bar.
        /// </summary>
        private void BindVolumetricDepthAxisToSpecimenThickness()
        {
            IInternalAxis volumetricDepthFromSkipAxis = DisplayAxes.InternalDataAxes[AxisType.VolumetricDepthFromSkip].InternalReferenceAxis;
            ISpecimen specimen = _currentScanConfiguration.Specimen;

            switch (specimen.PartType.Value)
            {
                case PartType.Plate:
                    volumetricDepthFromSkipAxis.BindRange(specimen.Plate.Thickness);
                    break;
                case PartType.Pipe:
                    volumetricDepthFromSkipAxis.BindRange(specimen.Pipe.Thickness);
                    break;
                case PartType.Bar:
                    volumetricDepthFromSkipAxis.BindRange(specimen.Bar.Diameter);
                    break;
                default:
                    // Any other part type throws, and the exception propagates out of
                    // BindToConfiguration through InitializeAxisAndCursors.
                    throw new NotSupportedException($"Invalid or unsupported specimen type '{specimen.PartType.Value}'.");
            }
        }

        private void HandleContextChange(IContext context)
        {
            UpdateContextCursorSegments();
            UpdateGateSegments();
        }

        /// <summary>
        /// A formation change can move the weld geometry and the leg positions, so the axis fit and
        /// both segment sets are recomputed.
        /// </summary>
        private void HandlePositioningProviderFormationChanged(object sender, EventArgs e)
        {
            SetVolumetricIndexAxisFromWeldGeometry();
            UpdateContextCursorSegments();
            UpdateGateSegments();
        }

        private void HandlePercentageModeChanged(double percentageMode)
        {
            // The adapter takes the percentage as a float, so the configured double is narrowed
            // here and at bind time.
            _pipelineAdapter.SetPercentageMode((float) percentageMode);
        }

        /// <summary>
        /// Unit system changes recompute the segments, which come from the positioning provider
        /// again.
        /// </summary>
        private void HandleCurrentUnitSystemChange(UnitSystem unitSystem)
        {
            UpdateContextCursorSegments();
            UpdateGateSegments();
        }

        /// <summary>
        /// The value is ignored; both zoom start and end are re-read from the axis, since a change
        /// to either one calls this handler.
        /// </summary>
        private void HandleAmplitudePaletteZoomChange(double unused)
        {
            UpdatePipelineZoomedLimits();
        }

        /// <summary>
        /// Does nothing when no amplitude palette axis exists.
        /// </summary>
        private void UpdatePipelineZoomedLimits()
        {
            IInternalDisplayAxis amplitudeDisplayAxis;

            if (!DisplayAxes.InternalPaletteAxes.TryGetValue(PaletteType.Amplitude, out amplitudeDisplayAxis))
            {
                return;
            }
            UpdatePipelineZoomedLimits(amplitudeDisplayAxis);
        }

        private void UpdatePipelineZoomedLimits(IInternalDisplayAxis displayAxis)
        {
            IInternalAxisZoom zoom = displayAxis.InternalZoom;
            // The adapter receives the zoomed window of the amplitude palette, not its full range.
            _pipelineAdapter.SetAmplitudePaletteProperties(zoom.ZoomStart.Value, zoom.ZoomEnd.Value);
        }

        /// <summary>
        /// Each axis is created and given its cursor A and cursor B first, then its range is set:
        /// the index axis from the weld geometry, the depth axis from the specimen. The position
        /// pairs go into the bound disposables so they are released on unbind.
        /// </summary>
        private void InitializeAxisAndCursors()
        {
            uint groupId = GetGroupId();

            IInternalDisplayAxis volumetricIndexAxis = CreateLinkAndAddAxis(AxisType.VolumetricIndex, groupId);
            IPositionPairWithDelta volumetricIndexCursorPositionPair = _currentScanConfiguration.CreateCursorPositionPair(AxisType.VolumetricIndex);
            _configurationBoundDisposables.Add(volumetricIndexCursorPositionPair);

            CreateAndAddCursor(volumetricIndexAxis, CursorUsage.CursorA, volumetricIndexCursorPositionPair.Reference);
            CreateAndAddCursor(volumetricIndexAxis, CursorUsage.CursorB, volumetricIndexCursorPositionPair.Measure);
            SetVolumetricIndexAxisFromWeldGeometry();

            IInternalDisplayAxis volumetricDepthFromSkipAxis = CreateLinkAndAddAxis(AxisType.VolumetricDepthFromSkip, groupId);
            IPositionPairWithDelta volumetricDepthFromSkipPositionPair = _currentScanConfiguration.CreateCursorPositionPair(AxisType.VolumetricDepthFromSkip);
            _configurationBoundDisposables.Add(volumetricDepthFromSkipPositionPair);

            CreateAndAddCursor(volumetricDepthFromSkipAxis, CursorUsage.CursorA, volumetricDepthFromSkipPositionPair.Reference);
            CreateAndAddCursor(volumetricDepthFromSkipAxis, CursorUsage.CursorB, volumetricDepthFromSkipPositionPair.Measure);
            BindVolumetricDepthAxisToSpecimenThickness();

            // Load the zoom status from configuration.
            Zoom.IsZoomingModeEnabled.Value = _currentScanConfiguration.ZoomingModeStatus.Value;
        }

        /// <summary>
        /// Takes the first amplitude palette as the initial one, so the configuration's amplitude
        /// palette list must not be empty.
        /// </summary>
        private void InitializePaletteAxis()
        {
            CreatePaletteAxis(PaletteType.Amplitude, _currentScanConfiguration.PalettesState);
            Palette.Value = _currentScanConfiguration.Palettes.AmplitudePalettes[0];

            IInternalDisplayAxis amplitudePaletteDisplayAxis;

            // The palette binding, the initial zoom limits and the zoom triggers are set only when
            // the amplitude axis was actually created.
            if (DisplayAxes.InternalPaletteAxes.TryGetValue(PaletteType.Amplitude, out amplitudePaletteDisplayAxis))
            {
                amplitudePaletteDisplayAxis.InternalElements.BindModelPalette(Palette);
                UpdatePipelineZoomedLimits(amplitudePaletteDisplayAxis);
                var amplitudePaletteAxisZoom = amplitudePaletteDisplayAxis.InternalZoom;
                _configurationBoundDisposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(amplitudePaletteAxisZoom.ZoomStart, HandleAmplitudePaletteZoomChange));
                _configurationBoundDisposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(amplitudePaletteAxisZoom.ZoomEnd, HandleAmplitudePaletteZoomChange));
            }
        }
	}
}
