// Stand-in for UltrasoundFoundation, the maker's ultrasound library, which can't be had: a small working replacement.
namespace UltrasoundFoundation
{
    /// <summary>
    /// How a time or distance value relates to the round trip of the sound: the one-way path (the sound path to the
    /// reflector, and depths) or the full round trip (times of flight as acquired, full paths). The callers spell the
    /// two kinds in many ways: those spellings are synonyms that share the value of the kind they name.
    /// </summary>
    public enum PathCorrectionType
    {
        /// <summary>The one-way path: half of the round trip.</summary>
        None = 0,

        /// <summary>The one-way path.</summary>
        No = None,

        /// <summary>The one-way path.</summary>
        NoCorrection = None,

        /// <summary>The one-way path.</summary>
        Off = None,

        /// <summary>The one-way path.</summary>
        Uncorrected = None,

        /// <summary>The one-way path.</summary>
        UNCORRECTED = None,

        /// <summary>The one-way path.</summary>
        Relative = None,

        /// <summary>The one-way path.</summary>
        Geometric = None,

        /// <summary>The one-way path (the position of a reflector as it appears).</summary>
        ApparentPosition = None,

        /// <summary>The one-way path, from the probe front.</summary>
        ProbeFrontCorrectedPath = None,

        /// <summary>The full round trip of the sound.</summary>
        FullPath = 1,

        /// <summary>The full round trip.</summary>
        Yes = FullPath,

        /// <summary>The full round trip.</summary>
        Apply = FullPath,

        /// <summary>The full round trip.</summary>
        On = FullPath,

        /// <summary>The full round trip.</summary>
        Corrected = FullPath,

        /// <summary>The full round trip.</summary>
        ONE_WAY = FullPath,

        /// <summary>The full round trip.</summary>
        Northern = FullPath,

        /// <summary>The full round trip, from the entry point.</summary>
        EntryPointCorrection = FullPath,

        /// <summary>The full round trip (a time of flight, or the distance the velocity makes of it).</summary>
        Velocity = FullPath,

        /// <summary>The full round trip (the reflector's apparent position, there and back).</summary>
        ApparentPositionPartToVtAxis = FullPath,

        /// <summary>The full round trip, as acquired times are.</summary>
        Time = FullPath,
    }
}
