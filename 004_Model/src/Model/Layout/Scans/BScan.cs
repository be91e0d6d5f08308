/*
 * Builds and maintains a B-scan view of one ultrasound group. BindToConfiguration creates the
 * model configuration and sets the target group. It then builds the palette, the horizontal and
 * vertical display axes with their cursors, the gates overlay and the leg indicators. Only after
 * that does it subscribe to model changes. Later changes to probe skew or to the correction type
 * tear down and rebuild the affected axis and every element hanging off it. UnbindConfiguration
 * undoes all of this. Pipeline setup sends B-scan data straight to the GPU, and cycle handlers
 * pass through the pipeline adapter. BindToConfiguration must run before ConfigurePipeline,
 * because the pipeline setup reads the bound group and configuration.
 */
using System;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Data;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data.Buffer;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;
using Minoza.Model.Generic;
using Minoza.Model.Inspection;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Extensions;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Layout.Utils;
using Minoza.Model.Position;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using Minoza.Model.UltrasoundTechnology.Zoom;
using InspectionTechnique = Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique;

namespace Minoza.Model.Layout.Scans
{
    internal class BScan : SurfaceScanBase, IBScan
    {
        /// <summary>
        /// Holds the delegated AreLegsVisible property created in the constructor and the value
        /// triggers added by RegisterToModelEvents. UnbindConfiguration disposes all of them
        /// together.
        /// </summary>
        private readonly DisposableComposite _observers = new DisposableComposite();
        private readonly LocalObservableList<Leg> _legs;
        /// <summary>
        /// Forwards cycle handler subscriptions. ReleasePipelineConfiguration uninitializes it only
        /// when it reports being initialized.
        /// </summary>
        private readonly HistoryViewPipelineAdapter _pipelineAdapter = new HistoryViewPipelineAdapter();
        private readonly GatesOverlay _gatesOverlay = new GatesOverlay(false);
        /// <summary>
        /// Collects the cursor position pairs and numeric axes created while bound, so
        /// UnbindConfiguration can dispose them in one call.
        /// </summary>
        private readonly DisposableComposite _configurationBoundDisposables = new DisposableComposite();
        /// <summary>
        /// Backing value handed out by CreateDelegatedReadOnlyValueProperty, which reads
        /// GetAreLegsVisible.
        /// </summary>
        private readonly ObservableValue<bool> _areLegsVisible;
        private readonly AScanLegsUpdater _legsUpdater = new AScanLegsUpdater();
        private IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private IBScanConfiguration _modelConfiguration;
        private IInternalGroup _group;
        /// <summary>
        /// Either Scan or Index, chosen from the probe skew angle. It is the key used to fetch the
        /// horizontal axis from DisplayAxes and to find the horizontal cursors.
        /// </summary>
        private AxisType _activeHorizontalAxisType;
        /// <summary>
        /// Created on the first InitializeDataCursor call. Later calls update it in place against
        /// the rebuilt axes instead of replacing it.
        /// </summary>
        private PatchDataCursor _dataCursor;
        private ContextsWrapper _contextsWrapper;
        /// <summary>
        /// Both hyperbolic cursors are created only for a TOFD formation. They stay null otherwise,
        /// so the matching public properties return null.
        /// </summary>
        private HyperbolicCursor _measureHyperbolicCursor;
        private HyperbolicCursor _referenceHyperbolicCursor;

        /// <summary>
        /// The base receives null as its last argument. The legs list starts empty and is filled
        /// only once InitializeLegs binds the updater.
        /// </summary>
        public BScan(IDisplayAxisFactory displayAxisFactory, ICursorFactory cursorFactory, IZoomCommand zoomCommand)
            : base(displayAxisFactory, cursorFactory, zoomCommand, null)
        {
            // Exposes a read-only property whose value is computed by GetAreLegsVisible. The
            // disposable it returns is tracked in _observers.
            var areLegsVisible = PropertiesUtils.CreateDelegatedReadOnlyValueProperty(GetAreLegsVisible, out _areLegsVisible);
            _observers.Add(areLegsVisible);
            AreLegsVisible = areLegsVisible;

            _legs = new LocalObservableList<Leg>();
        }

