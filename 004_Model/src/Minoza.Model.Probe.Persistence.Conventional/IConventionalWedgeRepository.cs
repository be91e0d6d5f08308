using Minoza.BusinessCore.Conventional;

namespace Minoza.Model.Probe.Persistence.Conventional
{
    /// <summary>
    /// The conventional wedges of a probe database.
    /// </summary>
    public interface IConventionalWedgeRepository : IProbeSource<ConventionalProbe>
    {
    }
}
