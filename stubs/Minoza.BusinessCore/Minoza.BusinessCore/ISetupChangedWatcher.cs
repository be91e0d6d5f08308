// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// Watches the changes of the setup.
    /// </summary>
    public interface ISetupChangedWatcher
    {
        /// <summary>Raised when the setup changed, with the source of the change.</summary>
        event Action<string> SetupChanged;
    }
}
