/*
 * Tracks which of four modes the model is in (acquisition, analysis, calibration or setup) and
 * moves between them on request. A reachability table, built once from the available states, makes
 * acquisition the hub: it reaches each other available state, and those states can only return to
 * acquisition. A request does nothing when its target is unreachable or already current. Otherwise
 * it runs a callback on the transiter passed to InitializeTransitions, raising StateChanging
 * before and StateChanged after. A pause flag lets PauseOrResume tell a paused acquisition apart
 * from an ordinary stay in analysis, and failures are reported and rethrown.
 */
using Minoza.Diagnostics;
using Minoza.Model.Diagnostic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model
{
   public class ModelStateMachine : IInternalStateMachine
   {
      #region Fields

      private IInternalStateTransiter _stateTransiter;
      /// <summary>
      /// Keyed by the current state; each entry lists the states a request may move to. It is
      /// filled once, in the constructor.
      /// </summary>
      private Dictionary<State, IEnumerable<State>> _reachableStates;
      /// <summary>
      /// Set only when PauseOrResume moves acquisition to analysis. It selects the resume callback
      /// instead of the full analysis-to-acquisition one.
      /// </summary>
      private bool _isPaused;

      /// <summary>
      /// Receives the composed error text on every reported failure. It may be null.
      /// </summary>
      private readonly Action<string> _fatalErrorHandler;

      #endregion
      #region Properties

      public State CurrentState { get; private set; }

      #endregion
      #region Events

      public event StateChangeHandler StateChanged;
      public event Action<State> StateChanging;

      #endregion
      #region Construction

      public ModelStateMachine(State defaultState, IEnumerable<State> availableStates, Action<string> fatalErrorHandler)
      {
         CurrentState = defaultState;

         InitializeReachableStates(availableStates);

         _isPaused = false;

         _fatalErrorHandler = fatalErrorHandler;
      }

      #endregion
      #region Implementation of IInternalStateMachine 

      /// <summary>
      /// Must be called before any transition. A second call while a transiter is already set
      /// throws.
      /// </summary>
      public void InitializeTransitions(IInternalStateTransiter stateTransiter)
      {
         if (_stateTransiter != null)
            throw new InvalidOperationException("Do not initialize transitions twice.");

         _stateTransiter = stateTransiter;
      }
      
      #endregion
      #region Implementation of IStateMachine

      public void StartAcquisition()
      {
         try
         {
            // Only non-acquisition states list acquisition as reachable, so this returns when
            // already acquiring. A successful start always clears the pause.
            if (!IsReachable(State.STATE_ACQUISITION) || CurrentState == State.STATE_ACQUISITION)
               return;

            ExecuteTransition(State.STATE_ACQUISITION, ExecuteStartAcquisitionTransition);
            _isPaused = false;
         }
         catch (Exception exception)
         {
            ManageError("StartAcquisition", CurrentState.ToString(), exception);
         }
      }

      public void PauseOrResume()
      {
         try
         {
            if (CurrentState != State.STATE_ACQUISITION && CurrentState != State.STATE_ANALYSIS)
               return;

            // Example: in acquisition, a first call moves to analysis and sets the flag; a second
            // call finds the flag set in analysis and resumes through
            // TransitionPauseToAcquisition.
            if (_isPaused)
            {
               // The flag is only set on entering analysis, so a paused flag in any other state
               // means the two are out of step. The throw is reported and rethrown by the catch
               // below.
               if (CurrentState != State.STATE_ANALYSIS)
                  throw new InvalidOperationException("_isPaused should be false here");
               if (!IsReachable(State.STATE_ACQUISITION))
                  return;

               ExecuteTransition(State.STATE_ACQUISITION, _stateTransiter.TransitionPauseToAcquisition);
               _isPaused = false;
            }
            else if (CurrentState == State.STATE_ANALYSIS)
            {
               // Analysis was reached some other way and is not paused, so the regular callback,
               // chosen by the state being left, applies.
               if (!IsReachable(State.STATE_ACQUISITION))
                  return;

               ExecuteTransition(State.STATE_ACQUISITION, ExecuteStartAcquisitionTransition);
               _isPaused = false;
            }
            else
            {
               // Still acquiring: pause by moving into analysis.
               if (!IsReachable(State.STATE_ANALYSIS))
                  return;

               ExecuteTransition(State.STATE_ANALYSIS, _stateTransiter.TransitionFromAcquisitionToAnalysis);
               _isPaused = true;
            }
         }
         catch (Exception exception)
         {
            ManageError("PauseOrResume", CurrentState.ToString(), exception);
         }
      }

      public void GoToAnalysis()
      {
         try
         {
            // Asking for analysis while paused turns the pause into an ordinary analysis stay. The
            // next PauseOrResume then takes the full analysis-to-acquisition callback.
            if (CurrentState == State.STATE_ANALYSIS)
               _isPaused = false;

            if (!IsReachable(State.STATE_ANALYSIS) || CurrentState == State.STATE_ANALYSIS)
               return;

            ExecuteTransition(State.STATE_ANALYSIS, _stateTransiter.TransitionFromAcquisitionToAnalysis);
         }
         catch (Exception exception)
         {
            ManageError("GoToAnalysis", CurrentState.ToString(), exception);
         }
      }

      public void GoToCalibration()
      {
         try
         {
            // The table lets calibration, like setup and analysis, be reached only from
            // acquisition, which is why the acquisition-based callback is always the matching one.
            if (!IsReachable(State.STATE_CALIBRATION) || CurrentState == State.STATE_CALIBRATION)
               return;

            ExecuteTransition(State.STATE_CALIBRATION, _stateTransiter.TransitionFromAcquisitionToCalibration);
         }
         catch (Exception exception)
         {
            ManageError("GoToCalibration", CurrentState.ToString(), exception);
         }
      }

      public void GoToSetup()
      {
         try
         {
            if (!IsReachable(State.STATE_SETUP) || CurrentState == State.STATE_SETUP)
               return;

            ExecuteTransition(State.STATE_SETUP, _stateTransiter.TransitionFromAcquisitionToSetup);
         }
         catch (Exception exception)
         {
            ManageError("GoToSetup", CurrentState.ToString(), exception);
         }
      }

      public bool IsReachable(State state)
      {
         // Throws KeyNotFoundException if the current state is not one of the four table keys.
         // Example: with available states {ACQUISITION, ANALYSIS}, acquisition reaches only
         // analysis, so GoToSetup returns without effect.
         return _reachableStates[CurrentState].Contains(state);
      }

      #region Flow management

      /// <summary>
      /// StateChanging fires first. CurrentState changes only after the callback returns, so a
      /// failing callback leaves the old state in place. The error is reported here against the
      /// captured original state and rethrown, so the calling public method's catch reports it a
      /// second time before rethrowing.
      /// </summary>
      private void ExecuteTransition(State stateToReach, Action transition)
      {
         ValidateTransitionPrecondition();

         State currentState = CurrentState;

         try
         {
            StateChanging?.Invoke(stateToReach);

            transition();

            CurrentState = stateToReach;

            StateChanged?.Invoke();
         }
         catch (Exception exception)
         {
            ManageError(stateToReach.ToString(), currentState.ToString(), exception);
         }
      }

      /// <summary>
      /// Runs inside ExecuteTransition before CurrentState is updated, so the switch sees the state
      /// being left. Acquisition itself falls to the default and throws.
      /// </summary>
      private void ExecuteStartAcquisitionTransition()
      {
         switch (CurrentState)
         {
            case State.STATE_ANALYSIS:
               _stateTransiter.TransitionFromAnalysisToAcquisition();
               break;
            case State.STATE_SETUP:
               _stateTransiter.TransitionFromSetupToAcquisition();
               break;
            case State.STATE_CALIBRATION:
               _stateTransiter.TransitionFromCalibrationToAcquisition();
               break;
            default:
                  throw new InvalidOperationException(string.Format("Current state : {0} is unknown.",CurrentState));
         }
      }

      #endregion
      #region Preconditions for transition

      private void ValidateTransitionPrecondition()
      {
         if (_stateTransiter == null)
            throw new InvalidOperationException(string.Format("{0} cannot be null.", _stateTransiter));
      }

      #endregion
      #region Error management

      /// <summary>
      /// Builds one message naming both states, sends the exception message and stack trace as
      /// FATAL diagnostics, then logs and traces the message. It calls the fatal handler last and
      /// rethrows, so the caller still sees the failure.
      /// </summary>
      private void ManageError(string newStateName, string initialStateName, Exception e)
      {
         string error = "An error occurred into model state machine while transiting from  " + initialStateName + "  state to  " + newStateName + " state. ";

         if (e != null)
         {
            error += " An exception has been caught by ModelStateMachine => The exception caught is : " + e.Message
            + ", and the related stack trace is  : " + e.StackTrace;
            DiagnosticsLibrary.SendMessage(Minoza.Diagnostics.Model.LevelEnum.FATAL, e.Message);
            DiagnosticsLibrary.SendMessage(Minoza.Diagnostics.Model.LevelEnum.FATAL, e.StackTrace);
         }
         else
            DiagnosticsLibrary.SendMessage(Minoza.Diagnostics.Model.LevelEnum.FATAL, error);

         DiagnosticSingleton.Instance.Logger.LogError(error, "ManageError");
         System.Diagnostics.Trace.WriteLine(error);

         _fatalErrorHandler?.Invoke(error);

         if (e != null)
            throw e;
      }

      #endregion

      #endregion

      #region Building

      /// <summary>
      /// States missing from availableStates appear in no list, and acquisition is the only
      /// possible destination from the other three, which makes it the hub.
      /// </summary>
      private void InitializeReachableStates(IEnumerable<State> availableStates)
      {
         _reachableStates = new Dictionary<State, IEnumerable<State>>
         {
            {State.STATE_ACQUISITION, CreateReachableStateListForAcquisitionAsInitialState(availableStates)},
            {State.STATE_ANALYSIS, CreateReachableStateListForAcquisitionAsDestinationState(availableStates)},
            {State.STATE_CALIBRATION, CreateReachableStateListForAcquisitionAsDestinationState(availableStates)},
            {State.STATE_SETUP, CreateReachableStateListForAcquisitionAsDestinationState(availableStates)},
         };
      }

      private static List<State> CreateReachableStateListForAcquisitionAsDestinationState(IEnumerable<State> availableStates)
      {
         var reachableStateList = new List<State>();

         if (availableStates.Contains(State.STATE_ACQUISITION))
            reachableStateList.Add(State.STATE_ACQUISITION);

         return reachableStateList;
      }

      private static List<State> CreateReachableStateListForAcquisitionAsInitialState(IEnumerable<State> availableStates)
      {
         var reachableStateList = new List<State>();

         if (availableStates.Contains(State.STATE_SETUP))
            reachableStateList.Add(State.STATE_SETUP);

         if (availableStates.Contains(State.STATE_CALIBRATION))
            reachableStateList.Add(State.STATE_CALIBRATION);

         if (availableStates.Contains(State.STATE_ANALYSIS))
            reachableStateList.Add(State.STATE_ANALYSIS);

         return reachableStateList;
      }

      #endregion
   }
}
