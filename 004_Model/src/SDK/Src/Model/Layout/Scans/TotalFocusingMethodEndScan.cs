/*
 * Builds the end-view model of a total focusing method scan, where one reference and one measure
 * cursor follow each of two 3D axes and a data cursor picks a column. BindToConfiguration creates
 * the axes, the cursors, the amplitude palette axis and the weld overlay, and registers the
 * pipeline adapter for the target group. ConfigurePipeline then attaches the adapter's WriteData
 * as the group's cycle data handler and, unless the legacy mode is set, passes the GPU destination
 * on. Changes to the amplitude palette zoom are pushed into the adapter as amplitude limits.
 * UnbindConfiguration removes the registration and disposes what binding created, so
 * BindToConfiguration must run before ConfigurePipeline and before any cursor, palette or zoom
 * member is used.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Layout.Weld;
using Minoza.Model.Position;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Scans
{
    internal sealed class TotalFocusingMethodEndScan : SurfaceScanBase, ITotalFocusingMethodEndScan
    {
        /// <summary>
        /// Set only by ConfigurePipeline and read by ConfigurePipelineToGpu, so the pipeline cannot
        /// be configured before a configurator has been supplied.
        /// </summary>
        private IBusinessPipelineConfigurator _businessPipelineConfigurator;
        /// <summary>
        /// Same object as the configuration's TargetGroup, captured during binding; its ID keys the
        /// pipeline lookup and the adapter's accessor, and its formation settings supply the
        /// computation zone.
        /// </summary>
        private Minoza.Model.UltrasoundTechnology.IGroup _group;
        private ITotalFocusingMethodEndScanConfiguration _currentScanConfiguration;
        /// <summary>
        /// Selects the displayed column on the horizontal axis; unlike the four measurement cursors
        /// it is never handed to AddTwoDimensionalCursor and is exposed only through
        /// ColumnDataCursor.
        /// </summary>
        private TfmIndexVolumetricCursor _columnDataCursor;
        /// <summary>
        /// Reference and measure cursors come in pairs: the index ones are built on the horizontal
        /// axis and the depth ones on the vertical axis.
        /// </summary>
        private TfmIndexVolumetricCursor _referenceIndexCursor;
        private TfmIndexVolumetricCursor _measureIndexCursor;
        private TfmDepthVolumetricCursor _referenceDepthCursor;
        private TfmDepthVolumetricCursor _measureDepthCursor;

        /// <summary>
        /// Receives cycle data through WriteData, passes it to subscribed cycle handlers and holds
        /// the amplitude palette limits; it is also the object registered with EmptyCyclePublisher.
        /// </summary>
        private readonly TotalFocusingMethodEndScanCycleBusinessPipelineAdapter _pipelineAdapter =
            new TotalFocusingMethodEndScanCycleBusinessPipelineAdapter();

        /// <summary>
        /// Triggers created while binding, including the palette zoom triggers from
        /// InitializePalette; UnbindConfiguration disposes and clears them all.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _observers = new List<PropertyChangeActionTrigger>();

        private readonly WeldOverlayHelper _weldOverlayHelper = new WeldOverlayHelper();
        private readonly TotalFocusingMethodAxisSynchronizer _totalFocusingMethodAxisSynchronizer =
            new TotalFocusingMethodAxisSynchronizer();

        /// <summary>
        /// Holds the cursor position objects created in InitializeAxisAndCursors so that
        /// UnbindConfiguration can dispose them together.
        /// </summary>
        private readonly DisposableComposite _configurationBoundDisposables = new DisposableComposite();

        public ITwoDimensionalCursor ColumnDataCursor => _columnDataCursor.TwoDimensionalCursor;

        public IWeldOverlay WeldOverlay => _weldOverlayHelper.WeldOverlay;

        public IValueProperty<bool> IsWeldOverlayVisible => _weldOverlayHelper.IsWeldOverlayVisible;

        public IValueProperty<bool> IsCenterLineVisible => _weldOverlayHelper.IsCenterLineVisible;

        /// <summary>
        /// Resolved on every access from the target group's TFMAmplitude zoom and pan, so it throws
        /// if the scan has not been bound.
        /// </summary>
        public override IBoundedValue<double> PaletteZoom =>
            _currentScanConfiguration.TargetGroup.Zooms.GetZoomPan(PaletteType.TFMAmplitude).ZoomFactor;

        public override IBoundedValue<double> PalettePan =>
            _currentScanConfiguration.TargetGroup.Zooms.GetZoomPan(PaletteType.TFMAmplitude).PanFactor;

        /// <summary>
        /// Number of positions on the scan axis of the inspection's business data area.
        /// </summary>
        public override int ScanDataCount =>
            _currentScanConfiguration.Inspection.InternalPatch.BusinessDataArea.ScanAxis.Count;

        public IObservableReadOnlyList<ILineIndicator> Columns { get; } =
            new LocalObservableList<ILineIndicator>(null);

        /// <summary>
        /// Only stores the pipeline mode; axes, cursors and pipeline registration are created later
        /// by BindToConfiguration and ConfigurePipeline.
        /// </summary>
        public TotalFocusingMethodEndScan(IDisplayAxisFactory displayAxisFactory, ICursorFactory cursorFactory,
            IZoomCommand zoomCommand, bool useLegacyPipeline)
            : base(displayAxisFactory, cursorFactory, zoomCommand, null)
        {
            UseLegacyPipeline = useLegacyPipeline;
        }

        public void BindToConfiguration(IScanConfigurationFactory scanConfigurationFactory)
        {
            // The configuration must come first, because every later step reads from it.
            _currentScanConfiguration = CreateModelConfiguration<ITotalFocusingMethodEndScanConfiguration>(scanConfigurationFactory);
            SetTargetGroup(_currentScanConfiguration.TargetGroup, _currentScanConfiguration.CurrentGroup);
            // Uses TargetGroup.ID, so SetTargetGroup has to run first; UnbindConfiguration removes
            // the adapter under the same key.
            _currentScanConfiguration.EmptyCyclePublisher.Add(TargetGroup.ID, _pipelineAdapter);
            // Must be set before InitializeAxisAndCursors, because GetComputationZone reads the
            // computation zone from _group.
            _group = _currentScanConfiguration.TargetGroup;

            InitializeAxisAndCursors();
            InitializePaletteAxis();

            // The weld overlay draws on the reference axes of the horizontal and vertical axes
            // created just above, so this has to follow InitializeAxisAndCursors.
            var weldXAxis = DisplayAxes.DataAxes[AxisType.Horizontal3D].ReferenceAxis;
            var weldYAxis = DisplayAxes.DataAxes[AxisType.Vertical3D].ReferenceAxis;
            _weldOverlayHelper.BindToConfiguration(weldXAxis, weldYAxis,
                _currentScanConfiguration.WeldSolid, _currentScanConfiguration.CustomWeldOverlay, _group,
                _currentScanConfiguration.ShowWeld, _currentScanConfiguration.ShowCenterLine);

            BindToConfiguration();

            // Zooming mode and cursor display then track later changes in the configuration.
            _observers.Add(_currentScanConfiguration.ZoomingModeStatus.CreateValueActionTrigger(OnZoomingModeStatusChanged));
            _observers.Add(_currentScanConfiguration.ShowCursors.CreateValueActionTrigger(UpdateCursorsVisibility));
            _observers.Add(
                _currentScanConfiguration.ShowCursorValues.CreateValueActionTrigger(UpdateCursorLabelsVisibility));

            // Applied once directly, so that cursor and label visibility match the current
            // configuration as soon as binding ends.
            UpdateCursorsVisibility(_currentScanConfiguration.ShowCursors.Value);
            UpdateCursorLabelsVisibility(_currentScanConfiguration.ShowCursorValues.Value);
        }

        public bool UseLegacyPipeline { get; }

        /// <summary>
        /// Only the weld helper is released here; axes, cursors, observers and the pipeline
        /// registration are released in UnbindConfiguration.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _weldOverlayHelper?.Dispose();
            }

            base.Dispose(disposing);
        }

        public override void UnbindConfiguration()
        {
            // The publisher is removed while TargetGroup is still set, because the next step
            // clears it and its ID would no longer be available.
            if (TargetGroup != null)
            {
                _currentScanConfiguration?.EmptyCyclePublisher.Remove(TargetGroup.ID, _pipelineAdapter);
            }

            SetTargetGroup(null, null);
            base.UnbindConfiguration();

            // Stops the zoom, cursor and palette triggers before the objects they act on are
            // disposed.
            _observers.ForEach(observer => observer.Dispose());
            _observers.Clear();

            _totalFocusingMethodAxisSynchronizer?.Dispose();

            _configurationBoundDisposables.Dispose();

            // The cursor fields keep their references after disposal, so a later binding takes the
            // Update branches in InitializeAxisAndCursors instead of creating new cursors.
            _referenceIndexCursor?.Dispose();
            _measureIndexCursor?.Dispose();
            _referenceDepthCursor?.Dispose();
            _measureDepthCursor?.Dispose();
            _columnDataCursor?.Dispose();
            _weldOverlayHelper?.UnbindConfiguration();

            DisplayAxes.ClearAndDisposeElements();
            ClearAndDisposeCursors();
            Zoom.UnlinkAll();
        }

        /// <summary>
        /// Needs a prior BindToConfiguration, because the GPU setup reads _group.ID and the scan
        /// configuration.
        /// </summary>
        public void ConfigurePipeline(IBusinessPipelineConfigurator pipelineConfigurator)
        {
            if (pipelineConfigurator == null)
            {
                throw new ArgumentNullException(nameof(pipelineConfigurator));
            }

            _businessPipelineConfigurator = pipelineConfigurator;
            ConfigurePipelineToGpu();
        }

        /// <summary>
        /// Looks up the end scan data configurator by frequency and group ID and registers the
        /// adapter's WriteData as its cycle data handler, which yields the accessor the adapter
        /// needs.
        /// </summary>
        private void ConfigurePipelineToGpu()
        {
            var scanPipelineConfigurator =
                _businessPipelineConfigurator.TotalFocusingMethodEndScanData[PipelineFrequency.TotalFocusingMethodEndScan, _group.ID];
            var groupDataAccessor = scanPipelineConfigurator.RegisterCycleDataHandler(_pipelineAdapter.WriteData);

            // The legacy path gives the adapter no GPU destination and leaves the configurator's
            // destination untouched.
            if (UseLegacyPipeline)
            {
                ConfigureLegacyPipeline(groupDataAccessor);
                return;
            }

            ConfigurePipeline(groupDataAccessor, scanPipelineConfigurator);
        }

        /// <summary>
        /// The adapter and the pipeline configurator receive the same GPU destination taken from
        /// the scan configuration.
        /// </summary>
        private void ConfigurePipeline(IGroupDataAccessor groupDataAccessor,
            ITotalFocusingMethodEndScanDataConfigurator scanPipelineConfigurator)
        {
            _pipelineAdapter.SetGroupDataAccessor(_group.ID, groupDataAccessor, _currentScanConfiguration.GpuDestination);
            scanPipelineConfigurator.SetGpuDestination(_currentScanConfiguration.GpuDestination);
        }

        private void ConfigureLegacyPipeline(IGroupDataAccessor groupDataAccessor)
        {
            _pipelineAdapter.SetGroupDataAccessor(_group.ID, groupDataAccessor, null);
        }

        public void ReleasePipelineConfiguration()
        {
        }

        /// <summary>
        /// Handlers are kept by the adapter, which calls them with each cycle and palette.
        /// </summary>
        public void SubscribeCycleHandler(TwoDimensionalCycleWithPaletteHandler cycleHandler)
        {
            _pipelineAdapter.SubscribeCycleHandler(cycleHandler);
        }

        public void UnsubscribeCycleHandler(TwoDimensionalCycleWithPaletteHandler cycleHandler)
        {
            _pipelineAdapter.UnsubscribeCycleHandler(cycleHandler);
        }

        /// <summary>
        /// Only the two 3D axes created in InitializeAxisAndCursors belong to this scan.
        /// </summary>
        public override bool IsUsing(AxisType type)
        {
            return type == AxisType.Horizontal3D || type == AxisType.Vertical3D;
        }

        public override bool IsUsing(PaletteType type)
        {
            return type == PaletteType.TFMAmplitude;
        }

        /// <summary>
        /// The first TFM amplitude palette is always chosen, so the palette list must not be empty;
        /// every other palette type goes to the base class.
        /// </summary>
        protected override void UpdatePalette(PaletteType paletteType)
        {
            if (paletteType == PaletteType.TFMAmplitude)
            {
                Palette.Value = _currentScanConfiguration.Palettes.TFMAmplitudePalettes[0];
            }
            else
            {
                base.UpdatePalette(paletteType);
            }
        }

        /// <summary>
        /// Moves on an axis that is not the column cursor's source are ignored; otherwise the point
        /// is converted to surface coordinates and the axis orientation decides which coordinate
        /// the cursor takes.
        /// </summary>
        protected override void MoveDataCursor(IDisplayAxis axis, Point pointPosition)
        {
            if (!_columnDataCursor.IsSourceAxisMatch(axis.ReferenceAxis))
            {
                return;
            }

            var convertedPointPosition = GetConvertedPointPosition(pointPosition);
            var position = ChoosePositionFromAxisOrientation(axis.Orientation.Value, convertedPointPosition);

            _columnDataCursor.Move(position);
        }

        /// <summary>
        /// The column data cursor is not among the cursors set here, so its visibility does not
        /// follow the ShowCursors setting.
        /// </summary>
        protected override void UpdateCursorsVisibility(bool showCursors)
        {
            base.UpdateCursorsVisibility(showCursors);

            _referenceIndexCursor.TwoDimensionalCursor.IsVisible.Value = showCursors;
            _measureIndexCursor.TwoDimensionalCursor.IsVisible.Value = showCursors;
            _referenceDepthCursor.TwoDimensionalCursor.IsVisible.Value = showCursors;
            _measureDepthCursor.TwoDimensionalCursor.IsVisible.Value = showCursors;
        }

        private uint GetGroupId()
        {
            // With UseCurrentGroup the target group's ID is used; otherwise the value of GroupId
            // is used.
            return UseCurrentGroup ? _currentScanConfiguration.TargetGroup.ID : GroupId.Value;
        }

        private IComputationZone GetComputationZone()
        {
            // Null when the group has no total focusing method settings; the null is passed as it
            // is to the synchronizer and to the cursors.
            return _group.FormationSettings.TotalFocusingMethod.Value?.ComputationZone;
        }

        private void OnZoomingModeStatusChanged(bool zoomingModeStatus)
        {
            Zoom.IsZoomingModeEnabled.Value = zoomingModeStatus;
        }

        /// <summary>
        /// On the first binding each cursor is created and the four measurement cursors are added
        /// to the base cursor list; on later bindings the same objects are updated with the new
        /// axes, positions and zone, while the specimen they were built with stays.
        /// </summary>
        private void InitializeAxisAndCursors()
        {
            var groupId = GetGroupId();
            var computationZone = GetComputationZone();
            var horizontalAxis = CreateLinkAndAddAxis(AxisType.Horizontal3D, groupId);
            var verticalAxis = CreateLinkAndAddAxis(AxisType.Vertical3D, groupId);

            // Keeps the horizontal and vertical reference axes in step with the computation zone.
            _totalFocusingMethodAxisSynchronizer.BindToConfiguration(computationZone,
                horizontalAxis.ReferenceAxis, verticalAxis.ReferenceAxis);

            var indexCursorPositions =
                _currentScanConfiguration.CreateCursorPositionPair(
                    AxisType.Horizontal3D); // Indexes are on horizontal axis
            var depthCursorPairPosition =
                _currentScanConfiguration.CreateCursorPositionPair(AxisType.Vertical3D); // Depths on vertical axis
            var indexDataCursorPosition =
                _currentScanConfiguration.CreateDataCursorPosition(
                    AxisType.Horizontal3D); // Indexes are on horizontal axis

            // The position objects are owned by this scan and are disposed in UnbindConfiguration.
            _configurationBoundDisposables.Add(indexCursorPositions);
            _configurationBoundDisposables.Add(depthCursorPairPosition);
            _configurationBoundDisposables.Add(indexDataCursorPosition);

            if (_referenceIndexCursor == null)
            {
                _referenceIndexCursor =
                    new TfmIndexVolumetricCursor(horizontalAxis, verticalAxis, indexCursorPositions.Reference,
                        computationZone,
                        _currentScanConfiguration.InternalSpecimen,
                        CursorUsage.Reference, UltrasoundColors.ReferenceCursorColor, AxisType.Horizontal3D);
                AddTwoDimensionalCursor(_referenceIndexCursor.TwoDimensionalCursor);
            }
            else
            {
                _referenceIndexCursor.Update(horizontalAxis, verticalAxis, indexCursorPositions.Reference, computationZone);
            }

            if (_measureIndexCursor == null)
            {
                _measureIndexCursor = new TfmIndexVolumetricCursor(horizontalAxis, verticalAxis,
                    indexCursorPositions.Measure, computationZone,
                    _currentScanConfiguration.InternalSpecimen,
                    CursorUsage.Measure, UltrasoundColors.MeasureCursorColor, AxisType.Horizontal3D);
                AddTwoDimensionalCursor(_measureIndexCursor.TwoDimensionalCursor);
            }
            else
            {
                _measureIndexCursor.Update(horizontalAxis, verticalAxis, indexCursorPositions.Measure,
                    computationZone);
            }

            if (_referenceDepthCursor == null)
            {
                _referenceDepthCursor = new TfmDepthVolumetricCursor(horizontalAxis, verticalAxis,
                    depthCursorPairPosition.Reference, computationZone,
                    _currentScanConfiguration.InternalSpecimen,
                    CursorUsage.Reference, UltrasoundColors.ReferenceCursorColor, AxisType.Vertical3D);
                AddTwoDimensionalCursor(_referenceDepthCursor.TwoDimensionalCursor);
            }
            else
            {
                _referenceDepthCursor.Update(horizontalAxis, verticalAxis, depthCursorPairPosition.Reference,
                    computationZone);
            }

            if (_measureDepthCursor == null)
            {
                _measureDepthCursor = new TfmDepthVolumetricCursor(horizontalAxis, verticalAxis,
                    depthCursorPairPosition.Measure, computationZone,
                    _currentScanConfiguration.InternalSpecimen,
                    CursorUsage.Measure, UltrasoundColors.MeasureCursorColor, AxisType.Vertical3D);
                AddTwoDimensionalCursor(_measureDepthCursor.TwoDimensionalCursor);
            }
            else
            {
                _measureDepthCursor.Update(horizontalAxis, verticalAxis, depthCursorPairPosition.Measure,
                    computationZone);
            }

            if (_columnDataCursor == null)
            {
                _columnDataCursor = new TfmIndexVolumetricCursor(horizontalAxis, verticalAxis,
                    indexDataCursorPosition.Position, computationZone,
                    _currentScanConfiguration.InternalSpecimen,
                    CursorUsage.Data, UltrasoundColors.DataCursorColor, AxisType.Horizontal3D);
            }
            else
            {
                _columnDataCursor.Update(horizontalAxis, verticalAxis, indexDataCursorPosition.Position,
                    computationZone);
            }

            // Set directly because the trigger on ZoomingModeStatus is only added after this
            // method returns.
            Zoom.IsZoomingModeEnabled.Value = _currentScanConfiguration.ZoomingModeStatus.Value;
        }

        /// <summary>
        /// After the base moves its own cursors, the converted X goes to the index cursor and the
        /// converted Y to the depth cursor of the same usage; other usages get no extra moves.
        /// </summary>
        public override void MoveAllCursorsAt(CursorUsage usage, Point pointPosition)
        {
            base.MoveAllCursorsAt(usage, pointPosition);

            var convertedPointPosition = GetConvertedPointPosition(pointPosition);
            if (usage == CursorUsage.Reference)
            {
                _referenceIndexCursor.MoveCursor(convertedPointPosition.X);
                _referenceDepthCursor.MoveCursor(convertedPointPosition.Y);
            }
            else if (usage == CursorUsage.Measure)
            {
                _measureIndexCursor.MoveCursor(convertedPointPosition.X);
                _measureDepthCursor.MoveCursor(convertedPointPosition.Y);
            }
        }

        public override void MoveCursorAt(ITwoDimensionalCursor cursor, Point pointPosition)
        {
            // Computed before the null check, so the conversion runs even when the cursor has no
            // value.
            var convertedPointPosition = GetConvertedPointPosition(pointPosition);

            if (cursor.Value == null)
            {
                return;
            }

            // A cursor on the vertical axis is a depth and takes the converted Y; every other
            // cursor takes the converted X.
            if (cursor.MainAxis == AxisType.Vertical3D)
            {
                cursor.Value.Value = convertedPointPosition.Y;
                return;
            }

            cursor.Value.Value = convertedPointPosition.X;
        }

        /// <summary>
        /// The display point (a, b) becomes the 3D point (0, a, b), which the specimen converts to
        /// a surface point (x', y', z'), and (y', z') is returned; x' is dropped.
        /// </summary>
        private Point GetConvertedPointPosition(Point pointPosition)
        {
            var convertedSurfacePosition = _currentScanConfiguration.InternalSpecimen.ConvertToSurfacePoint(
                new FoundationCLI.Geometry3D.Point(0, pointPosition.X, pointPosition.Y));
            return new Point(convertedSurfacePosition.Y, convertedSurfacePosition.Z);
        }

        private void InitializePaletteAxis()
        {
            // The palette axis must exist before InitializePalette looks it up by type.
            CreatePaletteAxis(PaletteType.TFMAmplitude, _currentScanConfiguration.PalettesState);
            InitializePalette();
        }

        /// <summary>
        /// Binds the model palette to the palette axis, pushes the current zoom range to the
        /// adapter and watches both ends; if ZoomStart changes to 20 while ZoomEnd is 80, the
        /// adapter gets (20, 80).
        /// </summary>
        private void InitializePalette()
        {
            Palette.Value = _currentScanConfiguration.Palettes.TFMAmplitudePalettes[0];

            if (DisplayAxes.InternalPaletteAxes.TryGetValue(PaletteType.TFMAmplitude, out var displayAxis))
            {
                displayAxis.InternalElements.BindModelPalette(Palette);

                UpdatePipelineZoomedLimits(displayAxis);

                var zoom = displayAxis.InternalZoom;

                _observers.Add(zoom.ZoomStart.CreateValueActionTrigger(HandleAmplitudePaletteZoomChange));
                _observers.Add(zoom.ZoomEnd.CreateValueActionTrigger(HandleAmplitudePaletteZoomChange));
            }
        }

        /// <summary>
        /// The new value is ignored because both ends are read again from the zoom.
        /// </summary>
        private void HandleAmplitudePaletteZoomChange(double _)
        {
            UpdatePipelineZoomedLimits();
        }

        private void UpdatePipelineZoomedLimits()
        {
            // Without a TFM amplitude palette axis the adapter keeps its previous limits.
            if (!DisplayAxes.InternalPaletteAxes.TryGetValue(PaletteType.TFMAmplitude, out var displayAxis))
            {
                return;
            }

            UpdatePipelineZoomedLimits(displayAxis);
        }

        private void UpdatePipelineZoomedLimits(IInternalDisplayAxis displayAxis)
        {
            var zoom = displayAxis.InternalZoom;
            _pipelineAdapter.SetAmplitudePaletteProperties(zoom.ZoomStart.Value, zoom.ZoomEnd.Value);
        }
    }
}
