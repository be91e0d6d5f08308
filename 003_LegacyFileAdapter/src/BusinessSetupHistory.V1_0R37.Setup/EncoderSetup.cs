using BusinessSetupHistory.V1_0R37.Setup.Enums;

namespace BusinessSetupHistory.V1_0R37.Setup
{
    /// <summary>
    /// An encoder of the business setup of version 1.0R37.
    /// </summary>
    public class EncoderSetup
    {
        /// <summary>
        /// Gets or sets the index of the encoder input.
        /// </summary>
        public uint Identifier { get; set; }

        /// <summary>
        /// Gets or sets the encoder type.
        /// </summary>
        public EncoderType EncoderType { get; set; }

        /// <summary>
        /// Gets or sets the resolution, in steps per millimetre.
        /// </summary>
        public double Resolution { get; set; }

        /// <summary>
        /// Gets or sets the polarity.
        /// </summary>
        public Polarity Polarity { get; set; }

        /// <summary>
        /// Gets or sets the direction the encoder counts in.
        /// </summary>
        public DirectionMode DirectionMode { get; set; }

        /// <summary>
        /// Gets or sets whether a count of the encoder resets the other encoder.
        /// </summary>
        public bool ResetOtherEncoderOnCount { get; set; }
    }
}
