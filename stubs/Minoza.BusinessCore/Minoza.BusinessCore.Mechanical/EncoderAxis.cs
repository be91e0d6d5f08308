// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// The inspection axis an encoder is configured on.
    /// </summary>
    public enum EncoderAxis
    {
        /// <summary>
        /// The primary axis, the scan axis.
        /// </summary>
        Primary = 0,

        /// <summary>
        /// The scan axis (same as <see cref="Primary"/>).
        /// </summary>
        Scan = Primary,

        /// <summary>
        /// The secondary axis, the index axis.
        /// </summary>
        Secondary = 1,

        /// <summary>
        /// The index axis (same as <see cref="Secondary"/>).
        /// </summary>
        Index = Secondary
    }
}
