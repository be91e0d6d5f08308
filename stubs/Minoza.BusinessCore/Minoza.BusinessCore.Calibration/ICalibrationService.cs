// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using IReadOnlySizingCurve = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingCurve;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Computes the calibrations of the groups from the inputs the model gathers.
    /// </summary>
    public interface ICalibrationService
    {
        /// <summary>
        /// The groups that can be calibrated.
        /// </summary>
        IReadOnlyList<IContextGroup> CalibratableGroups { get; }

        /// <summary>
        /// Creates the inputs of a compensation gain computation for <paramref name="group"/>.
        /// </summary>
        ICompensationGainInputs CreateCompensationGainInputs(IPhasedArrayConventionalContextGroup group);

        /// <summary>
        /// Creates the inputs of a sensitivity calibration of <paramref name="group"/>.
        /// </summary>
        ISensitivityCalibrationInputs CreateSensitivityCalibrationInputs(IPhasedArrayConventionalContextGroup group);

        /// <summary>
        /// Creates the result that, applied, resets the calibration <paramref name="calibrationType"/> of <paramref name="group"/>.
        /// </summary>
        ICalibrationResult CreateResetCalibrationResult(IPhasedArrayConventionalContextGroup group, CalibrationType calibrationType);

        /// <summary>
        /// Computes the compensation gain.
        /// </summary>
        ICalibrationResult ComputeCalibration(ICompensationGainInputs inputs);

        /// <summary>
        /// Computes a wedge delay calibration.
        /// </summary>
        IWedgeDelayCalibrationResult ComputeCalibration(WedgeDelayCalibrationInputs inputs);

        /// <summary>
        /// Computes a velocity calibration.
        /// </summary>
        IVelocityCalibrationResult ComputeCalibration(VelocityCalibrationInputs inputs);

        /// <summary>
        /// Computes a sensitivity calibration.
        /// </summary>
        ISensitivityCalibrationResult ComputeCalibration(ISensitivityCalibrationInputs inputs);

        /// <summary>
        /// Extends sensitivity results computed on some contexts to the contexts <paramref name="contextIds"/>.
        /// </summary>
        ISensitivityCalibrationResult Interpolate(IReadOnlyList<ISensitivityCalibrationResult> results, IReadOnlyList<uint> contextIds);

        /// <summary>
        /// Computes a distance gain sizing curve.
        /// </summary>
        IDistanceGainSizingOutput CalculateDistanceGainSizingCurve(DistanceGainSizingInput input);

        /// <summary>
        /// Computes again the distance gain sizing curve of a calibrated group after a setting changed;
        /// <paramref name="gainUpdate"/> tells that the change is a gain change.
        /// </summary>
        IDistanceGainSizingOutput ModifyDistanceGainSizing(DistanceGainSizingInput input, bool gainUpdate);

        /// <summary>
        /// Starts a time corrected gain calibration of the contexts <paramref name="contextIds"/> of <paramref name="group"/>
        /// from <paramref name="curves"/> (by context identifier; a context without one starts from a flat curve).
        /// </summary>
        ITimeCorrectedGainCalibrationSubprocess BeginTimeCorrectedGainCalibration(ITimeCorrectedGainCapabilities capabilities, IPhasedArrayConventionalContextGroup group,
            IEnumerable<uint> contextIds, bool isPositionGateSynchroOnGateI, Dictionary<uint, IReadOnlySizingCurve> curves, double specimenAttenuationFactor);
    }
}
