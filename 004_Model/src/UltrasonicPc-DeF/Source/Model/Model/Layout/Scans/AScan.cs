/*
 * Drives an A-scan display: a horizontal ultrasound axis, a vertical amplitude axis, cursors,
 * gates, legs, gain reference overlays, a grid and one sizing curve, all bound to the
 * configuration of one target group. The constructor sets up the pipeline adapter and the
 * delegated visibility properties. BindToConfiguration must run before ConfigurePipeline, since
 * both read _modelConfiguration and the display axes it creates. Model change handlers then
 * rebuild the ultrasound axis, restart gate observation or refresh curves. UnbindConfiguration
 * disposes the observers before clearing _modelConfiguration, because every handler and several
 * getters dereference it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Math;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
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
using Minoza.Model.Position;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Property;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration;
using Minoza.Model.UltrasoundTechnology.Calibration.Tofd;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.Sizing;
using Minoza.Model.UltrasoundTechnology.Sizing.Converters;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using Minoza.Model.UltrasoundTechnology.Zoom;
using RectificationType = Minoza.Model.UltrasoundTechnology.RectificationType;
using InspectionTechnique = Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique;
using UltrasoundCorrectionType = Minoza.Model.UltrasoundTechnology.UltrasoundCorrectionType;
using IContext = Minoza.Model.UltrasoundTechnology.IContext;
using UltrasoundPositionCorrectionType = Minoza.Model.UltrasoundTechnology.UltrasoundPositionCorrectionType;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    ///     The ultrasound physical display of an A-scan
    /// </summary>
    internal sealed class AScan : PolylineScanBase, IAscan, IConfigurableScan
    {
        /// <summary>
        /// These helpers are created once per instance and reused across bind and unbind cycles;
        /// the two updaters are bound during initialization and unbound in UnbindConfiguration.
        /// </summary>
        private readonly AScanLegsUpdater _legsUpdater = new AScanLegsUpdater();
        private readonly GainReferenceOverlaysUpdater _gainReferenceOverlaysUpdater = new GainReferenceOverlaysUpdater();
        /// <summary>
        /// Receives A-scan cycle data through WriteData, which ConfigurePipeline registers with the
        /// pipeline, and is also the subscriber added to EmptyCyclePublisher for the target group's
        /// ID.
        /// </summary>
        private readonly AScanCycleBusinessPipelineAdapter _aScanCycleBusinessPipelineAdapter;
        private readonly SizingCurveDecorator _sizingCurveDecorator = new SizingCurveDecorator();
        /// <summary>
        /// Observers that live for one binding; UnbindConfiguration disposes and clears them, and
        /// the envelope observer added in ConfigurePipeline lands here too.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _configurationBoundObservers = new List<PropertyChangeActionTrigger>();
        /// <summary>
        /// Observers on the current group's properties; BindToCurrentGroupEvents disposes and
        /// replaces them whenever the current group changes, so only one group's properties ever
        /// trigger handlers.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _currentGroupBoundObservers = new List<PropertyChangeActionTrigger>();
        /// <summary>
        /// Kept so that a rebuild of the ultrasound axis can remove and dispose the indicators
        /// bound to the old axis before new ones are created.
        /// </summary>
        private readonly List<PositionIndicator> _echoPositionIndicators = new List<PositionIndicator>();

        /// <summary>
        /// Created on the first TCG initialization; later context changes only swap its source, so
        /// the TcgCurve keeps watching the same property object.
        /// </summary>
        private SwappableValueProperty<ISignalCorrectionByPositionCurve> _timeCorrectedGainCurveModel;

        private TcgCurve _tcgCurve;
        private DacCurve _dacCurve;
        private DgsCurve _dgsCurve;
        private IAScanConfiguration _modelConfiguration;
        private IBusinessPipelineConfigurator _businessPipelineConfigurator;
        /// <summary>
        /// Created on the first bind and kept afterwards; later binds only restart observation on
        /// the new context and axes.
        /// </summary>
        private SelfUpdatingAScanGateCollection _gates;

        private readonly ValueProperty<bool> _isTimeCorrectedGainCurveVisible;
        private readonly LocalObservableList<Leg> _legs;
        private readonly LocalObservableList<GainReferenceOverlay> _gainReferenceOverlays;
        private readonly ICursorFactory _cursorFactory;
        /// <summary>
        /// These three values are the notifier halves of the delegated read-only properties built
        /// in the constructor; calling NotifyValuePropertyChanged makes listeners re-read the
        /// delegate's result.
        /// </summary>
        private readonly ObservableValue<bool> _areEnabledGatesVisible;
        private readonly ObservableValue<bool> _areLegsVisible;
        private readonly ObservableValue<bool> _areGainReferenceOverlaysVisible;

        /// <summary>
        /// Holds the cursor position pairs created during binding and is disposed at unbind, while
        /// _disposables holds objects that last until Dispose.
        /// </summary>
        private readonly DisposableComposite _configurationBoundDisposables = new DisposableComposite();
        private readonly DisposableComposite _disposables = new DisposableComposite();

        private bool _isProjected;

        /// <summary>
        /// Both axes are replaced whenever they are recreated, so every consumer reads these fields
        /// at the time of use instead of caching them.
        /// </summary>
        private IInternalDisplayAxis _ultrasoundDisplayAxis;
        private IInternalDisplayAxis _amplitudeDisplayAxis;

        public AScan(bool projected, IDisplayAxisFactory displayAxisFactory, ICursorFactory cursorFactory, IZoomCommand zoomCommand)
            : base(displayAxisFactory, cursorFactory, zoomCommand, null)
        {
            _cursorFactory = cursorFactory;
            // The adapter does not exist yet at this point, which is why the Projected setter
            // checks it for null; _modelConfiguration is also still null, so the axis update
            // inside the setter returns early.
            Projected = projected;

            _aScanCycleBusinessPipelineAdapter = new AScanCycleBusinessPipelineAdapter { IsProjected = projected };

            _legs = new LocalObservableList<Leg>(null);
            _gainReferenceOverlays = new LocalObservableList<GainReferenceOverlay>(null);
            _isTimeCorrectedGainCurveVisible = PropertiesUtils.CreateValueProperty(false);

            // Each delegated property computes its value by calling the given getter; the local
            // property is exposed publicly and disposed with _disposables, and the out value is
            // kept to raise change notifications.
            ValueProperty<bool> localAreLegsVisible = PropertiesUtils.CreateDelegatedReadOnlyValueProperty(GetAreLegsVisible, out _areLegsVisible);
            _disposables.Add(localAreLegsVisible);
            AreLegsVisible = localAreLegsVisible;

            ValueProperty<bool> localAreEnabledGatesVisible = PropertiesUtils.CreateDelegatedReadOnlyValueProperty(GetAreEnabledGatesVisible, out _areEnabledGatesVisible);
            _disposables.Add(localAreEnabledGatesVisible);
            AreEnabledGatesVisible = localAreEnabledGatesVisible;

            ValueProperty<bool> localAreGainReferenceOverlaysVisible = PropertiesUtils.CreateDelegatedReadOnlyValueProperty(GetAreGainReferenceOverlaysVisible, out _areGainReferenceOverlaysVisible);
            _disposables.Add(localAreGainReferenceOverlaysVisible);
            AreGainReferenceOverlaysVisible = localAreGainReferenceOverlaysVisible;

            Grid = new Grid();
        }

        /// <summary>
        /// Stays null until the first BindToConfiguration creates the gate collection.
        /// </summary>
        public ILayoutGateCollection<GateID> LayoutGateCollection
        {
            get { return _gates; }
        }

        public IValueProperty<bool> AreEnabledGatesVisible { get; }

        public IValueProperty<bool> AreLegsVisible { get; }

        public IValueProperty<bool> AreGainReferenceOverlaysVisible { get; }

        public ISizingCurve SizingCurve
        {
            get { return _sizingCurveDecorator; }
        }

        public IObservableReadOnlyList<ILineIndicator> Legs
        {
            get { return _legs; }
        }

        public IObservableReadOnlyList<ILineIndicator> GainReferenceOverlays
        {
            get { return _gainReferenceOverlays; }
        }

        public IValueProperty<bool> IsTimeCorrectedGainCurveVisible
        {
            get { return _isTimeCorrectedGainCurveVisible; }
        }

        /// <summary>
        /// Reads the current group, while IsTofd and the palette zoom read the target group.
        /// </summary>
        private RectificationType RectificationTypeValue
        {
            get { return _modelConfiguration.CurrentGroup.Value.AmplitudeSettings.RectificationType.Value; }
        }

        /// <summary>
        /// A target group without a conventional formation is treated as not TOFD.
        /// </summary>
        private bool IsTofd
        {
            get
            {
                IConventionalFormation conventionalFormation = _modelConfiguration.TargetGroup.FormationSettings.Conventional.Value;
                if (conventionalFormation == null)
                {
                    return false;
                }

                return conventionalFormation.InspectionTechnique.Value == InspectionTechnique.TOFD;
            }
        }

        public IChoiceProperty<RectificationType> RectificationTypeChoiceProperty
        {
            get { return _modelConfiguration.CurrentGroup.Value.AmplitudeSettings.RectificationType; }
        }

        /// <summary>
        /// Both palette factors come from the target group's A_SCAN zoom pan, so they can only be
        /// read while a configuration is bound.
        /// </summary>
        public override IBoundedValue<double> PaletteZoom
        {
            get { return _modelConfiguration.TargetGroup.Zooms.GetZoomPan(PaletteType.A_SCAN).ZoomFactor; }
        }

        public override IBoundedValue<double> PalettePan
        {
            get { return _modelConfiguration.TargetGroup.Zooms.GetZoomPan(PaletteType.A_SCAN).PanFactor; }
        }

        public bool AllowEnvelope { get; set; }

        public bool ShowCurrentContext { get; set; }

        public Grid Grid { get; }

        IGrid IAscan.Grid => Grid;

        /// <summary>
        /// Changing the projection rebuilds the ultrasound axis because UseAScanWindowLimits picks
        /// different axis limits for an uncorrected group depending on this flag.
        /// </summary>
        public bool Projected
        {
            get { return _isProjected; }
            set
            {
                _isProjected = value;
                if (_aScanCycleBusinessPipelineAdapter != null)
                {
                    _aScanCycleBusinessPipelineAdapter.IsProjected = value;
                }
                UpdateUltrasoundAxis();
            }
        }

        public bool ShowPalette { get; set; }

        public bool ShowGainReferenceOverlay { get; set; }

        private IAxisZoom AmplitudeAxisZoom
        {
            get { return DisplayAxes.DataAxes[AxisType.AMPLITUDE].Zoom; }
        }

        //This value is specific to the A-Scan layout. It is not bound to the model as there is no model object for the A-Scan.
        public double AmplitudeAxisRange { get; set; }

        public void SubscribeCycleHandler(AscanCycleHandler cycleHandler)
        {
            _aScanCycleBusinessPipelineAdapter.SubscribeCycleHandler(cycleHandler);
        }

        public void UnsubscribeCycleHandler(AscanCycleHandler cycleHandler)
        {
            _aScanCycleBusinessPipelineAdapter.UnsubscribeCycleHandler(cycleHandler);
        }

        /// <summary>
        /// The order matters: the configuration and target group come first, then the axes and
        /// cursors, because gates, legs, overlays, the grid and the sizing curves all take the
        /// display axes created there; model events are registered last, once everything they
        /// update exists.
        /// </summary>
        public void BindToConfiguration(IScanConfigurationFactory scanConfigurationFactory)
        {
            _modelConfiguration = CreateModelConfiguration<IAScanConfiguration>(scanConfigurationFactory);
            SetPolylineScanConfiguration(_modelConfiguration);
            SetTargetGroup(_modelConfiguration.TargetGroup, _modelConfiguration.CurrentGroup);
            // Registers the adapter with the empty-cycle publisher under the target group's ID;
            // UnbindConfiguration removes it with the same ID.
            _modelConfiguration.EmptyCyclePublisher.Add(TargetGroup.ID, _aScanCycleBusinessPipelineAdapter);
            InitializeAxisAndCursors();
            InitializePaletteAxis();
            InitializeAmplitudeAxis();
            InitializeGates();
            InitializeLegs();
            InitializeGainReferenceOverlays();
            InitializePipelineAdapter();
            AddReferenceAmplitudeIndicators();
            InitializeGrid();
            InitializeSizingCurves();
            base.BindToConfiguration();
            RegisterToModelEvents();
        }

        /// <summary>
        /// The null check makes a second unbind, or an unbind before any bind, a no-op.
        /// </summary>
        public override void UnbindConfiguration()
        {
            if (_modelConfiguration == null)
            {
                return;
            }

            base.UnbindConfiguration();
            // Must run while _modelConfiguration and TargetGroup are still available, because the
            // removal key is the target group's ID.
            _modelConfiguration.EmptyCyclePublisher.Remove(TargetGroup.ID, _aScanCycleBusinessPipelineAdapter);
            _legsUpdater.UnbindFromConfiguration();
            _gainReferenceOverlaysUpdater.UnbindFromConfiguration();
            // The palette getters dereference _modelConfiguration, so the handlers are detached
            // before the field is cleared below.
            PaletteZoom.PropertyChanged -= OnPaletteEndValueChanged;
            PalettePan.PropertyChanged -= OnPaletteEndValueChanged;
            // Disposing the observers here stops change handlers that read _modelConfiguration
            // from running after it is set to null.
            _configurationBoundObservers.ForEach(observer => observer.Dispose());
            _configurationBoundObservers.Clear();
            _currentGroupBoundObservers.ForEach(observer => observer.Dispose());
            _currentGroupBoundObservers.Clear();
            _tcgCurve?.Dispose();
            _dacCurve?.Dispose();
            _dgsCurve?.Dispose();
            _sizingCurveDecorator?.Dispose();
            _gates?.StopObserving();
            _modelConfiguration = null;

            // After the configuration is released, the adapter cache, axes, cursors, zoom links
            // and cursor position pairs are cleared so that the next bind starts from empty
            // display state.
            _aScanCycleBusinessPipelineAdapter.ClearCache();
            DisplayAxes.ClearAndDisposeElements();
            ClearAndDisposeCursors();
            Zoom.UnlinkAll();
            _configurationBoundDisposables.Dispose();
        }

        /// <summary>
        /// Requires a prior BindToConfiguration because it reads the target group; a null
        /// configurator throws before any state is stored.
        /// </summary>
        public void ConfigurePipeline(IBusinessPipelineConfigurator pipelineConfigurator)
        {
            if (pipelineConfigurator == null)
            {
                throw new ArgumentNullException(nameof(pipelineConfigurator));
            }

            _businessPipelineConfigurator = pipelineConfigurator;
            IInternalGroup group = _modelConfiguration.TargetGroup;

            ISingleContextAScanConfigurator aScanConfigurator =
                _businessPipelineConfigurator.SingleContextAScan[PipelineFrequency.AScan, group.ID];
            // The A-scan data is requested at material correction level, matching the material
            // correction that gate synchronization uses below.
            aScanConfigurator.SetPositionCorrectionLevel(UltrasoundPositionCorrectionLevel.MATERIAL);

            ConfigurePipelineGateSynchronization(group);

            // The envelope is configured only when AllowEnvelope is set; its observer keeps the
            // pipeline in step with ShowEnvelope until unbind.
            if (AllowEnvelope)
            {
                aScanConfigurator.SetEnvelopeEnabled(_modelConfiguration.ShowEnvelope.Value);
                _configurationBoundObservers.Add(
                    PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.ShowEnvelope,
                        OnShowEnvelopeChanged));
            }

            // The pipeline calls the adapter's WriteData for each cycle, and the returned accessor
            // lets the adapter locate the A-scan samples in that data.
            IGroupDataAccessor aScanSamplesDataIndexAccessor = aScanConfigurator.RegisterCycleDataHandler(_aScanCycleBusinessPipelineAdapter.WriteData);
            _aScanCycleBusinessPipelineAdapter.SetAScanSamplesDataIndexAccessor(aScanSamplesDataIndexAccessor);
        }

        public void ReleasePipelineConfiguration()
        {
        }

        /// <summary>
        /// This scan only draws against the amplitude and ultrasound axis types.
        /// </summary>
        public override bool IsUsing(AxisType type)
        {
            return type == AxisType.AMPLITUDE || type == AxisType.ULTRASOUND;
        }

        /// <summary>
        /// Detaches the gate event and disposes the instance-lifetime properties;
        /// configuration-bound state is released by UnbindConfiguration, not here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_gates != null)
                {
                    _gates.SynchronizationTypeChanged -= OnGateSynchronizationTypeChanged;
                }
                _isTimeCorrectedGainCurveVisible?.Dispose();
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns quietly when no pipeline has been configured yet, because the null-conditional
        /// makes the gate configurator null in that case.
        /// </summary>
        private void ConfigurePipelineGateSynchronization(IInternalGroup group)
        {
            IGateWindowConfigurator gatesConfigurator = _businessPipelineConfigurator?.GateWindows[PipelineFrequency.AScan, group.ID];
            if (gatesConfigurator == null)
            {
                return;
            }

            gatesConfigurator.SetUltrasoundCorrectionType(UltrasoundPositionCorrectionType.MATERIAL);

            // Only gates with a synchronization type other than None are passed on; for example,
            // gates 1, 2 and 3 with gate 2 set to None give the list [1, 3].
            List<ushort> gatesLongitudinalSynchronized = group.InternalGates.Where(gate => gate.SynchronizationType.Value != GateSynchronizationType.None)
                .Select(gate => (ushort)gate.ID).ToList();

            gatesConfigurator.SwapGateIds(gatesLongitudinalSynchronized);
        }

        /// <summary>
        /// Legs are hidden for TOFD even when ShowLegs is on.
        /// </summary>
        private bool GetAreLegsVisible()
        {
            return _modelConfiguration.ShowLegs.Value && !IsTofd;
        }

        private bool GetAreEnabledGatesVisible()
        {
            return _modelConfiguration.ShowGates.Value;
        }

        /// <summary>
        /// Overlays are hidden when TCG or DGS is calibrated, or when DAC is calibrated on a
        /// non-TOFD group whose curve family is not conical; otherwise they follow the reference
        /// gain switch. For example, a DAC-calibrated pulse-echo group with a conical family and no
        /// TCG or DGS calibration shows the overlays only if reference gain is activated.
        /// </summary>
        private bool GetAreGainReferenceOverlaysVisible()
        {
            IGroup group = _modelConfiguration.CurrentGroup.Value;

            // When the conventional formation or its value is null, the comparison yields true, so
            // the group counts as not TOFD.
            bool isDaCActivatedCurveFamilyConicalAndSizingCalibrated = (group.CalibrationStates.TimeCorrectedGainCalibrated.Value
                                                                       || group.CalibrationStates.DistanceAttenuationCorrectionCalibrated.Value)
                                                                       && (group.FormationSettings.Conventional?.Value?.InspectionTechnique.Value != InspectionTechnique.TOFD);

            if ((group.Sizing.Compliance.CurveFamily.Value != CurveFamilyType.CONICAL
                 && isDaCActivatedCurveFamilyConicalAndSizingCalibrated)
                || group.CalibrationStates.TimeCorrectedGainCalibrated.Value ||
                group.CalibrationStates.DistanceGainSizingCalibrated.Value)
            {
                return false;
            }

            return _modelConfiguration.CurrentGroup.Value.AmplitudeSettings.IsReferenceGainActivated.Value;
        }

        /// <summary>
        /// The ultrasound axis is built first; the amplitude axis, its rulers and its cursors
        /// follow, and the palette axis is created only when ShowPalette was set before binding.
        /// </summary>
        private void InitializeAxisAndCursors()
        {
            IZooms groupZooms = _modelConfiguration.TargetGroup.Zooms;

            InitializeUltrasoundAxis();

            _amplitudeDisplayAxis = CreateAxis(AxisType.AMPLITUDE, groupZooms);
            UpdateAmplitudeRulers();
            IPositionPairWithDelta positionPairForAmplitude;
            // Cursors exist only when the configuration can supply a position pair for the axis;
            // the pair is disposed at unbind with the other configuration-bound disposables.
            if (_modelConfiguration.TryCreateCursorPositionPair(AxisType.AMPLITUDE, out positionPairForAmplitude))
            {
                _configurationBoundDisposables.Add(positionPairForAmplitude);
                CreateAndBindAmplitudeCursor(CursorUsage.Reference, positionPairForAmplitude.Reference);
                CreateAndBindAmplitudeCursor(CursorUsage.Measure, positionPairForAmplitude.Measure);
            }
            Zoom.IsZoomingModeEnabled.Value = _modelConfiguration.ZoomingModeStatus.Value;

            if (ShowPalette)
            {
                CreatePaletteAxis(PaletteType.A_SCAN, _modelConfiguration.PalettesState, groupZooms);
            }
        }

        /// <summary>
        /// For an unrectified signal the ruler starts at -100 with a range of 200, covering -100 to
        /// 100; otherwise it covers 0 to AmplitudeAxisRange, for example 0 to 100 when the range is
        /// 100.
        /// </summary>
        private void UpdateAmplitudeRulers()
        {
            double startAmplitude = 0;
            double rangeAmplitude = AmplitudeAxisRange;

            if (_modelConfiguration.CurrentGroup.Value.AmplitudeSettings.RectificationType.Value == RectificationType.NONE)
            {
                startAmplitude = -100;
                rangeAmplitude = 200;
            }

            // Axis elements without a ruler are skipped.
            foreach (IRuler axisRuler in _amplitudeDisplayAxis.InternalElements.Select(e => e.Ruler))
            {
                if (axisRuler != null)
                {
                    axisRuler.Start.Value = startAmplitude;
                    axisRuler.Range.Value = rangeAmplitude;
                }
            }
        }

        private void InitializePaletteAxis()
        {
            UpdatePaletteType();
        }

        private void InitializeAmplitudeAxis()
        {
            UpdateAmplitudeAxis();
        }

        private void InitializeGates()
        {
            // The first bind creates the collection and subscribes to synchronization changes
            // once; later binds reuse it and only restart observation, which avoids subscribing
            // twice.
            if (_gates == null)
            {
                _gates = new SelfUpdatingAScanGateCollection(_modelConfiguration.CurrentGroup, _modelConfiguration.CurrentContext, _ultrasoundDisplayAxis, _amplitudeDisplayAxis);
                _gates.SynchronizationTypeChanged += OnGateSynchronizationTypeChanged;
                return;
            }
            _gates.StartObserving(_modelConfiguration.CurrentContext, _ultrasoundDisplayAxis, _amplitudeDisplayAxis);
        }

        /// <summary>
        /// Gates observe specific display axes, so after an axis is recreated they are stopped and
        /// restarted on the current axes and context.
        /// </summary>
        private void UpdateGatesObservers()
        {
            if (_gates != null)
            {
                _gates.StopObserving();
                _gates.StartObserving(_modelConfiguration.CurrentContext, _ultrasoundDisplayAxis, _amplitudeDisplayAxis);
            }
        }

        /// <summary>
        /// A synchronization change updates the gate IDs sent to the pipeline and recomputes the
        /// DAC and TCG curve points.
        /// </summary>
        private void OnGateSynchronizationTypeChanged(object sender, EventArgs e)
        {
            ConfigurePipelineGateSynchronization(_modelConfiguration.TargetGroup);
            _dacCurve?.UpdatePoints();
            _tcgCurve?.UpdatePoints();
        }

        /// <summary>
        /// Without a part type or plate thickness, the legs are cleared and the updater is left
        /// unbound.
        /// </summary>
        private void InitializeLegs()
        {
            if (_modelConfiguration.PartType == null || _modelConfiguration.PlateThickness == null)
            {
                _legs.Clear();
                return;
            }

            _legsUpdater.BindToConfiguration(_legs, _ultrasoundDisplayAxis.ReferenceAxis, Orientation.VERTICAL,
                _modelConfiguration.Specimen, _modelConfiguration.ShowLegs, _modelConfiguration.ShowMultipleLegs, _modelConfiguration.CurrentContext);
        }

        /// <summary>
        /// Overlays are bound only when ShowGainReferenceOverlay was set before binding.
        /// </summary>
        private void InitializeGainReferenceOverlays()
        {
            if (!ShowGainReferenceOverlay)
            {
                return;
            }

            _gainReferenceOverlaysUpdater.BindToConfiguration(
                _gainReferenceOverlays, _amplitudeDisplayAxis.ReferenceAxis, Orientation.HORIZONTAL,
                _modelConfiguration.TargetGroup.AmplitudeSettings);
        }

        /// <summary>
        /// Sends the adapter the current percentage mode, the total velocity of the current wave
        /// type, the metric beam formation limits with the correction type, the gate source and the
        /// source synchronization flag.
        /// </summary>
        private void InitializePipelineAdapter()
        {
            _aScanCycleBusinessPipelineAdapter.SetPercentageMode((float) _modelConfiguration.PercentageMode.Value);
            IWaveTypeVelocity totalWaveTypeVelocity = _modelConfiguration.CurrentGroup.Value.Velocity.WaveTypeVelocities[_modelConfiguration.CurrentGroup.Value.Velocity.WaveType.Value];
            _aScanCycleBusinessPipelineAdapter.SetVelocity(totalWaveTypeVelocity.TotalVelocity);

            var axis = _modelConfiguration.AngleCorrectedBeamFormationPositioningProvider.VerticalAxisInMetricUnit;

            _aScanCycleBusinessPipelineAdapter.SetFormationLimits(axis.Start, axis.Range,
                _modelConfiguration.GroupUltrasoundCorrectionType);
            _aScanCycleBusinessPipelineAdapter.SetGateConfigurationSource(_gates);
            // The flag is true only when the A-scan window is set to SourceSynchronization.
            _aScanCycleBusinessPipelineAdapter.SetSourceSynchronizationOnI(_modelConfiguration.CurrentGroup.Value.FormationSettings.UltrasoundFormation.Value.AScanWindow.SourceSynchronization.Value == AScanSynchronizationType.SourceSynchronization);
        }

        private void InitializeGrid()
        {
            Grid grid = Grid;
            if (grid == null)
            {
                return;
            }

            IAxis horizontalAxis = _ultrasoundDisplayAxis.ReferenceAxis;
            // Grid lines follow the axis limits: the ultrasound axis runs horizontally and the
            // amplitude axis vertically, with fine inner lines and dashed boundaries.
            grid.HorizontalAxisDefinition = new AxisGridDefinition
            {
                AxisReference = horizontalAxis,
                Start = horizontalAxis.Start,
                End = horizontalAxis.End,
                LineStyle = LineStyle.FINE,
                BoundaryLineStyle = LineStyle.DASH
            };

            IAxis verticalAxis = _amplitudeDisplayAxis.ReferenceAxis;
            grid.VerticalAxisDefinition = new AxisGridDefinition
            {
                AxisReference = verticalAxis,
                Start = verticalAxis.Start,
                End = verticalAxis.End,
                LineStyle = LineStyle.FINE,
                BoundaryLineStyle = LineStyle.DASH
            };

            // Visibility, color and the cell counts per axis stay bound to the configuration, so
            // the grid updates without further calls from this class.
            grid.BindVisibility(_modelConfiguration.ShowGrid);
            grid.BindColor(_modelConfiguration.GridColor);
            grid.BindHorizontalCellQuantity(_modelConfiguration.UltrasoundCellQuantity);
            grid.BindVerticalCellQuantity(_modelConfiguration.AmplitudeCellQuantity);
        }

        /// <summary>
        /// Only one sizing curve is wired into the decorator, chosen by the target group's sizing
        /// type; any other sizing type sets no curve.
        /// </summary>
        private void InitializeSizingCurves()
        {
            SizingType sizingType = _modelConfiguration.TargetGroup.Sizing.SizingType.Value;

            if (sizingType == SizingType.TCG)
            {
                InitializeTcg();
                _sizingCurveDecorator.SetSizingCurve(_tcgCurve);
                return;
            }

            if (sizingType == SizingType.DAC)
            {
                InitializeDac();
                _sizingCurveDecorator.SetSizingCurve(_dacCurve);
                return;
            }

            if (sizingType == SizingType.DGS)
            {
                InitializeDgs();
                _sizingCurveDecorator.SetSizingCurve(_dgsCurve);
            }
        }

        /// <summary>
        /// The swappable property is created once and then pointed at the current context's TCG
        /// curve, with the second argument of SwapSource set to true.
        /// </summary>
        private void InitializeTcg()
        {
            if (_timeCorrectedGainCurveModel == null)
            {
                _timeCorrectedGainCurveModel =
                    new SwappableValueProperty<ISignalCorrectionByPositionCurve>(_modelConfiguration.CurrentContext
                        .Value.TimeCorrectedGainCurve);
            }
            else
            {
                _timeCorrectedGainCurveModel.SwapSource(_modelConfiguration.CurrentContext.Value.TimeCorrectedGainCurve, true);
            }

            // An existing TcgCurve is re-initialized rather than replaced, so references to it
            // held elsewhere stay valid.
            if (_tcgCurve == null)
            {
                _tcgCurve = new TcgCurve(_timeCorrectedGainCurveModel, _ultrasoundDisplayAxis.ReferenceAxis,
                    _amplitudeDisplayAxis.ReferenceAxis, _areGainReferenceOverlaysVisible,
                    _modelConfiguration.CurrentGroup.Value.CurveCompliance, TargetGroup.AmplitudeSettings.ReferenceAmplitude, TargetGroup);
            }
            else
            {
                _tcgCurve.Initialize(_timeCorrectedGainCurveModel, _ultrasoundDisplayAxis.ReferenceAxis,
                    _amplitudeDisplayAxis.ReferenceAxis, _areGainReferenceOverlaysVisible, _modelConfiguration.CurrentGroup.Value.CurveCompliance, TargetGroup.AmplitudeSettings.ReferenceAmplitude, TargetGroup);
            }

            // The curve's synchronization flag is set last, from the same A-scan window setting
            // the pipeline adapter uses.
            _tcgCurve.SetAScanSynchroOnICrossing(_modelConfiguration.CurrentGroup.Value.FormationSettings.UltrasoundFormation.Value.AScanWindow.SourceSynchronization.Value == AScanSynchronizationType.SourceSynchronization);
        }

        private void InitializeDac()
        {
            IReadOnlySizingCurve dacCurveModel = _modelConfiguration.CurrentContext.Value.DistanceAmplitudeCorrection;

            IAxis ultrasoundAxis = _ultrasoundDisplayAxis.ReferenceAxis;
            IAxis amplitudeAxis = _amplitudeDisplayAxis.ReferenceAxis;
            // Positions on the curve are converted with the A-scan window's sizing unit converter,
            // and amplitudes with a ratio converter based on the reference amplitude.
            IUnitConverter<double> ultrasoundUnitConverter = _modelConfiguration.TargetGroup.InternalFormationSettings.GetInternalUltrasoundFormation().InternalAScanWindow.UltrasoundUnitTypeSettings.SizingUnitConverter;
            AmplitudeRatioToAmplitudeConverter amplitudeConverter = new AmplitudeRatioToAmplitudeConverter(TargetGroup.AmplitudeSettings.ReferenceAmplitude);
            bool isAScanSynchroOnICrossing = _modelConfiguration.CurrentGroup.Value.FormationSettings.UltrasoundFormation.Value.AScanWindow.SourceSynchronization.Value == AScanSynchronizationType.SourceSynchronization;
            ICompliance curveFamilyAndLimitStateInformation = _modelConfiguration.CurrentGroup.Value.CurveCompliance;
            var selectedSizingPointIndex = _modelConfiguration.CurrentGroup.Value.Sizing.SelectedSizingPointIndex;

            // The DAC curve object is created only once and then re-initialized with the current
            // context's model on every bind.
            if (_dacCurve == null)
            {
                _dacCurve = new DacCurve();
            }

            _dacCurve.Initialize(dacCurveModel, ultrasoundAxis, amplitudeAxis, ultrasoundUnitConverter, amplitudeConverter, isAScanSynchroOnICrossing, curveFamilyAndLimitStateInformation, selectedSizingPointIndex, TargetGroup.AmplitudeSettings.ReferenceAmplitude, TargetGroup);
        }

        private void InitializeDgs()
        {
            IReadOnlySizingCurve dgsCurveModel = _modelConfiguration.CurrentContext.Value.DistanceGainSizing;

            IAxis ultrasoundAxis = _ultrasoundDisplayAxis.ReferenceAxis;
            IAxis amplitudeAxis = _amplitudeDisplayAxis.ReferenceAxis;
            IUnitConverter<double> ultrasoundUnitConverter = _modelConfiguration.TargetGroup.InternalFormationSettings.GetInternalUltrasoundFormation().InternalAScanWindow.UltrasoundUnitTypeSettings.SizingUnitConverter;
            bool isAScanSynchroOnICrossing = _modelConfiguration.CurrentGroup.Value.FormationSettings.UltrasoundFormation.Value.AScanWindow.SourceSynchronization.Value == AScanSynchronizationType.SourceSynchronization;
            ICompliance curveFamilyAndLimitStateInformation = _modelConfiguration.CurrentGroup.Value.CurveCompliance;

            if (_dgsCurve == null)
            {
                _dgsCurve = new DgsCurve();
            }

            _dgsCurve.Initialize(dgsCurveModel, ultrasoundAxis, amplitudeAxis, ultrasoundUnitConverter, isAScanSynchroOnICrossing, curveFamilyAndLimitStateInformation, TargetGroup.AmplitudeSettings.ReferenceAmplitude);
        }

        /// <summary>
        /// Configuration-level triggers go into _configurationBoundObservers, while group-level
        /// ones are delegated to BindToCurrentGroupEvents for the group that is current now.
        /// </summary>
        private void RegisterToModelEvents()
        {
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.CurrentContext, OnCurrentContextChanged));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.CurrentGroup, OnCurrentGroupChanged));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.GroupUltrasoundCorrectionType, OnGroupUltrasoundCorrectionTypeChanged));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.PercentageMode, OnPercentageModeChanged));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.ZoomingModeStatus, OnZoomingModeStatusChanged));
            BindToCurrentGroupEvents(_modelConfiguration.CurrentGroup.Value);
            // Zoom or pan changes on the palette recompute the amplitude axis zoom end.
            PaletteZoom.PropertyChanged += OnPaletteEndValueChanged;
            PalettePan.PropertyChanged += OnPaletteEndValueChanged;
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.ShowLegs, OnShowLegsChanged));
            _configurationBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.ShowGates, OnShowGatesChanged));
        }

        private void BindToCurrentGroupEvents(IGroup group)
        {
            // Previous group observers are disposed first, so a group switch leaves no handlers on
            // the old group's properties.
            _currentGroupBoundObservers.ForEach(observer => observer.Dispose());
            _currentGroupBoundObservers.Clear();
            _currentGroupBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(group.AmplitudeSettings.RectificationType, OnRectificationTypeChanged));
            _currentGroupBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(group.AmplitudeSettings.IsReferenceGainActivated, OnIsReferenceGainActivatedChanged));
            _currentGroupBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(group.CurveCompliance.CurveFamily, OnComplianceCurveFamilyChanged));
            _currentGroupBoundObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(group.FormationSettings.UltrasoundFormation.Value.AScanWindow.SourceSynchronization, OnAScanSourceSynchronizationChanged));
        }

        private void OnComplianceCurveFamilyChanged(CurveFamilyType curveFamily)
        {
            _areGainReferenceOverlaysVisible.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Besides rebinding the group observers, the TCG curve picks up the new group's curve
        /// compliance; DAC and DGS are not touched here.
        /// </summary>
        private void OnCurrentGroupChanged(IGroup currentGroup)
        {
            BindToCurrentGroupEvents(currentGroup);
            if (_tcgCurve == null)
            {
                return;
            }

            _tcgCurve.Initialize(_timeCorrectedGainCurveModel, _ultrasoundDisplayAxis.ReferenceAxis, _amplitudeDisplayAxis.ReferenceAxis, _areGainReferenceOverlaysVisible, currentGroup.CurveCompliance, TargetGroup.AmplitudeSettings.ReferenceAmplitude, TargetGroup);
        }

        /// <summary>
        /// The flag is pushed to the adapter and to the TCG and DAC curves, then the ultrasound
        /// axis is rebuilt, gates are restarted on the new axis and the pipeline gate IDs are
        /// reconfigured.
        /// </summary>
        private void OnAScanSourceSynchronizationChanged(AScanSynchronizationType aScanSynchronization)
        {
            bool isAScanSynchroOnICrossing = aScanSynchronization == AScanSynchronizationType.SourceSynchronization;

            _aScanCycleBusinessPipelineAdapter.SetSourceSynchronizationOnI(isAScanSynchroOnICrossing);
            _tcgCurve?.SetAScanSynchroOnICrossing(isAScanSynchroOnICrossing);
            _dacCurve?.SetAScanSynchroOnICrossing(isAScanSynchroOnICrossing);
            UpdateUltrasoundAxis();
            UpdateGatesObservers();
            ConfigurePipelineGateSynchronization(_modelConfiguration.TargetGroup);
        }

        private void OnShowLegsChanged(bool showLegs)
        {
            _areLegsVisible.NotifyValuePropertyChanged();
        }

        private void OnShowGatesChanged(bool showGates)
        {
            _areEnabledGatesVisible.NotifyValuePropertyChanged();
        }

        private void OnIsReferenceGainActivatedChanged(bool isReferenceGainActivated)
        {
            _areGainReferenceOverlaysVisible.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Rectification changes the signal's sign range, so palette axis limits, ruler limits and
        /// the palette itself are all refreshed.
        /// </summary>
        private void OnRectificationTypeChanged(RectificationType rectificationType)
        {
            UpdateAmplitudePaletteAxisLimits(DisplayAxes);
            UpdateAmplitudeRulers();
            UpdatePaletteType();
        }

        /// <summary>
        /// With window limits the axis follows the programmed A-scan start and range; otherwise it
        /// follows the angle-corrected beam formation vertical axis.
        /// </summary>
        private INumericProperty<double> GetUltrasoundAxisStartBinding(UltrasoundCorrectionType ultrasoundCorrectionType)
        {
            return UseAScanWindowLimits(ultrasoundCorrectionType) ?
                _modelConfiguration.ProgrammedAScanStart :
                _modelConfiguration.AngleCorrectedBeamFormationPositioningProvider.VerticalAxis.Start;
        }

        private INumericProperty<double> GetUltrasoundAxisRangeBinding(UltrasoundCorrectionType ultrasoundCorrectionType)
        {
            return UseAScanWindowLimits(ultrasoundCorrectionType) ?
                _modelConfiguration.ProgrammedAScanRange :
                _modelConfiguration.AngleCorrectedBeamFormationPositioningProvider.VerticalAxis.Range;
        }

        /// <summary>
        /// Material and sound-path correction always use the A-scan window; no correction uses it
        /// only when not projected. For example, NONE with Projected set falls back to the beam
        /// formation axis.
        /// </summary>
        private bool UseAScanWindowLimits(UltrasoundCorrectionType ultrasoundCorrectionType)
        {
            return ultrasoundCorrectionType == UltrasoundCorrectionType.MATERIAL ||
                   ultrasoundCorrectionType == UltrasoundCorrectionType.SOUND_PATH ||
                  (ultrasoundCorrectionType == UltrasoundCorrectionType.NONE && !Projected);
        }

        private void UpdateUltrasoundAxis(UltrasoundCorrectionType correctionType)
        {
            // Rebinds the reference axis limits, then colors each ruler by correction type.
            BindUltrasoundAxis(_ultrasoundDisplayAxis.InternalReferenceAxis, correctionType);

            foreach (IDisplayAxisElement axisElement in _ultrasoundDisplayAxis.Elements)
            {
                axisElement.Ruler.Color.Value = ColorUtils.GetUltrasoundAxisColor(correctionType).Color;
                // Ticks are hidden whenever a tracking gate ID is set.
                axisElement.Ruler.ShowTicks.Value = !_modelConfiguration.TrackingGateId.HasValue;
            }
        }

        private void BindUltrasoundAxis(IInternalAxis ultrasoundAxis, UltrasoundCorrectionType correctionType)
        {
            INumericProperty<double> start = GetUltrasoundAxisStartBinding(correctionType);
            INumericProperty<double> range = GetUltrasoundAxisRangeBinding(correctionType);
            ultrasoundAxis.BindAll(start, range);
        }

        /// <summary>
        /// Runs only when reference amplitude indicators are visible at bind time.
        /// </summary>
        private void AddReferenceAmplitudeIndicators()
        {
            // Set vertical position of the Reference Amplitude indicators that are bound to the amplitude display axis
            if (!AreReferenceAmplitudeIndicatorsVisible.Value)
            {
                return;
            }

            IDisplayAxis amplitudeAxis = DisplayAxes.DataAxes[AxisType.AMPLITUDE];

            if (_modelConfiguration.ReferenceAmplitudeTolerance != null)
            {
                // When a tolerance exists, two indicators are built from the reference amplitude
                // and tolerance with factors 1 and -1, and no indicator is drawn at the reference
                // amplitude itself.
                NumericPropertyWithTolerance amplitudePlusTolerance = new NumericPropertyWithTolerance(_modelConfiguration.ReferenceAmplitude, _modelConfiguration.ReferenceAmplitudeTolerance, 1);
                ReferenceAmplitudeIndicator amplitudePlusIndicator = new ReferenceAmplitudeIndicator(amplitudeAxis.ReferenceAxis, amplitudePlusTolerance, string.Empty, true);
                NumericPropertyWithTolerance amplitudeMinusTolerance = new NumericPropertyWithTolerance(_modelConfiguration.ReferenceAmplitude, _modelConfiguration.ReferenceAmplitudeTolerance, -1);
                ReferenceAmplitudeIndicator amplitudeMinusIndicator = new ReferenceAmplitudeIndicator(amplitudeAxis.ReferenceAxis, amplitudeMinusTolerance, string.Empty, true);

                // The tolerance wrappers go into _disposables, so they live until Dispose rather
                // than until unbind.
                _disposables.Add(amplitudePlusTolerance);
                _disposables.Add(amplitudeMinusTolerance);
                AddReferenceAmplitudeIndicator(amplitudePlusIndicator);
                AddReferenceAmplitudeIndicator(amplitudeMinusIndicator);
                return;
            }

            // Without a tolerance, a single indicator is bound directly to the reference
            // amplitude.
            ReferenceAmplitudeIndicator referenceAmplitudeIndicator = new ReferenceAmplitudeIndicator(amplitudeAxis.ReferenceAxis, _modelConfiguration.ReferenceAmplitude, string.Empty, true);
            AddReferenceAmplitudeIndicator(referenceAmplitudeIndicator);
        }

        /// <summary>
        /// Runs for every ultrasound axis rebuild, creating one vertical indicator per echo
        /// position on the current axis.
        /// </summary>
        private void AddPositionIndicators()
        {
            // Set horizontal position of the Position indicators that are bound to the ultrasound display axis
            if (!ArePositionIndicatorsVisible.Value)
            {
                return;
            }

            IAxis ultrasoundAxis = _ultrasoundDisplayAxis.ReferenceAxis;
            // Each indicator is recorded in _echoPositionIndicators so the next rebuild can remove
            // it.
            foreach (INumericProperty<double> echoPosition in _modelConfiguration.EchoPositions)
            {
                PositionIndicator indicator = new PositionIndicator(ultrasoundAxis, Orientation.VERTICAL, echoPosition, string.Empty, true);
                _echoPositionIndicators.Add(indicator);
                AddPositionIndicator(indicator);
            }
        }

        /// <summary>
        /// A new correction type changes the axis limits, so the axis is rebuilt, gates are
        /// restarted on the new axis and cursor visibility is updated.
        /// </summary>
        private void OnGroupUltrasoundCorrectionTypeChanged(UltrasoundCorrectionType correctionType)
        {
            UpdateUltrasoundAxis();
            UpdateGatesObservers();
            UpdateCursorVisibility();
        }

        /// <summary>
        /// Each sizing curve is pointed at the new context's model; the TCG curve is updated
        /// through its swappable source.
        /// </summary>
        private void OnCurrentContextChanged(IContext currentContext)
        {
            _timeCorrectedGainCurveModel?.SwapSource(_modelConfiguration.CurrentContext.Value.TimeCorrectedGainCurve, true);
            _dacCurve?.SetSizingCurve(_modelConfiguration.CurrentContext.Value.DistanceAmplitudeCorrection);
            _dgsCurve?.SetSizingCurve(_modelConfiguration.CurrentContext.Value.DistanceGainSizing);
        }

        private void OnPercentageModeChanged(double percentageMode)
        {
            _aScanCycleBusinessPipelineAdapter.SetPercentageMode((float)percentageMode);
        }

        private void OnShowEnvelopeChanged(bool showEnvelope)
        {
            // Does nothing before ConfigurePipeline has stored a configurator, or when no A-scan
            // configurator exists for the target group.
            _businessPipelineConfigurator?.SingleContextAScan[PipelineFrequency.AScan, _modelConfiguration.TargetGroup.ID]?.SetEnvelopeEnabled(showEnvelope);
        }

        private void OnZoomingModeStatusChanged(bool zoomingModeStatus)
        {
            Zoom.IsZoomingModeEnabled.Value = zoomingModeStatus;
        }

        /// <summary>
        /// Fires on any property change of the palette zoom or pan, not only on their values.
        /// </summary>
        private void OnPaletteEndValueChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateAmplitudeAxis();
        }

        private void CreateAndBindUltrasoundCursor(CursorUsage usage, INumericProperty<double> source)
        {
            IInternalCursor cursor;
            // When the factory cannot create a cursor for this usage, nothing is added.
            if (!_cursorFactory.TryCreate(_ultrasoundDisplayAxis, usage, source, out cursor))
            {
                return;
            }

            // For TOFD formations whose source probe has a receiver, the cursor label shows values
            // converted for TOFD, and cross-channel values are shown according to the wedge delay
            // calibration state.
            if (_modelConfiguration.TargetGroup.InternalFormationSettings.IsFormationTofd() && _modelConfiguration.TargetGroup.SourceProbeAssembly.Value.HasReceiver.Value)
            {
                TofdMeasurementValueConverter valueConverter = TofdMeasurementValueConverterFactory.Create(_modelConfiguration.TargetGroup);
                IValueProperty<bool> displayCrossChannelValues = _modelConfiguration.TargetGroup.CalibrationStates.TofdWedgeDelayCalibrated;
                cursor.SetLabelValueConverter(valueConverter, UltrasoundColors.CursorLabelColorForTofd, displayCrossChannelValues);
            }

            AddCursor(cursor);
        }

        private void CreateAndBindAmplitudeCursor(CursorUsage usage, INumericProperty<double> source)
        {
            IInternalCursor cursor;
            if (!_cursorFactory.TryCreate(_amplitudeDisplayAxis, usage, source, out cursor))
            {
                return;
            }

            AddCursor(cursor);
        }

        /// <summary>
        /// Returns when unbound, which covers the Projected setter running from the constructor;
        /// otherwise it removes the old axis, its cursors and its echo indicators before creating
        /// new ones.
        /// </summary>
        private void UpdateUltrasoundAxis()
        {
            if (_modelConfiguration == null)
            {
                return;
            }

            UnLinkAndRemoveAxisThenRemoveCursors(AxisType.ULTRASOUND);
            RemoveAllEchoPositions();
            InitializeUltrasoundAxis();
        }

        private void RemoveAllEchoPositions()
        {
            foreach (PositionIndicator indicator in _echoPositionIndicators)
            {
                RemoveAndDisposePositionIndicator(indicator);
            }
            _echoPositionIndicators.Clear();
        }

        private void InitializeUltrasoundAxis()
        {
            IZooms groupZooms = _modelConfiguration.TargetGroup.Zooms;
            UltrasoundCorrectionType correctionType = _modelConfiguration.GroupUltrasoundCorrectionType.Value;

            // When no correction is applied, the axis is created with the beam formation vertical
            // axis as an extra argument; every other correction type uses the plain form.
            _ultrasoundDisplayAxis =
                correctionType != UltrasoundCorrectionType.NONE ?
                    CreateAxis(AxisType.ULTRASOUND, groupZooms) :
                    CreateAxis(AxisType.ULTRASOUND, groupZooms, _modelConfiguration.AngleCorrectedBeamFormationPositioningProvider.VerticalAxis);

            CreateAndBindUltrasoundCursors();
            UpdateUltrasoundAxis(correctionType);
            AddPositionIndicators();

            // The TCG curve, when it exists, is re-initialized against the new ultrasound axis.
            _tcgCurve?.Initialize(_timeCorrectedGainCurveModel, _ultrasoundDisplayAxis.ReferenceAxis, _amplitudeDisplayAxis.ReferenceAxis, _areGainReferenceOverlaysVisible, _modelConfiguration.CurrentGroup.Value.CurveCompliance, TargetGroup.AmplitudeSettings.ReferenceAmplitude, TargetGroup);

            // Legs are rebound to the new axis whenever a specimen exists.
            if (_modelConfiguration.Specimen != null)
            {
                _legsUpdater?.BindToConfiguration(_legs, _ultrasoundDisplayAxis.ReferenceAxis, Orientation.VERTICAL, _modelConfiguration.Specimen,
                                                  _modelConfiguration.ShowLegs, _modelConfiguration.ShowMultipleLegs, _modelConfiguration.CurrentContext);
            }
        }

        private void CreateAndBindUltrasoundCursors()
        {
            IPositionPairWithDelta positionPairForUltrasound;
            // Without a position pair for the ultrasound axis, no ultrasound cursors are created.
            if (!_modelConfiguration.TryCreateCursorPositionPair(AxisType.ULTRASOUND, out positionPairForUltrasound))
            {
                return;
            }

            _configurationBoundDisposables.Add(positionPairForUltrasound);
            CreateAndBindUltrasoundCursor(CursorUsage.Measure, positionPairForUltrasound.Measure);
            CreateAndBindUltrasoundCursor(CursorUsage.Reference, positionPairForUltrasound.Reference);
        }

        private void UpdatePaletteType()
        {
            IInternalDisplayAxis paletteDisplayAxis;
            // No A_SCAN palette axis exists when ShowPalette was off at bind time, and then there
            // is nothing to update.
            if (!DisplayAxes.InternalPaletteAxes.TryGetValue(PaletteType.A_SCAN, out paletteDisplayAxis))
            {
                return;
            }

            // Coupling check formations always use the first coupling check palette, whatever the
            // rectification.
            if (_modelConfiguration.TargetGroup.FormationSettings.Type.Value == FormationType.COUPLING_CHECK)
            {
                paletteDisplayAxis.InternalElements.SetModelPalette(_modelConfiguration.Palettes.CouplingCheckPalettes[0]);
                return;
            }

            // An unrectified signal uses the first TOFD palette; a rectified one uses the first
            // amplitude palette.
            if (RectificationTypeValue == RectificationType.NONE)
            {
                paletteDisplayAxis.InternalElements.SetModelPalette(_modelConfiguration.Palettes.TofdPalettes[0]);
            }
            else
            {
                paletteDisplayAxis.InternalElements.SetModelPalette(_modelConfiguration.Palettes.AmplitudePalettes[0]);
            }
        }

        /// <summary>
        /// TOFD groups keep their amplitude zoom unchanged.
        /// </summary>
        private void UpdateAmplitudeAxis()
        {
            if (IsTofd)
            {
                return;
            }

            double start;
            double end;
            // The zoomed limits come from the full span 0 to AmplitudeAxisRange together with the
            // palette zoom and pan factors; only the end limit is used.
            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(0, AmplitudeAxisRange, PaletteZoom.Value,
                PalettePan.Value, out start, out end);

            // IsZoomable is switched on only for the write of ZoomEnd and then switched off again,
            // so the axis stays marked as not zoomable.
            AmplitudeAxisZoom.IsZoomable.Value = true;
            AmplitudeAxisZoom.ZoomEnd.Value = end;
            AmplitudeAxisZoom.IsZoomable.Value = false;
            // The axis is lockable only when the computed end is approximately equal to
            // AmplitudeAxisRange, that is, when the palette factors leave the full range visible.
            AmplitudeAxisZoom.IsLockable.Value = Comparison.AreApproximatelyEqual(end, AmplitudeAxisRange);
        }
    }
}
