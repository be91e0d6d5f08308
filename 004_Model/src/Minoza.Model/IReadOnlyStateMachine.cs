using System;

namespace Minoza.Model
{
    /// <summary>
    /// The model's state machine as seen by those who only follow its state.
    /// </summary>
    public interface IReadOnlyStateMachine
    {
        /// <summary>
        /// Gets the current state.
        /// </summary>
        State CurrentState { get; }

        /// <summary>
        /// Raised after the state changed.
        /// </summary>
        event StateChangeHandler StateChanged;

        /// <summary>
        /// Raised before the state changes, with the state to reach.
        /// </summary>
        event Action<State> StateChanging;
    }
}
