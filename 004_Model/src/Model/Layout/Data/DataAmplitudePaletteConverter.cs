/*
 * Maps float sample values to palette indices and back, using a window that is cached from the
 * palette start, end, zoom, pan and a percentage mode. The constructor stores these five
 * properties, subscribes to their changes and fills the cache. Every change notification
 * recomputes the whole cache through UpdateCache, so Convert and ConvertBack only read cached
 * doubles. Zoom and pan are subscribed through plain events that Dispose detaches, while the other
 * three subscriptions are held in a disposable composite.
 */
using System;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Data
{
    internal class DataAmplitudePaletteConverter : IDataPaletteConverter, IDisposable
    {
        /// <summary>
        /// Number of palette slots the zoomed range is spread over; the factory in this document
        /// passes 256.
        /// </summary>
        private readonly int _paletteEntryCountForValues;
        private readonly IValueProperty<double> _paletteStart;
        private readonly IValueProperty<double> _paletteEnd;
        private readonly IValueProperty<double> _percentageMode;
        private readonly DisposableComposite _disposables;

        private IBoundedValue<double> _paletteZoom;
        private IBoundedValue<double> _palettePan;

        /// <summary>
        /// Turns a raw value into a percentage; it is the percentage mode value divided by 100, so
        /// a mode of 100 leaves values unchanged.
        /// </summary>
        private double _valueToPercent;
        /// <summary>
        /// Palette indices per unit of zoomed range, that is the entry count divided by the zoomed
        /// range.
        /// </summary>
        private double _relativePercentageToIndexRatio;
        private double _zoomedStart;
        private double _zoomedEnd;
        private double _zoomedRange;

        public DataAmplitudePaletteConverter(int paletteEntryCount, IValueProperty<double> paletteStart, IValueProperty<double> paletteEnd, IBoundedValue<double> paletteZoom, IBoundedValue<double> palettePan, IValueProperty<double> percentageMode)
        {
            paletteStart.ThrowIfNull(nameof(paletteStart));
            paletteEnd.ThrowIfNull(nameof(paletteEnd));
            paletteZoom.ThrowIfNull(nameof(paletteZoom));
            palettePan.ThrowIfNull(nameof(palettePan));
            percentageMode.ThrowIfNull(nameof(percentageMode));

            _paletteEntryCountForValues = paletteEntryCount;
            _paletteStart = paletteStart;
            _paletteEnd = paletteEnd;
            _paletteZoom = paletteZoom;
            _palettePan = palettePan;
            _percentageMode = percentageMode;

            _disposables = new DisposableComposite();
            _disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger<double>(_paletteStart, OnPalettePropertyChanged));
            _disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger<double>(_paletteEnd, OnPalettePropertyChanged));
            _disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger<double>(_percentageMode, OnPropertyValueChanged));

            _paletteZoom.ValueChanged += OnPaletteZoomChange;
            _palettePan.ValueChanged += OnPaletteZoomChange;

            // Runs last so the cache is filled from the stored properties before any Convert call.
            UpdateCache();
        }

        /// <summary>
        /// Scales the value, clamps it into the zoomed window and maps it linearly onto the slots.
        /// Example with 256 entries, unzoomed start 0 and end 100, and mode 100: the ratio is 2.56,
        /// so 50 maps to 128, and -10 is clamped to 0 and maps to 0.
        /// </summary>
        public int Convert(float value)
        {
            var valuePercent = value * _valueToPercent;
            var zoomedStart = _zoomedStart;
            var minMaxValue = Math.Min(Math.Max(valuePercent, zoomedStart), _zoomedEnd);
            var mappedValue = (minMaxValue - zoomedStart) * _relativePercentageToIndexRatio;

            // With 256 entries, a value at the window end maps to 256, so this cap turns it into
            // 255, the last index.
            return (int)Math.Min(mappedValue, 255);
        }

        /// <summary>
        /// Inverse of Convert without clamping. With the numbers above, index 128 gives 128 / 2.56
        /// + 0 = 50, then 50 / 1 = 50.
        /// </summary>
        public float ConvertBack(int index)
        {
            return (float)(((index / _relativePercentageToIndexRatio) + _zoomedStart) / _valueToPercent);
        }

        public void Dispose()
        {
            _disposables.Dispose();

            // Fields are nulled after unhooking, so a second Dispose skips the event removal.
            if (_paletteZoom != null)
            {
                _paletteZoom.ValueChanged -= OnPaletteZoomChange;
                _paletteZoom = null;
            }

            if (_palettePan != null)
            {
                _palettePan.ValueChanged -= OnPaletteZoomChange;
                _palettePan = null;
            }
        }

        private void UpdateCache()
        {
            // A zoom of exactly 1 takes the cheaper path, which uses the palette limits as they
            // are.
            if (Comparison.AreNotEqual(_paletteZoom.Value, 1))
            {
                UpdateCacheZoomed();
            }
            else
            {
                UpdateCacheUnzoomed();
            }

            // Must follow the branch, because the ratio divides by the _zoomedRange that the
            // branch has just set.
            _valueToPercent = _percentageMode.Value / 100;
            _relativePercentageToIndexRatio = _paletteEntryCountForValues / _zoomedRange;
        }

        private void UpdateCacheZoomed()
        {
            var unzoomedStart = _paletteStart.Value;
            var unzoomedEnd = _paletteEnd.Value;
            var zoomFactor = _paletteZoom.Value;
            var panFactor = _palettePan.Value;

            // Shared zoom/pan helper writes the zoomed limits straight into the cached fields.
            ZoomPanUtils.CalculateZoomedLimitsFromLimitsAndFactors(unzoomedStart, unzoomedEnd, zoomFactor, panFactor, out _zoomedStart, out _zoomedEnd);

            var zoomedRange = _zoomedEnd - _zoomedStart;
            _zoomedRange = zoomedRange;
        }

        private void UpdateCacheUnzoomed()
        {
            var unzoomedStart = _paletteStart.Value;
            var unzoomedEnd = _paletteEnd.Value;
            var range = unzoomedEnd - unzoomedStart;

            _zoomedStart = unzoomedStart;
            _zoomedRange = range;
            _zoomedEnd = unzoomedEnd;
        }

        private void OnPropertyValueChanged(double value)
        {
            UpdateCache();
        }

        private void OnPaletteZoomChange(object sender, EventArgs e)
        {
            UpdateCache();
        }

        private void OnPalettePropertyChanged(double value)
        {
            UpdateCache();
        }
    }
}
