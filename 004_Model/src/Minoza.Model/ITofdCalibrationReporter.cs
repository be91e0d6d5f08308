using System;

namespace Minoza.Model
{
    /// <summary>
    /// Receives the outcome of the TOFD calibrations and lateral wave processing.
    /// </summary>
    public interface ITofdCalibrationReporter
    {
        /// <summary>
        /// Reports a wedge delay calibration that succeeded, with the delay difference applied.
        /// </summary>
        void ReportWedgeDelayCalibrationSuccess(double delayDifference);

        /// <summary>
        /// Reports a wedge delay calibration that failed.
        /// </summary>
        void ReportWedgeDelayCalibrationFailure();

        /// <summary>
        /// Reports a wedge delay and PCS calibration that succeeded, with the delay difference applied.
        /// </summary>
        void ReportWedgeDelayAndPcsCalibrationSuccess(double delayDifference);

        /// <summary>
        /// Reports a wedge delay and PCS calibration that failed.
        /// </summary>
        void ReportWedgeDelayAndPcsCalibrationFailure();

        /// <summary>
        /// Reports a wedge delay and velocity calibration that succeeded, with the delay difference and the velocity found.
        /// </summary>
        void ReportWedgeDelayAndVelocityCalibrationSuccess(double delayDifference, double calculatedVelocity);

        /// <summary>
        /// Reports a wedge delay and velocity calibration that failed.
        /// </summary>
        void ReportWedgeDelayAndVelocityCalibrationFailure();

        /// <summary>
        /// Reports a lateral wave processing that succeeded.
        /// </summary>
        void ReportLateralWaveProcessingSuccess();

        /// <summary>
        /// Reports a lateral wave processing that failed, why, and the exception if any.
        /// </summary>
        void ReportLateralWaveProcessingFailure(LateralWaveProcessingFailureType failureType, Exception exception = null);
    }
}
