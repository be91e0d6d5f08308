namespace Minoza.Model.Setup
{
    /// <summary>
    /// A segment of a custom weld overlay: a line between two points, a circle, or an arc between two points around a
    /// center.
    /// </summary>
    public class SetupSegment
    {
        /// <summary>
        /// Gets or sets the first point; null for a circle.
        /// </summary>
        public SetupPoint FirstPoint { get; set; }

        /// <summary>
        /// Gets or sets the second point; null for a circle.
        /// </summary>
        public SetupPoint SecondPoint { get; set; }

        /// <summary>
        /// Gets or sets the center of a circle or arc; null for a line.
        /// </summary>
        public SetupPoint Center { get; set; }

        /// <summary>
        /// Gets or sets the radius of a circle or arc.
        /// </summary>
        public double? Radius { get; set; }

        /// <summary>
        /// Gets or sets whether the segment is a whole circle; null for a line.
        /// </summary>
        public bool? IsCircle { get; set; }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return SetupEquality.AreEqual(this, obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return SetupEquality.GetHashCode(this);
        }
    }
}
