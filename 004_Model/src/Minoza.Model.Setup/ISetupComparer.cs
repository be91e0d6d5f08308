using Minoza.BusinessCore.Setup;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// Tells whether the setup has changed since it was last loaded.
    /// </summary>
    public interface ISetupComparer
    {
        /// <summary>
        /// Returns whether the current setup differs from the setup last loaded; false when none was loaded.
        /// </summary>
        bool HasSetupChange();

        /// <summary>
        /// Keeps the setup just loaded, the one <see cref="HasSetupChange"/> compares the current setup with.
        /// </summary>
        void SetLastLoadedSetup(ModelSetup modelSetup, BusinessSetup businessSetup);
    }
}
