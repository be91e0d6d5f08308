// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The C-scan window of a gate.
    /// </summary>
    public interface ICScanWindow
    {
        /// <summary>Gets the start of the window in depth.</summary>
        IBoundedValue<double> StartInDepth { get; }

        /// <summary>Gets the range of the window in depth.</summary>
        IBoundedValue<double> RangeInDepth { get; }

        /// <summary>Sets the window in depth.</summary>
        void SetInDepth(double start, double range);

        /// <summary>Sets the window in tenths of nanoseconds.</summary>
        void SetInTime(long start, long range);
    }
}
