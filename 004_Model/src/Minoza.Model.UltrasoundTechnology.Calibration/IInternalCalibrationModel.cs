using Minoza.BusinessCore.Calibration;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The calibrations of the model, with what the model needs inside.
    /// </summary>
    internal interface IInternalCalibrationModel : ICalibrationModel
    {
        /// <summary>
        /// Starts the calibrations with the calibration acquisition.
        /// </summary>
        void Activate(ICalibrationAcquisitionController calibrationAcquisitionController, IBusinessPipelineConfigurator calibrationBusinessPipelineConfigurator, ICalibrationService calibrationService, ITimeCorrectedGain timeCorrectedGain, IStateBackuper stateBackuper);

        /// <summary>
        /// Stops the calibrations.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Prepares the calibrations made by hand, with the normal acquisition.
        /// </summary>
        void InitializeManual(ICalibrationAcquisitionController calibrationAcquisitionController, IBusinessPipelineConfigurator acquisitionBusinessPipelineConfigurator, ICalibrationService calibrationService, ITimeCorrectedGain timeCorrectedGain);

        /// <summary>
        /// Gets whether activated.
        /// </summary>
        bool IsActivated { get; }

        /// <summary>
        /// Updates time corrected gain.
        /// </summary>
        void UpdateTimeCorrectedGain(ITimeCorrectedGain timeCorrectedGain);
    }
}
