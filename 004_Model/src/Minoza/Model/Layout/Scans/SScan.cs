/*
 * Drives a sectorial (S-scan) view: it builds its configuration from a factory, creates a probe
 * display axis and a ScanIndex display axis with reference and measurement cursors, and sets up
 * the amplitude palette, legs, gates, weld overlay and a context cursor on those axes. Formed data
 * arrives through _pipelineAdapter: ConfigurePipeline registers the adapter's WriteData with the
 * business pipeline, and cycle handlers subscribe to the adapter. BindToConfiguration must run
 * before ConfigurePipeline, because ConfigurePipeline reads _group and _currentConfig.
 * UnbindConfiguration undoes the bind and uses _groupUltrasoundCorrectionType as its "is bound"
 * marker. _probeAxisType is set from the probe skew angle and decides which axes and cursors count
 * as in use; a skew change that flips it rebuilds the probe axes and every overlay attached to
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Display;
using Minoza.Model.Display.Colors;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using IAxis = Minoza.Model.Layout.Axes.IAxis;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Layout.Utils;
using Minoza.Model.Layout.Weld;
using Minoza.Model.Position;
using Minoza.Model.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// Adds formation-cycle subscription and configuration/pipeline binding to the surface scan
    /// base.
    /// </summary>
    internal sealed class SScan : SurfaceScanBase, IFormationScan, IConfigurableScan
    {
        /// <summary>
        /// Change triggers created during a bind; UnbindConfiguration disposes and clears them, so
        /// each bind registers a fresh set.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _configurationBoundObservers = new List<PropertyChangeActionTrigger>();
        /// <summary>
        /// Watches the A-scan window Start and Range of the first context;
        /// RegisterToAscanWindowEvents disposes and refills it whenever the contexts collection
        /// changes.
        /// </summary>
        private readonly DisposableComposite _contextAscanWindowObservers = new DisposableComposite();
        private readonly GatesOverlay _gatesOverlay = new GatesOverlay(true);
        private readonly LocalObservableList<TwoDimensionalCursor> _legs = new LocalObservableList<TwoDimensionalCursor>();
        private readonly SScanLegsUpdater _legsUpdater = new SScanLegsUpdater();
        private readonly WeldOverlayHelper _weldOverlayHelper = new WeldOverlayHelper(false);
        /// <summary>
        /// Holds the cursor position pairs from TryCreateCursorPositionPair, which
        /// UnbindConfiguration releases.
        /// </summary>
        private readonly DisposableComposite _configurationBoundDisposables = new DisposableComposite();
        /// <summary>
        /// Lives as long as the object and is disposed only in Dispose(true); it holds the two
        /// delegated read-only properties and every center line indicator.
        /// </summary>
        private readonly DisposableComposite _disposables = new DisposableComposite();

        #region Ultrasound Fields

        /// <summary>
        /// Backing value of AreEnabledGatesVisible; OnShowGatesChanged uses it to raise a change
        /// notification, because the public property only re-reads GetAreEnabledGatesVisible.
        /// </summary>
        private readonly ObservableValue<bool> _areEnabledGatesVisible;
        /// <summary>
        /// Backing value of AreLegsVisible, notified by OnShowLegsChanged in the same way.
        /// </summary>
        private readonly ObservableValue<bool> _areLegsVisible;
        /// <summary>
        /// Null until BindToConfiguration. RectificationTypeChoiceProperty, PaletteZoom, PalettePan
        /// and ScanDataCount dereference it, so they must not be read before binding.
        /// </summary>
        private ISectorialScanConfiguration _currentConfig;
        /// <summary>
        /// Spans the positioning provider's horizontal axis and is made with CreateAxis. Legs,
        /// gates and the context cursor use this axis.
        /// </summary>
        private IInternalDisplayAxis _probeAxisWithoutOffset;
        /// <summary>
        /// Spans the encoded probe axis and goes through CreateLinkAndAddAxis; the probe reference
        /// and measurement cursors and the weld overlay sit on this one.
        /// </summary>
        private IInternalDisplayAxis _probeAxisWithOffset;
        private EncodedProbeAxis _encodedProbeAxis;

        #endregion

        #region Business Fields

        private readonly FormationCycleBusinessPipelineAdapter _pipelineAdapter = new FormationCycleBusinessPipelineAdapter();
        /// <summary>
        /// Also the bound marker for UnbindConfiguration, and reset to null there;
        /// OnContextsCollectionChanged replaces it with the new formation's property.
        /// </summary>
        private IChoiceProperty<UltrasoundCorrectionType> _groupUltrasoundCorrectionType;
        private IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private IInternalGroup _group;
        private ContextsWrapper _contextsWrapper;
        /// <summary>
        /// IndexProbe or ScanProbe, depending on the skew angle; only InitializeProbeAxis sets it.
        /// </summary>
        private AxisType _probeAxisType;
        private TwoDimensionalCursor _contextCursor;
        /// <summary>
        /// Kept so that unbinding removes FormationChanged from the same instance it was added to.
        /// </summary>
        private IBeamFormationPositioningProvider _lastSubscribedFormationProvider;
        /// <summary>
        /// Set and cleared only by the DEBUG-only methods at the end of the class.
        /// </summary>
        private FormationCycleDataCheckHandler _dataCheckHandler = null;

        #endregion

        public IValueProperty<bool> AreEnabledGatesVisible { get; }

        public IObservableReadOnlyList<ITwoDimensionalCursor> Legs
        {
            get { return _legs; }
        }

        public IValueProperty<bool> AreLegsVisible { get; }

        public ITwoDimensionalCursor ContextCursor => _contextCursor;

        public IObservableReadOnlyList<ITwoDimensionalGate> Gates => _gatesOverlay.Gates;

        /// <summary>
        /// Like the palette properties below, this reads the target group of the current
        /// configuration and needs a completed bind.
        /// </summary>
        public IChoiceProperty<RectificationType> RectificationTypeChoiceProperty => _currentConfig.TargetGroup.AmplitudeSettings.RectificationType;
        public IWeldOverlay WeldOverlay => _weldOverlayHelper.WeldOverlay;
        public IValueProperty<bool> IsWeldOverlayVisible => _weldOverlayHelper.IsWeldOverlayVisible;
        public IValueProperty<bool> IsCenterLineVisible => _weldOverlayHelper.IsCenterLineVisible;

        public override IBoundedValue<double> PaletteZoom => _currentConfig.TargetGroup.Zooms.GetZoomPan(PaletteType.Amplitude).ZoomFactor;
        public override IBoundedValue<double> PalettePan => _currentConfig.TargetGroup.Zooms.GetZoomPan(PaletteType.Amplitude).PanFactor;

        /// <summary>
        /// Number of positions on the scan axis of the inspection's business data area.
        /// </summary>
        public override int ScanDataCount => _currentConfig
            .Inspection
            .InternalPatch
            .BusinessDataArea
            .ScanAxis.Count;

        /// <summary>
        /// Both delegated properties read through getters that return false while _currentConfig is
        /// null, so they report false before the first bind.
        /// </summary>
        public SScan(IDisplayAxisFactory displayAxisFactory, ICursorFactory cursorFactory, IZoomCommand zoomCommand)
            : base(displayAxisFactory, cursorFactory, zoomCommand, null)
        {
            AreLegsVisible = PropertiesUtils.CreateDelegatedReadOnlyValueProperty(GetAreLegsVisible, out _areLegsVisible).AddTo(_disposables);
            AreEnabledGatesVisible = PropertiesUtils.CreateDelegatedReadOnlyValueProperty(GetAreEnabledGatesVisible, out _areEnabledGatesVisible).AddTo(_disposables);
        }

        /// <summary>
        /// Handlers receive the cycles that the pipeline writes into the adapter.
        /// </summary>
        public void SubscribeCycleHandler(FormationCycleHandler cycleHandler)
        {
            _pipelineAdapter.SubscribeCycleHandler(cycleHandler);
        }

        public void UnsubscribeCycleHandler(FormationCycleHandler cycleHandler)
        {
            _pipelineAdapter.UnsubscribeCycleHandler(cycleHandler);
        }

        /// <summary>
        /// The order of steps matters. Palette registration precedes axis creation.
        /// InitializeAxisAndCursors creates _probeAxisWithoutOffset and the ScanIndex axis, which
        /// legs, gates, the context cursor and the weld overlay need. The palette axis must exist
        /// before MonitorPaletteAxisZoomChange looks it up. The base bind runs last.
        /// </summary>
        public void BindToConfiguration(IScanConfigurationFactory scanConfigurationFactory)
        {
            // With the debug switch set, nothing is bound and _groupUltrasoundCorrectionType stays
            // null, so UnbindConfiguration also returns at once.
            if (DebugOptions.DisableSScan)
            {
                return;
            }

            _currentConfig = CreateModelConfiguration<ISectorialScanConfiguration>(scanConfigurationFactory);
            // The target group is set first because TargetGroup.ID is used as the key when the
            // adapter is registered below.
            SetTargetGroup(_currentConfig.TargetGroup, _currentConfig.CurrentGroup);
            _group = _currentConfig.TargetGroup;
            _groupUltrasoundCorrectionType = _group.InternalFormationSettings.GetInternalUltrasoundFormation().AScanWindow.UltrasoundCorrectionType;
            _contextsWrapper = new ContextsWrapper(_group);
            _lastSubscribedFormationProvider = _currentConfig.AngleCorrectedBeamFormationPositioningProvider;

            // The adapter is registered under the target group ID; UnbindConfiguration removes it
            // with the same key before clearing the target group.
            _currentConfig.EmptyCyclePublisher.Add(TargetGroup.ID, _pipelineAdapter);

            RegisterPalette(PaletteType.Amplitude);
            UpdatePalette(PaletteType.Amplitude);
            InitializeAxisAndCursors();
            CreatePaletteAxis(PaletteType.Amplitude, _currentConfig.PalettesState);
            MonitorPaletteAxisZoomChange();

            // The reference axis of the ScanIndex display axis is the positioning provider's
            // vertical axis, which InitializeAxisAndCursors used to create it.
            var ultrasoundAxis = DisplayAxes.InternalDataAxes[AxisType.ScanIndex].InternalReferenceAxis;

            InitializeLegs(ultrasoundAxis);
            InitializePercentageMode();
            InitializeGatesOverlay(DisplayAxes.InternalDataAxes[AxisType.ScanIndex]);
            InitializeContextCursor(ultrasoundAxis);
            // Places the context cursor on the current context's first segment before any change
            // trigger is registered.
            SynchronizeContextCursorPosition();
            InitializeWeldOverlay(ultrasoundAxis);
            RegisterToModelEvents();
            // Applies the current ShowCursors and ShowCursorValues values directly; the triggers
            // registered just before handle later changes.
            UpdateCursorsVisibility(_currentConfig.ShowCursors.Value);
            UpdateCursorLabelsVisibility(_currentConfig.ShowCursorValues.Value);

            base.BindToConfiguration();
        }

        #region Unbindings

        /// <summary>
        /// Returns early when no bind reached this field's assignment, or when an earlier unbind
        /// already reset it to null near its end.
        /// </summary>
        public override void UnbindConfiguration()
        {
            if (_groupUltrasoundCorrectionType == null)
            {
                return;
            }

            base.UnbindConfiguration();

            // Must run before SetTargetGroup(null, null), because the removal key comes from
            // TargetGroup.
            if (_currentConfig != null && TargetGroup != null)
            {
                _currentConfig.EmptyCyclePublisher.Remove(TargetGroup.ID, _pipelineAdapter);
            }

            SetTargetGroup(null, null);

            _legsUpdater.UnbindFromConfiguration();

            // Unsuscribe in all cases (even if it took a bit too long, continuing the unbinding process won't harm)
            if (_lastSubscribedFormationProvider != null)
            {
                _lastSubscribedFormationProvider.FormationChanged -= HandlePositioningProviderFormationChanged;
                _lastSubscribedFormationProvider = null;
            }

            _probeAxisWithoutOffset?.Dispose();
            _probeAxisWithOffset?.Dispose();
            _encodedProbeAxis?.Dispose();
            _contextAscanWindowObservers?.Dispose();

            if (_contextsWrapper != null)
            {
                _contextsWrapper.Contexts.CollectionChanged -= OnContextsCollectionChanged;
            }

            // Disposing and clearing the list lets the next bind start with no stale triggers.
            _configurationBoundObservers.ForEach(observer => observer.Dispose());
            _configurationBoundObservers.Clear();
            _configurationBoundDisposables.Dispose();
            _gatesOverlay.UnbindConfiguration();
            _weldOverlayHelper.UnbindConfiguration();

            _contextsWrapper?.Dispose();
            // The segments are emptied before the cursor itself is disposed.
            _contextCursor?.SegmentsInternal.Clear();
            _contextCursor?.Dispose();
            _groupUltrasoundCorrectionType = null;
            _pipelineAdapter.ClearCache();
            // Axes, cursors and zoom links are removed last, after legs, gates and overlays that
            // reference them have been unbound.
            DisplayAxes.ClearAndDisposeElements();
            ClearAndDisposeCursors();
            Zoom.UnlinkAll();
        }

        #endregion

        #region ConfigurePipeline

        /// <summary>
        /// Sets angle-level position correction and the configured GPU destination on the group's
        /// formation configurator. It then registers the adapter's WriteData as the cycle data
        /// handler. The accessor returned by that registration goes back to the adapter, so writes
        /// and reads share one group data source.
        /// </summary>
        public void ConfigurePipeline(IBusinessPipelineConfigurator pipelineConfigurator)
        {
            if (DebugOptions.DisableSScan)
            {
                return;
            }

            if (pipelineConfigurator == null)
            {
                throw new ArgumentNullException(nameof(pipelineConfigurator));
            }

            _businessPipelineConfigurator = pipelineConfigurator;

            IAScanFormationConfigurator pipelineFormationConfigurationDevice = _businessPipelineConfigurator.AScanFormations[20u, _group.ID];
            pipelineFormationConfigurationDevice.SetPositionCorrectionLevel(Minoza.BusinessCore.UltrasoundPositionCorrectionLevel.Angle);
            pipelineFormationConfigurationDevice.SetGpuDestination(_currentConfig.GpuDestination);
            var groupDataAccessor = pipelineFormationConfigurationDevice.RegisterCycleDataHandler(_pipelineAdapter.WriteData);

            _pipelineAdapter.SetFormationGroupDataAccessor(groupDataAccessor);
        }

        public void ReleasePipelineConfiguration()
        {

        }

        #endregion

        #region IScan Implementation

        /// <summary>
        /// After a skew change flips _probeAxisType, the probe axis this reports as in use switches
        /// with it.
        /// </summary>
        public override bool IsUsing(AxisType type)
        {
            return type == AxisType.ScanIndex || type == _probeAxisType;
        }

        public override bool IsUsing(PaletteType type)
        {
            return type == PaletteType.Amplitude;
        }

        #endregion

        /// <summary>
        /// A cursor is visible only when cursors are shown and it sits on the current probe axis or
        /// on ScanIndex. For example, with showCursors true and _probeAxisType IndexProbe, a cursor
        /// whose reference axis is ScanProbe stays hidden.
        /// </summary>
        protected override void UpdateCursorsVisibility(bool showCursors)
        {
            foreach (IInternalCursor cursor in Cursors)
            {
                cursor.IsVisible.Value = showCursors && (cursor.ReferenceAxis.Type == _probeAxisType || cursor.ReferenceAxis.Type == AxisType.ScanIndex);
            }
        }

        /// <summary>
        /// Applies the same axis filter as UpdateCursorsVisibility, to labels.
        /// </summary>
        protected override void UpdateCursorLabelsVisibility(bool showCursorLabels)
        {
            foreach (IInternalCursor cursor in Cursors)
            {
                cursor.IsLabelVisible.Value = showCursorLabels && (cursor.ReferenceAxis.Type == _probeAxisType || cursor.ReferenceAxis.Type == AxisType.ScanIndex);
            }
        }

        /// <summary>
        /// Releases the object-lifetime disposables, the weld helper and the encoded probe axis
        /// before the base class disposes its own state.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
                _weldOverlayHelper?.Dispose();
                _encodedProbeAxis?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns false before binding, otherwise the configuration's ShowLegs value.
        /// </summary>
        private bool GetAreLegsVisible()
        {
            if (_currentConfig == null)
            {
                return false;
            }

            return _currentConfig.ShowLegs.Value;
        }

        /// <summary>
        /// Returns false before binding, otherwise the configuration's ShowGates value.
        /// </summary>
        private bool GetAreEnabledGatesVisible()
        {
            if (_currentConfig == null)
            {
                return false;
            }

            return _currentConfig.ShowGates.Value;
        }

        /// <summary>
        /// The weld overlay uses the probe axis with offset horizontally, while legs, gates and the
        /// context cursor use the probe axis without offset.
        /// </summary>
        private void InitializeWeldOverlay(IAxis ultrasoundAxis)
        {
            _weldOverlayHelper.BindToConfiguration(
                _probeAxisWithOffset.ReferenceAxis, ultrasoundAxis,
                _currentConfig.WeldSolid, _currentConfig.CustomWeldOverlay,
                _group, _currentConfig.ShowWeld, _currentConfig.ShowCenterLine, _currentConfig.ShowMultipleLegs, _currentConfig.Specimen);
        }

        /// <summary>
        /// Gates get the whole ScanIndex display axis, not only its reference axis.
        /// </summary>
        private void InitializeGatesOverlay(IInternalDisplayAxis ultrasoundAxis)
        {
            _gatesOverlay.BindToConfiguration(
                _contextsWrapper,
                _lastSubscribedFormationProvider,
                _group,
                _currentConfig.CurrentContext,
                _currentConfig.IsTCG,
                _probeAxisWithoutOffset,
                ultrasoundAxis);
        }

        private void InitializeContextCursor(IAxis ultrasoundAxis)
        {
            // HalfPath formation selects the half-path delay axis; any other formation type
            // selects the full-path one.
            AxisType ultrasoundDelayAxisType = _group.FormationSettings.Type.Value == FormationType.HalfPath
                ? AxisType.HalfPathUltrasoundDelay
                : AxisType.FullPathUltrasoundDelay;

            // The cursor is created once, with a single segment under key 0. Later calls, such as
            // after a skew change, only re-point its axes and keep the segment dictionary.
            if (_contextCursor == null)
            {
                _contextCursor = new TwoDimensionalCursor(_probeAxisWithoutOffset.ReferenceAxis, ultrasoundAxis, UltrasoundColors.DataCursorColor, CursorUsage.Context, ultrasoundDelayAxisType);
                _contextCursor.SegmentsInternal.Add(0, new TwoDimensionalSegment());
            }
            else
            {
                _contextCursor.UpdateAxis(_probeAxisWithoutOffset.ReferenceAxis, ultrasoundAxis, ultrasoundDelayAxisType);
            }
        }

        private void InitializeLegs(IAxis ultrasoundAxis)
        {
            // With part type or plate thickness missing, the legs list is emptied and the updater
            // is not bound.
            if (_currentConfig.PartType == null ||  _currentConfig.PlateThickness == null)
            {
                _legs.Clear();
                return;
            }

            // Uses the positioning provider of the group's own formation, not the one stored in
            // _currentConfig.
            var formationPositioningProvider = _group.InternalFormationSettings.GetInternalUltrasoundFormation().AngleCorrectedBeamFormationPositioningProvider;

            _legsUpdater.BindToConfiguration(_legs, _probeAxisWithoutOffset.ReferenceAxis, ultrasoundAxis, _currentConfig.Specimen, _currentConfig.ShowLegs, _currentConfig.ShowMultipleLegs, _currentConfig.CurrentGroup.Value.FormationSettings.Contexts, formationPositioningProvider, _currentConfig.CurrentGroup.Value.SourceProbeAssembly.Value.Pulser);
        }

        private void InitializePercentageMode()
        {
            // The adapter takes a float, so the configured double is narrowed.
            _pipelineAdapter.SetPercentageMode((float)_currentConfig.PercentageMode.Value);
        }

        private void MonitorPaletteAxisZoomChange()
        {
            IInternalDisplayAxis displayAxis;

            // Without an amplitude palette axis, no zoom triggers are added and the pipeline
            // limits are never updated from zoom.
            if (DisplayAxes.InternalPaletteAxes.TryGetValue(PaletteType.Amplitude, out displayAxis))
            {
                IInternalAxisZoom zoom = displayAxis.InternalZoom;

                // Start and end both feed one handler, which re-reads and sends the pair together.
                _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(zoom.ZoomStart, HandleAmplitudePaletteZoomChange));
                _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(zoom.ZoomEnd, HandleAmplitudePaletteZoomChange));
            }
        }

        private void RegisterToModelEvents()
        {
            _lastSubscribedFormationProvider.FormationChanged += HandlePositioningProviderFormationChanged;

            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentConfig.CurrentContext, HandleContextChange));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentConfig.PercentageMode, OnPercentageModeChanged));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentConfig.ShowCursors, UpdateCursorsVisibility));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentConfig.ShowCursorValues, UpdateCursorLabelsVisibility));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_group.SourceProbeAssembly.Value.Pulser.MechanicalSettings.SkewAngle, HandleProbeSkewAngleChange));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Units.Instance.CurrentUnitSystem, HandleCurrentUnitSystemChange));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_groupUltrasoundCorrectionType, HandleGroupUltrasoundCorrectionTypeChange));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_group.AmplitudeSettings.RectificationType, OnRectificationTypeChanged));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentConfig.ShowLegs, OnShowLegsChanged));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentConfig.ShowGates, OnShowGatesChanged));

            RegisterToAscanWindowEvents();
            HandleZoomingModeStatus(_currentConfig.ZoomingModeStatus);
            // A change in the contexts collection re-reads the correction type and re-targets the
            // A-scan window triggers.
            _contextsWrapper.Contexts.CollectionChanged += OnContextsCollectionChanged;
        }

        private void OnShowLegsChanged(bool showLegs)
        {
            _areLegsVisible.NotifyValuePropertyChanged();
        }

        private void OnShowGatesChanged(bool showGates)
        {
            _areEnabledGatesVisible.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// The rectification type is ignored; the change only resends the current palette zoom
        /// limits to the pipeline.
        /// </summary>
        private void OnRectificationTypeChanged(RectificationType _)
        {
            UpdatePipelineZoomedLimits();
        }

        /// <summary>
        /// Uses the target group ID when UseCurrentGroup is set, otherwise the GroupId value.
        /// </summary>
        private uint GetGroupId()
        {
            return UseCurrentGroup ? _currentConfig.TargetGroup.ID : GroupId.Value;
        }

        private void RegisterToAscanWindowEvents()
        {
            // Disposing first drops the triggers on the previous first context, so only the
            // current Contexts[0] window is watched; the collection must hold at least one
            // context.
            _contextAscanWindowObservers.Dispose();
            _contextAscanWindowObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_contextsWrapper.Contexts[0].AscanWindowReader.Start, HandleAScanStartRangeChange));
            _contextAscanWindowObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_contextsWrapper.Contexts[0].AscanWindowReader.Range, HandleAScanStartRangeChange));
        }

        private void SynchronizeContextCursorPosition()
        {
            // Takes the first segment of the current context's positions and copies its Start and
            // End into a new segment. Swap then replaces the cursor's whole dictionary with that
            // single key 0 entry.
            TwoDimensionalSegment segment = _group.InternalFormationSettings.GetInternalUltrasoundFormation().AngleCorrectedBeamFormationPositioningProvider.GetContextPositions((int)_currentConfig.CurrentContext.Value.ID)[0];

            _contextCursor.SegmentsInternal.Swap(new Dictionary<int, TwoDimensionalSegment>
                {
                    {
                        0,
                        new TwoDimensionalSegment
                        {
                            Start = segment.Start, End = segment.End
                        }
                    },
                });
        }

        private void UpdateUltrasoundRuler()
        {
            foreach (var element in DisplayAxes.DataAxes[AxisType.ScanIndex].Elements)
            {
                if (element.HasRuler)
                {
                    // The ruler colour follows the group's correction type, and ticks show only
                    // for Skip.
                    element.Ruler.Color.Value = ColorUtils.GetUltrasoundAxisColor(_groupUltrasoundCorrectionType.Value).Color;
                    element.Ruler.ShowTicks.Value = _groupUltrasoundCorrectionType.Value == UltrasoundCorrectionType.Skip;
                }
            }
        }

        #region Command Reactions

        private void HandleGroupUltrasoundCorrectionTypeChange(UltrasoundCorrectionType correctionType)
        {
            UpdateUltrasoundRuler();
        }

        private void HandleContextChange(IContext context)
        {
            SynchronizeContextCursorPosition();
        }

        private void HandleAScanStartRangeChange(double aScanStartOrRange)
        {
            SynchronizeContextCursorPosition();
        }

        private void OnPercentageModeChanged(double percentageMode)
        {
            _pipelineAdapter.SetPercentageMode((float)percentageMode);
        }

        private AxisType GetActiveProbeAxisType()
        {
            return SkewUtils.IsIndexAligned(_group.SourceProbeAssembly.Value.Pulser.MechanicalSettings.SkewAngle.Value)
                ? AxisType.IndexProbe
                : AxisType.ScanProbe;
        }

        private AxisType GetActiveProbeAxisTypeForCursors()
        {
            return SkewUtils.IsIndexAligned(_group.SourceProbeAssembly.Value.Pulser.MechanicalSettings.SkewAngle.Value)
                ? AxisType.IndexSurfaceDelay
                : AxisType.ScanSurfaceDelay;
        }

        private void OnContextsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A null formation leaves the stored correction type, the cursor and the window
            // triggers unchanged.
            IUltrasoundFormation ultrasoundFormation = _group.FormationSettings.UltrasoundFormation.Value;

            if (ultrasoundFormation != null)
            {
                _groupUltrasoundCorrectionType = ultrasoundFormation.AScanWindow.UltrasoundCorrectionType;
                SynchronizeContextCursorPosition();
                RegisterToAscanWindowEvents();
            }
        }

        private void HandleProbeSkewAngleChange(double probeSkewAngle)
        {
            // Check if the AxisType has changed because of the value of the skewAngle sent by the model
            if (GetActiveProbeAxisType() == _probeAxisType)
            {
                return;
            }

            // The old probe axis and its cursors are removed and a new one is built. Legs, gates,
            // the context cursor and the weld overlay are then unbound and rebound, because they
            // hold the replaced probe axis. For example, a skew that becomes index-aligned
            // switches _probeAxisType from ScanProbe to IndexProbe.
            UnLinkAndRemoveAxisThenRemoveCursors(_probeAxisType);
            InitializeProbeAxis();

            var ultrasoundAxis = DisplayAxes.InternalDataAxes[AxisType.ScanIndex].InternalReferenceAxis;

            _legsUpdater.UnbindFromConfiguration();
            InitializeLegs(ultrasoundAxis);
            _gatesOverlay.UnbindConfiguration();
            InitializeGatesOverlay(DisplayAxes.InternalDataAxes[AxisType.ScanIndex]);
            InitializeContextCursor(ultrasoundAxis);
            SynchronizeContextCursorPosition();
            _weldOverlayHelper.UnbindConfiguration();
            InitializeWeldOverlay(ultrasoundAxis);
        }

        private void InitializeProbeAxis()
        {
            // The axis type is decided before either axis is created, because both axes and their
            // cursors use it.
            _probeAxisType = GetActiveProbeAxisType();
            var groupId = GetGroupId();
            IAxis probeReferenceAxis = _currentConfig.AngleCorrectedBeamFormationPositioningProvider.HorizontalAxis;

            _probeAxisWithoutOffset?.Dispose();
            _probeAxisWithoutOffset =
                CreateAxis(_probeAxisType, groupId, probeReferenceAxis.Start, probeReferenceAxis.Range);


            _probeAxisWithOffset?.Dispose();
            _encodedProbeAxis?.Dispose();
            // The encoded axis is built from the business provider's surface axis, the probe's
            // index offset, the inspection and the formation type; its Start and Range bound the
            // offset axis below.
            _encodedProbeAxis = new EncodedProbeAxis(_currentConfig.BusinessAngleCorrectedBeamFormationPositioningProvider.SurfaceAxis,
                _currentConfig.TargetGroup.InternalProbeAssembly.InternalMechanicalSettings.ProbePositioning.IndexOffset, _currentConfig.Inspection, _currentConfig.TargetGroup.FormationSettings.Type.Value);

            _probeAxisWithOffset = CreateLinkAndAddAxis(_probeAxisType, groupId, _encodedProbeAxis.Start, _encodedProbeAxis.Range);

            // Cursors on the probe axis take the surface-delay type that matches the skew, in the
            // same way the axis type does.
            AxisType probeReferenceAxisType = GetActiveProbeAxisTypeForCursors();
            IPositionPairWithDelta positionPairWithDelta;

            if (_currentConfig.TryCreateCursorPositionPair(probeReferenceAxisType, out positionPairWithDelta))
            {
                _configurationBoundDisposables.Add(positionPairWithDelta);
                CreateAndAddCursor(_probeAxisWithOffset, CursorUsage.Reference, positionPairWithDelta.Reference);
                CreateAndAddCursor(_probeAxisWithOffset, CursorUsage.Measurement, positionPairWithDelta.Measure);
            }

            InitializeCenterLineIndicator();
        }
        #endregion

        private void HandleAmplitudePaletteZoomChange(double unused)
        {
            UpdatePipelineZoomedLimits();
        }

        /// <summary>
        /// Returns without action while no amplitude palette axis exists.
        /// </summary>
        private void UpdatePipelineZoomedLimits()
        {
            IInternalDisplayAxis displayAxis;

            if (!DisplayAxes.InternalPaletteAxes.TryGetValue(PaletteType.Amplitude, out displayAxis))
            {
                return;
            }

            UpdatePipelineZoomedLimits(displayAxis);
        }

        private void UpdatePipelineZoomedLimits(IInternalDisplayAxis displayAxis)
        {
            IInternalAxisZoom zoom = displayAxis.InternalZoom;

            // Sends the palette zoom window to the pipeline as the amplitude limits it uses when
            // forming data.
            _pipelineAdapter.SetAmplitudePaletteProperties(zoom.ZoomStart.Value, zoom.ZoomEnd.Value);
        }

        private void HandlePositioningProviderFormationChanged(object sender, EventArgs e)
        {
            SynchronizeContextCursorPosition();
        }

        private void HandleCurrentUnitSystemChange(UnitSystem unitSystem)
        {
            // Force update of values shown in popups
            SynchronizeContextCursorPosition();
        }

        /// <summary>
        /// The probe axis comes first, then the ScanIndex axis spanning the positioning provider's
        /// vertical axis, each with a reference and measurement cursor pair when the configuration
        /// supplies one.
        /// </summary>
        private void InitializeAxisAndCursors()
        {
            InitializeProbeAxis();

            uint groupId = GetGroupId();
            IAxis indexAxis = _lastSubscribedFormationProvider.VerticalAxis;
            IInternalDisplayAxis displayAxisIndex = CreateLinkAndAddAxis(AxisType.ScanIndex, groupId, indexAxis.Start, indexAxis.Range);
            IPositionPairWithDelta positionPairWithDelta;

            if (_currentConfig.TryCreateCursorPositionPair(AxisType.ScanIndex, out positionPairWithDelta))
            {
                _configurationBoundDisposables.Add(positionPairWithDelta);
                CreateAndAddCursor(displayAxisIndex, CursorUsage.Reference, positionPairWithDelta.Reference);
                CreateAndAddCursor(displayAxisIndex, CursorUsage.Measurement, positionPairWithDelta.Measure);
            }

            // Copies the configured zooming mode status into the zoom.
            Zoom.IsZoomingModeEnabled.Value = _currentConfig.ZoomingModeStatus.Value;

            // Sets the ruler once here; later correction-type changes update it through
            // HandleGroupUltrasoundCorrectionTypeChange.
            UpdateUltrasoundRuler();
        }

        private void InitializeCenterLineIndicator()
        {
            // The center line marks position 0 on the probe axis and is left out for axial scans
            // on pipes. Indicators go to _disposables, so each probe axis rebuild adds one that
            // stays until Dispose.
            if (!IsOnPipeAxial())
            {
                IInternalDisplayAxis displayAxisProbe = DisplayAxes.InternalDataAxes[_probeAxisType];
                var centerLineIndicator = new AxisIndicator(UltrasoundColors.CenterLineColor);

                _disposables.Add(centerLineIndicator);
                centerLineIndicator.Position.Value = 0.0;
                displayAxisProbe.InternalElements.AddIndicator(centerLineIndicator);
            }
        }

        private bool IsOnPipeAxial()
        {
            // A null specimen yields false, because the null-conditional comparison with Pipe
            // fails.
            return _currentConfig.Specimen?.PartType.Value == PartType.Pipe && _currentConfig.Specimen.Pipe.ScanOrientation.Value == ScanOrientation.Axial;
        }

        /// <summary>
        /// Compiled in only for DEBUG builds. It pushes each formation cycle to a check handler
        /// built on the ScanIndex reference axis.
        /// </summary>
        [Conditional("DEBUG")]
        private void AddDataCheckHandler()
        {
            IAxis axis = DisplayAxes.DataAxes[AxisType.ScanIndex].ReferenceAxis;
            _dataCheckHandler = new FormationCycleDataCheckHandler(axis);
            _pipelineAdapter.SubscribeCycleHandler(_dataCheckHandler.Push);
        }

        [Conditional("DEBUG")]
        private void RemoveDataCheckHandler()
        {
            // Removes the handler only if AddDataCheckHandler created one, then disposes it and
            // clears the field.
            if (_dataCheckHandler != null)
            {
                _pipelineAdapter.UnsubscribeCycleHandler(_dataCheckHandler.Push);
                _dataCheckHandler.Dispose();
                _dataCheckHandler = null;
            }
        }
    }
}
