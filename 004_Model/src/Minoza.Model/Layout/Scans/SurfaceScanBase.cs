/*
 * Shared base for scans that draw data on at most two display axes, with multi-axis zoom, cursors,
 * palettes and a display offset. Subclasses add data axes through the CreateLinkAndAddAxis
 * overloads. Each overload takes the zoom/pan source from the target group when none is given,
 * builds the axis with the axis factory, binds any start and range properties, then registers the
 * axis in DisplayAxes and links it to Zoom. Cursors are made by the cursor factory against an axis
 * and kept in one collection; removing an axis also disposes and removes the cursors on that axis.
 * Subscriptions made while bound go into one composite, which UnbindConfiguration clears and
 * Dispose disposes.
 */
namespace Minoza.Model.Layout.Scans
{
    using BaseUtil.Net.Extensions;
    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Presentation;
    using Minoza.BusinessCore;
    using Minoza.BusinessCore.Mechanical;
    using Minoza.Model.Data;
    using Minoza.Model.Display.Palette;
    using Minoza.Model.Inspection;
    using Minoza.Model.Layout.Axes;
    using Minoza.Model.Layout.Cursors;
    using Minoza.Model.Layout.Data;
    using IAxis = Minoza.Model.Layout.Axes.IAxis;
    using ICursor = Minoza.Model.Layout.ICursor;
    using Minoza.Model.Layout.Factories;
    using Minoza.Model.Playback;
    using Minoza.Model.UltrasoundTechnology;
    using Minoza.Model.UltrasoundTechnology.Calibration.Tofd;
    using Minoza.Model.UltrasoundTechnology.Zoom;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using BaseUtil.Net.Collections;
    using BaseUtil.Net.Disposable;

    using System.Runtime.CompilerServices;
    using Minoza.Model.Display.Colors;
    using Minoza.Model.Display;
    using Minoza.Model.Tool;
    using RectificationType = Minoza.Model.UltrasoundTechnology.RectificationType;
    /// <summary>
    /// Base for a scan with zooming, cursors and dynamic axes.
    /// </summary>
    abstract class SurfaceScanBase : Scan, ISurfaceScan
    {
        /// <summary>
        /// One cursor collection exposed twice: as a read-only list of internal cursors and as the
        /// observable list required by IScan.
        /// </summary>
        private readonly CursorCollection _cursors;
        private readonly Compression _compression;
        private readonly ValueProperty<bool> _isZoomingModeEnabled;
        private readonly ValueProperty<IPalette> _palette;
        /// <summary>
        /// Holds the rectification-type and zooming-mode subscriptions made by RegisterPalette and
        /// HandleZoomingModeStatus.
        /// </summary>
        private readonly DisposableComposite _observers = new DisposableComposite();
        private readonly IDisplayAxisFactory _displayAxisFactory;
        private readonly ICursorFactory _cursorFactory;
        private readonly ScanDisplayOffset _scanDisplayOffset = new ScanDisplayOffset();
        /// <summary>
        /// Null until CreateModelConfiguration runs; UpdatePalette reads the amplitude and TOFD
        /// palette lists from it.
        /// </summary>
        private IScanConfiguration _currentConfiguration;

        /// <summary>
        /// Makes the body of Dispose run at most once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// The same command the constructor hands to MultiAxisZoom, kept for subclasses.
        /// </summary>
        protected IZoomCommand ZoomCommand;

        public abstract bool IsUsing(AxisType type);

        public abstract bool IsUsing(PaletteType type);

        public DisplayAxisCollection DisplayAxes { get; }

        IDisplayAxisCollection IScan.DisplayAxes
        {
            get { return DisplayAxes; }
        }

        public MultiAxisZoom Zoom { get; }

        IMultiAxisZoom IScan.Zoom
        {
            get { return Zoom; }
        }

        public IReadOnlyList<IInternalCursor> Cursors
        {
            get { return _cursors; }
        }

        IObservableReadOnlyList<ICursor> IScan.Cursors
        {
            get { return _cursors; }
        }

        public ICompression Compression
        {
            get { return _compression; }
        }

