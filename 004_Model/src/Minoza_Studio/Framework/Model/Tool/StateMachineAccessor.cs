/*
 * Exposes the business state machine's current state as six observable booleans through one static
 * instance. Create attaches a machine only while IsInitialized is false; the constructor
 * subscribes to StateChanged, and UpdateStates recomputes every flag on each change. Reading
 * Instance before Create builds an unattached instance with default flags, and Dispose detaches
 * and clears it so Create can attach again.
 */
using Minoza.BusinessCore.FiniteStateMachine;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Provides access to the current machine state.
    /// </summary>
    public sealed class StateMachineAccessor
    {
        private readonly IBusinessStateMachine _stateMachine;
        /// <summary>
        /// Replaced whenever Create runs while uninitialized, so values taken from an earlier
        /// unattached instance stop being the ones that get updated.
        /// </summary>
        private static StateMachineAccessor _instance;

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public static StateMachineAccessor Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Create(null) leaves IsInitialized false, so a later Create with a machine
                    // still replaces this instance.
                    Create(null);
                }
                return _instance;
            }
            private set { _instance = value; }
        }

        /// <summary>
        /// Tells if a StateMachine is currently attached.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        public IObservableValue<bool> IsInAnalysisState { get; }
        public IObservableValue<bool> IsInAcquisitionState { get; }
        public IObservableValue<bool> IsInCalibrationState { get; }
        public IObservableValue<bool> NotInAnalysisState { get; }
        public IObservableValue<bool> NotInAcquisitionState { get; }
        public IObservableValue<bool> NotInAnalysisNorAcquisition { get; }

        /// <summary>
        /// Creates the accessor instance.
        /// </summary>
        /// <param name="stateMachine">The statemachine</param>
        public static void Create(IBusinessStateMachine stateMachine)
        {
            // A second Create after a machine is attached is ignored until Dispose resets
            // IsInitialized.
            if (!IsInitialized)
            {
                Instance = new StateMachineAccessor(stateMachine);
            }
        }

        /// <summary>
        /// Disposes the accessor.
        /// </summary>
        public static void Dispose()
        {
            if (_instance != null)
            {
                _instance.Unregister();
                _instance = null;
            }
            // Reset even when no instance exists, allowing the next Create to attach a machine.
            IsInitialized = false;
        }

        private StateMachineAccessor(IBusinessStateMachine stateMachine)
        {
            IsInAnalysisState = new ObservableValueBuilder<bool>("IsInAnalysisState").SetValue(false).BuildResult("IsInAnalysisState");
            IsInAcquisitionState = new ObservableValueBuilder<bool>("IsInAcquisitionState").SetValue(false).BuildResult("IsInAcquisitionState");
            IsInCalibrationState = new ObservableValueBuilder<bool>("IsInCalibrationState").SetValue(false).BuildResult("IsInCalibrationState");
            // Defaults match a state that is neither Analysis nor Acquisition.
            NotInAnalysisState = new ObservableValueBuilder<bool>("NotInAnalysisState").SetValue(true).BuildResult("NotInAnalysisState");
            NotInAcquisitionState = new ObservableValueBuilder<bool>("NotInAcquisitionState").SetValue(true).BuildResult("NotInAcquisitionState");
            NotInAnalysisNorAcquisition = new ObservableValueBuilder<bool>("NotInAnalysisNorAcquisition").SetValue(true).BuildResult("NotInAnalysisNorAcquisition");
            
            // Without a machine the flags keep these defaults and the instance stays
            // uninitialized.
            if (stateMachine != null)
            {
                _stateMachine = stateMachine;
                _stateMachine.StateChanged += OnStateMachineStateChanged;
                // Syncs the flags with the machine's state at attach time instead of waiting for
                // the first StateChanged.
                UpdateStates();
                IsInitialized = true;
            }
        }

        private void OnStateMachineStateChanged(object sender, State state)
        {
            UpdateStates();
        }

        /// <summary>
        /// Updates all ObservableValues.
        /// </summary>
        private void UpdateStates()
        {
            IsInAnalysisState.Value = IsInAnalysis();
            IsInAcquisitionState.Value = IsInAcquisition();
            // Calibration is reported for the Configuration state.
            IsInCalibrationState.Value = IsInCalibration();
            NotInAnalysisState.Value = !IsInAnalysis();
            NotInAcquisitionState.Value = !IsInAcquisition();
            // True only when the state is neither Analysis nor Acquisition; Configuration counts
            // as true.
            NotInAnalysisNorAcquisition.Value = !IsInAnalysis() && !IsInAcquisition();
        }

        /// <summary>
        /// Evaluate the state for analysis.
        /// </summary>
        private bool IsInAnalysis()
        {
            // Only called once a machine is attached, since _stateMachine is null otherwise.
            return _stateMachine.CurrentState == State.Analysis;
        }

        /// <summary>
        /// Evaluate the state for Acquisition.
        /// </summary>
        private bool IsInAcquisition()
        {
            return _stateMachine.CurrentState == State.Acquisition;
        }

        /// <summary>
        /// Evaluate the stats for Calibration.
        /// </summary>
        /// <returns></returns>
        private bool IsInCalibration()
        {
            return _stateMachine.CurrentState == State.Configuration;
        }

        private void Unregister()
        {
            // An unattached instance has no machine to detach from.
            if (_stateMachine != null)
            {
                _stateMachine.StateChanged -= OnStateMachineStateChanged;
            }
        }
    }
}
