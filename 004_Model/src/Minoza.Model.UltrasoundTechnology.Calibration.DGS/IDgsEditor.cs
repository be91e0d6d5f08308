using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Calibration;

namespace Minoza.Model.UltrasoundTechnology.Calibration.DGS
{
    /// <summary>
    /// Edits the DGS (distance gain size) settings of a group.
    /// </summary>
    public interface IDgsEditor : IDisposable
    {
        /// <summary>
        /// Keeps the calibration made.
        /// </summary>
        void AcceptCalibration();

        /// <summary>
        /// Computes the DGS curve from the reference echo; tells whether it could.
        /// </summary>
        bool CalculateDgs(double echoPosition, double echoAmplitude);

        /// <summary>
        /// Gets the calibration block attenuation.
        /// </summary>
        INumericProperty<double> CalibrationBlockAttenuation { get; }

        /// <summary>
        /// Gets the delta vk.
        /// </summary>
        INumericProperty<double> DeltaVk { get; }

        /// <summary>
        /// Gets the delta vt.
        /// </summary>
        INumericProperty<double> DeltaVt { get; }

        /// <summary>
        /// Gets whether probe dual.
        /// </summary>
        bool IsProbeDual { get; }

        /// <summary>
        /// Gets the reflector diameter.
        /// </summary>
        INumericProperty<double> ReflectorDiameter { get; }

        /// <summary>
        /// Gets the reflector type.
        /// </summary>
        IChoiceProperty<DistanceGainSizingReflectorType> ReflectorType { get; }

        /// <summary>
        /// Gets the registration level.
        /// </summary>
        INumericProperty<double> RegistrationLevel { get; }

        /// <summary>
        /// Drops the calibration made.
        /// </summary>
        void ResetCalibration();

        /// <summary>
        /// Gets the specimen attenuation.
        /// </summary>
        INumericProperty<double> SpecimenAttenuation { get; }

        /// <summary>
        /// Gets the warning curve1.
        /// </summary>
        INumericProperty<double> WarningCurve1 { get; }

        /// <summary>
        /// Gets the warning curve2.
        /// </summary>
        INumericProperty<double> WarningCurve2 { get; }

        /// <summary>
        /// Gets the warning curve3.
        /// </summary>
        INumericProperty<double> WarningCurve3 { get; }
    }
}
