using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Calibration;

namespace Minoza.Model.UltrasoundTechnology.Calibration.DGS
{
    /// <summary>
    /// A DGS (distance gain size) calibration, which can be left before it ends: the echo of a reference reflector in gate A,
    /// brought to the reference amplitude, gives the curve of the registration level.
    /// </summary>
    public interface IDgsCalibration : ILeavable
    {
        /// <summary>
        /// Raised when the echo measured is not within the amplitude tolerance around the reference amplitude.
        /// </summary>
        event Action InvalidSignalTolerance;

        /// <summary>
        /// Gets the start of gate A, on the reference echo.
        /// </summary>
        INumericProperty<double> GateAStart { get; }

        /// <summary>
        /// Gets the width of gate A.
        /// </summary>
        INumericProperty<double> GateAWidth { get; }

        /// <summary>
        /// Gets the amplitude the reference echo is brought to.
        /// </summary>
        INumericProperty<double> ReferenceAmplitude { get; }

        /// <summary>
        /// Gets the tolerance around the reference amplitude the echo must be within.
        /// </summary>
        INumericProperty<double> AmplitudeTolerance { get; }

        /// <summary>
        /// Gets the kind of the reference reflector.
        /// </summary>
        IChoiceProperty<DistanceGainSizingReflectorType> ReflectorType { get; }

        /// <summary>
        /// Gets the diameter of the reference reflector.
        /// </summary>
        INumericProperty<double> ReflectorDiameter { get; }

        /// <summary>
        /// Gets the diameter of the reflector whose curve is drawn (the registration level).
        /// </summary>
        INumericProperty<double> RegistrationLevel { get; }

        /// <summary>
        /// Gets whether the DGS of the group is calibrated.
        /// </summary>
        IValueProperty<bool> IsCalibrated { get; }

        /// <summary>
        /// Gets whether a curve was computed that can be accepted.
        /// </summary>
        IValueProperty<bool> IsAcceptCalibrationAvailable { get; }

        /// <summary>
        /// Sets the gain so that the echo in gate A reaches the reference amplitude.
        /// </summary>
        void AutoSetToReference();

        /// <summary>
        /// Computes the curve from the echo in gate A, or from the position (seconds of full path) and amplitude (percent) given.
        /// </summary>
        void CalculateDgs(double? echoPosition = null, double? echoAmplitude = null);

        /// <summary>
        /// Keeps the curve computed.
        /// </summary>
        void AcceptCalibration();

        /// <summary>
        /// Drops the calibration of the group.
        /// </summary>
        void Reset();
    }
}
