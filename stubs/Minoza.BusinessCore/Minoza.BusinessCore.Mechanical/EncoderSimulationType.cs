// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// How the encoder positions are simulated.
    /// </summary>
    public enum EncoderSimulationType
    {
        /// <summary>
        /// No simulation: the encoders are read.
        /// </summary>
        None,

        /// <summary>
        /// The simulated encoders move at a constant speed.
        /// </summary>
        Constant,

        /// <summary>
        /// The simulated encoders stay where the user puts them.
        /// </summary>
        UserDefined
    }
}
