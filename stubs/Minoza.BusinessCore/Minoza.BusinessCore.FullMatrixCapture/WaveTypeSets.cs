// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// Wave types of the total focusing method paths (transmission and reception legs).
    /// </summary>
    public enum WaveTypeSets
    {
        /// <summary>
        /// Tt path.
        /// </summary>
        Tt,

        /// <summary>
        /// Ll path.
        /// </summary>
        Ll,

        /// <summary>
        /// TtTt path.
        /// </summary>
        TtTt,

        /// <summary>
        /// TtL path.
        /// </summary>
        TtL,

        /// <summary>
        /// TlL path.
        /// </summary>
        TlL,

        /// <summary>
        /// TlT path.
        /// </summary>
        TlT,

        /// <summary>
        /// LtT path.
        /// </summary>
        LtT,

        /// <summary>
        /// LlL path.
        /// </summary>
        LlL,

        /// <summary>
        /// TtT path.
        /// </summary>
        TtT,

        /// <summary>
        /// TtTtt path.
        /// </summary>
        TtTtt
    }
}
