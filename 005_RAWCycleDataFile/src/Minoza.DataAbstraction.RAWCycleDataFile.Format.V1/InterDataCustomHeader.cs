using System.Runtime.CompilerServices;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Header before each cycle in the data section.
    /// </summary>
    internal struct InterDataCustomHeader
    {
        /// <summary>Size of the header on file.</summary>
        public static readonly int StaticSizeOf = Unsafe.SizeOf<InterDataCustomHeader>();

        /// <summary>An empty header.</summary>
        public static InterDataCustomHeader Default => new InterDataCustomHeader();

        /// <summary>Configuration (stopping acquisition count) of the cycle, the key of its descriptor.</summary>
        public uint StoppingId;
    }
}
