/*
 * Declares queries over the positions held in a stream: dimension, membership, patch bounds,
 * count, first, last, and all positions in natural order. Also declares a position enumerator that
 * carries a reference count.
 */
using System.Collections.Generic;
using Minoza.DataComponent;

namespace Minoza.DataAbstraction.RAWCycleDataFile;

internal interface IStreamPositionsAccessor
{
    PositionDimension Dimension();

    bool StreamContainsPosition(Position position);
    bool PositionIsOutOfPatch(Position position);
    long PositionCountInFile { get; }

    Position GetFirstPosition();
    Position GetLastPosition();

    ICollection<Position> GetAllPositionsInNaturalOrder();
}

internal interface InternalPositionEnumerator : IEnumerator<Position>
{
    bool IsInUse();

    void IncrementReferenceCount();

    void DecrementReferenceCount();
}
