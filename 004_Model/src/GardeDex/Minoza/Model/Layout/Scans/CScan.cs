/*
 * Drives a C-scan view of one target group: it binds to a scan configuration, builds the
 * horizontal and vertical display axes with their cursors, chooses a palette from the group's
 * C-scan data source, and feeds the business pipeline. BindToConfiguration must run first. It sets
 * the target group, picks the axis types, creates the axes and then the data cursors (which read
 * those axes), and subscribes to model events. ConfigurePipeline needs that binding and stores the
 * pipeline configurator, which later change handlers reuse to re-apply the data source and replay
 * playback data. UnbindConfiguration undoes the subscriptions and disposes per-configuration
 * objects, but keeps the data cursor instances so a later bind can update them in place.
 */
#region Using Directives

using Minoza.BusinessCore;
using Minoza.BusinessCore.Data.Buffer;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Inspection;
using Minoza.Model.Inspection.Encoder;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Axes.Binding;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using IAxis = Minoza.Model.Layout.Axes.IAxis;
using Minoza.Model.Layout.Extensions;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Layout.Utils;
using Minoza.Model.Generic;
using Minoza.Model.Playback;
using Minoza.Model.Position;
using Minoza.Model.Tool;
using Minoza.Model.Validation;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.Zoom;

using BaseUtil.Net.Data;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using GateEventType = Minoza.Model.UltrasoundTechnology.Gate.GateEventType;
using UltrasoundCorrectionType = Minoza.Model.UltrasoundTechnology.UltrasoundCorrectionType;
using RectificationType = Minoza.Model.UltrasoundTechnology.RectificationType;
using IContext = Minoza.Model.UltrasoundTechnology.IContext;
using DataCursor = Minoza.Model.Layout.Cursors.DataCursor;