        public IValueProperty<bool> IsZoomingModeEnabled
        {
            get { return _isZoomingModeEnabled; }
        }

        public IValueProperty<IPalette> Palette
        {
            get { return _palette; }
        }

        public IScanDisplayOffset ScanDisplayOffset
        {
            get { return _scanDisplayOffset; }
        }

        public bool UseCurrentGroup { get; set; }

        public bool ContainZoomableAxis
        {
            get { return this.DisplayAxes.ContainZoomableAxis; }
        }

        public bool ShowPaletteRuler { get; set; }

        /// <summary>
        /// Reads the target group's current rectification setting, so TargetGroup must be set
        /// before this is used.
        /// </summary>
        protected RectificationType RectificationTypeValue
        {
            get { return this.TargetGroup.AmplitudeSettings.RectificationType.Value; }
        }

        /// <summary>
        /// Null by default, meaning the scan has no palette zoom unless a subclass overrides this.
        /// </summary>
        public virtual IBoundedValue<double> PaletteZoom
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Null by default, meaning the scan has no palette pan unless a subclass overrides this.
        /// </summary>
        public virtual IBoundedValue<double> PalettePan
        {
            get
            {
                return null;
            }
        }
        public virtual int ScanDataCount
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// Only the two factories are null-checked; the zoom command and playback manager are
        /// passed on as given. The zooming mode starts false and the palette starts null.
        /// </summary>
        protected SurfaceScanBase(IDisplayAxisFactory displayAxisFactory, ICursorFactory cursorFactory, IZoomCommand zoomCommand, IPlaybackCommandManager playbackCommandManager)
        {
            displayAxisFactory.ThrowIfNull("displayAxisFactory");
            cursorFactory.ThrowIfNull("cursorFactory");

            this._displayAxisFactory = displayAxisFactory;
            this._cursorFactory = cursorFactory;

            this.ZoomCommand = zoomCommand;
            this.DisplayAxes = new DisplayAxisCollection();
            this.Zoom = new MultiAxisZoom(zoomCommand);
            this._cursors = new CursorCollection(playbackCommandManager);
            this._compression = new Compression();
            this._isZoomingModeEnabled = PropertiesUtils.CreateValueProperty(false);
            this._palette = PropertiesUtils.CreateValueProperty((IPalette)null);
        }

        /// <summary>
        /// Points the shared group selector at this scan's target group. It returns early when
        /// either one is missing, and it writes only when the selected group differs.
        /// </summary>
        public void SelectScan()
        {
            if (this.GroupSelector == null || this.TargetGroup == null)
            {
                return;
            }

            if (Equals(this.GroupSelector.Value, this.TargetGroup))
            {
                return;
            }

            this.GroupSelector.Value = this.TargetGroup;
        }

        public void AddCursor(IInternalCursor cursor)
        {
            if (cursor == null)
            {
                throw new ArgumentNullException("cursor");
            }

            this._cursors.Add(cursor);
        }

        /// <summary>
        /// Each cursor is disposed before the list is emptied, so no removed cursor is left
        /// undisposed.
        /// </summary>
        public void ClearAndDisposeCursors()
        {
            foreach (var cursor in this._cursors)
            {
                cursor.Dispose();
            }
            this._cursors.Clear();
        }

        /// <summary>
        /// Data cursors are moved axis by axis, each taking X or Y from the axis orientation; all
        /// other usages are moved by the cursor collection itself.
        /// </summary>
        public virtual void MoveAllCursorsAt(CursorUsage usage, Point pointPosition)
        {
            if (usage == CursorUsage.DataCursor)
            {
                this.MoveAllDataCursorsAt(pointPosition);
            }
            else
            {
                this._cursors.MoveAllAt(usage, pointPosition);
            }
        }

