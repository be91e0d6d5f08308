/*
 * Reads the raw cycle at a position into a RawCycleDataImpl and exposes the cycle count and
 * current position index.
 */
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.RAWCycleData.File;

namespace Minoza.DataAbstraction.RAWCycleDataFile;

internal interface IStreamReader
{
    long RawCycleCurrentCountInFile { get; }
    PositionStatus ReadAt(Position position, out RawCycleDataImpl rawCycleData);

    long CurrentPositionIndex { get; }
}
