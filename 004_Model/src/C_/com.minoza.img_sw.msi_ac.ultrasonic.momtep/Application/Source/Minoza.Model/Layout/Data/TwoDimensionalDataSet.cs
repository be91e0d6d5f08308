/*
 * Two-dimensional data set that stores absolute X and Y lists and exposes ratio-of-axis views of
 * them, computed on each read. UpdateXValues and UpdateYValues must supply the lists before
 * PointCount or any value is read. Axis updates change the converters in place, so later reads use
 * the new ranges without rebuilding the lists.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    internal class TwoDimensionalDataSet
        : ITwoDimensionalDataSet
    {
        private readonly RatioConverter _ratioOfXAxisConverter;
        private readonly RatioConverter _ratioOfYAxisConverter;
        private readonly ConvertibleReadonlyList<float, float> _ratioOfXAxisValues;
        private readonly ConvertibleReadonlyList<float, float> _ratioOfYAxisValues;
        /// <summary>
        /// This multiplier is applied to every Y ratio after conversion.
        /// </summary>
        private readonly float _scaleFactorY;

        private IReadOnlyList<float> _yValues;
        private IReadOnlyList<float> _xValues;

        public int Id { get; }
        /// <summary>
        /// The point count is taken from the X list only.
        /// </summary>
        public int PointCount => _xValues.Count;
        public IReadOnlyList<float> RatioOfXAxisValues => _ratioOfXAxisValues;
        public IReadOnlyList<float> RatioOfYAxisValues => _ratioOfYAxisValues;
        public IReadOnlyList<float> AbsoluteXValues => _xValues;
        public IReadOnlyList<float> AbsoluteYValues => _yValues;
        public Color DisplayColor { get; }

        public TwoDimensionalDataSet(
            int id,
            Color displayColor,
            float xAxisStart,
            float xAxisRange,
            float yAxisStart,
            float yAxisRange,
            float scaleFactorY)
        {
            Id = id;
            DisplayColor = displayColor;

            _ratioOfXAxisConverter = new RatioConverter();
            _ratioOfXAxisConverter.SetConversionRange(xAxisStart, xAxisRange);
            _ratioOfXAxisValues = new ConvertibleReadonlyList<float, float>(_ratioOfXAxisConverter.Convert);

            _ratioOfYAxisConverter = new RatioConverter();
            _ratioOfYAxisConverter.SetConversionRange(yAxisStart, yAxisRange);
            // Only the Y converter has clipping enabled, with bounds 0 and 1. X ratios are not
            // clipped.
            _ratioOfYAxisConverter.EnableClipping(0.0f, 1.0f);
            _ratioOfYAxisValues = new ConvertibleReadonlyList<float, float>(ConvertYValue);

            _scaleFactorY = scaleFactorY;
        }

        public float RelativeXPositionAt(int index)
        {
            return RatioOfXAxisValues[index];
        }

        public float RelativeYPositionAt(int index)
        {
            return RatioOfYAxisValues[index];
        }

        public float AmplitudeAt(int index)
        {
            // This always returns 0.
            return 0.0f;
        }

        public void UpdateXValues(IReadOnlyList<float> xValues)
        {
            _xValues = xValues;
            _ratioOfXAxisValues.UpdateSource(_xValues);
        }

        public void UpdateYValues(IReadOnlyList<float> yValues)
        {
            _yValues = yValues;
            _ratioOfYAxisValues.UpdateSource(_yValues);
        }

        public void UpdateXAxisValues(float start, float range)
        {
            _ratioOfXAxisConverter.SetConversionRange(start, range);
        }

        public void UpdateYAxisValues(float start, float range)
        {
            _ratioOfYAxisConverter.SetConversionRange(start, range);
        }

        private float ConvertYValue(float value)
        {
            // Converts first, then multiplies by the scale factor. For example, a converted value
            // of 0.4 with a factor of 2 reads as 0.8.
            return _ratioOfYAxisConverter.Convert(value) * _scaleFactorY;
        }
    }
}
