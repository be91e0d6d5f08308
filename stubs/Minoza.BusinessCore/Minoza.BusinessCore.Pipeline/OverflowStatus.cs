// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// State of the data layer overflow.
    /// </summary>
    public enum OverflowStatus
    {
        /// <summary>The data layer was cleared and restarted; no overflow.</summary>
        Restarted,

        /// <summary>The data layer received more data than it could keep.</summary>
        Overflowed
    }
}
