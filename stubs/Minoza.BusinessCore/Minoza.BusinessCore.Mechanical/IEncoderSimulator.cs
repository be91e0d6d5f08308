// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// Simulates the encoder positions when no encoder moves.
    /// </summary>
    public interface IEncoderSimulator
    {
        /// <summary>
        /// Sets how the encoder positions are simulated.
        /// </summary>
        void SetEncoderSimulationType(EncoderSimulationType encoderSimulationType);

        /// <summary>
        /// Sets the simulated position of an encoder, in millimetres.
        /// </summary>
        void SetEncoderPosition(EncoderIdentifier encoderIdentifier, double position);
    }
}
