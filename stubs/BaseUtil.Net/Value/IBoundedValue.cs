// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// An observable value kept within limits and on a step.
    /// </summary>
    public interface IBoundedValue<T> : IObservableValue<T>, IDisposable
    {
        /// <summary>
        /// The smallest allowed value.
        /// </summary>
        T Minimum { get; }

        /// <summary>
        /// The largest allowed value.
        /// </summary>
        T Maximum { get; }

        /// <summary>
        /// The step the value is kept on (0 when any value is allowed).
        /// </summary>
        T Resolution { get; }
    }
}
