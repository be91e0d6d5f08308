// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.DigitalInput
{
    /// <summary>
    /// A command the engine performs itself; the stand-in counts its runs.
    /// </summary>
    public sealed class BuiltinDigitalInputCommand : IDigitalInputCommand
    {
        /// <summary>
        /// Creates the command of <paramref name="actionType"/>.
        /// </summary>
        public BuiltinDigitalInputCommand(BuiltinActionType actionType)
        {
            ActionType = actionType;
        }

        /// <summary>
        /// The action performed.
        /// </summary>
        public BuiltinActionType ActionType { get; }

        /// <summary>
        /// How many times the command ran.
        /// </summary>
        public int ExecutionCount { get; private set; }

        /// <inheritdoc/>
        public void Execute()
        {
            ExecutionCount++;
        }
    }
}
