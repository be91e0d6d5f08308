namespace Minoza.Model.Setup
{
    /// <summary>
    /// A custom weld overlay: its segments, size and placement.
    /// </summary>
    public class CustomWeldOverlaySetup
    {
        /// <summary>
        /// Gets or sets the width of the overlay.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the thickness of the overlay.
        /// </summary>
        public double Thickness { get; set; }

        /// <summary>
        /// Gets or sets the segments of the overlay.
        /// </summary>
        public SetupSegment[] Segments { get; set; }

        /// <summary>
        /// Gets or sets the scale that fits the segments to the overlay.
        /// </summary>
        public SetupVector LocalScale { get; set; }

        /// <summary>
        /// Gets or sets the translation that places the segments in the overlay.
        /// </summary>
        public SetupVector LocalTranslation { get; set; }

        /// <summary>
        /// Gets or sets the translation of the overlay.
        /// </summary>
        public SetupVector Translation { get; set; }

        /// <summary>
        /// Gets or sets the rotation of the overlay, in degrees.
        /// </summary>
        public double Rotation { get; set; }

        /// <summary>
        /// Gets or sets the scale of the overlay.
        /// </summary>
        public double Scale { get; set; }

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