        /// <summary>
        /// Reads the bound configuration, so it is only valid while bound. A null conventional
        /// formation counts as not TOFD.
        /// </summary>
        private bool IsTofd
        {
            get
            {
                var formation = _modelConfiguration.TargetGroup.FormationSettings.Conventional.Value;
                return formation != null && formation.InspectionTechnique.Value == InspectionTechnique.Tofd;
            }
        }

        /// <summary>
        /// Legs are visible only while bound, with ShowLegs on and a non-TOFD formation. For
        /// example, ShowLegs true with a TOFD formation gives false.
        /// </summary>
        private bool GetAreLegsVisible()
        {
            if (_modelConfiguration == null)
            {
                return false;
            }

            return _modelConfiguration.ShowLegs.Value && !IsTofd;
        }

        public IObservableReadOnlyList<ILineIndicator> Legs
        {
            get
            {
                return _legs;
            }
        }

        public int DataSourceIndex { get; set; }

        /// <summary>
        /// Must be set before BindToConfiguration, which registers the palette, updates it and
        /// creates the palette axis from this value.
        /// </summary>
        public PaletteType PaletteType { get; set; }

        /// <summary>
        /// Valid only after BindToConfiguration, because _dataCursor is created during binding.
        /// </summary>
        public ITwoDimensionalCursor DataCursor
        {
            get
            {
                return _dataCursor.TwoDimensionalCursor;
            }
        }

        public ITwoDimensionalCursor MeasureHyperbolicCursor
        {
            get
            {
                return _measureHyperbolicCursor?.Cursor;
            }
        }

        public ITwoDimensionalCursor ReferenceHyperbolicCursor
        {
            get
            {
                return _referenceHyperbolicCursor?.Cursor;
            }
        }

        public IValueProperty<bool> AreLegsVisible { get; }

        /// <summary>
        /// Read straight from the bound configuration, so it is only usable while bound.
        /// </summary>
        public IValueProperty<bool> AreEnabledGatesVisible
        {
            get
            {
                return _modelConfiguration.ShowGates;
            }
        }

        public IObservableReadOnlyList<ITwoDimensionalGate> Gates
        {
            get
            {
                return _gatesOverlay.Gates;
            }
        }

        public IChoiceProperty<RectificationType> RectificationTypeChoiceProperty
        {
            get
            {
                return _modelConfiguration.TargetGroup.AmplitudeSettings.RectificationType;
            }
        }

        /// <summary>
        /// Always reads the Classic zoom/pan, whatever PaletteType holds. This matches
        /// IsUsing(PaletteType), which accepts only Classic.
        /// </summary>
        public override IBoundedValue<double> PaletteZoom
        {
            get
            {
                return _modelConfiguration.TargetGroup.Zooms.GetZoomPan(PaletteType.Classic)
                                                                                        .ZoomFactor;
            }
        }


        public override IBoundedValue<double> PalettePan
        {
            get
            {
                return _modelConfiguration.TargetGroup.Zooms.GetZoomPan(PaletteType.Classic)
                                                                                        .PanFactor;
            }
        }


        /// <summary>
        /// Number of scan-axis positions in the inspection patch's business data area.
        /// </summary>
        public override int ScanDataCount
        {
            get
            {
                return _modelConfiguration.Inspection.InternalPatch.BusinessDataArea.ScanAxis.Count;
            }
        }


