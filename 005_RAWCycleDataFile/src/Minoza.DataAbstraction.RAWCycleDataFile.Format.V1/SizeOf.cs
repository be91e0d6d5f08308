namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Sizes of the .odat format's own fields, in bytes.
    /// </summary>
    internal static class SizeOf
    {
        /// <summary>A counter (count or size) on file.</summary>
        public const uint Counter = sizeof(uint);
    }
}
