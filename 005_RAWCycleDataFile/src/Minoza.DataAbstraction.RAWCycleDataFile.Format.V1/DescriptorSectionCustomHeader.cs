namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Header at the start of the descriptor section.
    /// </summary>
    internal struct DescriptorSectionCustomHeader
    {
        /// <summary>An empty header.</summary>
        public static DescriptorSectionCustomHeader Default => new DescriptorSectionCustomHeader();

        /// <summary>Descriptors that follow.</summary>
        public uint Count;
    }
}
