// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.DigitalInput
{
    /// <summary>
    /// A command that runs an action of the application.
    /// </summary>
    public sealed class CustomDigitalInputCommand : IDigitalInputCommand
    {
        private readonly Action _action;

        /// <summary>
        /// Creates the command <paramref name="identifier"/> running <paramref name="action"/> on <paramref name="triggerEventType"/>.
        /// </summary>
        public CustomDigitalInputCommand(uint identifier, Action action, TriggerEventType triggerEventType)
        {
            Identifier = identifier;
            _action = action ?? throw new ArgumentNullException(nameof(action));
            TriggerEventType = triggerEventType;
        }

        /// <summary>
        /// The identifier the application gave the command.
        /// </summary>
        public uint Identifier { get; }

        /// <summary>
        /// The signal change that triggers the command.
        /// </summary>
        public TriggerEventType TriggerEventType { get; }

        /// <inheritdoc/>
        public void Execute()
        {
            _action();
        }
    }
}
