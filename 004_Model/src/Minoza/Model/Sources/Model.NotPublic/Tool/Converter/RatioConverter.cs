using System;
using BaseUtil.Net.Math;

namespace Minoza.Model.Tool.Converter
{
    /// <summary>
    /// Convert a value to a ratio.
    /// </summary>
    internal sealed class RatioConverter
    {
        private float _start;
        private float _range;
        private float _minimumRatio;
        private float _maximumRatio;
        private Func<float, float> _convert;

        /// <summary>
        /// Instantiate a new instance of the <see cref="RatioConverter"/> class.
        /// </summary>
        public RatioConverter()
        {
            // Start with no clipping so the delegate is set before any call to Convert.
            DisableClipping();
        }

        /// <summary>
        /// Set the conversion range.
        /// </summary>
        /// <param name="start">start.</param>
        /// <param name="range">range.</param>
        public void SetConversionRange(float start, float range)
        {
            _start = start;
            _range = range;
        }

        /// <summary>
        /// Disable clipping.
        /// </summary>
        public void DisableClipping()
        {
            _convert = ConvertNoClipping;
        }

        /// <summary>
        /// Enable clipping.
        /// </summary>
        /// <param name="minimumRatio">mininum ratio value.</param>
        /// <param name="maximumRatio">maximum ratio value.</param>
        public void EnableClipping(float minimumRatio = 0f, float maximumRatio = 1f)
        {
            _minimumRatio = minimumRatio;
            _maximumRatio = maximumRatio;
            // The bounds apply to the computed ratio, not to the input value. They stay stored
            // after DisableClipping but are unused until this is called again.
            _convert = ConvertAndClip;
        }

        /// <summary>
        /// Convert the value.
        /// </summary>
        /// <param name="value">value to convert.</param>
        /// <returns>converted value.</returns>
        public float Convert(float value)
        {
            return _convert(value);
        }

        private float ConvertNoClipping(float value)
        {
            // For example, start 10 and range 20 give 0.75 for 25 and -0.25 for 5. A zero range
            // gives infinity or NaN instead of throwing.
            return (value - _start) / _range;
        }

        private float ConvertAndClip(float value)
        {
            return Clipping.Clip(ConvertNoClipping(value), _minimumRatio, _maximumRatio);
        }
    }
}
