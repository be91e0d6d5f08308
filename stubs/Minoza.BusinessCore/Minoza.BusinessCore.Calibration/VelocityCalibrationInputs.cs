// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The inputs of a velocity calibration: two echoes, their times and their known sound paths.
    /// </summary>
    public class VelocityCalibrationInputs
    {
        /// <summary>
        /// Gets or sets the group calibrated.
        /// </summary>
        public IPhasedArrayConventionalContextGroup TargetContextGroup { get; set; }

        /// <summary>
        /// Gets or sets the time of the first echo, in seconds.
        /// </summary>
        public double FirstMeasuredEchoTime { get; set; }

        /// <summary>
        /// Gets or sets the time of the second echo, in seconds.
        /// </summary>
        public double SecondMeasuredEchoTime { get; set; }

        /// <summary>
        /// Gets or sets the full sound path of the first echo, in metres.
        /// </summary>
        public double FirstTargetEchoFullpathDistance { get; set; }

        /// <summary>
        /// Gets or sets the full sound path of the second echo, in metres.
        /// </summary>
        public double SecondTargetEchoFullpathDistance { get; set; }
    }
}
