/*
 * Groups the phased-array transducer and wedge repositories behind one source.
 */
namespace Minoza.Model.Probe.Persistence.PhasedArray
{
    public interface IPhasedArrayProbeSource
    {
        IPhasedArrayTransducerRepository TransducerRepository { get; }

        IPhasedArrayWedgeRepository WedgeRepository { get; }
    }
}
