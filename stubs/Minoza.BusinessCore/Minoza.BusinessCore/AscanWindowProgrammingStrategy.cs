// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// How the A-scan window is programmed in the instrument.
    /// </summary>
    public enum AscanWindowProgrammingStrategy
    {
        /// <summary>The number of points is kept, the resolution follows the range.</summary>
        FixedPointQuantity,

        /// <summary>The resolution is kept, the number of points follows the range.</summary>
        FixedResolution
    }
}
