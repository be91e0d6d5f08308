using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The setup of one digital input: the command it triggers.
    /// </summary>
    public class DigitalInputSetup
    {
        /// <summary>
        /// Gets or sets the identifier of the digital input.
        /// </summary>
        public uint ID { get; set; }

        /// <summary>
        /// Gets or sets whether the digital input is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the command the digital input triggers.
        /// </summary>
        public DigitalInputCommand InputCommand { get; set; }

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
