/*
 * Maps a data value to an index into a palette with a fixed entry count, and back, for a palette
 * whose limits, zoom, pan, mode and distance unit can all change. Every change on those inputs
 * calls UpdateCache, which recomputes the visible limits, a unit scale factor, an offset and an
 * index ratio, so Convert and ConvertBack only do arithmetic on cached fields. Dispose detaches
 * the value triggers and both event handlers, after which the cache stops following the inputs.
 */
using System;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.Palette;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Data
{
    internal class DataPositionPaletteConverter : IDataPaletteConverter
    {
        private readonly int                                _paletteEntryCountForValues;
        private readonly IValueProperty<double>                _paletteStart;
        private readonly IValueProperty<double>                _paletteEnd;
        private readonly DisposableComposite                          _disposables;
        private readonly IValueProperty<CScanPaletteMode>             _paletteMode;
        private readonly IValueProperty<UnitType>                     _distanceUnit;

        /// <summary>
        /// Not readonly because Dispose sets them to null after unsubscribing.
        /// </summary>
        private IBoundedValue<double>                              _paletteZoom;
        private IBoundedValue<double>                              _palettePan;
        private float                               _unitFactor;
        /// <summary>
        /// Offset and ratio are chosen by palette mode in UpdateCache; _unitFactor scales incoming
        /// values into the unit the palette limits are compared in.
        /// </summary>
        private float                               _absoluteToRelativeOffset;
        private float                               _relativeToIndexRatio;

        // region of the palette that is displayed on screen
        private double                              _paletteRange;
        /// <summary>
        /// Visible window: equal to the palette limits when zoom is 1, otherwise derived from
        /// limits, zoom and pan.
        /// </summary>
        private double                              _zoomedStart;
        private double                              _zoomedEnd;
        private double                              _zoomedRange;


        public DataPositionPaletteConverter(
            int                                paletteEntryCount,
            IValueProperty<double>                paletteStart, 
            IValueProperty<double>                paletteEnd, 
            IBoundedValue<double>              paletteZoom,
            IBoundedValue<double>              palettePan,
            IValueProperty<CScanPaletteMode>      paletteMode, 
            IValueProperty<UnitType>              distanceUnit)
        {
            paletteStart.ThrowIfNull(nameof(paletteStart));
            paletteEnd.ThrowIfNull(nameof(paletteEnd));
            paletteZoom.ThrowIfNull(nameof(paletteZoom));
            palettePan.ThrowIfNull(nameof(palettePan));
            paletteMode.ThrowIfNull(nameof(paletteMode));
            distanceUnit.ThrowIfNull(nameof(distanceUnit));
            _paletteEntryCountForValues = paletteEntryCount;
            _paletteStart = paletteStart;
            _paletteEnd = paletteEnd;
            _paletteZoom = paletteZoom;
            _palettePan = palettePan;
            _paletteMode = paletteMode;
            _distanceUnit = distanceUnit;

            _disposables = new DisposableComposite();
            _disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_paletteStart, OnPalettePropertyChanged));
            _disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_paletteEnd, OnPalettePropertyChanged));
            _disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_paletteMode, OnPaletteModeChanged));
            _disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_distanceUnit, OnDistanceUnitChanged));
            // Zoom and pan share one handler because either change needs the same full recompute.
            _paletteZoom.ValueChanged += OnPaletteZoomChanged;
            _palettePan.ValueChanged += OnPaletteZoomChanged;
            // Fills the cache so the cached fields hold real values before the first Convert.
            UpdateCache();
        }

        /// <summary>
        /// Values below the visible start map to index 0 and values above the visible end to the
        /// last entry; otherwise the offset is subtracted, the result is scaled by the ratio and
        /// truncated. Example with unit factor 1, palette 0 to 50, zoom 1, 256 entries and a mode
        /// other than ZoomedRelative: ratio is 256 / 50 = 5.12, so 10 gives (10 - 0) * 5.12 = 51.2,
        /// index 51.
        /// </summary>
        public int Convert(float value)
        {
            float adjustedValue = value * _unitFactor;
            if (adjustedValue < _zoomedStart) return 0;
            if (adjustedValue > _zoomedEnd) return _paletteEntryCountForValues - 1;
            return (int) ((adjustedValue - _absoluteToRelativeOffset) * _relativeToIndexRatio);
        }

        /// <summary>
        /// Inverse of the unclamped Convert path: with the numbers above, index 51 gives 51 / 5.12
        /// + 0 = 9.96 before division by the unit factor. Indices produced by clamping do not lead
        /// back to the original value.
        /// </summary>
        public float ConvertBack(int index)
        {
            return (index / _relativeToIndexRatio + _absoluteToRelativeOffset) / _unitFactor;
        }

        public void Dispose()
        {
            _disposables.Dispose();
            if (_paletteZoom != null)
            {
				_paletteZoom.ValueChanged -= OnPaletteZoomChanged;
                _paletteZoom = null;
            }
            if (_palettePan != null)
            {
				_palettePan.ValueChanged -= OnPaletteZoomChanged;
                _palettePan = null;
            }
        }

        private void UpdateCache()
        {
            // Any zoom other than 1 takes the zoomed path; the pan value is read only there.
            if (Comparison.AreNotEqual(_paletteZoom.Value, 1))
            {
                UpdateCacheZoomed();
            }
            else
            {
                UpdateCacheUnzoomed();
            }

            // Scale factor obtained by converting 1 from UnitType.Both into the selected distance
            // unit.
            _unitFactor = UnitUtils.Convert(1.0f, UnitType.Both, _distanceUnit.Value);
            // In ZoomedRelative mode all palette entries spread over the visible window only; in
            // other modes they spread over the full palette range from the palette start, while
            // Convert still clamps to the visible window.
            if (_paletteMode.Value == CScanPaletteMode.ZoomedRelative)
            {
                _absoluteToRelativeOffset = (float)_zoomedStart;
                _relativeToIndexRatio = (float)(_paletteEntryCountForValues / _zoomedRange);
            }
            else
            {
                _absoluteToRelativeOffset = (float)_paletteStart.Value;
                _relativeToIndexRatio = (float)(_paletteEntryCountForValues / _paletteRange);
            }
        }

        private void UpdateCacheZoomed()
        {
            double paletteStart = _paletteStart.Value;
            double paletteEnd = _paletteEnd.Value;
            double paletteZoom = _paletteZoom.Value;
            double palettePan = _palettePan.Value;

            // ZoomPanUtils writes the visible limits straight into the cached fields.
            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(paletteStart, paletteEnd, paletteZoom, palettePan, out _zoomedStart, out _zoomedEnd);
            double zoomedRange = _zoomedEnd - _zoomedStart;
            _zoomedRange = zoomedRange;
            double paletteRange = paletteEnd - paletteStart;
            _paletteRange = paletteRange;
        }

        private void UpdateCacheUnzoomed()
        {
            double paletteStart = _paletteStart.Value;
            double paletteEnd = _paletteEnd.Value;
            double paletteRange = paletteEnd - paletteStart;
            _paletteRange = paletteRange;
            // Without zoom the visible window equals the full palette, so both sets of fields hold
            // the same values.
            _zoomedStart = paletteStart;
            _zoomedRange = paletteRange;
            _zoomedEnd = paletteEnd;
        }

        /// <summary>
        /// Every handler ignores its arguments and recomputes the whole cache.
        /// </summary>
        private void OnPaletteZoomChanged(object sender, EventArgs e)
        {
            UpdateCache();
        }

        private void OnPalettePropertyChanged(double value)
        {
            UpdateCache();
        }

        private void OnPaletteModeChanged(CScanPaletteMode paletteMode)
        {
            UpdateCache();
        }

        private void OnDistanceUnitChanged(UnitType unitType)
        {
            UpdateCache();
        }
    }
}