        /// <summary>
        /// The order matters here. The target group is set before anything reads TargetGroup. Axes
        /// and cursors come before the palette axis, the gates overlay and the legs, which all use
        /// DisplayAxes. Model events are registered last, because their handlers rebuild axes that
        /// must already exist. The closing calls then apply the current cursor, label, zoom and
        /// scan offset state.
        /// </summary>
        public void BindToConfiguration(IScanConfigurationFactory scanConfigurationFactory)
        {
            _modelConfiguration = CreateModelConfiguration<IBScanConfiguration>(scanConfigurationFactory);

            // ScanPosition may be null. UnbindConfiguration repeats this check before removing the
            // handler.
            if (_modelConfiguration.ScanPosition != null)
            {
                _modelConfiguration.ScanPosition.PropertyChanged += OnScanPositionPropertyChanged;
            }

            // _group is taken from TargetGroup right after this call. The contexts wrapper is
            // built on that group.
            SetTargetGroup(_modelConfiguration.TargetGroup, _modelConfiguration.CurrentGroup);
            _group = _modelConfiguration.TargetGroup;
            _contextsWrapper = new ContextsWrapper(_group);

            RegisterPalette(PaletteType);
            UpdatePalette(PaletteType);

            InitializeAxisAndCursors();
            CreatePaletteAxis(PaletteType, _modelConfiguration.PalettesState);
            InitializeGatesOverlay();
            InitializeLegs();

            base.BindToConfiguration();
            RegisterToModelEvents();
            UpdateCursorsVisibility(_modelConfiguration.ShowCursors.Value);
            UpdateCursorLabelsVisibility(_modelConfiguration.ShowCursorValues.Value);
            HandleZoomingModeStatus(_modelConfiguration.ZoomingModeStatus);
            UpdateScanDisplayOffset(_modelConfiguration.PatchAxisContainer, TargetGroup.InternalProbeAssembly.InternalMechanicalSettings.ProbePositioning, _modelConfiguration.Inspection.InternalPatch.BusinessDataArea, _modelConfiguration.Inspection.InternalPatch.BusinessDataArea.ScanResolution, null);
        }

        /// <summary>
        /// After UnbindConfiguration has run, _modelConfiguration is null, so the handler removal
        /// is skipped. The hyperbolic cursors and data cursor are disposed here, not in unbind,
        /// because unbind only unbinds them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _dataCursor?.Dispose();
                _pipelineAdapter?.Dispose();
                _measureHyperbolicCursor?.Dispose();
                _referenceHyperbolicCursor?.Dispose();
                
                if (_modelConfiguration != null)
                {
                    _modelConfiguration.GroupUltrasoundCorrectionType.PropertyChanged -= OnGroupUltrasoundCorrectionTypeChanged;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reacts only in the StartupReady state. When the scan axis is zoomed and the scan
        /// position is a distance, the zoom is shifted to keep position plus probe scan offset in
        /// view. For example, a position of 120 with an offset of 5 keeps 125 visible.
        /// </summary>
        private void OnScanPositionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_modelConfiguration.StateMachine.CurrentState != State.StartupReady)
            {
                return;
            }

            if (_modelConfiguration.PatchAxisContainer.Scan.Zoom.IsZoomed()
                && _modelConfiguration.ScanPosition.Unit.GetUnitTypeCategory() == UnitCategory.Distance)
            {
                double probeScanOffset = _modelConfiguration.CurrentGroup.Value.SourceProbeAssembly.Value.MechanicalSettings.ScanOffset.Value;
                DisplayAxes.DataAxes[_activeHorizontalAxisType].Zoom.KeepValueInZoom(_modelConfiguration.ScanPosition.Value + probeScanOffset);
            }
        }

        /// <summary>
        /// Moves on an axis that is not the data cursor's source axis are ignored.
        /// </summary>
        protected override void MoveDataCursor(IDisplayAxis axis, double position)
        {
            if (_dataCursor.IsSourceAxisMatch(axis.ReferenceAxis) == false)
            {
                return;
            }

            _dataCursor.Move(position);
        }

        /// <summary>
        /// Phased-array groups use the sound-path positioning provider, and all others use the
        /// angle-corrected one. The overlay is bound to the current horizontal and vertical
        /// internal data axes, so those axes must exist first.
        /// </summary>
        private void InitializeGatesOverlay()
        {
            IContextGatePositioningProvider beamFormationPositioningProvider;
            if (_group.UltrasoundCorrectionType.Value == UltrasoundCorrectionType.PhasedArray)
            {
                beamFormationPositioningProvider = _modelConfiguration.SoundPathBeamFormationPositioningProvider;
            }
            else
            {
                beamFormationPositioningProvider = _modelConfiguration.AngleCorrectedBeamFormationPositioningProvider;
            }
           _gatesOverlay.BindToConfiguration(_contextsWrapper, beamFormationPositioningProvider, _group, _modelConfiguration.CurrentContext,
                                                            false, DisplayAxes.InternalDataAxes[_activeHorizontalAxisType], DisplayAxes.InternalDataAxes[AxisType.Vertical]);
        }

