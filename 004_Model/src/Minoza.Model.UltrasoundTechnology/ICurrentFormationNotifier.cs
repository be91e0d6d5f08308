using System;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Notifies the formation of the current group.
    /// </summary>
    public interface ICurrentFormationNotifier
    {
        /// <summary>
        /// Occurs when current formation type changed.
        /// </summary>
        event Action CurrentFormationTypeChanged;

        /// <summary>
        /// Gets the current group current formation type.
        /// </summary>
        FormationType CurrentGroupCurrentFormationType { get; }

        /// <summary>
        /// Gets the current group formation settings.
        /// </summary>
        IFormationSettings CurrentGroupFormationSettings { get; }

        /// <summary>
        /// Gets whether valid.
        /// </summary>
        bool IsValid { get; }
    }
}
