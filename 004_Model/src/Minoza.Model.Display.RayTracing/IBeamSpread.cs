using System.Collections.Generic;
using Minoza.BusinessCore.RayTracing;

namespace Minoza.Model.Display.RayTracing
{
    /// <summary>
    /// The spread of a beam, leg by leg, in the display units.
    /// </summary>
    public interface IBeamSpread
    {
        /// <summary>
        /// Gets the spread of each leg.
        /// </summary>
        IReadOnlyList<ILegSpread> Spreads { get; }
    }
}
