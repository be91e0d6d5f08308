using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Display
{
    /// <summary>
    /// The drawing of a time of flight diffraction formation.
    /// </summary>
    public interface ITimeOfFlightDiffractionVisualization : IDisposable
    {
        /// <summary>
        /// Occurs when the spread of the beams changed.
        /// </summary>
        event EventHandler BeamSpreadChanged;

        /// <summary>
        /// Gets whether the formation is a TOFD one.
        /// </summary>
        IValueProperty<bool> IsActive { get; }
    }
}
