namespace Minoza.Model.Data
{
    /// <summary>
    /// A position in the inspected volume (scan, index, depth), in the model's units.
    /// </summary>
    public struct VolumePosition
    {
        /// <summary>
        /// Gets or sets the position on the scan axis.
        /// </summary>
        public double Scan { get; set; }

        /// <summary>
        /// Gets or sets the position on the index axis.
        /// </summary>
        public double Index { get; set; }

        /// <summary>
        /// Gets or sets the depth.
        /// </summary>
        public double Depth { get; set; }
    }
}
