// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Alarm
{
    /// <summary>
    /// Which side of its limit raises an alarm condition.
    /// </summary>
    public enum LimitType
    {
        /// <summary>
        /// Raised below the limit.
        /// </summary>
        Lower,

        /// <summary>
        /// Raised above the limit.
        /// </summary>
        Higher
    }
}
