namespace Minoza.Model.Setup
{
    /// <summary>
    /// The specimen settings a setup keeps: the welds of the plate and of the pipe, and the custom weld overlay.
    /// </summary>
    public class SpecimenSetup
    {
        /// <summary>
        /// Gets or sets the setup of the plate.
        /// </summary>
        public WeldedPartSetup Plate { get; set; } = new WeldedPartSetup();

        /// <summary>
        /// Gets or sets the setup of the pipe.
        /// </summary>
        public WeldedPartSetup Pipe { get; set; } = new WeldedPartSetup();

        /// <summary>
        /// Gets or sets the custom weld overlay; null when there is none.
        /// </summary>
        public CustomWeldOverlaySetup CustomOverlay { get; set; }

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
