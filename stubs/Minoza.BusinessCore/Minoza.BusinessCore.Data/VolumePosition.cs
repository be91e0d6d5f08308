// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// A position in the inspected volume (scan, index, depth), in metres.
    /// </summary>
    public struct VolumePosition
    {
        /// <summary>Gets or sets the position on the scan axis.</summary>
        public float Scan { get; set; }

        /// <summary>Gets or sets the position on the index axis.</summary>
        public float Index { get; set; }

        /// <summary>Gets or sets the depth.</summary>
        public float Depth { get; set; }
    }
}
