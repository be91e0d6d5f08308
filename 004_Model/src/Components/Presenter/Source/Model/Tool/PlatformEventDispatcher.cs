/*
 * Routes shutdown requests to actions registered for each state-machine state. The pair of actions
 * is chosen by the state that is current when the call is made, not when the actions were
 * registered.
 */
using System;
using System.Collections.Generic;
using Minoza.PlatformAccess;

namespace Minoza.Model
{
    public class PlatformEventDispatcher : IPlatformEventDispatcher
    {        
        private readonly Dictionary<State, Tuple<Action, Action<PlatformError>>> _shutDownActions = new Dictionary<State, Tuple<Action, Action<PlatformError>>>();
        
        private readonly IStateMachine _stateMachine;

        public PlatformEventDispatcher(IStateMachine stateMachine)
        {
            _stateMachine = stateMachine;
        }

        public void AddShutDownActions(State state, Action requestShutDownAction, Action<PlatformError> emergencyShutDownAction)
        {
            // Registering again for the same state replaces both actions.
            _shutDownActions[state] = Tuple.Create(requestShutDownAction, emergencyShutDownAction);
        }

        public void RequestShutDown()
        {
           Tuple<Action, Action<PlatformError>> actions;
            // A state with no registered actions turns the request into a silent no-op, and the
            // emergency path behaves the same way.
            if(!_shutDownActions.TryGetValue(_stateMachine.CurrentState, out actions))
            {
                return;
            }

            actions.Item1.Invoke();
        }

        public void EmergencyShutDown(PlatformError error)
        {
            Tuple<Action, Action<PlatformError>> actions;
            if (!_shutDownActions.TryGetValue(_stateMachine.CurrentState, out actions))
            {
                return;
            }

            // The platform error is handed to the second action of the pair.
            actions.Item2.Invoke(error);
        }
    }
}
