using System.Collections.Generic;

namespace Minoza.Model.Inspection.Encoder.Calibration
{
    /// <summary>
    /// The calibration of the encoders.
    /// </summary>
    public interface IEncodersCalibration
    {
        /// <summary>
        /// Gets the calibration of each encoder.
        /// </summary>
        IReadOnlyList<IEncoderCalibration> EncoderCalibrations { get; }

        /// <summary>
        /// Resets the positions of all the encoders.
        /// </summary>
        void ResetAllEncoders();
    }
}
