// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// A context (column) of a total focusing method group: offsets in metres, gain offset in dB.
    /// </summary>
    internal sealed class TotalFocusingMethodContext : ITotalFocusingMethodContext
    {
        /// <summary>
        /// Creates a column at an index offset, over a depth interval.
        /// </summary>
        internal TotalFocusingMethodContext(uint id, double indexOffset, double depthStart, double depthEnd)
        {
            ID = id;
            ScanOffset = ValueFactory.Bounded(0.0, -1.0, 1.0, 1e-5, UnitType.Meter);
            IndexOffset = ValueFactory.Bounded(indexOffset, -1.0, 1.0, 1e-5, UnitType.Meter);
            DepthOffsetInterval = new BoundedInterval(depthStart, depthEnd, 0.0, 1.0, 1e-5, UnitType.Meter);
            GainOffset = ValueFactory.Bounded(0.0, -40.0, 40.0, 0.1, UnitType.Decibel);
        }

        /// <inheritdoc />
        public uint ID { get; }

        /// <inheritdoc />
        public IBoundedValue<double> ScanOffset { get; }

        /// <inheritdoc />
        public IBoundedValue<double> IndexOffset { get; }

        /// <inheritdoc />
        public IBoundedInterval DepthOffsetInterval { get; }

        /// <inheritdoc />
        public IBoundedValue<double> GainOffset { get; }
    }
}
