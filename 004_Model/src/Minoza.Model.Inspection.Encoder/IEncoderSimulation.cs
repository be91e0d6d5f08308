using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Inspection.Encoder
{
    /// <summary>
    /// The simulation of the encoders.
    /// </summary>
    public interface IEncoderSimulation
    {
        /// <summary>
        /// Gets how the encoders are simulated.
        /// </summary>
        IChoiceProperty<EncoderSimulationType> EncoderSimulationType { get; }

        /// <summary>
        /// Gets the position of the first encoder.
        /// </summary>
        INumericProperty<double> FirstEncoderPosition { get; }

        /// <summary>
        /// Gets the position of the second encoder.
        /// </summary>
        INumericProperty<double> SecondEncoderPosition { get; }
    }
}
