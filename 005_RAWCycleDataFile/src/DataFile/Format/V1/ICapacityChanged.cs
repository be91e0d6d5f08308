/*
 * Declares a callback that receives a suggested minimum and a suggested maximum position.
 */
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1;

internal interface ICapacityChanged
{
    void Capacitychanged(IPosition suggestedMin, IPosition suggestedMax);
}
