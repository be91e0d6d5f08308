// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// The positions of one A-scan sample with the different corrections.
    /// </summary>
    public struct Positions
    {
        /// <summary>Gets or sets the sound path time, in seconds.</summary>
        public float SoundPathTime { get; set; }

        /// <summary>Gets or sets the half path distance.</summary>
        public float HalfPathDistance { get; set; }

        /// <summary>Gets or sets the depth corrected with the refracted angle.</summary>
        public float AngleCorrectedDepth { get; set; }

        /// <summary>Gets or sets the surface position corrected with the refracted angle.</summary>
        public float AngleCorrectedSurface { get; set; }

        /// <summary>Gets or sets the depth in the inspected volume.</summary>
        public float VolumeDepth { get; set; }
    }
}
