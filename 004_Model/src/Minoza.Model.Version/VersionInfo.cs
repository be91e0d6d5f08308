namespace Minoza.Model.Version
{
    /// <summary>
    /// A version number: major, minor, build and revision.
    /// </summary>
    public class VersionInfo
    {
        /// <summary>
        /// Gets or sets the major version.
        /// </summary>
        public int MajorVersion { get; set; }

        /// <summary>
        /// Gets or sets the minor version.
        /// </summary>
        public int MinorVersion { get; set; }

        /// <summary>
        /// Gets or sets the build version.
        /// </summary>
        public int BuildVersion { get; set; }

        /// <summary>
        /// Gets or sets the revision version.
        /// </summary>
        public int RevisionVersion { get; set; }

        /// <summary>
        /// Returns the version as major.minor.build.revision.
        /// </summary>
        public override string ToString()
        {
            return $"{MajorVersion}.{MinorVersion}.{BuildVersion}.{RevisionVersion}";
        }
    }
}
