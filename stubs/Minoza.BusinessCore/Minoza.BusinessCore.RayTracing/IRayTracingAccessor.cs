// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.RayTracing
{
    /// <summary>
    /// The ray tracing of the beams of a group: their legs in the part, their focal points and the spread of the
    /// current beam (metres).
    /// </summary>
    public interface IRayTracingAccessor
    {
        /// <summary>
        /// Number of legs traced for each beam.
        /// </summary>
        IBoundedValue<int> LegQuantity { get; }

        /// <summary>
        /// The legs of each beam.
        /// </summary>
        IObservableReadOnlyList<IReadOnlyList<IAScanLeg>> Lines { get; }

        /// <summary>
        /// The focal point of each beam.
        /// </summary>
        IObservableReadOnlyList<VolumePosition> FocalPoints { get; }

        /// <summary>
        /// The spread of the current beam, or null.
        /// </summary>
        IObservableValue<IBeamSpread> BeamSpread { get; }
    }
}
