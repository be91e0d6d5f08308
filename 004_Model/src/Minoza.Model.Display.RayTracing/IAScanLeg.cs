using Minoza.Model.Data;

namespace Minoza.Model.Display.RayTracing
{
    /// <summary>
    /// A straight sound path of an A-scan in the inspected volume, in the display units.
    /// </summary>
    public interface IAScanLeg
    {
        /// <summary>
        /// Gets where the leg starts.
        /// </summary>
        VolumePosition Start { get; }

        /// <summary>
        /// Gets where the leg ends.
        /// </summary>
        VolumePosition End { get; }
    }
}
