using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Inspection.Encoder.Calibration
{
    /// <summary>
    /// The calibration of an encoder: move the probe to a known position and let the resolution be computed.
    /// </summary>
    public interface IEncoderCalibration : IDisposable
    {
        /// <summary>
        /// Gets the encoder.
        /// </summary>
        IEncoder Encoder { get; }

        /// <summary>
        /// Gets the current position.
        /// </summary>
        IReadOnlyNumericProperty<double> CurrentPosition { get; }

        /// <summary>
        /// Gets the position the probe was moved to.
        /// </summary>
        INumericProperty<double> TargetPosition { get; }

        /// <summary>
        /// Gets whether the calibration can be computed.
        /// </summary>
        IValueProperty<bool> CanCalibrate { get; }

        /// <summary>
        /// Computes the resolution and applies it.
        /// </summary>
        /// <returns>The outcome.</returns>
        EncoderCalibrationResult Calibrate();

        /// <summary>
        /// Restores the settings the encoder had before the calibration.
        /// </summary>
        void RestoreOriginalSettings();
    }
}