        /// <summary>
        /// Without a part type or plate thickness there are no legs to draw. The list is emptied
        /// and the updater stays unbound.
        /// </summary>
        private void InitializeLegs()
        {
            if (_modelConfiguration.PartType == null
                || _modelConfiguration.PlateThickness == null)
            {
                _legs.Clear();
                return;
            }

            // Legs are laid out horizontally against the vertical reference axis. This is why
            // OnGroupUltrasoundCorrectionTypeChanged rebinds them after rebuilding that axis.
            _legsUpdater.BindToConfiguration(_legs, DisplayAxes.DataAxes[AxisType.Vertical].ReferenceAxis, Orientation.Horizontal, _modelConfiguration.Specimen, _modelConfiguration.ShowLegs, _modelConfiguration.ShowMultipleLegs, _modelConfiguration.CurrentContext);
        }

        /// <summary>
        /// Reads the current vertical and active horizontal reference axes and the group's scan
        /// data cursor position. The vertical orientation is fixed at construction, and updates
        /// pass only the axes, inspection and position.
        /// </summary>
        private void InitializeDataCursor()
        {
            var verticalAxis = DisplayAxes.DataAxes[AxisType.Vertical].ReferenceAxis;
            var horizontalAxis = DisplayAxes.DataAxes[_activeHorizontalAxisType].ReferenceAxis;
            var modelCursorPosition = TargetGroup.ScanDataCursor.Position;

            if (_dataCursor == null)
            {
                _dataCursor = new PatchDataCursor(horizontalAxis, 
                                                                            verticalAxis, 
                                                                            _modelConfiguration.Inspection, 
                                                                            _modelConfiguration.StateMachine,
                                                                            Orientation.Vertical,
                                                                            modelCursorPosition,
                                                                            horizontalAxis,
                                                                            _activeHorizontalAxisType);
            }
            else
            {
                _dataCursor.Update(horizontalAxis, 
                                                                verticalAxis, 
                                                                _modelConfiguration.Inspection, 
                                                                modelCursorPosition, 
                                                                horizontalAxis,
                                                                _activeHorizontalAxisType);
            }
        }

        /// <summary>
        /// The target group is cleared first. Event handlers are removed while _modelConfiguration
        /// is still set, because removal reads it. Afterwards all tracked disposables, the overlay,
        /// legs and cursors are released. Display axes and cursors are then cleared, and zoom links
        /// are removed.
        /// </summary>
        public override void UnbindConfiguration()
        {
            SetTargetGroup(null, null);

            base.UnbindConfiguration();

            if (_modelConfiguration != null)
            {
                if (_modelConfiguration.ScanPosition != null)
                {
                    _modelConfiguration.ScanPosition.PropertyChanged -= OnScanPositionPropertyChanged;
                }
                
                _modelConfiguration.StateMachine.StateChanged -= OnStateMachinStateChanged;
                _modelConfiguration.GroupUltrasoundCorrectionType.PropertyChanged -= OnGroupUltrasoundCorrectionTypeChanged;
            }

            // This also disposes the AreLegsVisible property added in the constructor, not only
            // the triggers added by RegisterToModelEvents.
            _observers.Dispose();
            _modelConfiguration = null;
            _contextsWrapper?.Dispose();
            _configurationBoundDisposables.Dispose();
            _gatesOverlay.UnbindConfiguration();
            _legsUpdater.UnbindFromConfiguration();
            _dataCursor?.UnbindConfiguration();
            _referenceHyperbolicCursor?.UnbindConfiguration();
            _measureHyperbolicCursor?.UnbindConfiguration();
            DisplayAxes.ClearAndDisposeElements();
            ClearAndDisposeCursors();
            Zoom.UnlinkAll();
        }

        /// <summary>
        /// A null configurator throws. Binding must already have happened, because the
        /// direct-to-GPU setup reads _group and _modelConfiguration.
        /// </summary>
        public void ConfigurePipeline(IBusinessPipelineConfigurator pipelineConfigurator)
        {
            if (pipelineConfigurator == null)
            {
                throw new ArgumentNullException("pipelineConfigurator");
            }

            _businessPipelineConfigurator = pipelineConfigurator;
            ConfigurePipelineDirectToGpu();
        }

