using System;
using System.Collections.Generic;
using BaseUtil.Net.Data;
using BaseUtil.Net.Extensions;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// Uses the given axis to convert a list of floating point into a list of integer palette indices
    /// that fits within the simulation requirements, using a fixed range and size from zero to 255
    /// as ARGB color palette.
    /// </summary>
    /// <remarks>
    /// The axes limits are updated together with the conversion function whenever an UpdateAxis function
    /// is called. As such, the Indices depend on both the input parameters of this class and the most
    /// recent updates through that function and should always reflect both. Accessing the indices does
    /// not cause any updates.
    /// </remarks>
    internal class PaletteAccessor
    {
        private readonly ConvertibleReadonlyList<float, int> _indices;

        private const int PaletteStart = 0;
        /// <summary>
        /// Indices span 0 to 255 inclusive, and PaletteStart + PaletteRange is the top index.
        /// </summary>
        private const int PaletteRange = 255;
        private float _axisStart;
        private float _axisRange;

        private ClippingMode _lastClippingMode;

        public IReadOnlyList<int> Indices => _indices;

        /// <summary>
        /// Doesn't initialize axis limits on its own. A call to UpdateAxisLimits is required after constructing the first instance of PaletteAccessor.
        /// </summary>
        /// <remarks>
        /// Required by the public constructors, PaletteAccessor(IReadOnlyList{float}, ClippingMode, float, float)
        /// and PaletteAccessor(IReadOnlyList{float}, IReadOnlyAxis, ClippingMode)
        /// </remarks>
        private PaletteAccessor(IReadOnlyList<float> values, ClippingMode clippingMode)
        {
            values.ThrowIfNull(nameof(values));
            _lastClippingMode = clippingMode;
            var initialConverter = ChooseConverter(clippingMode);
            // The converters read _axisStart and _axisRange at conversion time. Changing limits
            // alters the indices without replacing the converter.
            _indices = new ConvertibleReadonlyList<float, int>(values, initialConverter);
        }

        public PaletteAccessor(IReadOnlyList<float> values, IReadOnlyAxis businessAxis, ClippingMode clippingMode)
            : this(values, clippingMode)
        {
            UpdateAxisLimits(businessAxis);
        }

        public PaletteAccessor(IReadOnlyList<float> values, ClippingMode clippingMode, float paletteStart, float paletteEnd)
            : this(values, clippingMode)
        {
            UpdateAxisLimits(paletteStart, paletteEnd);
        }

        /// <summary>
        /// Forwards values to convert rounded according to clipping mode and the internal axis' values.
        /// </summary>
        public void UpdateAxis(IReadOnlyAxis businessAxis, ClippingMode clippingMode)
        {
            UpdateAxisLimits(businessAxis);

            // Limits are always updated. The converter is swapped only when the clipping mode
            // actually changes.
            if (_lastClippingMode == clippingMode)
            {
                return;
            }

            _lastClippingMode = clippingMode;
            var converter = ChooseConverter(clippingMode);
            _indices.UpdateConverter(converter);
        }

        private void UpdateAxisLimits(IReadOnlyAxis businessAxis)
        {
            businessAxis.ThrowIfNull(nameof(businessAxis));
            UpdateAxisLimits((float) businessAxis.Start, (float) businessAxis.End);
        }

        /// <summary>
        /// Start equal to end gives a zero range. The converters then divide by zero and get
        /// infinity or NaN rather than an exception.
        /// </summary>
        private void UpdateAxisLimits(float start, float end)
        {
            _axisStart = start;
            _axisRange = end - start;
        }

        private Func<float, int> ChooseConverter(ClippingMode mode)
        {
            switch (mode)
            {
                case ClippingMode.Off:
                    return ConvertNoClip;
                case ClippingMode.MinOnly:
                    return ConvertClipMin;
                case ClippingMode.MaxOnly:
                    return ConvertClipMax;
                case ClippingMode.Both:
                    return ConvertClipBoth;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Converts a given value into an ARGB color palette index based on the depth. Clips the value at the bottom (<see cref="PaletteStart"/>).
        /// </summary>
        private int ConvertClipMin(float value)
        {
            // E.g. axis 10 to 30 (range 20): value 25 gives 0.75, rounded from 191.25 to 191.
            // Value 5 gives -0.25 and is clipped to 0.
            var coreDepthPercentage = (value - _axisStart) / _axisRange;

            if (coreDepthPercentage < 0)
            {
                return PaletteStart;
            }

            // Math.Round rounds halves to even, so 127.5 becomes 128 and 126.5 becomes 126.
            return (int) Math.Round(coreDepthPercentage * PaletteRange);
        }
        
        /// <summary>
        /// Converts a given value into an ARGB color palette index based on the depth. Clips the value at the top (<see cref="PaletteStart"/> + <see cref="PaletteRange"/>).
        /// </summary>
        private int ConvertClipMax(float value)
        {
            // Only the top is clipped. Values below the axis start give negative indices.
            var coreDepthPercentage = (value - _axisStart) / _axisRange;

            if (coreDepthPercentage > 1)
            {
                return PaletteStart + PaletteRange;
            }

            return (int) Math.Round(coreDepthPercentage * PaletteRange);
        }
        
        /// <summary>
        /// Converts a given value into an ARGB color palette index based on the depth. Clips the value at the top (<see cref="PaletteStart"/> + <see cref="PaletteRange"/>) and bottom (<see cref="PaletteStart"/>).
        /// </summary>
        private int ConvertClipBoth(float value)
        {
            var coreDepthPercentage = (value - _axisStart) / _axisRange;

            if (coreDepthPercentage < 0)
            {
                return PaletteStart;
            }

            if (coreDepthPercentage > 1)
            {
                return PaletteStart + PaletteRange;
            }

            return (int) Math.Round(coreDepthPercentage * PaletteRange);
        }
        
        /// <summary>
        /// Converts a given value into an ARGB color palette index based on the depth. Does not clip the value.
        /// </summary>
        private int ConvertNoClip(float value)
        {
            // Values outside the axis leave 0 to 255. E.g. value 40 on axis 10 to 30 gives 1.5 ×
            // 255 = 382.5, rounded to 382.
            return (int) Math.Round((value - _axisStart) / _axisRange * PaletteRange);
        }
        
        public enum ClippingMode
        {
            Off,
            MinOnly,
            MaxOnly,
            Both
        }
    }
}
