/*
 * Presents a read-only discrete axis through the model's axis interface, forwarding start, end,
 * range and unit on each read without caching them.
 */
using BaseUtil.Net.Data;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;

namespace Minoza.Model.Layout.Data
{
    internal sealed class DiscreteAxisToModelAxisAdapter : IAxis
    {
        private readonly IReadOnlyDiscreteAxis _sourceAxis;

        public double Start => _sourceAxis.Start;
        public double End => _sourceAxis.End;
        public double Range => _sourceAxis.Range;
        public UnitType Unit => _sourceAxis.Unit;

        public DiscreteAxisToModelAxisAdapter(IReadOnlyDiscreteAxis sourceAxis)
        {
            // A null source throws here rather than on the first property read.
            sourceAxis.ThrowIfNull(nameof(sourceAxis));

            _sourceAxis = sourceAxis;
        }
    }
}
