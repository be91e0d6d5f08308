using Minoza.DataComponent;
using Minoza.Foundation.ExtensibleFile;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// What the stream of an .odat file is made of: its sections, the size asked for each, its open mode, and who
    /// hears of capacity changes.
    /// </summary>
    internal class StreamAllocator
    {
        /// <summary>Size and shrink option asked for a section.</summary>
        public class SectionParameters
        {
            /// <summary>Parameters of a section.</summary>
            public SectionParameters(long requestedSizeInBytes, bool autoShrink)
            {
                RequestedSizeInBytes = requestedSizeInBytes;
                AutoShrink = autoShrink;
            }

            /// <summary>Bytes asked for the section.</summary>
            public long RequestedSizeInBytes { get; set; }

            /// <summary>True to give back the space not written when the section closes.</summary>
            public bool AutoShrink { get; set; }
        }

        /// <summary>Creates and opens the sections.</summary>
        public ISectionAllocator SectionAllocator { get; set; }

        /// <summary>How the stream is open.</summary>
        public RawCycleStreamMode OpenMode { get; set; }

        /// <summary>The descriptor section.</summary>
        public SectionParameters DescriptorSection { get; } =
            new SectionParameters(DataFileDefinition.DescriptorSection.DefaultReservedSize, DataFileDefinition.DescriptorSection.DefaultAutoShrink);

        /// <summary>The data section.</summary>
        public SectionParameters DataSection { get; } =
            new SectionParameters(DataFileDefinition.DataSection.DefaultReservedSize, DataFileDefinition.DataSection.DefaultAutoShrink);

        /// <summary>The position section.</summary>
        public SectionParameters PositionSection { get; } =
            new SectionParameters(DataFileDefinition.PositionSection.DefaultReservedSize, DataFileDefinition.PositionSection.DefaultAutoShrink);

        /// <summary>Hears of the capacity the stream suggests when the patch asked does not fit.</summary>
        public ICapacityChanged CapacityChangedCallback { get; set; }
    }
}
