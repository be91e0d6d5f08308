using System.Collections.Generic;

namespace Minoza.DataComponent
{
    /// <summary>
    /// A set of positions that can be enumerated forward or in reverse.
    /// </summary>
    public interface IBidirectionalPositionCollection : IPositionCollection
    {
        /// <summary>True when the default enumerator goes in reverse.</summary>
        bool DefaultEnumeratorIsReversed { get; set; }

        /// <summary>Enumerates the positions forward.</summary>
        IEnumerator<Position> GetForwardEnumerator();

        /// <summary>Enumerates the positions in reverse.</summary>
        IEnumerator<Position> GetReverseEnumerator();
    }
}
