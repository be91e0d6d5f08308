// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// A straight leg of the sound path of an A-scan in the inspected volume.
    /// </summary>
    public interface IAScanLeg
    {
        /// <summary>Gets where the leg starts.</summary>
        VolumePosition Start { get; }

        /// <summary>Gets where the leg ends.</summary>
        VolumePosition End { get; }

        /// <summary>Gets the number of A-scan samples on the leg.</summary>
        int PositionCount { get; }

        /// <summary>
        /// Gets the position of a sample of the leg.
        /// </summary>
        /// <param name="index">The index of the sample on the leg.</param>
        /// <returns>The position.</returns>
        VolumePosition GetPointPosition(int index);
    }
}
