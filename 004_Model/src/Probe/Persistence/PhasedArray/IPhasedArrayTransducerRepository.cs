/*
 * Phased-array transducer repository with extra queries. They return probe identifiers filtered
 * against an element count, either across all series or within one series.
 */
using System.Collections.Generic;
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe.Persistence.PhasedArray
{
    public interface IPhasedArrayTransducerRepository : IProbeSource<PhasedArrayProbe>
    {
        ICollection<ProbeIdentifier> GetWithElementCountLessThan(int elementCount);

        ICollection<ProbeIdentifier> GetWithElementCountLessThan(int elementCount, string serie);
    }
}