#endregion Using Directives

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// The properties and helpers that read _currentScanConfiguration or TargetGroup dereference
    /// them directly, so they are only usable between BindToConfiguration and UnbindConfiguration.
    /// </summary>
    internal sealed class CScan : SurfaceScanBase, ICScan, IConfigurableScan
    {
        #region Private Member Variables

        /// <summary>
        /// Used to replay C-scan data after the data source is re-applied, and to replay minimum
        /// thickness readings when the thickness source changes while another palette is active.
        /// </summary>
        private readonly IPlaybackCommandManager _playbackCommandManager;

        /// <summary>
        /// Created once per instance and not reset on unbind, so cycle handlers subscribed here
        /// survive re-binding.
        /// </summary>
        private readonly HistoryViewPipelineAdapter _pipelineAdapter = new HistoryViewPipelineAdapter();

        /// <summary>
        /// Set by BindToConfiguration and set back to null by UnbindConfiguration;
        /// ConfigurePipeline uses that null to detect a missing bind.
        /// </summary>
        private ICScanConfiguration _currentScanConfiguration;

        /// <summary>
        /// Stored by ConfigurePipeline. The data source, thickness source and thickness limit
        /// handlers read it to reach the same MultiContextCScanData configurator, so those handlers
        /// need ConfigurePipeline to have run.
        /// </summary>
        private IBusinessPipelineConfigurator _businessPipelineConfigurator;

        /// <summary>
        /// Binds the context display axis (angle or virtual probe aperture) to the context
        /// collection; BindContextAxis unbinds and replaces it each time it runs.
        /// </summary>
        private ContextAxisBinder _contextAxisBinder;

        /// <summary>
        /// Axis types currently shown on each side. IsUsing, cursor visibility, the zoom
        /// adjustments and the data cursors all key on these values, and the change handlers
        /// compare them with freshly computed types to decide whether to rebuild an axis.
        /// </summary>
        private AxisType _horizontalAxisType;
        private AxisType _verticalAxisType;

        /// <summary>
        /// Only set while the vertical axis is a context axis and the group has more than one
        /// context; otherwise it stays null.
        /// </summary>
        private DataCursor _contextDataCursor;

        /// <summary>
        /// Created on first initialization and afterwards updated in place. The vertical one is set
        /// to null while the vertical axis is a context axis, so at most one of
        /// _verticalAxisDataCursor and _contextDataCursor is non-null.
        /// </summary>
        private PatchDataCursor _horizontalAxisDataCursor;
        private PatchDataCursor _verticalAxisDataCursor;

        /// <summary>
        /// Scan-axis encoder choice, re-resolved whenever the configured encoders collection
        /// changes; null when no scan encoder is configured.
        /// </summary>
        private IChoiceProperty<EncoderIdentifier> _currentScanConfiguredEncoder;

        /// <summary>
        /// Holds the exact collection instance that was subscribed to, so UnbindConfiguration
        /// removes the handler from that instance even if the group's contexts value has changed
        /// since.
        /// </summary>
        private IContextCollection _observedContextCollection;

        /// <summary>
        /// Collects the value triggers created in RegisterToModelEvents so they can all be released
        /// together on unbind.
        /// </summary>
        private readonly DisposableComposite _observers = new DisposableComposite();

        /// <summary>
        /// Collects objects created per configuration, such as cursor position pairs and numeric
        /// property axes, and disposes them on unbind.
        /// </summary>
        private readonly DisposableComposite _configurationBoundDisposables = new DisposableComposite();

        /// <summary>
        /// Current palette type. It starts at the constructor argument and then follows the data
        /// source: Position, Amplitude or CouplingCheck.
        /// </summary>
        private readonly ValueProperty<PaletteType> _paletteType;

        #endregion Private Member Variables

        #region Construction/Destruction

        public CScan(IDisplayAxisFactory displayAxisFactory, ICursorFactory cursorFactory, IZoomCommand zoomCommand, IPlaybackCommandManager playbackCommandManager, PaletteType paletteType) :
            base(displayAxisFactory, cursorFactory, zoomCommand, playbackCommandManager)
        {
            // The argument is checked here because this class keeps its own reference for playback
            // commands.
            if (playbackCommandManager == null)
            {
                throw new ArgumentNullException(nameof(playbackCommandManager));
            }

            _playbackCommandManager = playbackCommandManager;

            // Only the palette type is initialized here; axes, cursors and palettes wait for
            // BindToConfiguration.
            _paletteType = CreatePaletteTypeValueProperty(paletteType);
        }

        #endregion Construction/Destruction

        #region Public Properties

        /// <summary>
        /// Index into TargetGroup.CScanDataSources. It must be set before BindToConfiguration,
        /// which indexes the list with it, and it must be a valid index whenever that list is
        /// non-empty.
        /// </summary>
        public int DataSourceIndex { get; set; }

        public IReadOnlyValueProperty<PaletteType> PaletteType
        {
            get { return _paletteType; }
        }

        /// <summary>
        /// Only read by GetContextAxisDirection, where it allows the context axis direction to be
        /// reversed at a 90 degree skew.
        /// </summary>
        public bool IsVertical { get; set; }

        /// <summary>
        /// Reads through the bound configuration, so it fails when nothing is bound.
        /// </summary>
        public IReadOnlyValueProperty<InspectionType> InspectionType
        {
            get { return _currentScanConfiguration.Inspection.Type; }
        }

        #endregion Public Properties

        #region ISurfaceScan Properties

        /// <summary>
        /// The zoom/pan pair is looked up by the palette type at each read, so a caller that reads
        /// again after a palette change gets the pair for the new type.
        /// </summary>
        public override IBoundedValue<double> PaletteZoom
        {
            get { return _currentScanConfiguration.TargetGroup.Zooms.GetZoomPan(_paletteType.Value).ZoomFactor; }
        }

        public override IBoundedValue<double> PalettePan
        {
            get { return _currentScanConfiguration.TargetGroup.Zooms.GetZoomPan(_paletteType.Value).PanFactor; }
        }

        /// <summary>
        /// Number of positions on the business data area's scan axis, not on the display axis.
        /// </summary>
        public override int ScanDataCount
        {
            get
            {
                return _currentScanConfiguration.Inspection.InternalPatch.BusinessDataArea.ScanAxis.Count;
            }
        }

        #endregion ISurfaceScan Properties

        #region Public Member Methods

        /// <summary>
        /// Order matters here. The target group is set before anything reads TargetGroup; the
        /// palette is decided before the palette axis is created; the axes exist before the data
        /// cursors read DisplayAxes.DataAxes; the base class binds after the axes exist. With a
        /// Position or Thickness source, the palette type given to the constructor is overwritten
        /// with Position.
        /// </summary>
        public void BindToConfiguration(IScanConfigurationFactory scanConfigurationFactory)
        {
            _currentScanConfiguration = CreateModelConfiguration<ICScanConfiguration>(scanConfigurationFactory);

            // Either position may be absent, so each subscription is guarded; both use the same
            // handler.
            if (_currentScanConfiguration.IndexPosition != null)
            {
                _currentScanConfiguration.IndexPosition.PropertyChanged += OnScanIndexPositionPropertyChanged;
            }
            if (_currentScanConfiguration.ScanPosition != null)
            {
                _currentScanConfiguration.ScanPosition.PropertyChanged += OnScanIndexPositionPropertyChanged;
            }

            // Sets TargetGroup, which every following step reads.
            SetTargetGroup(_currentScanConfiguration.TargetGroup, _currentScanConfiguration.CurrentGroup);

            // Kept for GetActiveVerticalAxisType and for a matching unsubscribe in
            // UnbindConfiguration.
            _observedContextCollection = TargetGroup.FormationSettings.Contexts.Value;

            // Linear formation shows the coupling-check palette whatever the data source. This
            // check comes before the data source lookup, so a linear group's data source flags are
            // not read here.
            if (TargetGroup.FormationSettings.Type.Value == UltrasoundTechnology.FormationType.Linear)
            {
                // Linear formation is a special case where the source TG cscan data source
                // does not apply - internally TFM gate is always set as the data source.

                UpdatePalette(Display.Palette.PaletteType.CouplingCheck);
            }
            else if (TargetGroup.CScanDataSources[DataSourceIndex].Value.IsPosition || TargetGroup.CScanDataSources[DataSourceIndex].Value.IsThickness)
            {
                // NOTE: Position and Thickness data sources are unique as they
                // require changing the MultiContextCScanData pipeline configurator,
                // which in turn changes to use the Position palette.

                _paletteType.Value = Display.Palette.PaletteType.Position;
                // The Position palette is taken from the configuration's position palettes instead
                // of the base class lookup.
                UpdatePalette(_paletteType.Value);
            }
            else
            {
                // Any other source keeps the palette type given to the constructor.
                UpdatePalette(_paletteType.Value);
            }

            // Must precede InitializeDataCursors, which reads both axis types from
            // DisplayAxes.DataAxes.
            InitializeAxesAndReferenceMeasurementCursors();

            // Copies the configured zooming mode before the data cursors and palette axis are
            // built.
            Zoom.IsZoomingModeEnabled.Value = _currentScanConfiguration.ZoomingModeStatus.Value;

            InitializeDataCursors();

            // Uses the palette type as decided above, so a Position or Thickness source gets a
            // Position palette axis.
            CreatePaletteAxis(_paletteType.Value, _currentScanConfiguration.PalettesState);

            // Subscribed only after the vertical axis exists, because the handler compares against
            // _verticalAxisType.
            _observedContextCollection.CollectionChanged += HandleContextCollectionChange;

            base.BindToConfiguration();

            RegisterToModelEvents();

            // This handles the case where the value changed while there was no top.
            // In this case we would not get property changed event if handled only by the property changed event.
            HandleZoomingModeStatus(_currentScanConfiguration.ZoomingModeStatus);

            // Applies the current cursor settings once at bind. The triggers registered above
            // cover later changes.
            UpdateCursorsVisibility(_currentScanConfiguration.ShowCursors.Value);
            UpdateCursorLabelsVisibility(_currentScanConfiguration.ShowCursorValues.Value);

            // The scan encoder is re-resolved whenever the configured encoders set changes.
            _currentScanConfiguration.Inspection.ConfiguredEncoders.CollectionChanged += OnConfiguredEncodersCollectionChanged;

            // Returns without subscribing when the group has no C-scan data sources.
            RegisterToDataSource();

            UpdateScanConfiguredEncoder();

            // A beam offsets observer is passed only when the context group allows editing the
            // beam positioning scan offset; otherwise null is passed.
            IPhasedArrayConventionalContextGroup contextGroup = _currentScanConfiguration.TargetGroup.BusinessPhasedArrayConventionalGroup;
            UpdateScanDisplayOffset(_currentScanConfiguration.PatchAxisContainer,
                TargetGroup.InternalProbeAssembly.InternalMechanicalSettings.ProbePositioning,
                _currentScanConfiguration.Inspection.InternalPatch.BusinessDataArea, null,
                contextGroup.CanEditBeamPositioningScanOffset() ? new BeamOffsetsObserver(contextGroup) : null);
        }

        /// <summary>
        /// Acts only while the configuration's state machine is Idle; position changes in any other
        /// state leave the zoom untouched.
        /// </summary>
        private void OnScanIndexPositionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_currentScanConfiguration.StateMachine.CurrentState != State.Idle)
            {
                return;
            }

            // The index axis is adjusted before the scan axis; each adjustment checks its own zoom
            // and unit independently.
            AdjustIndexAxis();
            AdjustScanAxis();
        }

        /// <summary>
        /// Runs only when the scan patch axis is zoomed and the scan position unit is a distance.
        /// It keeps the position plus the probe's scan offset visible on the current horizontal
        /// axis type. For example, position 120 with offset 5 keeps 125 in view.
        /// </summary>
        private void AdjustScanAxis()
        {
            if (_currentScanConfiguration.PatchAxisContainer.Scan.Zoom.IsZoomed() && UnitUtils.GetUnitTypeCategory(_currentScanConfiguration.ScanPosition.Unit) == UnitCategory.Distance)
            {
                double probeScanAxisOffset = _currentScanConfiguration.CurrentGroup.Value.SourceProbeAssembly.Value.MechanicalSettings.ScanOffset.Value;

                DisplayAxes.DataAxes[_horizontalAxisType].Zoom.KeepValueInZoom(_currentScanConfiguration.ScanPosition.Value + probeScanAxisOffset);
            }
        }

        /// <summary>
        /// Keeps a whole block of contexts in view rather than a single point. The block length is
        /// the index resolution times the context count, and the block that contains the index
        /// position is shifted by the probe index offset. It runs only when the index patch axis is
        /// zoomed and the unit is a distance.
        /// </summary>
        private void AdjustIndexAxis()
        {
            if (_currentScanConfiguration.PatchAxisContainer.Index.Zoom.IsZoomed() && UnitUtils.GetUnitTypeCategory(_currentScanConfiguration.IndexPosition.Unit) == UnitCategory.Distance)
            {
                double indexResolution = _currentScanConfiguration.Inspection.Patch.IndexResolution.Value;

                // If the index resolution is too small or the number of contexts is too big
                // the result of the sum of the two may produce an identical double value.

                int numberOfContexts = TargetGroup.FormationSettings.Contexts.Value.Count;
                double lociIndexLenght = indexResolution * numberOfContexts;

                // Truncates the position to whole blocks. For example, resolution 1.0 with 4
                // contexts gives a length of 4; position 10.5 gives (int)2.625 = 2, so the block
                // starts at 8 and ends at 12. With an index offset of 3, the range 11 to 15 is
                // kept in zoom with a zero margin.
                double lociIndexPositionStart = (int)(_currentScanConfiguration.IndexPosition.Value / lociIndexLenght) * lociIndexLenght;
                double lociIndexPositionEnd = lociIndexPositionStart + lociIndexLenght;

                // zoom using the theoretical measured position for probes with displacement
                // i.e with an index offset that is not on the same axis, or wedges,
                // but only if group level zoom

                double probeIndexOffset = _currentScanConfiguration.CurrentGroup.Value.SourceProbeAssembly.Value.MechanicalSettings.IndexOffset.Value;

                DisplayAxes.DataAxes[_verticalAxisType].Zoom.KeepValuesInZoom(lociIndexPositionStart + probeIndexOffset, lociIndexPositionEnd + probeIndexOffset, 0.0);
            }
        }

        /// <summary>
        /// The data cursors and the context binder are disposed only here, not on unbind, because
        /// unbinding keeps them for reuse.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _horizontalAxisDataCursor?.Dispose();
                _verticalAxisDataCursor?.Dispose();
                _contextDataCursor?.Dispose();
                _contextAxisBinder?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sends the move to the data cursor whose source axis matches the display axis's reference
        /// axis, checking horizontal first, then context, then vertical. If no cursor matches,
        /// nothing moves. The horizontal cursor exists once data cursors have been initialized.
        /// </summary>
        protected override void MoveDataCursor(IDisplayAxis axis, double position)
        {
            IAxis currentAxis = axis.ReferenceAxis;

            if (_horizontalAxisDataCursor.IsSourceAxisMatch(currentAxis))
            {
                _horizontalAxisDataCursor.Move(position);
            }
            else if (_contextDataCursor != null && _contextDataCursor.IsSourceAxisMatch(currentAxis))
            {
                _contextDataCursor.Move(position);
            }
            else if (_verticalAxisDataCursor != null && _verticalAxisDataCursor.IsSourceAxisMatch(currentAxis))
            {
                _verticalAxisDataCursor.Move(position);
            }
        }

        /// <summary>
        /// Uses the explicitly set GroupId unless the scan follows the current group; in that case
        /// the bound target group's ID is used.
        /// </summary>
        private uint GetGroupId()
        {
            if (!UseCurrentGroup)
            {
                return GroupId.Value;
            }
            return _currentScanConfiguration.TargetGroup.ID;
        }

        /// <summary>
        /// Unsubscribes from the data source first, because that step reads TargetGroup, which is
        /// cleared near the end. Event handlers are removed before the configuration reference is
        /// dropped. Per-configuration disposables, display axes and cursors are disposed; zoom
        /// links are removed; the base class unbinds last. Each step tolerates a scan that was
        /// never bound.
        /// </summary>
        public override void UnbindConfiguration()
        {
            UnregisterFromDataSource();

            if (_observedContextCollection != null)
            {
                _observedContextCollection.CollectionChanged -= HandleContextCollectionChange;
                _observedContextCollection = null;
            }

            if (_currentScanConfiguration != null)
            {
                if (_currentScanConfiguration.IndexPosition != null)
                {
                    _currentScanConfiguration.IndexPosition.PropertyChanged -= OnScanIndexPositionPropertyChanged;
                }
                if (_currentScanConfiguration.ScanPosition != null)
                {
                    _currentScanConfiguration.ScanPosition.PropertyChanged -= OnScanIndexPositionPropertyChanged;
                }
                _currentScanConfiguration.Inspection.ConfiguredEncoders.CollectionChanged -= OnConfiguredEncodersCollectionChanged;
                _currentScanConfiguration = null;
            }

            if (_currentScanConfiguredEncoder != null)
            {
                _currentScanConfiguredEncoder.PropertyChanged -= OnCurrentEncoderIdPropertyChanged;
                _currentScanConfiguredEncoder = null;
            }

            _observers.Dispose();
            _configurationBoundDisposables.Dispose();

            // Data cursors are unbound but kept, so the Initialize*DataCursor methods can call
            // Update on them after a new bind.
            _horizontalAxisDataCursor?.UnbindConfiguration();
            _verticalAxisDataCursor?.UnbindConfiguration();
            _contextDataCursor?.UnbindConfiguration();

            // The binder is released and dropped, and BindContextAxis creates a new one if a
            // context axis is built again.
            _contextAxisBinder?.Unbind();
            _contextAxisBinder = null;

            DisplayAxes.ClearAndDisposeElements();
            ClearAndDisposeCursors();

            Zoom.UnlinkAll();

            SetTargetGroup(null, null);
            base.UnbindConfiguration();
        }

        /// <summary>
        /// Throws if the configurator is null or if no configuration is bound. Otherwise it keeps
        /// the configurator for later handlers and picks the MultiContextCScanData configurator
        /// keyed by the C-scan frequency and the target group ID. It then applies the data source
        /// before switching the output to the GPU.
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

            _businessPipelineConfigurator = pipelineConfigurator;

            IMultiContextCScanDataConfigurator scanPipelineConfigurator = pipelineConfigurator.MultiContextCScanData[PipelineFrequency.CScan, TargetGroup.ID];

            ConfigureDataSource(scanPipelineConfigurator);

            ConfigurePipelineDirectToGpu(scanPipelineConfigurator);
        }

        /// <summary>
        /// Sends the C-scan output to the configuration's GPU destination.
        /// </summary>
        private void ConfigurePipelineDirectToGpu(IMultiContextCScanDataConfigurator scanPipelineConfigurator)
        {
            scanPipelineConfigurator.UseDirectToGpu = true;
            scanPipelineConfigurator.SetGpuDestination(_currentScanConfiguration.GpuDestination);

            scanPipelineConfigurator.RegisterBufferDataHandler(bufferContainer =>
            {
            });
        }

        public void ReleasePipelineConfiguration()
        {
        }

        /// <summary>
        /// Handlers are forwarded to the shared pipeline adapter; a null handler throws.
        /// </summary>
        public void SubscribeCycleHandler(TwoDimensionalCycleWithPaletteAndStatusHandler cycleHandler)
        {
            if (cycleHandler == null)
            {
                throw new ArgumentNullException("cycleHandler");
            }

            _pipelineAdapter.SubscribeCycleHandler(cycleHandler);
        }

        /// <summary>
        /// Same null rule as subscribing; removal goes through the same adapter.
        /// </summary>
        public void UnsubscribeCycleHandler(TwoDimensionalCycleWithPaletteAndStatusHandler cycleHandler)
        {
            if (cycleHandler == null)
            {
                throw new ArgumentNullException("cycleHandler");
            }

            _pipelineAdapter.UnsubscribeCycleHandler(cycleHandler);
        }

        /// <summary>
        /// Returns true only when the first vertical data display axis exists and its direction is
        /// LeftToRight. It returns false when there are no display axes, no vertical axis, or no
        /// direction.
        /// </summary>
        public bool IsVerticalAxisInverted()
        {
            var verticalAxis = DisplayAxes?.GetFirstOrientedDataDisplayAxis(Orientation.Vertical);

            return verticalAxis?.Direction == null ? false : verticalAxis.Direction.Value == Direction.LeftToRight;
        }

        #endregion Public Member Methods

        #region ICScan Properties

        /// <summary>
        /// Checks whether the internal TG is UT.
        /// </summary>
        /// <returns> true if the TG is UT otherwise false. </returns>
        public bool IsUtGroup()
        {
            return TargetGroup.GroupTechnology.Value == UltrasoundTechnology.Technology.Ut;
        }

        #endregion ICScan Properties

        #region ISurfaceScan Methods

        /// <summary>
        /// True only for the two axis types currently displayed, so a context axis type counts when
        /// it is the vertical axis.
        /// </summary>
        public override bool IsUsing(AxisType type)
        {
            return type == _horizontalAxisType || type == _verticalAxisType;
        }

        /// <summary>
        /// Compares against the live palette type, which can change after a data source change.
        /// </summary>
        public override bool IsUsing(PaletteType type)
        {
            return type == _paletteType.Value;
        }

        /// <summary>
        /// Position and CouplingCheck use the first palette in the configuration's matching list,
        /// so that list must not be empty; every other type goes to the base class.
        /// </summary>
        protected override void UpdatePalette(PaletteType paletteType)
        {
            if (paletteType == Display.Palette.PaletteType.Position)
            {
                Palette.Value = _currentScanConfiguration.Palettes.PositionPalettes[0];
            }
            else if (paletteType == Display.Palette.PaletteType.CouplingCheck)
            {
                Palette.Value = _currentScanConfiguration.Palettes.CouplingCheckPalettes[0];
            }
            else
            {
                base.UpdatePalette(paletteType);
            }
        }

        /// <summary>
        /// Runs at bind and on every ShowCursors change. A cursor on an axis that is no longer
        /// shown stays hidden even when cursors are turned on.
        /// </summary>
        protected override void UpdateCursorsVisibility(bool showCursors)
        {
            // The reference measurement cursors should only be visible
            // if their axis is the actual scan/index axis.

            foreach (IInternalCursor cursor in Cursors)
            {
                cursor.IsVisible.Value = showCursors &&
                    (cursor.ReferenceAxis.Type == _horizontalAxisType || cursor.ReferenceAxis.Type == _verticalAxisType);
            }
        }

        #endregion ISurfaceScan Methods

        #region Added to Handle IndexCount in Calipers Bug

        /// <summary>
        /// Any change to the encoders collection re-resolves the scan encoder.
        /// </summary>
        private void OnConfiguredEncodersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateScanConfiguredEncoder();
        }

        #endregion Added to Handle IndexCount in Calipers Bug

        /// <summary>
        /// Removes the handler from the old encoder before looking up the new one, so a handler is
        /// never left attached to an encoder that is no longer current. The field stays null if no
        /// encoder is configured for the scan axis.
        /// </summary>
        private void UpdateScanConfiguredEncoder()
        {
            if (_currentScanConfiguredEncoder != null)
            {
                _currentScanConfiguredEncoder.PropertyChanged -= OnCurrentEncoderIdPropertyChanged;
            }

            _currentScanConfiguredEncoder = null;

            if (_currentScanConfiguration.Inspection.ConfiguredEncoders.TryGetValue(EncoderAxis.Scan, out _currentScanConfiguredEncoder))
            {
                _currentScanConfiguredEncoder.PropertyChanged += OnCurrentEncoderIdPropertyChanged;
            }
        }

        private static void OnCurrentEncoderIdPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string.Compare(e.PropertyName, "Value", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Re-applies the data source, then replays all C-scan data for this group so the view
        /// shows the new source.
        /// </summary>
        private void ConfigureDataSourceAndPlaybackData(IMultiContextCScanDataConfigurator pipelineConfigurator)
        {
            ConfigureDataSource(pipelineConfigurator);
            _playbackCommandManager.PlayAllCscanForOneGroup((int)TargetGroup.ID);
        }

        /// <summary>
        /// Checked in this order: an amplitude source with a gate sets the Amplitude palette; a
        /// position source with a gate looks up that gate's event type and sets the Position
        /// palette; otherwise a thickness source, if set, is applied with the Position palette. An
        /// amplitude or position source without a gate falls through to the thickness check. If
        /// none applies, nothing changes.
        /// </summary>
        private void ConfigureDataSource(IMultiContextCScanDataConfigurator pipelineConfigurator)
        {
            var dataSource = TargetGroup.CScanDataSources[DataSourceIndex].Value;

            if (dataSource.IsAmplitude)
            {
                if (dataSource.Gate != null)
                {
                    pipelineConfigurator.SetAmplitudeGateSource(DataSourceIndex, dataSource.Gate.Value);
                    ChangePaletteType(Display.Palette.PaletteType.Amplitude);
                    return;
                }
            }

            if (dataSource.IsPosition)
            {
                if (dataSource.Gate != null)
                {
                    // First throws InvalidOperationException when no internal gate has the source
                    // gate's ID.
                    GateEventType eventType = TargetGroup.InternalGates.First(g => g.ID == (uint)dataSource.Gate.Value).EventType.Value;

                    UltrasoundCorrectionType ultrasoundCorrectionType = TargetGroup.InternalFormationSettings.GetInternalUltrasoundFormation().InternalAScanWindow.UltrasoundCorrectionType.Value;

                    pipelineConfigurator.SetPositionGateSource(DataSourceIndex, dataSource.Gate.Value, eventType,
                        ultrasoundCorrectionType, TargetGroup.ThicknessSettings.ThicknessMinimum.Value, TargetGroup.ThicknessSettings.ThicknessMaximum.Value);
                    ChangePaletteType(Display.Palette.PaletteType.Position);
                    return;
                }
            }

            if (TargetGroup.ThicknessSource.Value != null)
            {
                // Else, handle the case if Thickness was chosen.
                pipelineConfigurator.SetThicknessSource(DataSourceIndex, TargetGroup.ThicknessSource.Value, TargetGroup.InternalThicknessSettings.MinimumThicknessValue.Value,
                    TargetGroup.InternalThicknessSettings.MaximumThicknessValue.Value);
                ChangePaletteType(Display.Palette.PaletteType.Position);
            }
        }

        /// <summary>
        /// Subscribes only to the entry selected by DataSourceIndex, not to the whole list.
        /// </summary>
        private void RegisterToDataSource()
        {
            if (TargetGroup.CScanDataSources.Count == 0)
            {
                return;
            }
            TargetGroup.CScanDataSources[DataSourceIndex].PropertyChanged += OnDataSourceChanged;
        }

        private void UnregisterFromDataSource()
        {
            // TargetGroup can already be null when unbinding a scan that was never bound or was
            // already unbound.
            if (TargetGroup == null || TargetGroup.CScanDataSources.Count == 0)
            {
                return;
            }
            TargetGroup.CScanDataSources[DataSourceIndex].PropertyChanged -= OnDataSourceChanged;
        }

        /// <summary>
        /// Ignores changes until the pipeline configuration has been applied; after that it
        /// re-applies the source and replays the data.
        /// </summary>
        private void OnDataSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_businessPipelineConfigurator.IsConfigurationApplied == false)
            {
                return;
            }

            IMultiContextCScanDataConfigurator pipelineConfigurator = _businessPipelineConfigurator.MultiContextCScanData[PipelineFrequency.CScan, TargetGroup.ID];
            ConfigureDataSourceAndPlaybackData(pipelineConfigurator);
        }

        /// <summary>
        /// Does nothing when the type is unchanged. Otherwise it creates the new palette axis,
        /// removes the other axis of the Position/Amplitude pair, and updates the palette. For
        /// example, switching from Amplitude to Position creates a Position axis and removes the
        /// Amplitude axis.
        /// </summary>
        private void ChangePaletteType(PaletteType paletteType)
        {
            if (_paletteType.Value == paletteType)
            {
                return;
            }

            _paletteType.Value = paletteType;
            // Note: the paletteType refers tot he currently active palette axis, while the axisToBeRemovedPaletteType
            // refers to the obsolete palette axis that is being removed, palette being either Position or Amplitude.
            PaletteType axisToBeRemovedPaletteType = paletteType == Display.Palette.PaletteType.Position ? Display.Palette.PaletteType.Amplitude : Display.Palette.PaletteType.Position;

            CreatePaletteAxis(paletteType, _currentScanConfiguration.PalettesState);

            RemovePaletteAxis(axisToBeRemovedPaletteType, _currentScanConfiguration.PalettesState);

            UpdatePalette(paletteType);
        }

        /// <summary>
        /// Builds an observable value holding the initial type, then wraps it in a value property.
        /// Both builders come from shared pools, are reset before use, and log through the
        /// diagnostic singleton.
        /// </summary>
        private static ValueProperty<PaletteType> CreatePaletteTypeValueProperty(PaletteType paletteType)
        {
            Action<string> loggingAction = DiagnosticSingleton.HandlePropertyLogging;

            var observableValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<PaletteType>(loggingAction, "CreatePaletteTypeValueProperty").
                Reset().
                SetValue(paletteType).
                BuildResult("_paletteType_Value");

            return PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<PaletteType>(loggingAction, "CreatePaletteTypeValueProperty").
                Reset().
                SetSourceValue(observableValue).
                BuildResult("_paletteType_Property");
        }

        /// <summary>
        /// Sets the axis direction first, then replaces any previous binder. The virtual probe
        /// aperture type gets an aperture binder, and any other context type gets an angle binder,
        /// both over the group's current contexts.
        /// </summary>
        private void BindContextAxis(AxisType axisType)
        {
            var contextDisplayAxis = DisplayAxes.InternalDataAxes[axisType];
            contextDisplayAxis.Direction.Value = GetContextAxisDirection();

            IInternalAxis axis = contextDisplayAxis.InternalReferenceAxis;

            _contextAxisBinder?.Unbind();

            IContextCollection contextCollection = TargetGroup.FormationSettings.Contexts.Value;
            if (axisType == AxisType.VirtualProbeAppertureAxisType)
            {
                _contextAxisBinder = new VirtualProbeAppertureAxisBinder(axis, contextCollection);
            }
            else
            {
                _contextAxisBinder = new ContextAngleAxisBinder(axis, contextCollection);
            }

            _contextAxisBinder.Bind();
        }

        /// <summary>
        /// The result is RightToLeft only when the scan is vertical and the probe skew is
        /// approximately 90 degrees; every other case is LeftToRight.
        /// </summary>
        private Direction GetContextAxisDirection()
        {
            // When switching to 0 degree formation in an about 90 degree skewed position,
            // the context axis direction has reversed sense, since the probe has been rotated
            // with the skew in the meanwhile.

            if (!IsVertical)
            {
                return Direction.LeftToRight;
            }

            if (!TargetGroup.SourceProbeAssembly.Value.Pulser.MechanicalSettings.SkewAngle.Value.AreApproximatelyEqual(90.0))
            {
                return Direction.LeftToRight;
            }

            return Direction.RightToLeft;
        }

        /// <summary>
        /// Rebuilds the vertical axis and the data cursors only if the context change alters the
        /// active vertical type. For example, when angle selection stops being available, Angle
        /// changes to VirtualProbeAppertureAxisType.
        /// </summary>
        private void HandleContextCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (GetActiveVerticalAxisType() == _verticalAxisType)
            {
                return;
            }

            UnLinkAndRemoveAxisThenRemoveCursors(_verticalAxisType);
            InitializeVerticalAxis();
            InitializeDataCursors();
        }

        /// <summary>
        /// A context axis is linked and bound to the contexts without measurement or reference
        /// cursors. An index axis gets both cursors and may have its ruler color overridden.
        /// </summary>
        private void InitializeVerticalAxis()
        {
            _verticalAxisType = GetActiveVerticalAxisType();

            if (IsContextAxis(_verticalAxisType))
            {
                uint groupId = GetGroupId();
                CreateLinkAndAddAxis(_verticalAxisType, groupId);
                BindContextAxis(_verticalAxisType);
            }
            else
            {
                CreateAxisWithCursors(_verticalAxisType);
                OverrideIndexAxisColor();
            }
        }

        private void OverrideIndexAxisColor()
        {
            // Since the index cursors are shared when usig TRL+VPA or TRL+ANG formations, whenever
            // changing to TRL formation, but displaying as ANG or VPA, the index axis color does not
            // get updated from VPA/0 degree to normal TRL color. Meaning that when switching to VPA/ANG
            // formation again, the color is now displayed in the obsolete VPA color (white).
            // To overcome this, check explicitly for these cases and apply orientated index-TRL color.

            if (_verticalAxisType != AxisType.Index || !IsZeroDegreesFormation())
            {
                return;
            }

            // Returns without change if the index display axis was not created.
            IInternalDisplayAxis verticalAxis;
            if (!DisplayAxes.InternalDataAxes.TryGetValue(_verticalAxisType, out verticalAxis))
            {
                return;
            }

            // Every ruler on the index axis gets the oriented-index color without correction;
            // elements without a ruler are skipped.
            Color color = ColorUtils.GetRulerColorSet(AxisType.OrientedIndex, UltrasoundCorrectionType.None).Color;
            foreach (IDisplayAxisElement e in verticalAxis.Elements)
            {
                if (!e.HasRuler)
                {
                    continue;
                }

                e.Ruler.Color.Value = color;
            }
        }

        /// <summary>
        /// Zero degrees means a Conventional0 formation, or a Conventional formation whose
        /// refracted angle is approximately 0.
        /// </summary>
        private bool IsZeroDegreesFormation()
        {
            bool isConventional0Degrees = TargetGroup.FormationSettings.Type.Value == UltrasoundTechnology.FormationType.Conventional0;

            bool isTRLconventionalRefractedAngle = TargetGroup.FormationSettings.Type.Value == UltrasoundTechnology.FormationType.Conventional &&
                TargetGroup.FormationSettings.Conventional.Value.RefractedAngle.Value.AreApproximatelyEqual(0.0);

            return isConventional0Degrees || isTRLconventionalRefractedAngle;
        }

        /// <summary>
        /// Only Angle and VirtualProbeAppertureAxisType are context axes; Index and Scan are not.
        /// </summary>
        private static bool IsContextAxis(AxisType axisType)
        {
            return axisType == AxisType.Angle || axisType == AxisType.VirtualProbeAppertureAxisType;
        }

        /// <summary>
        /// The horizontal axis shows Scan when the skew is perfectly aligned with the index and
        /// Index otherwise.
        /// </summary>
        private AxisType GetActiveHorizontalAxisType()
        {
            bool isNeverSkewed = SkewUtils.IsPerfectlyAlignedWithIndex(TargetGroup.SourceProbeAssembly.Value.Pulser.MechanicalSettings.SkewAngle.Value);

            return isNeverSkewed ? AxisType.Scan : AxisType.Index;
        }

        /// <summary>
        /// Index is chosen for Index_2D inspections or Conventional0 formations. Otherwise Angle is
        /// chosen when angle selection is available, else the virtual probe aperture. This reads
        /// _observedContextCollection, so it needs a bound configuration.
        /// </summary>
        private AxisType GetActiveVerticalAxisType()
        {
            if (InspectionType.Value == Inspection.InspectionType.Index_2D || TargetGroup.FormationSettings.Type.Value == UltrasoundTechnology.FormationType.Conventional0)
            {
                return AxisType.Index;
            }

            return _observedContextCollection.ContextSelector.IsAngleSelectionAvailable ? AxisType.Angle : AxisType.VirtualProbeAppertureAxisType;
        }

        private static bool IsScanAxis(AxisType axisType)
        {
            return axisType == AxisType.Scan;
        }

        private static bool IsIndexAxis(AxisType axisType)
        {
            return axisType == AxisType.Index;
        }

        #region Configuration Event Handlers

        /// <summary>
        /// Every trigger goes into _observers so that UnbindConfiguration can release them all at
        /// once.
        /// </summary>
        private void RegisterToModelEvents()
        {
            _observers.Add(_currentScanConfiguration.ShowCursors.CreateValueActionTrigger<bool>(UpdateCursorsVisibility));
            _observers.Add(_currentScanConfiguration.ShowCursorValues.CreateValueActionTrigger<bool>(UpdateCursorLabelsVisibility));

            _observers.Add(TargetGroup.SourceProbeAssembly.Value.Pulser.MechanicalSettings.SkewAngle.CreateValueActionTrigger<double>(OnProbeSkewAngleChanged));
            _observers.Add(TargetGroup.AmplitudeSettings.RectificationType.CreateValueActionTrigger<RectificationType>(OnRectificationTypeChanged));
            _observers.Add(TargetGroup.ThicknessSource.CreateValueActionTrigger<IThicknessSource>(OnThicknessSourceChanged));
            _observers.Add(TargetGroup.ThicknessSettings.ThicknessMinimum.CreateValueActionTrigger<double>(OnThicknessMinMaxChanged));
            _observers.Add(TargetGroup.ThicknessSettings.ThicknessMaximum.CreateValueActionTrigger<double>(OnThicknessMinMaxChanged));
            _observers.Add(_currentScanConfiguration.Inspection.Type.CreateValueActionTrigger<InspectionType>(OnInspectionTypeChanged));
        }

        /// <summary>
        /// Always rebuilds the vertical axis and data cursors, even if the computed type is
        /// unchanged.
        /// </summary>
        private void OnInspectionTypeChanged(InspectionType inspectionType)
        {
            UnLinkAndRemoveAxisThenRemoveCursors(_verticalAxisType);
            InitializeVerticalAxis();
            InitializeDataCursors();
        }

        /// <summary>
        /// Rebuilds only when the skew moves the horizontal axis between Scan and Index.
        /// </summary>
        private void OnProbeSkewAngleChanged(double probeSkewAngle)
        {
            if (GetActiveHorizontalAxisType() == _horizontalAxisType)
            {
                return;
            }

            UnLinkAndRemoveAxisThenRemoveCursors(_horizontalAxisType);
            InitializeHorizontalAxis();
            InitializeDataCursors();
        }

        /// <summary>
        /// Rectification only affects the amplitude palette, so other palette types ignore it.
        /// </summary>
        private void OnRectificationTypeChanged(RectificationType rectificationType)
        {
            if (_paletteType.Value != Display.Palette.PaletteType.Amplitude)
            {
                return;
            }

            UpdatePaletteAndAxis(_paletteType.Value);
        }

        /// <summary>
        /// With the Position palette, the data source is re-applied and replayed; otherwise only
        /// minimum thickness readings are replayed.
        /// </summary>
        private void OnThicknessSourceChanged(IThicknessSource thicknessSource)
        {
            if (_paletteType.Value == Display.Palette.PaletteType.Position)
            {
                IMultiContextCScanDataConfigurator scanPipelineConfigurator = _businessPipelineConfigurator.MultiContextCScanData[PipelineFrequency.CScan, TargetGroup.ID];
                ConfigureDataSourceAndPlaybackData(scanPipelineConfigurator);
            }
            else
            {
                _playbackCommandManager.PlayAllWithMinimumThicknessReadings();
            }
        }

        /// <summary>
        /// Both the minimum and the maximum triggers land here. The new limits reach the pipeline
        /// and the palette axis only while the Position palette is active.
        /// </summary>
        private void OnThicknessMinMaxChanged(double thicknessValue)
        {
            if (_paletteType.Value != Display.Palette.PaletteType.Position)
            {
                return;
            }

            IMultiContextCScanDataConfigurator scanPipelineConfigurator = _businessPipelineConfigurator.MultiContextCScanData[PipelineFrequency.CScan, TargetGroup.ID];
            ConfigureDataSourceAndPlaybackData(scanPipelineConfigurator);
            UpdatePaletteAndAxis(_paletteType.Value);
        }

        #endregion Configuration Event Handlers

        private void InitializeHorizontalAxis()
        {
            _horizontalAxisType = GetActiveHorizontalAxisType();
            CreateAxisWithCursors(_horizontalAxisType);
        }

        /// <summary>
        /// Each axis gets one measurement and one reference cursor from a position pair; the pair
        /// is tracked for disposal at unbind.
        /// </summary>
        private void CreateAxisWithCursors(AxisType axisType)
        {
            IInternalDisplayAxis displayAxis = CreateDisplayAxis(axisType);

            IPositionPairWithDelta positionPairWithDelta = _currentScanConfiguration.CreateCursorPositionPair(axisType);
            _configurationBoundDisposables.Add(positionPairWithDelta);

            CreateAndAddCursor(displayAxis, CursorUsage.Measurement, positionPairWithDelta.Measure);
            CreateAndAddCursor(displayAxis, CursorUsage.Reference, positionPairWithDelta.Reference);
        }

        /// <summary>
        /// Only Index and Scan are accepted, and any other type throws. Context axis types never
        /// reach this method because InitializeVerticalAxis sends them straight to
        /// CreateLinkAndAddAxis.
        /// </summary>
        private IInternalDisplayAxis CreateDisplayAxis(AxisType axisType)
        {
            if (IsIndexAxis(axisType))
            {
                return CreateIndexDisplayAxis();
            }
            else if (IsScanAxis(axisType))
            {
                return CreateScanDisplayAxis();
            }

            throw new InvalidOperationException(string.Format("Unexpected {0} '{1}'.", nameof(AxisType), axisType));
        }

        /// <summary>
        /// The axis range comes from the scan patch axis limits, uses the current distance unit and
        /// the data area's scan resolution, and is linked to the patch axis zoom.
        /// </summary>
        private IInternalDisplayAxis CreateScanDisplayAxis()
        {
            uint groupId = GetGroupId();

            var axis = _currentScanConfiguration.PatchAxisContainer.Scan;

            var rangePropertyAxis = new NumericPropertyAxis(axis.Limits,
                Tool.Units.Instance.DistanceUnitType.ChoiceValue,
                _currentScanConfiguration.Inspection.InternalPatch.BusinessDataArea.ScanResolution);

            _configurationBoundDisposables.Add(rangePropertyAxis);

            return CreateLinkAndAddAxis(AxisType.Scan, groupId, axis.Zoom,
                rangePropertyAxis.Start, rangePropertyAxis.Range);
        }

        /// <summary>
        /// Same as the scan axis, but uses the index limits and the index cell resolution.
        /// </summary>
        private IInternalDisplayAxis CreateIndexDisplayAxis()
        {
            uint groupId = GetGroupId();

            var axis = _currentScanConfiguration.PatchAxisContainer.Index;

            var rangePropertyAxis = new NumericPropertyAxis(axis.Limits,
                Tool.Units.Instance.DistanceUnitType.ChoiceValue,
                _currentScanConfiguration.Inspection.InternalPatch.BusinessDataArea.IndexCellResolution);

            _configurationBoundDisposables.Add(rangePropertyAxis);

            return CreateLinkAndAddAxis(AxisType.Index, groupId, axis.Zoom,
                rangePropertyAxis.Start, rangePropertyAxis.Range);
        }

        /// <summary>
        /// Refreshes the palette axis limits for the palette kind first, then the palette, then the
        /// palette axis binding. Any palette type other than Position is treated as Amplitude for
        /// the limits.
        /// </summary>
        private void UpdatePaletteAndAxis(PaletteType paletteType)
        {
            if (paletteType == Display.Palette.PaletteType.Position)
            {
                UpdatePositionPaletteAxisLimits(DisplayAxes);
            }
            else
            {
                UpdateAmplitudePaletteAxisLimits(DisplayAxes);
            }

            UpdatePalette(paletteType);
            UpdatePaletteAxisModelPaletteBinding(paletteType);
        }

        /// <summary>
        /// Horizontal is built before vertical, and both must exist before the data cursors are
        /// initialized.
        /// </summary>
        private void InitializeAxesAndReferenceMeasurementCursors()
        {
            InitializeHorizontalAxis();
            InitializeVerticalAxis();
        }

        #region Cursor Helper Methods

        // Note: since the DataCursor instances involved here
        // are bound to displays adapters, we do not need to unbind
        // the model-target group position property,
        // nor do we need to dispose of it.

        private void InitializeDataCursors()
        {
            // Both reference axes are read before the old two-dimensional cursors are cleared; a
            // missing axis type in DataAxes would throw here.
            var horizontalAxis = DisplayAxes.DataAxes[_horizontalAxisType].ReferenceAxis;
            var verticalAxis = DisplayAxes.DataAxes[_verticalAxisType].ReferenceAxis;

            // Clears the previously added two-dimensional cursors so that re-initializing after an
            // axis change does not add them twice.
            ClearAndDisposeTwoDimensionalCursors();

            InitializeVerticalDataCursor(horizontalAxis, verticalAxis);
            InitializeHorizontalDataCursor(horizontalAxis, verticalAxis);
        }

        /// <summary>
        /// Follows the group's scan data cursor position and draws a vertical line. It is always
        /// tagged AxisType.Scan, even when the horizontal axis type is Index.
        /// </summary>
        private void InitializeHorizontalDataCursor(IAxis horizontalAxis, IAxis verticalAxis)
        {
            var property = TargetGroup.ScanDataCursor.Position;

            if (_horizontalAxisDataCursor == null)
            {
                _horizontalAxisDataCursor = new PatchDataCursor(horizontalAxis, verticalAxis,
                    _currentScanConfiguration.Inspection, _currentScanConfiguration.StateMachine,
                    Orientation.Vertical, property, horizontalAxis, AxisType.Scan);
            }
            else
            {
                _horizontalAxisDataCursor.Update(horizontalAxis, verticalAxis, _currentScanConfiguration.Inspection,
                    property, horizontalAxis, AxisType.Scan);
            }

            AddTwoDimensionalCursor(_horizontalAxisDataCursor.TwoDimensionalCursor);
        }

        /// <summary>
        /// Keeps only the cursor that matches the vertical axis kind and drops the other reference,
        /// so MoveDataCursor can match just the active one.
        /// </summary>
        private void InitializeVerticalDataCursor(IAxis horizontalAxis, IAxis verticalAxis)
        {
            if (IsContextAxis(_verticalAxisType))
            {
                InitializeContextDataCursor(horizontalAxis, verticalAxis);
                _verticalAxisDataCursor = null;
            }
            else
            {
                InitializeIndexDataCursor(horizontalAxis, verticalAxis);
                _contextDataCursor = null;
            }
        }

        /// <summary>
        /// Follows the group's index data cursor position, drawn as a horizontal line on the
        /// vertical axis.
        /// </summary>
        private void InitializeIndexDataCursor(IAxis horizontalAxis, IAxis verticalAxis)
        {
            var property = TargetGroup.IndexDataCursor.Position;

            if (_verticalAxisDataCursor == null)
            {
                _verticalAxisDataCursor = new PatchDataCursor(horizontalAxis, verticalAxis,
                    _currentScanConfiguration.Inspection, _currentScanConfiguration.StateMachine,
                    Orientation.Horizontal, property, verticalAxis, AxisType.Index);
            }
            else
            {
                _verticalAxisDataCursor.Update(horizontalAxis, verticalAxis, _currentScanConfiguration.Inspection,
                    property, verticalAxis, AxisType.Index);
            }

            AddTwoDimensionalCursor(_verticalAxisDataCursor.TwoDimensionalCursor);
        }

        /// <summary>
        /// With exactly one context, no context cursor is created and the field is cleared.
        /// </summary>
        private void InitializeContextDataCursor(IAxis horizontalAxis, IAxis verticalAxis)
        {
            IReadOnlyCollection<IContext> contexts = TargetGroup.FormationSettings.Contexts.Value;

            // Usually it never makes sense to display context cursor for a single context.
            // However, minimal configurable formations are always set to TRL/Single context
            // where the angle is always 45 degrees, thus we cannot use. 

            if (contexts.Count == 1)
            {
                _contextDataCursor = null;
                return;
            }

            // Declared dynamic because the angle and VPA selector properties are assigned to the
            // same variable, so the DataCursor constructor and Update overloads are resolved at
            // run time.
            dynamic property;
            AxisType axisType;

            if (_observedContextCollection.ContextSelector.IsAngleSelectionAvailable)
            {
                property = _observedContextCollection.ContextSelector.CurrentContextAngle;
                axisType = AxisType.Angle;
            }
            else
            {
                property = _observedContextCollection.ContextSelector.CurrentContextVPA;
                axisType = AxisType.VirtualProbeAppertureAxisType;
            }

            // Reused across re-initializations: created once, then updated with the current axes,
            // property and axis type.
            if (_contextDataCursor == null)
            {
                _contextDataCursor = new DataCursor(horizontalAxis, verticalAxis,
                    Orientation.Horizontal, property, verticalAxis, axisType);
            }
            else
            {
                _contextDataCursor.Update(horizontalAxis, verticalAxis,
                    property, verticalAxis, axisType);
            }

            AddTwoDimensionalCursor(_contextDataCursor.TwoDimensionalCursor);
        }

        #endregion Cursor Helper Methods
    }
}
