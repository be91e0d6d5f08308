namespace Minoza.Model
{
    /// <summary>
    /// Interface for the internal state machine.
    /// </summary>
    public interface IInternalStateMachine : IStateMachine, IReadOnlyStateMachine
    {
        /// <summary>
        /// Initializes the transitions.
        /// </summary>
        /// <param name="stateTransiter">The state transiter.</param>
        void InitializeTransitions(IInternalStateTransiter stateTransiter);

        /// <summary>
        /// Indicates if a state can be reached from the current state
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        bool IsReachable(State state);
    }
}
