namespace Minoza.Model
{
    /// <summary>
    /// The model's state machine: its state and the transitions the application asks for.
    /// </summary>
    public interface IStateMachine : IReadOnlyStateMachine
    {
        /// <summary>
        /// Starts the acquisition from the current state.
        /// </summary>
        void StartAcquisition();

        /// <summary>
        /// Pauses the acquisition, or resumes it when paused.
        /// </summary>
        void PauseOrResume();

        /// <summary>
        /// Goes to the analysis state.
        /// </summary>
        void GoToAnalysis();

        /// <summary>
        /// Goes to the calibration state.
        /// </summary>
        void GoToCalibration();

        /// <summary>
        /// Goes to the setup state.
        /// </summary>
        void GoToSetup();
    }
}
