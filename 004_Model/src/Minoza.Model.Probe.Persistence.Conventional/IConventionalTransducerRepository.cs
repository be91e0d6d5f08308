using Minoza.BusinessCore.Conventional;

namespace Minoza.Model.Probe.Persistence.Conventional
{
    /// <summary>
    /// The conventional transducers of a probe database.
    /// </summary>
    public interface IConventionalTransducerRepository : IProbeSource<ConventionalProbe>
    {
    }
}
