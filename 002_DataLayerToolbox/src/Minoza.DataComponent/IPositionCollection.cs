using System.Collections.Generic;

namespace Minoza.DataComponent
{
    /// <summary>
    /// A set of positions of one dimension, to play a file over.
    /// </summary>
    public interface IPositionCollection : IReadOnlyCollection<Position>
    {
        /// <summary>Dimension of the positions.</summary>
        PositionDimension Dimension { get; }

        /// <summary>True when <paramref name="position"/> belongs to the set.</summary>
        bool Contains(Position position);
    }
}
