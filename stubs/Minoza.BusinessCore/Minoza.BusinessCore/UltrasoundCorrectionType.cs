// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The correction of the ultrasound axis of a group.
    /// </summary>
    public enum UltrasoundCorrectionType
    {
        /// <summary>True depth in the specimen.</summary>
        TrueDepth,

        /// <summary>Half path along the beam.</summary>
        HalfPath,

        /// <summary>Full path along the beam.</summary>
        FullPath
    }
}
