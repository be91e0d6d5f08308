/*
 * Shows a scrolling Total Focusing Method image of one group, as a side or top projection, against
 * time on the horizontal axis and a depth axis on the vertical one. BindToConfiguration builds the
 * axes, cursors, palette axis, data cursor and weld overlay from the configuration and subscribes
 * to scan position, encoder and state changes. ConfigurePipeline, which needs a bound
 * configuration, registers the history adapter as the business pipeline's buffer handler for this
 * group. Buffer sizes from UpdateBufferSize go to the adapter and, once the pipeline configuration
 * is applied, to the business configurator. UnbindConfiguration undoes the subscriptions and
 * disposes everything tied to the configuration.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using BaseUtil.Net.Data;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data.Buffer;
using Minoza.Model;
using Minoza.Model.Data;
using Minoza.Model.Generic;
using Minoza.Model.Inspection;
using Minoza.Model.Inspection.Encoder;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Extensions;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Layout.Weld;
using Minoza.Model.Position;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;
using Minoza.Model.UltrasoundTechnology.Zoom;
using DisplayPaletteType = Minoza.Model.Display.Palette.PaletteType;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// Provides access and management of a TotalFocusingMethodScrollingScan.
    /// </summary>
    internal class TotalFocusingMethodScrollingScan : SurfaceScanBase, ITotalFocusingMethodScrollingScan
    {
        /// <summary>
        /// Used with the group ID as the key into the side or top scan data configurators, both
        /// when the pipeline is configured and when the buffer size is pushed, so both steps reach
        /// the same configurator entry.
        /// </summary>
        private const uint HistoryReservoirPriority = 20u;

        /// <summary>
        /// Gathers the value triggers, cursor position pairs and the scan numeric axis created
        /// during binding, so UnbindConfiguration can dispose them in one call.
        /// </summary>
        private readonly DisposableComposite _configurationBoundDisposables = new DisposableComposite();
        /// <summary>
        /// Created once in the constructor and kept across rebinds; it receives pipeline data
        /// through WriteData and is disposed only in Dispose.
        /// </summary>
        private readonly HistoryViewPipelineAdapter _pipelineAdapter;
        /// <summary>
        /// Bound in BindAxes to the computation zone and both depth reference axes, and disposed on
        /// unbind.
        /// </summary>
        private readonly TotalFocusingMethodAxisSynchronizer _totalFocusingMethodAxisSynchronizer = new TotalFocusingMethodAxisSynchronizer();
        private readonly WeldOverlayHelper _weldOverlayHelper = new WeldOverlayHelper();

        /// <summary>
        /// Set only by ConfigurePipeline; the buffer-size updates read it, so a nonzero buffer size
        /// given before the pipeline is configured reaches it unset.
        /// </summary>
        private IBusinessPipelineConfigurator _businessPipelineConfigurator;
        /// <summary>
        /// Created on the first bind and updated on later ones, so the same cursor object lives
        /// across rebinds.
        /// </summary>
        private PatchDataCursor _dataCursor;
        /// <summary>
        /// Reference axis of the time display axis; it serves as both the source axis and the scan
        /// axis of the data cursor, and as the horizontal axis of the weld overlay.
        /// </summary>
        private IInternalAxis _scanAxis;

        /// <summary>
        /// The encoder on horizontal channel 1; a change of its Value resizes the buffers.
        /// </summary>
        private IChoiceProperty<EncoderIdentifier> _currentScanConfiguredEncoder;
        /// <summary>
        /// Last sizes given to UpdateBufferSize; when both are zero, no size is applied.
        /// </summary>
        private int _columnBufferSize;
        private int _rowBufferSize;

        /// <summary>
        /// The group for this scan.
        /// </summary>
        protected IGroup Group { get; private set; }

        /// <summary>
        /// The vertical axis for the scan. This will always be the scans axis for a single parameter scan, but for other scans it will be a depth or surface axis.
        /// </summary>
        protected IInternalAxis VerticalAxis { get; set; }

        /// <summary>
        /// The type of the vertical axis for the scans.
        /// </summary>
        protected AxisType VerticalAxisType { get; set; }

        /// <summary>
        /// Gets the projection type used to calculate the scan data.
        /// </summary>
        public TotalFocusingMethodProjectionType ProjectionType { get; }

        /// <inheritdoc/>
        public override IBoundedValue<double> PaletteZoom => CurrentScanConfiguration.TargetGroup.Zooms.GetZoomPan(DisplayPaletteType.TFMAmplitude).ZoomFactor;

        /// <inheritdoc/>
        public override IBoundedValue<double> PalettePan => CurrentScanConfiguration.TargetGroup.Zooms.GetZoomPan(DisplayPaletteType.TFMAmplitude).PanFactor;

        /// <inheritdoc/>
        public ITwoDimensionalCursor DataCursor => _dataCursor.TwoDimensionalCursor;

        /// <inheritdoc/>
        public IWeldOverlay WeldOverlay => _weldOverlayHelper.WeldOverlay;

        /// <inheritdoc/>
        public IValueProperty<bool> IsWeldOverlayVisible => _weldOverlayHelper.IsWeldOverlayVisible;

        /// <inheritdoc/>
        public IValueProperty<bool> IsCenterLineVisible => _weldOverlayHelper.IsCenterLineVisible;

        /// <inheritdoc/>
        public bool InAnalysisState { get; private set; }

        /// <inheritdoc/>
        public override int ScanDataCount => CurrentScanConfiguration.Inspection.InternalPatch.BusinessDataArea.ScanAxis.Count;

        /// <summary>
        /// Gets the current scan configuration.
        /// </summary>
        protected ITotalFocusingMethodScrollingScanConfiguration CurrentScanConfiguration { get; private set; }

        /// <summary>
        /// Rejects the None projection and fixes the vertical axis type once: Side gives
        /// LowerLimitDepth, and any other accepted projection gives UpperLimitDepth.
        /// </summary>
        public TotalFocusingMethodScrollingScan(
            IDisplayAxisFactory displayAxisFactory,
            ICursorFactory cursorFactory,
            TotalFocusingMethodProjectionType projectionType,
            IZoomCommand zoomCommand)
            : base(
                  displayAxisFactory,
                  cursorFactory,
                  zoomCommand,
                  null)
        {
            if (projectionType == TotalFocusingMethodProjectionType.None)
            {
                throw new InvalidOperationException("Use TotalFocusingMethodEndScan for end/unbuffered projection.");
            }

            ProjectionType = projectionType;
            VerticalAxisType = GetVerticalAxisTypeFromProjection(ProjectionType);
            _pipelineAdapter = new HistoryViewPipelineAdapter();
        }

        /// <inheritdoc/>
        public void BindToConfiguration(IScanConfigurationFactory scanConfigurationFactory)
        {
            if (scanConfigurationFactory == null)
            {
                throw new ArgumentNullException(nameof(scanConfigurationFactory));
            }

            // Everything after this reads CurrentScanConfiguration, so it has to be created first.
            CurrentScanConfiguration = this.CreateModelConfiguration<ITotalFocusingMethodScrollingScanConfiguration>(
                scanConfigurationFactory);

            // The scan position is optional; the handler is attached only when it exists, and the
            // unbind detaches it under the same test.
            if (CurrentScanConfiguration.ScanPosition != null)
            {
                CurrentScanConfiguration.ScanPosition.PropertyChanged += OnScanPositionPropertyChanged;
            }

            SetTargetGroup(CurrentScanConfiguration.TargetGroup, CurrentScanConfiguration.CurrentGroup);
            // Group must be set before the axes are built, because BindAxes reads the computation
            // zone through Group.
            Group = CurrentScanConfiguration.TargetGroup;

            // Creates _scanAxis and VerticalAxis, which the data cursor and the weld overlay below
            // depend on.
            InitializeAxisAndCursors();
            InitializePaletteAxis();

            var dataCursorPosition = CurrentScanConfiguration.TargetGroup.ScanDataCursor.Position;
            // The first bind creates the cursor with the state machine; later binds only pass it
            // the new axes, inspection and position.
            if (_dataCursor == null)
            {
                _dataCursor = new PatchDataCursor(
                    _scanAxis,
                    VerticalAxis,
                    CurrentScanConfiguration.Inspection,
                    CurrentScanConfiguration.StateMachine,
                    Orientation.Horizontal,
                    dataCursorPosition,
                    _scanAxis,
                    AxisType.Time);
            }
            else
            {
                _dataCursor.Update(_scanAxis, VerticalAxis, CurrentScanConfiguration.Inspection, dataCursorPosition, _scanAxis, AxisType.Time);
            }

            _weldOverlayHelper.BindToConfiguration(
                _scanAxis,
                VerticalAxis,
                CurrentScanConfiguration.WeldSolid,
                CurrentScanConfiguration.CustomWeldOverlay,
                Group,
                CurrentScanConfiguration.ShowWeld,
                CurrentScanConfiguration.ShowCenterLine);

            // The base binding runs after the scan's own axes, cursors and overlay exist.
            base.BindToConfiguration();

            // Each trigger goes into the composite, so the unbind removes it with the other
            // configuration-bound objects.
            _configurationBoundDisposables.Add(
                PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                    CurrentScanConfiguration.ZoomingModeStatus,
                    OnZoomingModeStatusChanged));

            _configurationBoundDisposables.Add(
                PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                    CurrentScanConfiguration.ShowCursors,
                    UpdateCursorsVisibility));

            _configurationBoundDisposables.Add(
                PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                    CurrentScanConfiguration.ShowCursorValues,
                    UpdateCursorLabelsVisibility));

            // Applies the current visibility values right away, so the cursors match the
            // configuration as soon as binding ends.
            UpdateCursorsVisibility(CurrentScanConfiguration.ShowCursors.Value);
            UpdateCursorLabelsVisibility(CurrentScanConfiguration.ShowCursorValues.Value);

            // The encoder set can be rebuilt, so the scan watches the collection and picks its
            // encoder again on every change.
            CurrentScanConfiguration.Inspection.ConfiguredEncoders.CollectionChanged += OnConfiguredEncodersCollectionChanged;
            UpdateScanConfiguredEncoder();

            // InAnalysisState is computed now and recomputed on each state change.
            CurrentScanConfiguration.StateMachine.StateChanged += OnStateMachineChanged;
            UpdateInAnalysisState();
        }

        /// <inheritdoc/>
        public override void UnbindConfiguration()
        {
            // The target group is cleared and the base unbind runs even with no configuration
            // bound; a second call then stops at the null check.
            SetTargetGroup(null, null);

            base.UnbindConfiguration();

            if (CurrentScanConfiguration == null)
            {
                return;
            }

            // Disposes the triggers, cursor position pairs and scan numeric axis added while
            // binding.
            _configurationBoundDisposables.Dispose();

            if (CurrentScanConfiguration.ScanPosition != null)
            {
                CurrentScanConfiguration.ScanPosition.PropertyChanged -= OnScanPositionPropertyChanged;
            }

            CurrentScanConfiguration.Inspection.ConfiguredEncoders.CollectionChanged -= OnConfiguredEncodersCollectionChanged;
            CurrentScanConfiguration.StateMachine.StateChanged -= OnStateMachineChanged;

            // Detaches from the encoder so its Value changes no longer resize the buffers of an
            // unbound scan.
            if (_currentScanConfiguredEncoder != null)
            {
                _currentScanConfiguredEncoder.PropertyChanged -= OnCurrentEncoderIdPropertyChanged;
                _currentScanConfiguredEncoder = null;
            }

            CurrentScanConfiguration = null;

            // Axes and cursors are disposed after the configuration reference is cleared, and the
            // zoom links are removed last.
            _totalFocusingMethodAxisSynchronizer?.Dispose();
            DisplayAxes.ClearAndDisposeElements();
            ClearAndDisposeCursors();
            _weldOverlayHelper?.UnbindConfiguration();

            Zoom.UnlinkAll();
        }

        /// <inheritdoc/>
        public void ConfigurePipeline(IBusinessPipelineConfigurator pipelineConfigurator)
        {
            if (pipelineConfigurator == null)
            {
                throw new ArgumentNullException(nameof(pipelineConfigurator));
            }

            // Group.ID and the GPU destination below come from the bound configuration, so binding
            // must come first.
            if (CurrentScanConfiguration == null)
            {
                throw new InvalidOperationException(
                    "A valid scan configuration must be bound before attempting to configure the pipeline. Did you call BindToConfiguration()?");
            }

            // Kept for later buffer-size updates, which address the same configurator entries.
            _businessPipelineConfigurator = pipelineConfigurator;

            IGroupDataAccessor dataAccessor;
            Func<IBufferContainer, IReadOnlyDictionary<int, ICScanDataBufferDirtyReader>> scanDataBufferAccessFunction;
            // For Side or Top, the configurator at [priority, group ID] gets the adapter's
            // WriteData as its buffer handler and returns the data accessor, and the access
            // function picks the matching buffer dictionary from a buffer container; None never
            // gets here because the constructor rejects it.
            switch (ProjectionType)
            {
                case TotalFocusingMethodProjectionType.Side:
                    ITotalFocusingMethodSideScanDataConfigurator sideDataConfigurator = _businessPipelineConfigurator.TotalFocusingMethodSideScanData[HistoryReservoirPriority, Group.ID];
                    dataAccessor = sideDataConfigurator.RegisterBufferDataHandler(_pipelineAdapter.WriteData);
                    scanDataBufferAccessFunction = bufferContainer => bufferContainer.TotalFocusingMethodSideScanBuffers;
                    sideDataConfigurator.SetGpuDestination(CurrentScanConfiguration.GpuDestination);
                    break;

                case TotalFocusingMethodProjectionType.Top:
                    ITotalFocusingMethodTopScanDataConfigurator topDataConfiguratoror = _businessPipelineConfigurator.TotalFocusingMethodTopScanData[HistoryReservoirPriority, Group.ID];
                    dataAccessor = topDataConfiguratoror.RegisterBufferDataHandler(_pipelineAdapter.WriteData);
                    scanDataBufferAccessFunction = bufferContainer => bufferContainer.TotalFocusingMethodTopScanBuffers;
                    topDataConfiguratoror.SetGpuDestination(CurrentScanConfiguration.GpuDestination);
                    break;

                default:
                    throw new NotSupportedException($"Invalid or unsupported projection type {ProjectionType}.");
            }

            // On a later configuration the adapter keeps its setup, drops old data and pushes the
            // stored business buffer size again; on the first one it is initialized with the time
            // and vertical reference zoom pans, compression and scan limits, and registered as
            // clearable once.
            if (_pipelineAdapter.IsInitialized)
            {
                _pipelineAdapter.ClearData();
                UpdateBusinessConfigurationBufferSize();
            }
            else
            {
                IReadOnlyZoomPan horizontalZoomPan = GetCurrentHorizontalZoomPan();
                IReadOnlyZoomPan verticalZoomPan = GetCurrentVerticalZoomPan();
                _pipelineAdapter.Initialize(
                    dataAccessor,
                    CurrentScanConfiguration.PercentageMode,
                    scanDataBufferAccessFunction,
                    horizontalZoomPan,
                    verticalZoomPan,
                    Compression,
                    CurrentScanConfiguration.PatchAxisContainer.Scan.Limits);
                pipelineConfigurator.AddClearable(_pipelineAdapter);
            }

            // Runs in both branches, so the adapter reads through the accessor from the latest
            // registration.
            _pipelineAdapter.SetGroupDataAccessor(dataAccessor);
        }

        /// <inheritdoc />
        public void ReleasePipelineConfiguration()
        {
            _pipelineAdapter.UnInitialize();
        }

        /// <inheritdoc />
        public void UpdateBufferSize(int columnBufferSize, int rowBufferSize)
        {
            // Stores the sizes first, since the encoder handler later calls the parameterless
            // overload, which reads these fields.
            _columnBufferSize = columnBufferSize;
            _rowBufferSize = rowBufferSize;
            UpdateBufferSize();
        }

        /// <inheritdoc />
        public void SubscribeCycleHandler(TwoDimensionalCycleWithPaletteAndStatusHandler cycleHandler)
        {
            if (cycleHandler == null)
            {
                throw new ArgumentNullException(nameof(cycleHandler));
            }

            _pipelineAdapter.SubscribeCycleHandler(cycleHandler);
        }

        /// <inheritdoc />
        public void UnsubscribeCycleHandler(TwoDimensionalCycleWithPaletteAndStatusHandler cycleHandler)
        {
            if (cycleHandler == null)
            {
                throw new ArgumentNullException(nameof(cycleHandler));
            }

            _pipelineAdapter.UnsubscribeCycleHandler(cycleHandler);
        }

        /// <inheritdoc/>
        public override bool IsUsing(AxisType type)
        {
            // For example, a Side scan reports Time and LowerLimitDepth as used but not
            // UpperLimitDepth.
            return type == AxisType.Time || type == VerticalAxisType;
        }

        /// <inheritdoc/>
        public override bool IsUsing(DisplayPaletteType type)
        {
            // The scan uses only the TFM amplitude palette.
            return type == DisplayPaletteType.TFMAmplitude;
        }

        protected override void UpdatePalette(DisplayPaletteType paletteType)
        {
            if (paletteType == DisplayPaletteType.TFMAmplitude)
            {
                // Always takes the first palette of the TFM amplitude list, as
                // InitializePaletteAxis does; any other palette type goes to the base.
                Palette.Value = CurrentScanConfiguration.Palettes.TFMAmplitudePalettes[0];
            }
            else
            {
                base.UpdatePalette(paletteType);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the adapter and weld overlay are disposed here; configuration-bound objects
                // go through UnbindConfiguration.
                _pipelineAdapter?.Dispose();
                _weldOverlayHelper?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Moves on any axis other than the cursor's source axis, the scan axis, are ignored.
        /// </summary>
        protected override void MoveDataCursor(IDisplayAxis axis, double position)
        {
            // since the data cursor only supports the reference axis we can just validate
            // that the axis is the correct one.
            if (!_dataCursor.IsSourceAxisMatch(axis.ReferenceAxis))
            {
                return;
            }

            _dataCursor.Move(position);
        }

        /// <summary>
        /// Gets the group id to use for this scan.
        /// </summary>
        /// <returns>The group id.</returns>
        protected uint GetGroupId()
        {
            // A fixed group ID is used unless the scan follows the current group, in which case
            // the target group's ID is taken.
            if (!UseCurrentGroup)
            {
                return GroupId.Value;
            }

            return CurrentScanConfiguration.TargetGroup.ID;
        }

        /// <summary>
        /// When the scan axis is zoomed and the position is in a length unit, the position plus the
        /// probe's scan offset is kept inside the zoom window; for example, a position of 120 and
        /// an offset of 5 keep 125 visible.
        /// </summary>
        private void OnScanPositionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Do not process changes while acquiring because the new position will
            // cause to reset the zoom pan (so it will remain in the same relative position)
            if (CurrentScanConfiguration.StateMachine.CurrentState != State.Set)
            {
                return;
            }

            if (CurrentScanConfiguration.PatchAxisContainer.Scan.Zoom.IsZoomed()
                && UnitUtils.GetUnitTypeCategory(CurrentScanConfiguration.ScanPosition.Unit) == UnitCategory.Length)
            {
                double scanOffset = CurrentScanConfiguration.CurrentGroup.Value.SourceProbeAssembly.Value.MechanicalSettings.ScanOffset.Value;
                DisplayAxes.DataAxes[_scanAxis.Type].Zoom.KeepValueInZoom(CurrentScanConfiguration.ScanPosition.Value + scanOffset, 0);
            }
        }

        private void OnConfiguredEncodersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateScanConfiguredEncoder();
        }

        /// <summary>
        /// Detaches the old encoder before looking up the new one, so a replaced encoder cannot
        /// keep triggering resizes; with no horizontal channel 1 encoder the field stays null.
        /// </summary>
        private void UpdateScanConfiguredEncoder()
        {
            // unsubscribe from current
            if (_currentScanConfiguredEncoder != null)
            {
                _currentScanConfiguredEncoder.PropertyChanged -= OnCurrentEncoderIdPropertyChanged;
            }

            // null it out since the encoders will be recreated
            _currentScanConfiguredEncoder = null;
            if (CurrentScanConfiguration.Inspection.ConfiguredEncoders.TryGetValue(
                EncoderAxis.HorizontalChannel1,
                out _currentScanConfiguredEncoder))
            {
                _currentScanConfiguredEncoder.PropertyChanged += OnCurrentEncoderIdPropertyChanged;
            }
        }

        /// <summary>
        /// Only Value changes resize the buffers; the compare ignores case, so "value" also passes.
        /// </summary>
        private void OnCurrentEncoderIdPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // create a case insensitive compare for a sanity check
            if (string.Compare(e.PropertyName, "Value", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return;
            }

            UpdateBufferSize();
        }

        private void OnStateMachineChanged()
        {
            UpdateInAnalysisState();
        }

        /// <summary>
        /// True only in PostHttpConfiguringState.
        /// </summary>
        private void UpdateInAnalysisState()
        {
            InAnalysisState = CurrentScanConfiguration.StateMachine.CurrentState == State.PostHttpConfiguringState;
        }

        /// <summary>
        /// Binds any required order arbitrary axes to the same element as views will have the same parameter.
        /// </summary>
        protected virtual void BindAxes()
        {
            // Only the axis of VerticalAxisType is created by InitializeVerticalAxis, so the other
            // depth lookup may find nothing and give a null reference axis.
            IComputationZone computationZone = GetComputationZone();

            IInternalDisplayAxis upperLimitDepthDisplayAxis;
            DisplayAxes.InternalDataAxes.TryGetValue(AxisType.UpperLimitDepth, out upperLimitDepthDisplayAxis);
            IInternalAxis upperLimitDepthReferenceAxis = upperLimitDepthDisplayAxis != null ? upperLimitDepthDisplayAxis.InternalReferenceAxis : null;

            IInternalDisplayAxis lowerLimitDepthDisplayAxis;
            DisplayAxes.InternalDataAxes.TryGetValue(AxisType.LowerLimitDepth, out lowerLimitDepthDisplayAxis);
            IInternalAxis lowerLimitDepthReferenceAxis = lowerLimitDepthDisplayAxis != null ? lowerLimitDepthDisplayAxis.InternalReferenceAxis : null;

            // Matches GetVerticalAxisTypeFromProjection: Side uses the lower limit depth axis, Top
            // the upper one.
            VerticalAxis = ProjectionType == TotalFocusingMethodProjectionType.Side ? lowerLimitDepthReferenceAxis : upperLimitDepthReferenceAxis;

            _totalFocusingMethodAxisSynchronizer.BindToConfiguration(
                computationZone,
                upperLimitDepthReferenceAxis,
                lowerLimitDepthReferenceAxis);
        }

        /// <summary>
        /// Returns the computation zone settings that should be used for this scan.
        /// This may not be the same as the group's currently active settings.
        /// </summary>
        /// <returns>The computation zone settings to use for this scan.</returns>
        private IComputationZone GetComputationZone()
        {
            // Gives null when the group has no Total Focusing Method settings.
            return Group.FormationSettings.TotalFocusingMethod.Value?.ComputationZone;
        }

        private void UpdateBufferSize()
        {
            // Skips only when both sizes are zero; one nonzero size is enough to go on.
            if (_columnBufferSize == 0 && _rowBufferSize == 0)
            {
                return;
            }

            _pipelineAdapter.InitializeTargetSize(_columnBufferSize, _rowBufferSize);

            // The business configurator is resized only after its configuration is applied; before
            // that only the adapter gets the target size.
            if (!_businessPipelineConfigurator.IsConfigurationApplied)
            {
                return;
            }

            UpdateBusinessConfigurationBufferSize();
        }

        private void UpdateBusinessConfigurationBufferSize()
        {
            // Side data takes the size through SetBufferSize and top data through
            // SetBufferScanSize; the null-conditional skips the call when no configurator exists
            // at that key.
            int businessBufferSize = CalculateBusinessBufferSize();
            switch (ProjectionType)
            {
                case TotalFocusingMethodProjectionType.Side:
                    _businessPipelineConfigurator
                        .TotalFocusingMethodSideScanData[HistoryReservoirPriority, Group.ID]?
                        .SetBufferSize(businessBufferSize);
                    break;

                case TotalFocusingMethodProjectionType.Top:
                    _businessPipelineConfigurator
                        .TotalFocusingMethodTopScanData[HistoryReservoirPriority, Group.ID]?
                        .SetBufferScanSize(businessBufferSize);
                    break;

                default:
                    throw new NotSupportedException($"Invalid or unsupported projection type {ProjectionType}.");
            }
        }

        private int CalculateBusinessBufferSize()
        {
            IStateMachine stateMachine = CurrentScanConfiguration.StateMachine;
            IInternalInspection inspection = CurrentScanConfiguration.Inspection;

            // The business size is derived from the column buffer size with the state machine and
            // inspection; the row size does not take part.
            return HistoryScanCompressionRules.CalculateBusinessScanBufferSize(
                stateMachine,
                inspection,
                _columnBufferSize);
        }

        private void OnZoomingModeStatusChanged(bool zoomingModeStatus)
        {
            Zoom.IsZoomingModeEnabled.Value = zoomingModeStatus;
        }

        private static AxisType GetVerticalAxisTypeFromProjection(TotalFocusingMethodProjectionType type)
        {
            return type == TotalFocusingMethodProjectionType.Side ? AxisType.LowerLimitDepth : AxisType.UpperLimitDepth;
        }

        private IReadOnlyZoomPan GetCurrentHorizontalZoomPan()
        {
            // Reference zoom pans of the time and vertical axes are what the adapter is
            // initialized with.
            return GetDataAxis(AxisType.Time).InternalZoom.ReferenceZoomPan;
        }

        private IReadOnlyZoomPan GetCurrentVerticalZoomPan()
        {
            return GetDataAxis(VerticalAxisType).InternalZoom.ReferenceZoomPan;
        }

        private IInternalDisplayAxis GetDataAxis(AxisType axisType)
        {
            // The indexer expects the axis to exist, so it is used only for the time axis and
            // VerticalAxisType, which are created during binding.
            return DisplayAxes.InternalDataAxes[axisType];
        }

        private void InitializeAxisAndCursors()
        {
            // Horizontal then vertical axes, then the zoom mode, then BindAxes, which looks up the
            // depth axes just created.
            InitializeHorizontalAxis();
            InitializeVerticalAxis();

            Zoom.IsZoomingModeEnabled.Value = CurrentScanConfiguration.ZoomingModeStatus.Value;

            BindAxes();
        }

        private void InitializeHorizontalAxis()
        {
            // The scan axis is the time display axis's reference axis; its cursor position pair is
            // disposed on unbind.
            var displayAxis = CreateScanDisplayAxis();
            _scanAxis = displayAxis.InternalReferenceAxis;

            var positionPair = CurrentScanConfiguration.CreateCursorPositionPair(AxisType.Time);
            _configurationBoundDisposables.Add(positionPair);
            CreateAndAddCursor(displayAxis, CursorUsage.Reference, positionPair.Reference);
            CreateAndAddCursor(displayAxis, CursorUsage.Measure, positionPair.Measure);
        }

        private IInternalDisplayAxis CreateScanDisplayAxis()
        {
            // The numeric axis is built from the scan limits and the distance unit, and its start
            // and range drive the time display axis linked to the scan zoom.
            uint groupId = GetGroupId();
            var scanModelAxis = CurrentScanConfiguration.PatchAxisContainer.Scan;
            NumericPropertyAxis scanAxis = new NumericPropertyAxis(
                scanModelAxis.Limits,
                Tool.Units.Instance.DistanceUnitType.ChoiceValue);
            _configurationBoundDisposables.Add(scanAxis);

            return CreateLinkAndAddAxis(
                AxisType.Time,
                groupId,
                scanModelAxis.Zoom,
                scanAxis.Start,
                scanAxis.Range);
        }

        private void InitializeVerticalAxis()
        {
            uint groupId = GetGroupId();
            // Only the depth axis of VerticalAxisType is created, with cursors from
            // ChooseCursorSources.
            var depthAxis = CreateLinkAndAddAxis(VerticalAxisType, groupId);

            ChooseCursorSources(VerticalAxisType, out INumericProperty<double> depthCursorReference, out INumericProperty<double> depthCursorMeasure);
            CreateAndAddCursor(depthAxis, CursorUsage.Reference, depthCursorReference);
            CreateAndAddCursor(depthAxis, CursorUsage.Measure, depthCursorMeasure);
        }

        /// <summary>
        /// Picks the source of the cursor properties to use for the given axis type.
        /// </summary>
        /// <param name="axisType">The axis type to query for.</param>
        /// <param name="reference">The reference source.</param>
        /// <param name="measure">The measure source.</param>
        protected virtual void ChooseCursorSources(AxisType axisType, out INumericProperty<double> reference, out INumericProperty<double> measure)
        {
            // Only the two depth axis types have cursor sources; any other type throws.
            switch (axisType)
            {
                case AxisType.LowerLimitDepth:
                case AxisType.UpperLimitDepth:
                    var positionPair = CurrentScanConfiguration.CreateCursorPositionPair(axisType);
                    _configurationBoundDisposables.Add(positionPair);
                    reference = positionPair.Reference;
                    measure = positionPair.Measure;
                    break;

                default:
                    throw new ArgumentException(nameof(axisType));
            }
        }

        private void InitializePaletteAxis()
        {
            // After the palette axis is made, the palette is set and bound to the axis elements
            // only when the TFM amplitude palette axis exists.
            CreatePaletteAxis(DisplayPaletteType.TFMAmplitude, CurrentScanConfiguration.PalettesState);

            Palette.Value = CurrentScanConfiguration.Palettes.TFMAmplitudePalettes[0];

            if (DisplayAxes.InternalPaletteAxes.TryGetValue(
                DisplayPaletteType.TFMAmplitude,
                out var paletteAxis))
            {
                paletteAxis.InternalElements.BindModelPalette(Palette);
            }
        }
    }
}
