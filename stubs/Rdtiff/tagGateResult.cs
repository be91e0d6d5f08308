// Stand-in for the legacy RDTIFF file library (device side), which can't be had: a plain reader of a legacy file
// format of its own (see LegacyFileReader).
namespace Rdtiff
{
    /// <summary>
    /// What a legacy gate measured in a cycle.
    /// </summary>
    public struct tagGateResult
    {
        /// <summary>True when the signal crossed the gate.</summary>
        public bool Detected;

        /// <summary>The peak amplitude, as a sample of the amplitude range the input file was opened with.</summary>
        public short Amplitude;

        /// <summary>The time of the peak, in seconds.</summary>
        public double Time;
    }
}
