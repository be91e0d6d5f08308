// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;

namespace Minoza.BusinessCore.DigitalInput
{
    /// <summary>
    /// Makes custom commands and hands out one command per built-in action.
    /// </summary>
    public sealed class DigitalInputCommandFactory : IDigitalInputCommandFactory
    {
        private readonly Dictionary<BuiltinActionType, BuiltinDigitalInputCommand> _builtinCommands =
            new Dictionary<BuiltinActionType, BuiltinDigitalInputCommand>();

        /// <inheritdoc/>
        public IDigitalInputCommand CreateCustomCommand(uint identifier, Action action, TriggerEventType triggerEventType)
        {
            return new CustomDigitalInputCommand(identifier, action, triggerEventType);
        }

        /// <inheritdoc/>
        public IDigitalInputCommand GetBuiltinCommand(BuiltinActionType actionType)
        {
            if (!_builtinCommands.TryGetValue(actionType, out var command))
            {
                command = new BuiltinDigitalInputCommand(actionType);
                _builtinCommands.Add(actionType, command);
            }

            return command;
        }
    }
}