        /// <summary>
        /// Only data cursors respond; the cursor's MainAxis selects which data axis gets the move.
        /// </summary>
        public virtual void MoveCursorAt(ITwoDimensionalCursor cursor, Point pointPosition)
        {
            if (cursor.Usage == CursorUsage.DataCursor)
            {
                IDisplayAxis axis = this.DisplayAxes.DataAxes[cursor.MainAxis];

                this.MoveDataCursor(axis, pointPosition);
            }
        }
        /// <summary>
        /// Builds the scan configuration either for whichever group is current (the group id
        /// returned through out is not used) or for this scan's GroupId. The result is stored so
        /// that later palette updates read from it.
        /// </summary>
        protected T CreateModelConfiguration<T>(IScanConfigurationFactory scanConfigurationFactory) where T : IScanConfiguration
        {
           
            T scanConfiguration;
            if (this.UseCurrentGroup)
            {
                uint groupId;
                scanConfiguration = scanConfigurationFactory.CreateForCurrentGroup<T>(out groupId);
                _currentConfiguration = scanConfiguration;
            }
            else
            {
                scanConfiguration = scanConfigurationFactory.Create<T>(this.GroupId.Value);
                _currentConfiguration = scanConfiguration;
            }            

            return scanConfiguration;
        }

        /// <summary>
        /// Runs only for explicit disposal and only once. The base is disposed first, then every
        /// owned part. Cursors are disposed one by one before their collection is disposed.
        /// Clearing GroupSelector and TargetGroup makes a later SelectScan return at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this._disposed || disposing == false)
            {
                return;
            }

            base.Dispose(true);

            this.DisplayAxes.Dispose();
            this.Zoom.Dispose();

            this.ClearAndDisposeCursors();
            this._cursors.Dispose();
            this._compression.Dispose();
            this._isZoomingModeEnabled.Dispose();
            this._palette.Dispose();
            this._observers.Dispose();
            _scanDisplayOffset.Dispose();

            this.GroupSelector = null;
            this.TargetGroup = null;

            this._disposed = true;
        }

        /// <summary>
        /// The composite is cleared, not disposed, so the next bind can add new subscriptions to
        /// it. The display offset is unbound before the base unbind runs.
        /// </summary>
        public override void UnbindConfiguration()
        {
            this._observers.Clear();
            this._scanDisplayOffset.UnbindFromConfiguration();
            base.UnbindConfiguration();
        }

        protected virtual void UpdateCursorsVisibility(bool showCursors)
        {
            foreach (var cursor in this._cursors)
            {
                cursor.IsVisible.Value = showCursors;
            }
        }

        /// <summary>
        /// Labels are set on the internal cursors and also on the two-dimensional cursors, which
        /// live apart from _cursors.
        /// </summary>
        protected virtual void UpdateCursorLabelsVisibility(bool showCursorLabels)
        {
            foreach (var cursor in this._cursors)
            {
                cursor.IsLabelVisible.Value = showCursorLabels;
            }

            foreach (var cursor in this.TwoDimensionalCursors)
            {
                cursor.IsLabelVisible.Value = showCursorLabels;
            }
        }

        /// <summary>
        /// The zoom/pan source is the target group's setting for this axis type.
        /// </summary>
        protected IInternalDisplayAxis CreateLinkAndAddAxis(AxisType axisType, uint groupId)
        {
            var zoomPan = this.TargetGroup.Zooms.GetZoomPan(axisType);

            return this.CreateLinkAndAddAxis(axisType, groupId, zoomPan);
        }

        protected IInternalDisplayAxis CreateLinkAndAddAxis(AxisType axisType, uint groupId, IReadOnlyZoomPan zoomPanSource)
        {
            return this.CreateLinkAndAddAxis(axisType, groupId, zoomPanSource, null, null);
        }

        protected IInternalDisplayAxis CreateLinkAndAddAxis(AxisType axisType, uint groupId, INumericProperty<double> startBinding, INumericProperty<double> rangeBinding)
        {
            return this.CreateLinkAndAddAxis(axisType, groupId, startBinding, rangeBinding, null);
        }

        /// <summary>
        /// Uses the target group's zoom/pan for the axis type together with the given bindings and
        /// optional scaling axis.
        /// </summary>
        protected IInternalDisplayAxis CreateLinkAndAddAxis(AxisType axisType, uint groupId, INumericProperty<double> startBinding, INumericProperty<double> rangeBinding, IAxis scalingAxis)
        {
            var zoomPan = this.TargetGroup.Zooms.GetZoomPan(axisType);

            return this.CreateLinkAndAddAxis(axisType, groupId, zoomPan, startBinding, rangeBinding, scalingAxis);
        }

