// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The C-scan window of a gate, in true depth (metres): the start and width of its gate. The model programs it in true depth
    /// in millimetres, or in the time of the full path in tenths of nanoseconds (as the A-scan window).
    /// </summary>
    internal sealed class CScanWindow : ICScanWindow
    {
        private readonly Func<double> _depthPerMicrosecond;

        /// <summary>
        /// Creates the window of a gate's start and width, <paramref name="depthPerMicrosecond"/> giving the true depth (metres)
        /// of a microsecond of full path.
        /// </summary>
        internal CScanWindow(IBoundedValue<double> start, IBoundedValue<double> range, Func<double> depthPerMicrosecond)
        {
            StartInDepth = start;
            RangeInDepth = range;
            _depthPerMicrosecond = depthPerMicrosecond;
        }

        /// <inheritdoc />
        public IBoundedValue<double> StartInDepth { get; }

        /// <inheritdoc />
        public IBoundedValue<double> RangeInDepth { get; }

        /// <inheritdoc />
        public void SetInDepth(double start, double range)
        {
            StartInDepth.Value = start * 1e-3;
            RangeInDepth.Value = range * 1e-3;
        }

        /// <inheritdoc />
        public void SetInTime(long start, long range)
        {
            double depthPerTenthOfNanosecond = _depthPerMicrosecond() * 1e-4;
            StartInDepth.Value = start * depthPerTenthOfNanosecond;
            RangeInDepth.Value = range * depthPerTenthOfNanosecond;
        }
    }
}
