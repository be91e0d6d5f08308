using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

namespace Minoza.Model.Display
{
    /// <summary>
    /// The drawing of a total focusing method formation.
    /// </summary>
    public interface ITotalFocusingMethodVisualization : IDisposable
    {
        /// <summary>
        /// Gets the computation zone.
        /// </summary>
        IValueProperty<IComputationZone> TotalFocusingMethodComputationZone { get; }

        /// <summary>
        /// Gets the zone of influence.
        /// </summary>
        IValueProperty<IZoneOfInfluence> TotalFocusingMethodZoneOfInfluence { get; }

        /// <summary>
        /// Gets whether the zone of influence is drawn.
        /// </summary>
        IValueProperty<bool> IsTotalFocusingMethodZoneOfInfluenceVisible { get; }
    }
}
