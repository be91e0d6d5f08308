using Minoza.Model.Validation;

namespace Minoza.Model.File
{
    /// <summary>
    /// The legacy part of <see cref="SetupController"/>: the setups of the earlier application stay accepted.
    /// </summary>
    public partial class SetupController
    {
        /// <summary>
        /// Adds to <paramref name="validationInformation"/> the application whose setups are accepted besides the
        /// current ones: PHASER, from version 1.0.
        /// </summary>
        /// <param name="validationInformation">The validation information to complete.</param>
        private static void AddLegacyFreedomValidationInformation(ValidationInformation validationInformation)
        {
            validationInformation.SupportedApplications.Add(new ApplicationInformation(Version.ApplicationType.PHASER, 1, 0));
        }
    }
}
