/*
 * Holds the application identity and two versions: the version of the running application and the
 * version of the setup currently loaded. Both start from the file version of the entry assembly.
 * ApplySetup replaces only the setup version with the one read from a file. ExtractSetup writes
 * the running application's version, so a saved setup carries the version of the application that
 * saved it.
 */
namespace Minoza.Model.Version
{
    using System.Diagnostics;
    using System.Reflection;
    using Minoza.Model.File;
    using Minoza.Model.Setup;

    /// <summary>
    /// Implementation of the ISoftwareInformationSettings.
    /// </summary>
    internal class SoftwareInformationSettings : ISoftwareInformationSettings
    {
        /// <summary>
        /// Gets the application's ID.
        /// </summary>
        public ApplicationType ApplicationId { get; }

        /// <summary>
        /// Gets the application's name.
        /// </summary>
        public string ApplicationName { get; }

        /// <summary>
        /// Gets the current application's info.
        /// </summary>
        public VersionInfo CurrentApplicationVersion { get; }

        /// <summary>
        /// Gets application current setup version.
        /// </summary>
        public VersionInfo CurrentSetupVersion { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareInformationSettings"/> class.
        /// </summary>
        internal SoftwareInformationSettings()
        {
            // The identity is fixed, and the name is the enum member's text.
            ApplicationId = ApplicationType.PHASER;
            ApplicationName = ApplicationId.ToString();
            CurrentApplicationVersion = new VersionInfo();
            CurrentSetupVersion = new VersionInfo();
            var myFileVersionInfo = FileVersionInfo.GetVersionInfo(GetAssemblyLocation());
            CurrentApplicationVersion.MajorVersion = myFileVersionInfo.FileMajorPart;
            CurrentApplicationVersion.MinorVersion = myFileVersionInfo.FileMinorPart;
            CurrentApplicationVersion.BuildVersion = myFileVersionInfo.FileBuildPart;
            CurrentApplicationVersion.RevisionVersion = myFileVersionInfo.FilePrivatePart;
            // The setup version starts equal to the application version until ApplySetup
            // overwrites it.
            CurrentSetupVersion.MajorVersion = myFileVersionInfo.FileMajorPart;
            CurrentSetupVersion.MinorVersion = myFileVersionInfo.FileMinorPart;
            CurrentSetupVersion.BuildVersion = myFileVersionInfo.FileBuildPart;
            CurrentSetupVersion.RevisionVersion = myFileVersionInfo.FilePrivatePart;
        }

        /// <summary>
        /// Applies the software information setup.
        /// </summary>
        /// <param name="setup">The software information setup.</param>
        public void ApplySetup(SoftwareInformationSetup setup)
        {
            // Only the setup version changes; the application version and identity stay as read at
            // construction.
            CurrentSetupVersion.MajorVersion = setup.MajorVersion;
            CurrentSetupVersion.MinorVersion = setup.MinorVersion;
            CurrentSetupVersion.BuildVersion = setup.BuildVersion;
            CurrentSetupVersion.RevisionVersion = setup.RevisionVersion;
        }

        internal void ExtractSetup(SoftwareInformationSetup setup)
        {
            // Fills the caller's setup object in place rather than returning a new one;
            // CurrentSetupVersion is not written.
            setup.ApplicationId = SetupEnumsConverter.Convert(ApplicationId);
            setup.ApplicationName = ApplicationName;
            setup.MajorVersion = CurrentApplicationVersion.MajorVersion;
            setup.MinorVersion = CurrentApplicationVersion.MinorVersion;
            setup.BuildVersion = CurrentApplicationVersion.BuildVersion;
            setup.RevisionVersion = CurrentApplicationVersion.RevisionVersion;
        }

        private static string GetAssemblyLocation()
        {
            // GetEntryAssembly can return null, in which case the assembly containing this class
            // supplies the version.
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.Location;
        }
    }
}
