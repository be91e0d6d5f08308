// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// What a gate detects in its window.
    /// </summary>
    public enum GateEventType
    {
        /// <summary>The signal crossing the threshold.</summary>
        Crossing,

        /// <summary>The peak of the signal.</summary>
        Peak
    }
}
