using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;

namespace Minoza.Model.Display.RayTracing
{
    /// <summary>
    /// The ray tracing of the beams of a group, in the display units.
    /// </summary>
    public interface IRayTracingAccessor
    {
        /// <summary>
        /// Gets the number of legs traced for each beam.
        /// </summary>
        INumericProperty<int> LegQuantity { get; }

        /// <summary>
        /// Gets the legs of each beam.
        /// </summary>
        IObservableReadOnlyList<IReadOnlyList<IAScanLeg>> Lines { get; }

        /// <summary>
        /// Gets the focal point of each beam.
        /// </summary>
        IObservableReadOnlyList<VolumePosition> FocalPoints { get; }

        /// <summary>
        /// Gets the spread of the current beam, or null.
        /// </summary>
        IValueProperty<IBeamSpread> BeamSpread { get; }
    }
}
