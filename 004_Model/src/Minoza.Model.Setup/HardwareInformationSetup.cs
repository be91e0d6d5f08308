using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The hardware a setup was made on.
    /// </summary>
    public class HardwareInformationSetup
    {
        /// <summary>
        /// Gets or sets the acquisition module.
        /// </summary>
        public ModuleType ModuleId { get; set; }

        /// <summary>
        /// Gets or sets the platform.
        /// </summary>
        public PlatformType PlatformId { get; set; }

        /// <summary>
        /// Gets or sets the serial number of the platform the setup was made on.
        /// </summary>
        public string CreationPlatformSerialNumber { get; set; }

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