        /// <summary>
        /// Looks up the B-scan configurator for this group at B-scan frequency. It asks for
        /// position-corrected data, routes it to the configured GPU destination and reads from the
        /// current context.
        /// </summary>
        private void ConfigurePipelineDirectToGpu()
        {
            var bscanConfigurator = _businessPipelineConfigurator.BScanDatas[PipelineFrequency.BScan, _group.ID];
            bscanConfigurator.SetPositionCorrectionLevel(BusinessCore.UltrasoundPositionCorrectionLevel.Corrected);
            bscanConfigurator.SetGpuDestination(_modelConfiguration.GpuDestination);

            // The registered buffer handler does nothing. Data goes to the GPU destination rather
            // than to this object.
            bscanConfigurator.RegisterBufferDataHandler((IBufferContainer bufferContainer) => { });
            bscanConfigurator.SetContextSource(_modelConfiguration.CurrentContext.Value.ID);
        }

        /// <summary>
        /// The initialized check ensures UnInitialize is called only on an adapter that is
        /// currently initialized.
        /// </summary>
        public void ReleasePipelineConfiguration()
        {
            if (_pipelineAdapter.IsInitialized)
            {
                _pipelineAdapter.UnInitialize();
            }
        }

        /// <summary>
        /// A null handler throws before reaching the adapter. UnsubscribeCycleHandler applies the
        /// same rule.
        /// </summary>
        public void SubscribeCycleHandler(TwoDimensionalCycleWithPaletteAndStatusHandler cycleHandler)
        {
            if (cycleHandler == null)
            {
                throw new ArgumentNullException("cycleHandler");
            }

            _pipelineAdapter.SubscribeCycleHandler(cycleHandler);
        }

        public void UnsubscribeCycleHandler(TwoDimensionalCycleWithPaletteAndStatusHandler cycleHandler)
        {
            if (cycleHandler == null)
            {
                throw new ArgumentNullException("cycleHandler");
            }

            _pipelineAdapter.UnsubscribeCycleHandler(cycleHandler);
        }

        /// <summary>
        /// Only the vertical axis and whichever horizontal axis is active count. For example, while
        /// Index is active, asking about Scan returns false.
        /// </summary>
        public override bool IsUsing(AxisType type)
        {
            return type == AxisType.Vertical || type == _activeHorizontalAxisType;
        }

        public override bool IsUsing(PaletteType type)
        {
            return type == PaletteType.Classic;
        }

        /// <summary>
        /// A fixed group ID is used when UseCurrentGroup is off. Otherwise the bound target group's
        /// ID is returned.
        /// </summary>
        private uint GetGroupId()
        {
            if (!UseCurrentGroup)
            {
                return GroupId.Value;
            }

            return _modelConfiguration.TargetGroup.ID;
        }

        /// <summary>
        /// A skew angle that is not index-aligned selects the Index axis, and an index-aligned one
        /// selects Scan.
        /// </summary>
        private AxisType GetHorizontalAxisTypeForConfiguration()
        {
            if (!SkewUtils.IsIndexAligned(_group.SourceProbeAssembly.Value.Pulser.MechanicalSettings.SkewAngle.Value))
            {
                return AxisType.Index;
            }

            return AxisType.Scan;
        }

        /// <summary>
        /// Only Scan and Index are accepted, and anything else throws. The created pair is tracked
        /// for disposal on unbind, and its reference and measure properties drive the two
        /// horizontal cursors.
        /// </summary>
        private void ChooseHorizontalCursorBinding(AxisType horizontalAxisType, out INumericProperty<double> reference, out INumericProperty<double> measure)
        {
            if (!IsScanAxis(horizontalAxisType) && !IsIndexAxis(horizontalAxisType))
            {
                throw new InvalidOperationException($"Unexpected {nameof(AxisType)}");
            }

            IPositionPairWithDelta pairWithDelta = _modelConfiguration.CreateCursorPositionPair(horizontalAxisType);
            _configurationBoundDisposables.Add(pairWithDelta);
            reference = pairWithDelta.Reference;
            measure = pairWithDelta.Measure;
        }

        private static bool IsScanAxis(AxisType axisType)
        {
            return axisType == AxisType.Scan;
        }

        private static bool IsIndexAxis(AxisType axisType)
        {
            return axisType == AxisType.Index;
        }

