using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Display.RayTracing
{
    /// <summary>
    /// A traced beam: its legs and its spread.
    /// </summary>
    public interface IBeamRayTracing
    {
        /// <summary>
        /// Gets the legs.
        /// </summary>
        IReadOnlyList<IAScanLeg> Lines { get; }

        /// <summary>
        /// Gets the spread, or null.
        /// </summary>
        IValueProperty<IBeamSpread> BeamSpread { get; }
    }
}
