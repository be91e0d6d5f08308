/*
 * Base for polyline-style scans: it owns up to two data display axes, palette axes, zoom links,
 * cursors, indicators and visibility flags, and keeps them in step with a polyline scan
 * configuration. A subclass calls SetPolylineScanConfiguration first, then builds axes and cursors
 * through CreateAxis, CreateAxisAndCursors and CreatePaletteAxis. BindToConfiguration applies the
 * configuration's cursor and label visibility to existing cursors and subscribes to later changes;
 * UnbindConfiguration drops those subscriptions. Dispose tears down axes, zoom, indicators,
 * cursors and properties in one pass, guarded so it runs once.
 */
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Playback;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Zoom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Minoza.Model.Layout.Scans
{
    internal abstract class PolylineScanBase : Scan, IPolylineScan
    {
        #region Fields
        private readonly List<ReferenceAmplitudeIndicator> _referenceAmplitudeIndicators;
        private readonly LocalObservableList<PositionIndicator> _positionIndicators;
        private readonly CursorCollection _cursors;
        private readonly ValueProperty<bool> _isZoomingModeEnabled;
        private readonly ValueProperty<bool> _areScanReadingsVisible;
        private readonly ValueProperty<bool> _areCursorsVisible;
        private readonly ValueProperty<bool> _areReferenceAmplitudeIndicatorsVisible;
        private readonly ValueProperty<bool> _arePositionIndicatorsVisible;
        private readonly ChoiceProperty<SignalAppearanceType> _signalAppearance;
        private readonly IDisplayAxisFactory _displayAxisFactory;
        private readonly ICursorFactory _cursorFactory;
        /// <summary>
        /// Change triggers created by RegisterToModelEvents; they are disposed and cleared on
        /// unbind so that a later bind starts from an empty list.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _observers = new List<PropertyChangeActionTrigger>();

        /// <summary>
        /// Set by SetPolylineScanConfiguration; binding, UpdateCursorVisibility and
        /// CreateAxisAndCursors read it, so it must be set before any of them runs.
        /// </summary>
        private IPolylineScanConfiguration _modelConfiguration;
        private bool _disposed;
        #endregion

        #region IPolylineScan members
        public abstract bool IsUsing(AxisType type);
        #endregion

        #region IScanBase Members
        public DisplayAxisCollection DisplayAxes { get; }
        IDisplayAxisCollection IScan.DisplayAxes => DisplayAxes;

        public MultiAxisZoom Zoom { get; }
        IMultiAxisZoom IScan.Zoom => Zoom;

        public IReadOnlyList<IInternalCursor> Cursors => _cursors;
        IObservableReadOnlyList<ICursor> IScan.Cursors => _cursors;
        public IReadOnlyList<ILineIndicator> ReferenceAmplitudeIndicators => _referenceAmplitudeIndicators;
        public IObservableReadOnlyList<ILineIndicator> PositionIndicators => _positionIndicators;

        public IValueProperty<bool> IsZoomingModeEnabled => _isZoomingModeEnabled;

        public IValueProperty<bool> AreScanReadingsVisible => _areScanReadingsVisible;
        public IValueProperty<bool> AreReferenceAmplitudeIndicatorsVisible => _areReferenceAmplitudeIndicatorsVisible;
        public IValueProperty<bool> ArePositionIndicatorsVisible => _arePositionIndicatorsVisible;

        public IChoiceProperty<SignalAppearanceType> SignalAppearance => _signalAppearance;

        /// <summary>
        /// No palette zoom or pan at this level; subclasses that support them override these.
        /// </summary>
        public virtual IBoundedValue<double> PaletteZoom => null;
        public virtual IBoundedValue<double> PalettePan => null;

        public bool UseCurrentGroup { get; set; }

        public bool ContainZoomableAxis => DisplayAxes.ContainZoomableAxis;
        #endregion

        #region IPolylineScan members
        public bool IsUsing(PaletteType type)
        {
            // Polyline scans report no palette use here, whatever palette type is asked for.
            return false;
        }

        public void MoveAllCursorsAt(CursorUsage usage, Point pointPosition)
        {
            // Data cursors are moved axis by axis through the overridable MoveDataCursor; every
            // other usage is handed to the cursor collection as a whole.
            if (usage == CursorUsage.Data)
            {
                MoveAllDataCursorsAt(pointPosition);
                return;
            }

            _cursors.MoveAllAt(usage, pointPosition);
        }
        #endregion

        protected PolylineScanBase(IDisplayAxisFactory displayAxisFactory, ICursorFactory cursorFactory, IZoomCommand zoomCommand, IPlaybackCommandManager playbackCommandManager)
        {
            displayAxisFactory.ThrowIfNull(nameof(displayAxisFactory));
            zoomCommand.ThrowIfNull(nameof(zoomCommand));

            _displayAxisFactory = displayAxisFactory;
            _cursorFactory = cursorFactory;

            DisplayAxes = new DisplayAxisCollection();
            Zoom = new MultiAxisZoom(zoomCommand);

            _referenceAmplitudeIndicators = new List<ReferenceAmplitudeIndicator>();
            _positionIndicators = new LocalObservableList<PositionIndicator>();
            _cursors = new CursorCollection(playbackCommandManager);

            _isZoomingModeEnabled = PropertiesUtils.CreateValueProperty(false);
            _areScanReadingsVisible = PropertiesUtils.CreateValueProperty(false);
            _areCursorsVisible = PropertiesUtils.CreateValueProperty(false);
            _areReferenceAmplitudeIndicatorsVisible = PropertiesUtils.CreateValueProperty(false);
            _arePositionIndicatorsVisible = PropertiesUtils.CreateValueProperty(false);
            // All flags start off, and signal appearance starts at Absolute with every value of
            // the enum allowed as a choice.
            _signalAppearance = PropertiesUtils.CreateChoiceProperty(SignalAppearanceType.Absolute, (SignalAppearanceType[])Enum.GetValues(typeof(SignalAppearanceType)));
        }

        public override void UnbindConfiguration()
        {
            base.UnbindConfiguration();

            // Disposing each trigger stops configuration changes from reaching the cursors;
            // clearing keeps a later bind from disposing the same triggers twice.
            _observers.ForEach((observer) => observer.Dispose());
            _observers.Clear();
        }

        protected void SetPolylineScanConfiguration(IPolylineScanConfiguration modelConfiguration)
        {
            modelConfiguration.ThrowIfNull(nameof(modelConfiguration));

            _modelConfiguration = modelConfiguration;
        }

        protected override void BindToConfiguration()
        {
            // Current values are applied before subscribing, so cursors match the configuration
            // even if it never changes afterwards.
            base.BindToConfiguration();

            UpdateCursorVisibility();
            RegisterToModelEvents();
        }

        /// <summary>
        /// Applies only to cursors present at call time; cursors added later keep their own
        /// visibility until this runs again or the configuration value changes.
        /// </summary>
        protected void UpdateCursorVisibility()
        {
            OnShowCursorsChanged(_modelConfiguration.ShowCursors.Value);
            OnShowCursorValuesChanged(_modelConfiguration.ShowCursorValues.Value);
        }

        protected void AddCursor(IInternalCursor cursor)
        {
            if (cursor == null)
            {
                throw new ArgumentNullException("cursor");
            }

            _cursors.Add(cursor);
        }

        protected void ClearAndDisposeCursors()
        {
            foreach (var cursor in _cursors)
                cursor.Dispose();
            _cursors.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            // Returns without work when already disposed or when called from a finalizer path, so
            // the teardown below runs at most once.
            if (_disposed || !disposing)
                return;

            base.Dispose(true);

            DisplayAxes.Dispose();
            Zoom.Dispose();

            _referenceAmplitudeIndicators.ForEach((indicator) => indicator.Dispose());
            _referenceAmplitudeIndicators.Clear();

            // Position indicators are disposed one by one before the list itself is disposed.
            ClearIndicators();
            _positionIndicators.Dispose();

            ClearAndDisposeCursors();
            _cursors.Dispose();

            _isZoomingModeEnabled.Dispose();
            _areScanReadingsVisible.Dispose();
            _areCursorsVisible.Dispose();
            _areReferenceAmplitudeIndicatorsVisible.Dispose();
            _arePositionIndicatorsVisible.Dispose();
            _signalAppearance.Dispose();

            _disposed = true;
        }

        protected T CreateModelConfiguration<T>(IScanConfigurationFactory scanConfigurationFactory)
            where T : IScanConfiguration
        {
            // With UseCurrentGroup the factory picks the group and the group id it reports is
            // discarded; otherwise the scan's own GroupId is used.
            if (UseCurrentGroup)
            {
                uint actualGroupsId;
                return scanConfigurationFactory.CreateForCurrentGroup<T>(out actualGroupsId);
            }

            return scanConfigurationFactory.Create<T>(GroupId.Value);
        }


        protected void AddReferenceAmplitudeIndicator(ReferenceAmplitudeIndicator referenceAmplitudeIndicator)
        {
            _referenceAmplitudeIndicators.Add(referenceAmplitudeIndicator);
        }

        protected void ClearReferenceAmplitudeIndicators()
        {
            // Only empties the list; unlike the Dispose path, the indicators are not disposed
            // here.
            _referenceAmplitudeIndicators.Clear();
        }

        protected void AddPositionIndicator(PositionIndicator positionIndicator)
        {
            _positionIndicators.Add(positionIndicator);
        }

        protected void RemoveAndDisposePositionIndicator(PositionIndicator positionIndicator)
        {
            _positionIndicators.Remove(positionIndicator);
            positionIndicator.Dispose();
        }

        protected IInternalDisplayAxis CreateAxis(AxisType axisType, IZooms groupZoomAccessor)
        {
            // Throws before anything is created when two data axes already exist, so a failed call
            // leaves axes and zoom untouched.
            EnsureCanCreateAnotherDataAxis();

            uint groupId = GroupId.Value;

            // The axis reads zoom and pan state from the group's zoom accessor for its type, then
            // is linked into Zoom under this scan's group id and stored by type.
            IZoomPan zoomPan = groupZoomAccessor.GetZoomPan(axisType);
            IInternalDisplayAxis dataAxis = _displayAxisFactory.Create(axisType, groupId, zoomPan);

            Zoom.LinkAxis(groupId, dataAxis);
            DisplayAxes.InternalDataAxes.Add(axisType, dataAxis);

            return dataAxis;
        }

        protected IInternalDisplayAxis CreateAxis(AxisType axisType, IZooms groupZoomAccessor, IAxis scalingAxis)
        {
            EnsureCanCreateAnotherDataAxis();

            uint groupId = GroupId.Value;

            IZoomPan zoomPan = groupZoomAccessor.GetZoomPan(axisType);
            // Same steps as the other overload, but the factory builds a scalable axis tied to the
            // given scaling axis.
            IInternalDisplayAxis dataAxis = _displayAxisFactory.CreateScalable(axisType, groupId, zoomPan, scalingAxis);

            Zoom.LinkAxis(groupId, dataAxis);
            DisplayAxes.InternalDataAxes.Add(axisType, dataAxis);

            return dataAxis;
        }

        protected void CreateAxisAndCursors(AxisType axisType, INumericProperty<double> measurePositionSource, INumericProperty<double> referencePositionSouce)
        {
            // Zoom state comes from the configuration's target group, so
            // SetPolylineScanConfiguration must have run; a third data axis throws here before any
            // cursor is made.
            var axis = CreateAxis(axisType, _modelConfiguration.TargetGroup.Zooms);

            IInternalCursor cursor;
            // Each cursor is added only when the factory agrees to build it, so an axis ends up
            // with zero, one or two cursors (measure and reference).
            if (_cursorFactory.TryCreate(axis, CursorUsage.Measure, measurePositionSource, out cursor))
            {
                AddCursor(cursor);
            }

            IInternalCursor gateCursor;
            if (_cursorFactory.TryCreate(axis, CursorUsage.Reference, referencePositionSouce, out gateCursor))
            {
                AddCursor(gateCursor);
            }
        }

        protected void CreatePaletteAxis(PaletteType paletteType, IPalettesState referencePaletteState, IZooms groupZoomAccessor)
        {
            // Palette axes go into their own dictionary, are not linked to Zoom and do not count
            // toward the two data axis limit.
            IZoomPan zoomPan = groupZoomAccessor.GetZoomPan(paletteType);

            IInternalDisplayAxis axis = _displayAxisFactory.Create(paletteType, GroupId.Value, referencePaletteState, zoomPan);
            DisplayAxes.InternalPaletteAxes.Add(paletteType, axis);

            // Only the amplitude palette triggers a recomputation of its axis limits against the
            // current display axes.
            if (paletteType == PaletteType.Amplitude)
                UpdateAmplitudePaletteAxisLimits(DisplayAxes);
        }

        protected void UnLinkAndRemoveAxisThenRemoveCursors(AxisType type)
        {
            IObservableDictionary<AxisType, IInternalDisplayAxis> dataAxes = DisplayAxes.InternalDataAxes;

            IInternalDisplayAxis axis;
            // An axis type that was never created is ignored.
            if (!dataAxes.TryGetValue(type, out axis))
                return;

            axis.Dispose();

            Zoom.UnlinkAxis(axis);
            // Cursors are matched through the axis's reference axis; removing the dictionary entry
            // frees a slot for the two-axis limit.
            RemoveCursors(axis);
            dataAxes.Remove(type);
        }

        /// <summary>
        /// Default does nothing, so data cursors stay put unless a subclass overrides this.
        /// </summary>
        protected virtual void MoveDataCursor(IDisplayAxis axis, double position)
        {
        }

        private void RegisterToModelEvents()
        {
            // Each trigger calls its handler with the new value whenever the matching
            // configuration property changes.
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.ShowCursors, OnShowCursorsChanged));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.ShowCursorValues, OnShowCursorValuesChanged));
        }

        private void RemoveCursors(IInternalDisplayAxis axis)
        {
            var referenceAxis = axis.InternalReferenceAxis;
            // The matches are copied into a new list first, because removing from _cursors while
            // enumerating it directly would break the enumeration.
            foreach (var cursor in new List<IInternalCursor>(_cursors.Where<IInternalCursor>(c => c.ReferenceAxis == referenceAxis)))
            {
                cursor.Dispose();
                _cursors.Remove(cursor);
            }
        }

        private void EnsureCanCreateAnotherDataAxis()
        {
            // Example: with two data axes present, any further CreateAxis call throws; after
            // UnLinkAndRemoveAxisThenRemoveCursors removes one, a new axis can be made.
            if (DisplayAxes.InternalDataAxes.Count == 2)
                throw new NotSupportedException("Cannot create more than 2 data axes.");
        }

        private void ClearIndicators()
        {
            foreach (PositionIndicator indicator in _positionIndicators)
                indicator.Dispose();
            _positionIndicators.Clear();
        }

        private void OnShowCursorsChanged(bool showCursors)
        {
            // Sets the flag on every current cursor, measure and reference alike.
            foreach (IInternalCursor cursor in Cursors)
                cursor.IsVisible.Value = showCursors;
        }

        private void OnShowCursorValuesChanged(bool showCursorValues)
        {
            // Controls only the value labels; a cursor can stay visible with its label hidden.
            foreach (IInternalCursor cursor in Cursors)
                cursor.IsLabelVisible.Value = showCursorValues;
        }

        private void MoveAllDataCursorsAt(Point pointPosition)
        {
            // Palette axes are skipped; only data axes receive the point.
            foreach (IDisplayAxis dataAxis in DisplayAxes.DataAxes.Values)
            {
                MoveDataCursor(dataAxis, pointPosition);
            }
        }

        private void MoveDataCursor(IDisplayAxis axis, Point pointPosition)
        {
            // The point is reduced to one coordinate matching the axis direction, then passed to
            // the overridable double-based overload.
            double position = ChoosePositionFromAxisOrientation(axis.Orientation.Value, pointPosition);
            MoveDataCursor(axis, position);
        }

        private static double ChoosePositionFromAxisOrientation(Orientation orientation, Point pointPosition)
        {
            // Example: point (120, 40) gives 120 for a horizontal axis and 40 for any other
            // orientation.
            return orientation == Orientation.Horizontal 
                ? pointPosition.X 
                : pointPosition.Y;
        }
    }
}
