using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe.Persistence.PhasedArray
{
    /// <summary>
    /// The phased array wedges of a probe database.
    /// </summary>
    public interface IPhasedArrayWedgeRepository : IProbeSource<PhasedArrayProbe>
    {
    }
}
