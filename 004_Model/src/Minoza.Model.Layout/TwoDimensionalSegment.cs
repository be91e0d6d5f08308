namespace Minoza.Model.Layout
{
    /// <summary>
    /// A segment of a two-dimensional scan, in the units of its axes.
    /// </summary>
    public struct TwoDimensionalSegment
    {
        /// <summary>
        /// Gets or sets the first point of the segment.
        /// </summary>
        public TwoDimensionalPoint Start { get; set; }

        /// <summary>
        /// Gets or sets the last point of the segment.
        /// </summary>
        public TwoDimensionalPoint End { get; set; }
    }
}
