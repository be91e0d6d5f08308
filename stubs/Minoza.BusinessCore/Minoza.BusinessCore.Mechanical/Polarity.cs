// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// The counting direction of an encoder.
    /// </summary>
    public enum Polarity
    {
        /// <summary>
        /// Counts up when moving forward.
        /// </summary>
        Forward,

        /// <summary>
        /// Counts down when moving forward.
        /// </summary>
        Backward
    }
}
