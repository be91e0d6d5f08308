// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.RayTracing
{
    /// <summary>
    /// The spread of a beam, leg by leg.
    /// </summary>
    public interface IBeamSpread
    {
        /// <summary>
        /// The spread of each leg.
        /// </summary>
        IReadOnlyList<ILegSpread> Spreads { get; }
    }
}
