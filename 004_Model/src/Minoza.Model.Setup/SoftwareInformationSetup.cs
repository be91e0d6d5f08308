using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The application that wrote a setup and its version.
    /// </summary>
    public class SoftwareInformationSetup
    {
        /// <summary>
        /// Gets or sets the application.
        /// </summary>
        public ApplicationType ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets the major version of the application.
        /// </summary>
        public int MajorVersion { get; set; }

        /// <summary>
        /// Gets or sets the minor version of the application.
        /// </summary>
        public int MinorVersion { get; set; }

        /// <summary>
        /// Gets or sets the build version of the application.
        /// </summary>
        public int BuildVersion { get; set; }

        /// <summary>
        /// Gets or sets the revision version of the application.
        /// </summary>
        public int RevisionVersion { get; set; }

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
