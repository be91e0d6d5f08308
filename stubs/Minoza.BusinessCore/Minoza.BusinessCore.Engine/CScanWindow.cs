// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The C-scan window of a gate, in depth (metres).
    /// </summary>
    internal sealed class CScanWindow : ICScanWindow
    {
        private const double MetresPerTenthOfNanosecond = 5920.0 * 1e-10 / 2;

        /// <summary>
        /// Creates the window.
        /// </summary>
        internal CScanWindow(double start, double range)
        {
            StartInDepth = ValueFactory.Bounded(start, 0.0, 10.0, 1e-6, UnitType.Meter);
            RangeInDepth = ValueFactory.Bounded(range, 1e-6, 10.0, 1e-6, UnitType.Meter);
        }

        /// <inheritdoc />
        public IBoundedValue<double> StartInDepth { get; }

        /// <inheritdoc />
        public IBoundedValue<double> RangeInDepth { get; }

        /// <inheritdoc />
        public void SetInDepth(double start, double range)
        {
            StartInDepth.Value = start;
            RangeInDepth.Value = range;
        }

        /// <inheritdoc />
        public void SetInTime(long start, long range)
        {
            SetInDepth(start * MetresPerTenthOfNanosecond, range * MetresPerTenthOfNanosecond);
        }
    }
}
