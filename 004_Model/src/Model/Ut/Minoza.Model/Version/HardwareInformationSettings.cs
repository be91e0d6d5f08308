namespace Minoza.Model.Version
{
    using Minoza.Model.File;
    using Minoza.Model.Setup;

    /// <summary>
    /// Implementation of the IHardwareInformationSettings.
    /// </summary>
    public class HardwareInformationSettings : IHardwareInformationSettings
    {
        /// <summary>
        /// Gets the module's ID.
        /// </summary>
        public ModuleType ModuleId { get; }

        /// <summary>
        /// Gets the platform's ID.
        /// </summary>
        public PlatformType PlatformId { get; }

        /// <summary>
        /// Gets the platform's serial number.
        /// </summary>
        public string PlatformSerialNumber { get; }

        /// <summary>
        /// Create the HardwareInformationSettings with the module, platform and platform serial number.
        /// </summary>
        /// <param name="module">The module's type.</param>
        /// <param name="platform">The platform's type.</param>
        /// <param name="platformSerialNumber">The platform's serial number.</param>
        public HardwareInformationSettings(ModuleType module, PlatformType platform, string platformSerialNumber)
        {
            ModuleId = module;
            PlatformId = platform;
            // The serial number is stored as given, including null.
            PlatformSerialNumber = platformSerialNumber;
        }

        /// <summary>
        /// Create the HardwareInformationSettings with the specified setup.
        /// </summary>
        /// <param name="setup">The HardwareInformationsetup.</param>
        internal HardwareInformationSettings(HardwareInformationSetup setup)
            : this(SetupEnumsConverter.Convert(setup.ModuleId), SetupEnumsConverter.Convert(setup.PlatformId), setup.CreationPlatformSerialNumber)
        {
        }

        /// <summary>
        /// Inverse of the setup constructor. The enums are converted back to setup types, so a
        /// round trip keeps module, platform and serial number.
        /// </summary>
        internal HardwareInformationSetup ExtractSetup()
        {
            return new HardwareInformationSetup
            {
                ModuleId = SetupEnumsConverter.Convert(ModuleId),
                PlatformId = SetupEnumsConverter.Convert(PlatformId),
                CreationPlatformSerialNumber = PlatformSerialNumber
            };
        }
    }
}
