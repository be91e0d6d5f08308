namespace Minoza.Model.Version
{
    /// <summary>
    /// The instrument: its module, its platform and the platform's serial number.
    /// </summary>
    public interface IHardwareInformationSettings
    {
        /// <summary>
        /// Gets the module.
        /// </summary>
        ModuleType ModuleId { get; }

        /// <summary>
        /// Gets the platform.
        /// </summary>
        PlatformType PlatformId { get; }

        /// <summary>
        /// Gets the serial number of the platform.
        /// </summary>
        string PlatformSerialNumber { get; }
    }
}
