namespace Minoza.Model.Tool
{
    /// <summary>
    /// The limits of a value: its minimum and its maximum.
    /// </summary>
    public struct Limits
    {
        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        public double Minimum { get; set; }

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        public double Maximum { get; set; }
    }
}
