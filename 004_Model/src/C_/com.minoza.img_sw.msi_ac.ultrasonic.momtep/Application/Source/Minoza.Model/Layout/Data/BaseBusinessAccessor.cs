/*
 * Base for accessors that expose business values both as absolute values and as ratios of an axis.
 * The ratio list converts lazily through a RatioConverter set from the axis start and range.
 * UpdateAxis changes later reads without rebuilding the list.
 */
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using System;
using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    internal abstract class BaseBusinessAccessor
    {
        private readonly RatioConverter _ratioOfAxisConverter;
        /// <summary>
        /// The axis start is cached as a float for GetRelativeValue and is kept in step by
        /// UpdateAxis.
        /// </summary>
        private float _businessAxisStart;

        public abstract IReadOnlyList<float> AbsoluteValues { get; }
        public IReadOnlyList<float> RatioOfAxisValues { get; }

        protected BaseBusinessAccessor(
            IReadOnlyList<float> businessValues,
            BaseUtil.Net.Data.IReadOnlyAxis businessAxis)
        {
            // Note: indeed we need to use conversion funtion here to allow dynamic axes updates.
            _businessAxisStart = (float)businessAxis.Start;
            _ratioOfAxisConverter = new RatioConverter();
            _ratioOfAxisConverter.SetConversionRange(_businessAxisStart, (float)businessAxis.Range);
            RatioOfAxisValues = new ConvertibleReadonlyList<float, float>(businessValues, _ratioOfAxisConverter.Convert);
        }

        /// <summary>
        /// Subtracts the cached axis start from the derived class's absolute value. For example, an
        /// absolute value of 35 on an axis starting at 10 gives 25.
        /// </summary>
        public float GetRelativeValue(int index)
        {
            return AbsoluteValues[index] - _businessAxisStart;
        }

        public void UpdateAxis(BaseUtil.Net.Data.IReadOnlyAxis businessAxis)
        {
            _businessAxisStart = (float)businessAxis.Start;
            _ratioOfAxisConverter.SetConversionRange(_businessAxisStart, (float)businessAxis.Range);
        }
    }
}