        /// <summary>
        /// Builds an axis without the two-axis check, without adding it to DisplayAxes and without
        /// linking it to Zoom.
        /// </summary>
        protected IInternalDisplayAxis CreateAxis(AxisType axisType, uint groupId, INumericProperty<double> startBinding, INumericProperty<double> rangeBinding)
        {
            var zoomPan = this.TargetGroup.Zooms.GetZoomPan(axisType);

            return this.CreateAxis(axisType, zoomPan, startBinding, rangeBinding, null);
        }


        protected IInternalDisplayAxis CreateLinkAndAddAxis(AxisType axisType, uint groupId, IReadOnlyZoomPan zoomPanSource, INumericProperty<double> startBinding, INumericProperty<double> rangeBinding)
        {
            return this.CreateLinkAndAddAxis(axisType, groupId, zoomPanSource, startBinding, rangeBinding, null);
        }

        /// <summary>
        /// The limit is checked before anything is built, so a third call throws
        /// NotSupportedException and leaves no axis behind. The new axis is then registered and
        /// linked to Zoom under groupId.
        /// </summary>
        protected IInternalDisplayAxis CreateLinkAndAddAxis(AxisType axisType, uint groupId, IReadOnlyZoomPan zoomPanSource, INumericProperty<double> startBinding, INumericProperty<double> rangeBinding, IAxis scalingAxis)
        {
            this.EnsureCanCreateAnotherDataAxis();

            var axis = this.CreateAxis(axisType, zoomPanSource, startBinding, rangeBinding, scalingAxis);

            this.LinkAndAddAxis(axisType, axis, groupId);

            return axis;
        }

        /// <summary>
        /// Does nothing when no data axis of this type exists. Otherwise the axis is disposed,
        /// unlinked from Zoom and stripped of its cursors, and only then taken out of the
        /// dictionary.
        /// </summary>
        protected void UnLinkAndRemoveAxisThenRemoveCursors(AxisType type)
        {
            var dict = this.DisplayAxes.InternalDataAxes;

            IInternalDisplayAxis displayAxis;
            if (!dict.TryGetValue(type, out displayAxis))
            {
                return;
            }

            displayAxis.Dispose();

            this.Zoom.UnlinkAxis(displayAxis);
            this.RemoveCursors(displayAxis);

            dict.Remove(type);
        }

        /// <summary>
        /// Only the amplitude palette depends on rectification, so only it subscribes; each change
        /// runs OnRectificationTypeChanged.
        /// </summary>
        protected void RegisterPalette(PaletteType paletteType)
        {
            if (paletteType == PaletteType.Amplitude)
            {
                this._observers.Add(this.TargetGroup.AmplitudeSettings.RectificationType.CreateValueActionTrigger(this.OnRectificationTypeChanged));
            }
        }

        /// <summary>
        /// Complete rectification selects the first TOFD palette; any other rectification selects
        /// the first amplitude palette. First() throws InvalidOperationException if the chosen list
        /// is empty.
        /// </summary>
        protected virtual void UpdatePalette(PaletteType paletteType)
        {
            if (paletteType != PaletteType.Amplitude)
            {
                return;
            }

            this.Palette.Value = this.RectificationTypeValue == RectificationType.Complete 
                ? this._currentConfiguration.Palettes.TofdPalettes.First() 
                : this._currentConfiguration.Palettes.AmplitudePalettes.First();
        }

