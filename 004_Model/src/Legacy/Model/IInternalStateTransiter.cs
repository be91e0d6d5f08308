namespace Minoza.Model
{
    /// <summary>
    /// Interface for internal state transiter.
    /// </summary>
    public interface IInternalStateTransiter
    {
        /// <summary>
        /// Transitions from acquisition to setup.
        /// </summary>
        void TransitionFromAcquisitionToSetup();

        /// <summary>
        /// Transitions from setup to acquisition.
        /// </summary>
        void TransitionFromSetupToAcquisition();

        /// <summary>
        /// Transitions from acquisition to calibration.
        /// </summary>
        void TransitionFromAcquisitionToCalibration();

        /// <summary>
        /// Transitions from calibration to acquisition.
        /// </summary>
        void TransitionFromCalibrationToAcquisition();

        /// <summary>
        /// Transitions from acquisition to analysis.
        /// </summary>
        void TransitionFromAcquisitionToAnalysis();

        /// <summary>
        /// Transitions from analysis to acquisition.
        /// </summary>
        void TransitionFromAnalysisToAcquisition();

        /// <summary>
        /// Transitions from pause to acquisition.
        /// </summary>
        void TransitionPauseToAcquisition();
    }
}
