/*
 * Writes one raw cycle without a position; the bool reports the outcome.
 */
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;

namespace Minoza.DataAbstraction.RAWCycleDataFile;

internal interface IHistoricalStreamWriter
{
    bool Write(IRawCycleData rawCycleData);
}