        /// <summary>
        /// Gives every ruler on the vertical axis the color tied to the correction type. Elements
        /// without a ruler are skipped.
        /// </summary>
        private void UpdateUltrasoundAxisRulerColor(UltrasoundCorrectionType correctionType)
        {
            foreach (IDisplayAxisElement element in DisplayAxes.InternalDataAxes[AxisType.Vertical].Elements)
            {
                if (element.Ruler != null)
                {
                    element.Ruler.Color.Value = ColorUtils.GetUltrasoundAxisColor(correctionType).Color;
                }
            }
        }

        /// <summary>
        /// Does nothing when the skew still maps to the current axis type. Otherwise it removes the
        /// old horizontal axis and its cursors and unbinds the overlay. It then rebuilds the axis
        /// first, so the data cursor, hyperbolic cursors and overlay see the new active type.
        /// </summary>
        private void UpdateHorizontalAxisVisibility()
        {
            if (GetHorizontalAxisTypeForConfiguration() == _activeHorizontalAxisType)
            {
                return;
            }

            UnLinkAndRemoveAxisThenRemoveCursors(_activeHorizontalAxisType);
            _gatesOverlay.UnbindConfiguration();
            InitializeHorizontalAxis();
            InitializeDataCursor();
            InitializeHyperbolicCursors();
            InitializeGatesOverlay();
        }

