/*
 * Resolves each DigitalInputCommand value to a business-layer IDigitalInputCommand and caches it,
 * so repeated requests for the same value return the same object. A value listed in the current
 * custom-action map becomes a custom command built from its action. Any other value is mapped to
 * one of three built-in action types. UpdateDigitalInputCommand replaces the action map and
 * empties the cache, so commands are rebuilt lazily on the next GetCommand call.
 */
namespace Minoza.Model.DigitalInput
{
    using System;
    using System.Collections.Generic;
    using Minoza.BusinessCore.DigitalInput;

    internal class BusinessDigitalInputCommandPool
    {
        private readonly IDigitalInputCommandFactory _digitalInputCommandFactory;
        /// <summary>
        /// Cache keyed by command value; GetCommand is the only method that fills it and
        /// UpdateDigitalInputCommand the only one that empties it.
        /// </summary>
        private readonly IDictionary<DigitalInputCommand, IDigitalInputCommand> _businessDigitalInputCommands;
        private IDictionary<DigitalInputCommand, Action> _customActions;

        /// <summary>
        /// Fallback map used when no actions are supplied; because SynchroBeamform is listed here,
        /// with these defaults it is built as a custom command rather than sent to the built-in
        /// conversion.
        /// </summary>
        private static readonly IDictionary<DigitalInputCommand, Action> DefaultCustomActions = new Dictionary<DigitalInputCommand, Action>
        {
            { DigitalInputCommand.Custom09, DefaultAction },
            { DigitalInputCommand.Custom10, DefaultAction },
            { DigitalInputCommand.Custom08, DefaultAction },
            { DigitalInputCommand.SynchroBeamform, DefaultAction }
        };

        internal BusinessDigitalInputCommandPool(IDigitalInputCommandFactory digitalInputCommandFactory, IDictionary<DigitalInputCommand, Action> customActions = null)
        {
            _digitalInputCommandFactory = digitalInputCommandFactory;
            // A null map selects the shared static defaults by reference, not a copy.
            _customActions = customActions ?? DefaultCustomActions;

            _businessDigitalInputCommands = new Dictionary<DigitalInputCommand, IDigitalInputCommand>();
        }

        public void UpdateDigitalInputCommand(IDictionary<DigitalInputCommand, Action> customActions)
        {
            // Cleared first so commands built from the old actions are not handed out again.
            _businessDigitalInputCommands.Clear();

            _customActions = customActions ?? DefaultCustomActions;
        }

        public IDigitalInputCommand GetCommand(DigitalInputCommand commandType)
        {
            if (_businessDigitalInputCommands.ContainsKey(commandType))
            {
                return _businessDigitalInputCommands[commandType];
            }

            // With the defaults, Custom09 becomes a custom command with id (uint)Custom09 and its
            // mapped action, while TriggerFreeze goes to the factory as
            // BuiltinActionType.TriggerFreeze.
            IDigitalInputCommand command = IsAvailableCustomType(commandType)
                ? _digitalInputCommandFactory.CreateCustomCommand((uint)commandType, _customActions[commandType], default(TriggerEventType))
                : _digitalInputCommandFactory.GetBuiltinCommand(ConvertToBusinessBuiltinActionType(commandType));

            _businessDigitalInputCommands.Add(commandType, command);

            return command;
        }

        private bool IsAvailableCustomType(DigitalInputCommand value)
        {
            return _customActions.ContainsKey(value);
        }

        private static BuiltinActionType ConvertToBusinessBuiltinActionType(DigitalInputCommand value)
        {
            switch (value)
            {
                case DigitalInputCommand.TriggerFreeze:
                    return BuiltinActionType.TriggerFreeze;
                case DigitalInputCommand.FreezeGateValues:
                    return BuiltinActionType.FreezeGateValueOutputs;
                case DigitalInputCommand.UnfreezeGateValues:
                    return BuiltinActionType.UnfreezeGateValueOutputs;

                // A value that is neither in the custom map nor one of the three built-ins ends
                // here, so GetCommand throws and caches nothing.
                default:
                    throw new NotImplementedException();
            }
        }

        private static void DefaultAction() { throw new NotImplementedException(); }
    }
}
