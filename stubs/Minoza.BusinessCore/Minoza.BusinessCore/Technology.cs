// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The technology of a group or of a connector.
    /// </summary>
    public enum Technology
    {
        /// <summary>Conventional ultrasound (single element).</summary>
        Conventional,

        /// <summary>Phased array.</summary>
        PhasedArray,

        /// <summary>Full matrix capture with the total focusing method.</summary>
        FMCTFM,

        /// <summary>The total focusing method (the same as <see cref="FMCTFM"/>).</summary>
        TFM = FMCTFM,

        /// <summary>The total focusing method (the same as <see cref="FMCTFM"/>).</summary>
        Tfm = FMCTFM,

        /// <summary>Conventional ultrasound (the same as <see cref="Conventional"/>).</summary>
        UltrasoundConventional = Conventional,

        /// <summary>Full matrix capture (the same as <see cref="FMCTFM"/>).</summary>
        FullMatrixCapture = FMCTFM
    }
}
