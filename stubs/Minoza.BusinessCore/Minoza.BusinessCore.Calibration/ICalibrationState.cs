// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Which calibrations a group holds, and the warning that a change is about to lose some.
    /// </summary>
    public interface ICalibrationState
    {
        /// <summary>
        /// Raised before a change loses calibrations; the listener confirms or aborts the change.
        /// </summary>
        event EventHandler<LosingCalibrationEventArgs> LosingCalibration;

        /// <summary>
        /// Whether the sensitivity is calibrated.
        /// </summary>
        IObservableValue<bool> SensitivityCalibrated { get; }

        /// <summary>
        /// Whether the velocity is calibrated.
        /// </summary>
        IObservableValue<bool> VelocityCalibrated { get; }

        /// <summary>
        /// Whether the wedge delay is calibrated.
        /// </summary>
        IObservableValue<bool> WedgeDelayCalibrated { get; }

        /// <summary>
        /// Whether the time corrected gain is calibrated.
        /// </summary>
        IObservableValue<bool> TimeCorrectedGainCalibrated { get; }

        /// <summary>
        /// Whether the distance amplitude correction is calibrated.
        /// </summary>
        IObservableValue<bool> DistanceAttenuationCorrectionCalibrated { get; }

        /// <summary>
        /// Whether the TOFD wedge delay is calibrated.
        /// </summary>
        IObservableValue<bool> TofdWedgeDelayCalibrated { get; }

        /// <summary>
        /// Whether the distance gain sizing is calibrated.
        /// </summary>
        IObservableValue<bool> DistanceGainSizingCalibrated { get; }

        /// <summary>
        /// Forgets the distance gain sizing calibration.
        /// </summary>
        void ClearDistanceGainSizingCalibration();
    }
}
