namespace Minoza.Model.Version
{
    /// <summary>
    /// The application that runs the model and the versions of the application and of the current setup.
    /// </summary>
    public interface ISoftwareInformationSettings
    {
        /// <summary>
        /// Gets the application.
        /// </summary>
        ApplicationType ApplicationId { get; }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// Gets the version of the application.
        /// </summary>
        VersionInfo CurrentApplicationVersion { get; }

        /// <summary>
        /// Gets the version of the application that wrote the current setup.
        /// </summary>
        VersionInfo CurrentSetupVersion { get; }
    }
}