        /// <summary>
        /// Does nothing unless the palette ruler is shown. The palette axis is created for the
        /// target group's ID, bound to Palette, and given limits when its type is amplitude or
        /// position.
        /// </summary>
        protected void CreatePaletteAxis(PaletteType paletteType, IPalettesState referencePaletteState)
        {
            if (!this.ShowPaletteRuler)
            {
                return;
            }

            var zoomPan = this.TargetGroup.Zooms.GetZoomPan(paletteType);
            var paletteAxis = this._displayAxisFactory.Create(paletteType, this.TargetGroup.ID, referencePaletteState, zoomPan);
            this.DisplayAxes.InternalPaletteAxes.Add(paletteType, paletteAxis);

            this.UpdatePaletteAxisModelPaletteBinding(paletteType);
            if (paletteType == PaletteType.Amplitude)
            {
                this.UpdateAmplitudePaletteAxisLimits(this.DisplayAxes);
            }
            else if (paletteType == PaletteType.Position)
            {
                this.UpdatePositionPaletteAxisLimits(this.DisplayAxes);
            }
        }

        /// <summary>
        /// Does nothing unless the palette ruler is shown; otherwise it drops the palette axis of
        /// this type if one exists.
        /// </summary>
        protected void RemovePaletteAxis(PaletteType paletteType, IPalettesState referencePaletteState)
        {
            if (!this.ShowPaletteRuler)
            {
                return;
            }

            if (this.DisplayAxes.InternalPaletteAxes.ContainsKey(paletteType))
            {
                this.DisplayAxes.InternalPaletteAxes.Remove(paletteType);
            }
        }

        /// <summary>
        /// Copies each change of the given status into Zoom's zooming mode; the subscription is
        /// kept in _observers.
        /// </summary>
        protected void HandleZoomingModeStatus(IValueProperty<bool> zoomingModeStatus)
        {
            this._observers.Add(zoomingModeStatus.CreateValueActionTrigger(this.OnZoomingModeStatusChanged));
        }

        /// <summary>
        /// When the factory declines to create a cursor for this axis and usage, nothing is added.
        /// </summary>
        protected void CreateAndAddCursor(IInternalDisplayAxis axis, CursorUsage usage, INumericProperty<double> source)
        {
            IInternalCursor cursor;
            if (!this._cursorFactory.TryCreate(axis, usage, source, out cursor))
            {
                return;
            }

            this.AddCursor(cursor);
        }

        /// <summary>
        /// Like CreateAndAddCursor, but the label shows values converted for TOFD from the target
        /// group, drawn in the TOFD label color and tied to the wedge-delay calibration state.
        /// </summary>
        protected void CreateAndAddTofdCursor(IInternalDisplayAxis axis, CursorUsage usage, INumericProperty<double> source)
        {
            IInternalCursor cursor;
            if (!this._cursorFactory.TryCreate(axis, usage, source, out cursor))
            {
                return;
            }

            var converter = TofdMeasurementValueConverterFactory.Create(this.TargetGroup);
            var wedgeDelayCalibrated = this.TargetGroup.CalibrationStates.TofdWedgeDelayCalibrated;
            cursor.SetLabelValueConverter(converter, UltrasoundColors.CursorLabelColorForTofd, wedgeDelayCalibrated);

            this.AddCursor(cursor);
        }

        /// <summary>
        /// Empty hook; the point-based overload and the move methods reach axes through it, so
        /// cursors move only where a subclass overrides it.
        /// </summary>
        protected virtual void MoveDataCursor(IDisplayAxis axis, double position)
        {
        }

        private void OnZoomingModeStatusChanged(bool zoomingModeStatus)
        {
            this.Zoom.IsZoomingModeEnabled.Value = zoomingModeStatus;
        }

        /// <summary>
        /// The order matters: axis limits first, then the palette choice, then rebinding the
        /// palette axis to the new palette.
        /// </summary>
        private void OnRectificationTypeChanged(RectificationType rectificationType)
        {
            this.UpdateAmplitudePaletteAxisLimits(this.DisplayAxes);
            this.UpdatePalette(PaletteType.Amplitude);
            this.UpdatePaletteAxisModelPaletteBinding(PaletteType.Amplitude);
        }

        /// <summary>
        /// Does nothing when no palette axis of this type has been created.
        /// </summary>
        protected void UpdatePaletteAxisModelPaletteBinding(PaletteType paletteType)
        {
            IInternalDisplayAxis internalDisplayAxis;
            if (!this.DisplayAxes.InternalPaletteAxes.TryGetValue(paletteType, out internalDisplayAxis))
            {
                return;
            }

            internalDisplayAxis.InternalElements.BindModelPalette(this.Palette);
        }

