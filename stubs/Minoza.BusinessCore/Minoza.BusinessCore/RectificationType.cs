// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The rectification of the A-scan.
    /// </summary>
    public enum RectificationType
    {
        /// <summary>No rectification (RF).</summary>
        NoRectification,

        /// <summary>The positive half wave.</summary>
        PositiveHalfWave,

        /// <summary>The negative half wave.</summary>
        NegativeHalfWave,

        /// <summary>The full wave (absolute value).</summary>
        Absolute
    }
}
