namespace Minoza.Model.Layout
{
    /// <summary>
    /// A point of a two-dimensional scan, in the units of its axes.
    /// </summary>
    public struct TwoDimensionalPoint
    {
        /// <summary>
        /// Creates a point.
        /// </summary>
        /// <param name="x">The value on the horizontal axis.</param>
        /// <param name="y">The value on the vertical axis.</param>
        public TwoDimensionalPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Gets or sets the value on the horizontal axis.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Gets or sets the value on the vertical axis.
        /// </summary>
        public double Y { get; set; }
    }
}