        /// <summary>
        /// DisplayAxes holds at most two data axes.
        /// </summary>
        private void EnsureCanCreateAnotherDataAxis()
        {
            if (this.DisplayAxes.InternalDataAxes.Count == 2)
            {
                throw new NotSupportedException("Cannot create more than 2 data axes.");
            }
        }

        /// <summary>
        /// A scaling axis selects the scalable factory method. When both bindings are given they
        /// are bound together through BindAll; otherwise each given binding is bound on its own.
        /// </summary>
        private IInternalDisplayAxis CreateAxis(AxisType axisType, IReadOnlyZoomPan zoomPanSource, INumericProperty<double> startOptionalBinding = null, INumericProperty<double> rangeOptionalBinding = null, IAxis scalingAxis = null)
        {
            var axis = scalingAxis == null
                ? this._displayAxisFactory.Create(axisType, this.GroupId.Value, zoomPanSource)
                : this._displayAxisFactory.CreateScalable(axisType, this.GroupId.Value, zoomPanSource, scalingAxis);

            if (startOptionalBinding != null && rangeOptionalBinding != null)
            {
                axis.InternalReferenceAxis.BindAll(startOptionalBinding, rangeOptionalBinding);
            }
            else
            {
                if (startOptionalBinding != null)
                {
                    axis.InternalReferenceAxis.BindStart(startOptionalBinding);
                }
                if (rangeOptionalBinding != null)
                {
                    axis.InternalReferenceAxis.BindRange(rangeOptionalBinding);
                }
            }

            return axis;
        }

        /// <summary>
        /// The axis is keyed by its type in DisplayAxes and linked to Zoom under the given group
        /// id.
        /// </summary>
        private void LinkAndAddAxis(AxisType axisType, IInternalDisplayAxis axis, uint groupId)
        {
            this.DisplayAxes.InternalDataAxes.Add(axisType, axis);
            this.Zoom.LinkAxis(groupId, axis);
        }

        /// <summary>
        /// Matching cursors are copied into a list first, so _cursors is not changed while it is
        /// being enumerated.
        /// </summary>
        private void RemoveCursors(IInternalDisplayAxis axis)
        {
            var cursorsToRemove = new List<IInternalCursor>(this._cursors.Where<IInternalCursor>(c => c.ReferenceAxis == axis.InternalReferenceAxis));
            foreach (var cursor in cursorsToRemove)
            {
                cursor.Dispose();
                this._cursors.Remove(cursor);
            }
        }

        private void MoveAllDataCursorsAt(Point pointPosition)
        {
            foreach (var axis in this.DisplayAxes.DataAxes.Values)
            {
                this.MoveDataCursor(axis, pointPosition);
            }
        }

        /// <summary>
        /// For example, a horizontal axis and the point (120, 40) give 120; a vertical axis gives
        /// 40.
        /// </summary>
        protected virtual void MoveDataCursor(IDisplayAxis axis, Point pointPosition)
        {
            var position = SurfaceScanBase.ChoosePositionFromAxisOrientation(axis.Orientation.Value, pointPosition);

            this.MoveDataCursor(axis, position);
        }

        protected static double ChoosePositionFromAxisOrientation(Orientation orientation, Point pointPosition)
        {
            return orientation == Orientation.Horizontal ? pointPosition.X : pointPosition.Y;
        }

        /// <summary>
        /// Binds the display offset to these sources; UnbindConfiguration undoes the binding.
        /// </summary>
        protected virtual void UpdateScanDisplayOffset(IPatchAxisContainer patchAxisContainer, IProbePositioning probePositioning, IDataArea dataArea, IObservableValue<double> offset,
            BeamOffsetsObserver beamOffsetsObserver)
        {
            this._scanDisplayOffset.BindToConfiguration(patchAxisContainer, probePositioning, dataArea, offset, beamOffsetsObserver);
        }
    }
}
