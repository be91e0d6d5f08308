// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.DigitalInput
{
    /// <summary>
    /// Makes the commands digital inputs can run.
    /// </summary>
    public interface IDigitalInputCommandFactory
    {
        /// <summary>
        /// Creates a command running an action of the application.
        /// </summary>
        IDigitalInputCommand CreateCustomCommand(uint identifier, Action action, TriggerEventType triggerEventType);

        /// <summary>
        /// Gets the command of an action the engine performs itself.
        /// </summary>
        IDigitalInputCommand GetBuiltinCommand(BuiltinActionType actionType);
    }
}
