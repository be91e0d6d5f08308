using System.Collections.Generic;
using Minoza.Model.Version;

namespace Minoza.Model.Validation
{
    /// <summary>
    /// What a setup is validated against: the platforms, modules and applications it may come from.
    /// </summary>
    public class ValidationInformation
    {
        /// <summary>
        /// Gets the platforms supported.
        /// </summary>
        public List<PlatformType> SupportedPlatforms { get; } = new List<PlatformType>();

        /// <summary>
        /// Gets the modules supported.
        /// </summary>
        public List<ModuleType> SupportedModules { get; } = new List<ModuleType>();

        /// <summary>
        /// Gets the applications supported, with their minimum versions.
        /// </summary>
        public List<ApplicationInformation> SupportedApplications { get; } = new List<ApplicationInformation>();
    }
}
