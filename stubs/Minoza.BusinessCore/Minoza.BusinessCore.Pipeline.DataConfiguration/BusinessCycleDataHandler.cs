// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.Pipeline.DataConfiguration
{
    /// <summary>
    /// Receives the data of a cycle.
    /// </summary>
    /// <param name="cycleData">The data.</param>
    public delegate void BusinessCycleDataHandler(IBusinessCycleData cycleData);
}
