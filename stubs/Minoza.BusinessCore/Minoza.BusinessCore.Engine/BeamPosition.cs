// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// Where a beam, or its part within a gate, starts and ends.
    /// </summary>
    /// <typeparam name="TPosition">The kind of position.</typeparam>
    internal sealed class BeamPosition<TPosition> : IPositionAccessor<TPosition>
    {
        /// <summary>
        /// Creates the position of a beam.
        /// </summary>
        internal BeamPosition(TPosition start, TPosition end)
        {
            Start = start;
            End = end;
        }

        /// <inheritdoc />
        public TPosition Start { get; }

        /// <inheritdoc />
        public TPosition End { get; }
    }
}
