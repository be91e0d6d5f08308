namespace Minoza.Model.Validation
{
    /// <summary>
    /// What makes a setup unfit for the model.
    /// </summary>
    public enum ValidationType
    {
        /// <summary>
        /// Parts of the setup are missing or incoherent.
        /// </summary>
        IncoherentArguments,

        /// <summary>
        /// A group has gates by context, which is not supported.
        /// </summary>
        GroupGatesByContextNotSupported,

        /// <summary>
        /// A group takes its data from a C-scan, which is not supported.
        /// </summary>
        GroupCScanDataSourceNotSupported,

        /// <summary>
        /// A palette list does not hold exactly one palette.
        /// </summary>
        MalformedPalette,

        /// <summary>
        /// A palette has no colors.
        /// </summary>
        NoPaletteColors,

        /// <summary>
        /// The setup was written on a platform not supported.
        /// </summary>
        SetupPlatformNotCompatible,

        /// <summary>
        /// The setup was written with a module not supported.
        /// </summary>
        SetupModuleNotCompatible,

        /// <summary>
        /// The setup was written by an application version not supported.
        /// </summary>
        SetupVersionNotLatest,

        /// <summary>
        /// The setup has no group.
        /// </summary>
        NoGroupConfiguration,

        /// <summary>
        /// The setup does not have its alarms.
        /// </summary>
        NoAlarmConfiguration
    }
}