        /// <summary>
        /// The four value triggers are released with _observers. The two plain event subscriptions
        /// are removed explicitly in UnbindConfiguration and Dispose.
        /// </summary>
        private void RegisterToModelEvents()
        {
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.ShowCursors, OnShowCursorsChanged));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.ShowCursorValues, UpdateCursorLabelsVisibility));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_group.SourceProbeAssembly.Value.Pulser.MechanicalSettings.SkewAngle, OnProbeSkewAngleChanged));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_group.CalibrationStates.TofdWedgeDelayCalibrated, OnTofdWedgeDelayCalibratedChanged));

            _modelConfiguration.StateMachine.StateChanged += OnStateMachinStateChanged;
            _modelConfiguration.GroupUltrasoundCorrectionType.PropertyChanged += OnGroupUltrasoundCorrectionTypeChanged;
        }

        /// <summary>
        /// Updates the regular cursors, then the hyperbolic cursors, whose visibility also depends
        /// on ShowCursors.
        /// </summary>
        private void OnShowCursorsChanged(bool obj)
        {
            UpdateCursorsVisibility(obj);
            UpdateHyperbolicCursorsVisibility();
        }

        /// <summary>
        /// Both existing hyperbolic cursors receive the same visibility. A null cursor, as in
        /// non-TOFD groups, is skipped.
        /// </summary>
        private void UpdateHyperbolicCursorsVisibility()
        {
            if (_measureHyperbolicCursor != null)
            {
                _measureHyperbolicCursor.ShouldBeVisible = ShouldHyperbolicCursorsBeVisible();
            }

            if (_referenceHyperbolicCursor != null)
            {
                _referenceHyperbolicCursor.ShouldBeVisible = ShouldHyperbolicCursorsBeVisible();
            }
        }

        private void OnTofdWedgeDelayCalibratedChanged(bool newValue)
        {
            UpdateHyperbolicCursorsVisibility();
        }

        private void OnStateMachinStateChanged()
        {
            UpdateHyperbolicCursorsVisibility();
        }

        private void OnProbeSkewAngleChanged(double probeSkewAngle)
        {
            UpdateHorizontalAxisVisibility();
        }

        /// <summary>
        /// Rebuilds everything tied to the vertical axis, because the correction type decides how
        /// that axis is created. The data cursor, hyperbolic cursors and legs all reference the new
        /// axis, so they are redone after it. Cursor visibility is reapplied to the newly created
        /// cursors, and the overlay is bound last, once both axes exist.
        /// </summary>
        private void OnGroupUltrasoundCorrectionTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            UnLinkAndRemoveAxisThenRemoveCursors(AxisType.Vertical);
            _gatesOverlay.UnbindConfiguration();
            InitializeVerticalAxis();
            InitializeDataCursor();
            InitializeHyperbolicCursors();
            _legsUpdater.UnbindFromConfiguration();
            InitializeLegs();
            UpdateCursorsVisibility(_modelConfiguration.ShowCursors.Value);
            InitializeGatesOverlay();
        }

        /// <summary>
        /// The horizontal axis is built first so _activeHorizontalAxisType is set before the data
        /// cursor and hyperbolic cursors read it. Both axes must exist before those cursors look up
        /// axes and cursors.
        /// </summary>
        private void InitializeAxisAndCursors()
        {
            InitializeHorizontalAxis();
            InitializeVerticalAxis();
            InitializeDataCursor();
            InitializeHyperbolicCursors();
        }

        /// <summary>
        /// Non-TOFD groups return early, leaving any existing hyperbolic cursors untouched. For
        /// TOFD, each cursor is created once and then updated with the velocity, probe separation,
        /// beam delay and current axes.
        /// </summary>
        private void InitializeHyperbolicCursors()
        {
            if (_group.InternalFormationSettings.IsFormationTofd() == false)
            {
                return;
            }

            if (_measureHyperbolicCursor == null)
            {
                _measureHyperbolicCursor = new HyperbolicCursor();
            }

            // Cursors.First throws when no match exists. This relies on the axis initializers
            // having added a measure cursor on both the vertical and the active horizontal axis.
            _measureHyperbolicCursor.Update(_group.PhasedArrayConventionalVelocity.TotalVelocity,
                                                                            _group.SourceProbeAssembly.Value.ProbeSeparation,
                                                                            _group.InternalContexts.ContextSelector.Contexts.Value.BeamDelay,
                                                                            DisplayAxes.DataAxes[_activeHorizontalAxisType].ReferenceAxis,
                                                                            DisplayAxes.DataAxes[AxisType.Vertical].ReferenceAxis,
                                                                            Cursors.First(c => c.Usage == CursorUsage.Measure
                                                                                                            && c.ReferenceAxis.Type == AxisType.Vertical),
                                                                            Cursors.First(c => c.Usage == CursorUsage.Measure
                                                                                                            && c.ReferenceAxis.Type == _activeHorizontalAxisType));

            if (_referenceHyperbolicCursor == null)
            {
                _referenceHyperbolicCursor = new HyperbolicCursor();
            }

            // Same as the measure cursor, but paired with the reference cursors on each axis.
            _referenceHyperbolicCursor.Update(_group.PhasedArrayConventionalVelocity.TotalVelocity,
                                                                            _group.SourceProbeAssembly.Value.ProbeSeparation,
                                                                            _group.InternalContexts.ContextSelector.Contexts.Value.BeamDelay,
                                                                            DisplayAxes.DataAxes[_activeHorizontalAxisType].ReferenceAxis,
                                                                            DisplayAxes.DataAxes[AxisType.Vertical].ReferenceAxis,
                                                                            Cursors.First(c => c.Usage == CursorUsage.Reference
                                                                                                            && c.ReferenceAxis.Type == AxisType.Vertical),
                                                                            Cursors.First(c => c.Usage == CursorUsage.Reference
                                                                                                            && c.ReferenceAxis.Type == _activeHorizontalAxisType));

            UpdateHyperbolicCursorsVisibility();
        }

        /// <summary>
        /// The active type is stored before creating the axis, because
        /// ChooseHorizontalCursorBinding and later steps rely on it. Reference and measure cursors
        /// are added on the new axis.
        /// </summary>
        private void InitializeHorizontalAxis()
        {
            _activeHorizontalAxisType = GetHorizontalAxisTypeForConfiguration();
            IInternalDisplayAxis horizontalAxis = CreateHorizontalDisplayAxis(_activeHorizontalAxisType);
            INumericProperty<double> reference;
            INumericProperty<double> measure;
            ChooseHorizontalCursorBinding(_activeHorizontalAxisType, out reference, out measure);
            CreateAndAddCursor(horizontalAxis, CursorUsage.Reference, reference);
            CreateAndAddCursor(horizontalAxis, CursorUsage.Measure, measure);
        }

        /// <summary>
        /// True-depth correction also passes the angle-corrected provider's vertical axis. Other
        /// correction types use only the programmed A-scan start and range.
        /// </summary>
        private void InitializeVerticalAxis()
        {
            uint groupId = GetGroupId();
            UltrasoundCorrectionType correctionType = _modelConfiguration.GroupUltrasoundCorrectionType.Value;
            INumericProperty<double> projectedPosition = _modelConfiguration.ProgrammedAScanStart;
            INumericProperty<double> range = _modelConfiguration.ProgrammedAScanRange;

            IInternalDisplayAxis verticalAxis = correctionType == UltrasoundCorrectionType.TrueDepth
                                                                ? CreateLinkAndAddAxis(AxisType.Vertical, groupId, projectedPosition, range, _modelConfiguration.AngleCorrectedBeamFormationPositioningProvider.VerticalAxis)
                                                                : CreateLinkAndAddAxis(AxisType.Vertical, groupId, projectedPosition, range);

            IPositionPairWithDelta pairWithDelta = _modelConfiguration.CreateCursorPositionPair(AxisType.Vertical);
            _configurationBoundDisposables.Add(pairWithDelta);
            // TOFD formations get TOFD-specific vertical cursors. All others get regular cursors.
            if (_modelConfiguration.TargetGroup.InternalFormationSettings.IsFormationTofd())
            {
                CreateAndAddTofdCursor(verticalAxis, CursorUsage.Reference, pairWithDelta.Reference);
                CreateAndAddTofdCursor(verticalAxis, CursorUsage.Measure, pairWithDelta.Measure);
            }
            else
            {
                CreateAndAddCursor(verticalAxis, CursorUsage.Reference, pairWithDelta.Reference);
                CreateAndAddCursor(verticalAxis, CursorUsage.Measure, pairWithDelta.Measure);
            }

            UpdateUltrasoundAxisRulerColor(correctionType);
            // Mirrors the configuration's zooming mode onto the view's zoom each time the vertical
            // axis is rebuilt.
            Zoom.IsZoomingModeEnabled.Value = _modelConfiguration.ZoomingModeStatus.Value;
        }

        /// <summary>
        /// Accepts only Index or Scan, and throws for any other type with the offending value in
        /// the message.
        /// </summary>
        private IInternalDisplayAxis CreateHorizontalDisplayAxis(AxisType axisType)
        {
            if (IsIndexAxis(axisType))
            {
                return CreateIndexDisplayAxis();
            }

            if (IsScanAxis(axisType))
            {
                return CreateScanDisplayAxis();
            }

            throw new InvalidOperationException(String.Format("Unexpected {0} '{1}'.", nameof(AxisType), axisType));
        }

        private IInternalDisplayAxis CreateScanDisplayAxis()
        {
            uint groupId = GetGroupId();
            IModelAxis patchAxis = _modelConfiguration.PatchAxisContainer.Scan;
            // Wraps the scan patch limits in the current distance unit and the patch scan
            // resolution. The wrapper is disposed on unbind.
            NumericPropertyAxis numericAxis = new NumericPropertyAxis(patchAxis.Limits, Units.Instance.DistanceUnitType.ChoiceValue, _modelConfiguration.Inspection.InternalPatch.BusinessDataArea.ScanResolution, null);
            _configurationBoundDisposables.Add(numericAxis);

            // The scan axis is linked with the patch scan zoom, the same zoom
            // OnScanPositionPropertyChanged checks and shifts.
            return CreateLinkAndAddAxis(AxisType.Scan, 
                                        groupId, 
                                        patchAxis.Zoom, 
                                        numericAxis.Start, 
                                        numericAxis.Range);
        }

        private IInternalDisplayAxis CreateIndexDisplayAxis()
        {
            uint groupId = GetGroupId();
            IPatch patch = _group.Patch;
            // The index axis takes the group patch's index start and range and is created without
            // a zoom argument.
            return CreateLinkAndAddAxis(AxisType.Index, 
                                        groupId, 
                                        patch.IndexStart, 
                                        patch.IndexRange);
        }

        /// <summary>
        /// Shown only for a TOFD formation in the Analysis state, with the wedge delay calibrated
        /// and cursors shown. For example, in Analysis with cursors on but no calibration, the
        /// result is false.
        /// </summary>
        private bool ShouldHyperbolicCursorsBeVisible()
        {
            if (_group.InternalFormationSettings.IsFormationTofd() == false)
            {
                return false;
            }

            return _modelConfiguration.StateMachine.CurrentState == State.Analysis
                                        && _group.CalibrationStates.TofdWedgeDelayCalibrated.Value
                                        && _modelConfiguration.ShowCursors.Value;
        }
    }
}
