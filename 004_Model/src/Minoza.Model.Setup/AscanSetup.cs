using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The A-scan display of a setup: how the signal is drawn and the grid behind it.
    /// </summary>
    public class AscanSetup
    {
        /// <summary>
        /// Gets or sets how the A-scan signal is drawn.
        /// </summary>
        public AscanAppearanceType Appearance { get; set; }

        /// <summary>
        /// Gets or sets whether the readings are shown on the A-scan.
        /// </summary>
        public bool ShowReadings { get; set; }

        /// <summary>
        /// Gets or sets whether the envelope is shown on the A-scan.
        /// </summary>
        public bool ShowEnvelope { get; set; }

        /// <summary>
        /// Gets or sets whether the reference amplitude is shown on the A-scan.
        /// </summary>
        public bool ShowReferenceAmplitude { get; set; }

        /// <summary>
        /// Gets or sets whether the grid is shown on the A-scan.
        /// </summary>
        public bool ShowGrid { get; set; }

        /// <summary>
        /// Gets or sets the number of grid cells along the ultrasound axis (1 to 20).
        /// </summary>
        public int UltrasoundCellQuantity { get; set; } = 10;

        /// <summary>
        /// Gets or sets the number of grid cells along the amplitude axis (1 to 20).
        /// </summary>
        public int AmplitudeCellQuantity { get; set; } = 10;

        /// <summary>
        /// Gets or sets the color of the grid.
        /// </summary>
        public AscanGridColorType GridColor { get; set; }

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
