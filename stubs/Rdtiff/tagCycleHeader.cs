// Stand-in for the legacy RDTIFF file library (device side), which can't be had: a plain reader of a legacy file
// format of its own (see LegacyFileReader).
namespace Rdtiff
{
    /// <summary>
    /// The header of a legacy cycle: its number and where it was acquired, in steps from the start of each axis.
    /// </summary>
    public struct tagCycleHeader
    {
        /// <summary>The number of the cycle in the file, from 0.</summary>
        public int CycleNumber;

        /// <summary>The position on the scan axis.</summary>
        public int ScanPosition;

        /// <summary>The position on the index axis.</summary>
        public int IndexPosition;
    }
}
