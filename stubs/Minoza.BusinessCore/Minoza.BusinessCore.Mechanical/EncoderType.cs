// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// The kind of an encoder wired on an encoder input.
    /// </summary>
    public enum EncoderType
    {
        /// <summary>
        /// No encoder.
        /// </summary>
        None,

        /// <summary>
        /// A linear encoder.
        /// </summary>
        Line,

        /// <summary>
        /// An angular encoder.
        /// </summary>
        Angular,

        /// <summary>
        /// A Hall effect encoder.
        /// </summary>
        Hall,

        /// <summary>
        /// A clicker counted by software, one step per click.
        /// </summary>
        SoftwareClicker
    }
}
