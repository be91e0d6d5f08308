// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// Watches the changes of the setup: the engine reports them through <see cref="NotifySetupChanged"/>.
    /// </summary>
    internal sealed class SetupChangedWatcher : ISetupChangedWatcher
    {
        /// <inheritdoc />
        public event Action<string> SetupChanged;

        /// <summary>Raises <see cref="SetupChanged"/> with the source of the change.</summary>
        internal void NotifySetupChanged(string sourceOfChange)
        {
            SetupChanged?.Invoke(sourceOfChange);
        }
    }
}
