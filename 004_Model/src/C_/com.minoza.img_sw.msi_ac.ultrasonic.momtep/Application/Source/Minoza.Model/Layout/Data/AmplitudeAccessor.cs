/*
 * Business-value accessor whose absolute values are the business values passed through an identity
 * conversion. The base class keeps the ratio-of-axis view.
 */
using System.Collections.Generic;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Data
{
    internal class AmplitudeAccessor
        : BaseBusinessAccessor
    {
        public override IReadOnlyList<float> AbsoluteValues { get; }

        public AmplitudeAccessor(
            IReadOnlyList<float> businessValues,
            BaseUtil.Net.Data.IReadOnlyAxis businessAxis)
            : base(businessValues, businessAxis)
        {
            AbsoluteValues = new ConvertibleReadonlyList<float, float>(
                businessValues,
                value => { return value; });
        }
    }
}
