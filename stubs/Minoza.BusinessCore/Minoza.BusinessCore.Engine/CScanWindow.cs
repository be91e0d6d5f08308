// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The C-scan window of a gate, in depth (metres): the gate's own start and width.
    /// </summary>
    internal sealed class CScanWindow : ICScanWindow
    {
        private const double MetresPerTenthOfNanosecond = 5920.0 * 1e-10 / 2;

        /// <summary>
        /// Creates the window of a gate's start and width.
        /// </summary>
        internal CScanWindow(IBoundedValue<double> start, IBoundedValue<double> range)
        {
            StartInDepth = start;
            RangeInDepth = range;
        }

        /// <inheritdoc />
        public IBoundedValue<double> StartInDepth { get; }

        /// <inheritdoc />
        public IBoundedValue<double> RangeInDepth { get; }

        /// <inheritdoc />
        public void SetInDepth(double start, double range)
        {
            // The model programs a depth window in millimetres (Gate.GetBusinessProgrammationInfos).
            StartInDepth.Value = start * 1e-3;
            RangeInDepth.Value = range * 1e-3;
        }

        /// <inheritdoc />
        public void SetInTime(long start, long range)
        {
            StartInDepth.Value = start * MetresPerTenthOfNanosecond;
            RangeInDepth.Value = range * MetresPerTenthOfNanosecond;
        }
    }
}
