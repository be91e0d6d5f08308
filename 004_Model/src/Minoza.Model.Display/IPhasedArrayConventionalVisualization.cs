using System;
using BaseUtil.Net.Collections;
using Minoza.Model.Data;
using Minoza.Model.Display.RayTracing;

namespace Minoza.Model.Display
{
    /// <summary>
    /// The drawing of a phased array or conventional formation: the traced beams and their focal points.
    /// </summary>
    public interface IPhasedArrayConventionalVisualization : IDisposable
    {
        /// <summary>
        /// Gets the traced beams.
        /// </summary>
        IObservableReadOnlyList<IBeamRayTracing> BeamsRayTracing { get; }

        /// <summary>
        /// Gets the drawing of a TOFD formation.
        /// </summary>
        ITimeOfFlightDiffractionVisualization TimeOfFlightDiffraction { get; }

        /// <summary>
        /// Gets the focal points.
        /// </summary>
        IObservableReadOnlyList<VolumePosition> FocalPoints { get; }
    }
}
