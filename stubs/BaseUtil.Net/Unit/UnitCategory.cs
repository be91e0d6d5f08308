// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Unit
{
    /// <summary>
    /// The physical quantity a <see cref="UnitType"/> measures: units of one category convert into each other.
    /// </summary>
    public enum UnitCategory
    {
        /// <summary>No quantity: plain numbers.</summary>
        None = 0,
        /// <summary>Distance.</summary>
        Distance = 1,
        /// <summary>Distance.</summary>
        DISTANCE = Distance,
        /// <summary>Distance.</summary>
        Length = Distance,
        /// <summary>Time.</summary>
        Time = 2,
        /// <summary>Velocity.</summary>
        Velocity = 3,
        /// <summary>Angle.</summary>
        Angle = 4,
        /// <summary>Frequency.</summary>
        Frequency = 5,
        /// <summary>Amplitude: ratio, percent and decibel.</summary>
        Amplitude = 6,
        /// <summary>Encoder steps per distance.</summary>
        StepsPerDistance = 7,
        /// <summary>Distance per encoder step.</summary>
        DistancePerStep = 8,
        /// <summary>Attenuation per distance.</summary>
        AttenuationPerDistance = 9,
        /// <summary>Attenuation per time.</summary>
        AttenuationPerTime = 10,
        /// <summary>Angle per distance.</summary>
        AnglePerDistance = 11,
        /// <summary>Density.</summary>
        Density = 12,
        /// <summary>Counts of things (steps, samples, indexes).</summary>
        Count = 13,
    }
}
