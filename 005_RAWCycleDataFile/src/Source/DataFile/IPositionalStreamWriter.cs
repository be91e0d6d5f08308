/*
 * Writes one raw cycle at a given position and returns a PositionStatus for that position.
 */
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;

namespace Minoza.DataAbstraction.RAWCycleDataFile;

internal interface IPositionalStreamWriter
{
    PositionStatus WriteAt(Position position, IRawCycleData rawCycleData);
}
