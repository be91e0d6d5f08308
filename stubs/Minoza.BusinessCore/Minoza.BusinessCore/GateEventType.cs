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
        Peak,

        /// <summary>The same as <see cref="Crossing"/> (a gate synchronization on the end of a gate).</summary>
        Positive = Crossing,

        /// <summary>The same as <see cref="Peak"/> (a gate synchronization on the height of a gate).</summary>
        Bidirectional = Peak,

        /// <summary>The same as <see cref="Crossing"/>: the event the A-scan synchronizes on when it follows gate I.</summary>
        Eip = Crossing,

        /// <summary>The gate measures a thickness (between two echoes).</summary>
        Thickness
    }
}
