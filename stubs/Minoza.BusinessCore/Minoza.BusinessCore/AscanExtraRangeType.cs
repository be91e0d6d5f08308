// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The extension of the A-scan range around the gates.
    /// </summary>
    public enum AscanExtraRangeType
    {
        /// <summary>No extension.</summary>
        NoExtension,

        /// <summary>The range extended by 10 mm.</summary>
        RangeAdd10mm,

        /// <summary>The start moved back by 5 mm and the range extended by 5 mm.</summary>
        StartMinus5mmRangeAdd5mm
    }
}
