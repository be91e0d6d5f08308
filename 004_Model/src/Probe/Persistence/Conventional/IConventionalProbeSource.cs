/*
 * Groups the conventional transducer and wedge repositories behind one source.
 */
namespace Minoza.Model.Probe.Persistence.Conventional
{
    public interface IConventionalProbeSource
    {
        IConventionalTransducerRepository TransducerRepository { get; }

        IConventionalWedgeRepository WedgeRepository { get; }
    }
}
