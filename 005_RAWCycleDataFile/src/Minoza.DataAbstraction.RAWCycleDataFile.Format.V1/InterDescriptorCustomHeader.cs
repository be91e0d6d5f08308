using System.Runtime.CompilerServices;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Header before each descriptor in the descriptor section.
    /// </summary>
    internal struct InterDescriptorCustomHeader
    {
        /// <summary>Size of the header on file.</summary>
        public static readonly int StaticSizeOf = Unsafe.SizeOf<InterDescriptorCustomHeader>();

        /// <summary>Bytes of the descriptor on file, this header included.</summary>
        public uint SerializedSize;
    }
}
