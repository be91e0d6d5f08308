using Minoza.Model.Version;

namespace Minoza.Model.Validation
{
    /// <summary>
    /// An application whose setups are accepted, from a minimum version.
    /// </summary>
    public class ApplicationInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationInformation"/> class.
        /// </summary>
        public ApplicationInformation(ApplicationType applicationType, int minimumMajorVersion, int minimumMinorVersion)
        {
            ApplicationType = applicationType;
            MinimumMajorVersion = minimumMajorVersion;
            MinimumMinorVersion = minimumMinorVersion;
        }

        /// <summary>
        /// Gets the application.
        /// </summary>
        public ApplicationType ApplicationType { get; }

        /// <summary>
        /// Gets the minimum major version accepted.
        /// </summary>
        public int MinimumMajorVersion { get; }

        /// <summary>
        /// Gets the minimum minor version accepted (with the minimum major version).
        /// </summary>
        public int MinimumMinorVersion { get; }
    }
}
