using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Inspection.Encoder.Calibration;
using Minoza.Model.UltrasoundTechnology.Calibration.DGS;
using Minoza.Model.UltrasoundTechnology.Sizing;
using IDacCalibration = Minoza.BusinessCore.Calibration.IDacCalibration;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The calibrations of the model: which are available, starting and ending them.
    /// </summary>
    public interface ICalibrationModel
    {
        /// <summary>
        /// Gets the group calibrated, among the groups that can be.
        /// </summary>
        IChoiceProperty<IGroup> GroupSelection { get; }

        /// <summary>
        /// Gets whether a calibration is under way.
        /// </summary>
        IValueProperty<bool> IsCalibrating { get; }

        /// <summary>
        /// Gets the calibrations available for the group selected.
        /// </summary>
        IObservableReadOnlyList<CalibrationType> AvailableCalibrations { get; }

        /// <summary>
        /// Gets the sizing calibrations available for the group selected.
        /// </summary>
        IObservableReadOnlyList<SizingType> AvailableSizingCalibrations { get; }

        /// <summary>
        /// Starts the calibration of the encoders.
        /// </summary>
        IEncodersCalibration StartEncodersCalibration();

        /// <summary>
        /// Starts the velocity calibration of the group selected.
        /// </summary>
        IVelocityCalibration StartVelocity();

        /// <summary>
        /// Starts the wedge delay calibration of the group selected.
        /// </summary>
        IWedgeDelayCalibration StartWedgeDelay();

        /// <summary>
        /// Starts the velocity and wedge delay calibration of the group selected.
        /// </summary>
        ICombinableCalibration StartCombinable();

        /// <summary>
        /// Starts the sensitivity calibration of the group selected.
        /// </summary>
        ISensitivityCalibration StartSensitivity();

        /// <summary>
        /// Starts the time corrected gain calibration of the group selected.
        /// </summary>
        ISignalCorrectionByPositionCurveEditor StartTimeCorrectedGainCalibration();

        /// <summary>
        /// Starts the distance amplitude correction calibration of the group selected, from the envelope.
        /// </summary>
        IDacCalibration StartDacCalibration();

        /// <summary>
        /// Starts the distance gain sizing calibration of the group selected.
        /// </summary>
        IDgsCalibration StartDistanceGainSizingCalibration();

        /// <summary>
        /// Creates the time of flight diffraction calibrations of a group, reporting to <paramref name="reporter"/>.
        /// </summary>
        ITofdCalibrations CreateTofdCalibrations(IGroup targetGroup, ITofdCalibrationReporter reporter);

        /// <summary>
        /// Clears the envelopes the calibration gathered.
        /// </summary>
        void ClearEnvelope();

        /// <summary>
        /// Sets the gain of the group selected so that its measured peak reaches the reference amplitude.
        /// </summary>
        void AutoSetToReference();
    }
}
