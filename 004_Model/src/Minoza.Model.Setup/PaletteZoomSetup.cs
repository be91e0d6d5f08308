using Minoza.Model.Setup.Layout.Scan.Descriptors;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The zoom and pan of one palette.
    /// </summary>
    public class PaletteZoomSetup
    {
        /// <summary>
        /// Gets or sets the palette.
        /// </summary>
        public PaletteType PaletteType { get; set; }

        /// <summary>
        /// Gets or sets the zoom factor.
        /// </summary>
        public double Zoom { get; set; }

        /// <summary>
        /// Gets or sets the pan factor.
        /// </summary>
        public double Pan { get; set; }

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
