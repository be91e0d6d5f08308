// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Data
{
    /// <summary>
    /// A read-only axis of <see cref="Count"/> samples, <see cref="Resolution"/> apart: sample i is at
    /// Start + i * Resolution, the last one at <see cref="IReadOnlyAxis.End"/>.
    /// </summary>
    public interface IReadOnlyDiscreteAxis : IReadOnlyAxis, IDiscreteToRealConverter
    {
        /// <summary>
        /// The distance between two samples.
        /// </summary>
        double Resolution { get; }

        /// <summary>
        /// The number of samples (at least 1).
        /// </summary>
        int Count { get; }

        /// <summary>
        /// The index of the sample nearest to <paramref name="value"/>.
        /// </summary>
        int ToInt(double value);

        /// <summary>
        /// Whether <paramref name="value"/> falls on a sample.
        /// </summary>
        bool IsValueMatchResolution(double value);

        /// <summary>
        /// A copy of the axis as it is now.
        /// </summary>
        IReadOnlyDiscreteAxis CloneDiscreteAxis();
    }
}
