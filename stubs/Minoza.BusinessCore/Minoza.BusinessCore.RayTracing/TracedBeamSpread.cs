// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.RayTracing
{
    /// <summary>
    /// The spread of a beam, leg by leg.
    /// </summary>
    public sealed class TracedBeamSpread : IBeamSpread
    {
        /// <summary>
        /// Creates the spread of a beam from the spreads of its legs.
        /// </summary>
        public TracedBeamSpread(IReadOnlyList<ILegSpread> spreads)
        {
            Spreads = spreads;
        }

        /// <summary>
        /// The spread of each leg.
        /// </summary>
        public IReadOnlyList<ILegSpread> Spreads { get; }
    }
}
