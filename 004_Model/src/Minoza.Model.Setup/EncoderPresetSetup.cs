using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The encoder preset of a setup.
    /// </summary>
    public class EncoderPresetSetup
    {
        /// <summary>
        /// Gets or sets the preset selected.
        /// </summary>
        public EncoderPresetId PresetId { get; set; }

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
