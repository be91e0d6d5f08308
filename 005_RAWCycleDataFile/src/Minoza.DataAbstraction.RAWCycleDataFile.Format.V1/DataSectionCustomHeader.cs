using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Header at the start of the data section: what the file holds, its patch and where its wrap-around stands.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct DataSectionCustomHeader
    {
        /// <summary>What a data section holds.</summary>
        [Flags]
        public enum DataInfoEnum : ulong
        {
            /// <summary>Cycles one after the other.</summary>
            HistoricalFile = 1,

            /// <summary>Cycles at positions.</summary>
            PositionalFile = 2,

            /// <summary>Axis 0 (scan) used.</summary>
            Axis0Present = 4,

            /// <summary>Axis 1 (index) used.</summary>
            Axis1Present = 8,

            /// <summary>Axis 2 used.</summary>
            Axis2Present = 16,

            /// <summary>Axis 3 used.</summary>
            Axis3Present = 32,

            /// <summary>Axis 4 used.</summary>
            Axis4Present = 64
        }

        /// <summary>Size of the header on file.</summary>
        public static readonly int StaticSizeOf = Unsafe.SizeOf<DataSectionCustomHeader>();

        /// <summary>An empty header.</summary>
        public static DataSectionCustomHeader Default => new DataSectionCustomHeader();

        /// <summary>End of the data written, in bytes from the start of the section.</summary>
        public long PositionInBytes;

        /// <summary>Flags of <see cref="DataInfoEnum"/>.</summary>
        public ulong DataInfoMask;

        /// <summary>Flags of the data kinds saved in each cycle.</summary>
        public ulong DataSavedMask;

        /// <summary>Cycles written, wrap-around included.</summary>
        public long TotalCount;

        /// <summary>Cells reserved on axis 0.</summary>
        public uint Axis0ReservedCountInFile;

        /// <summary>Cells reserved on axis 1.</summary>
        public uint Axis1ReservedCountInFile;

        /// <summary>Cells reserved on axis 2.</summary>
        public uint Axis2ReservedCountInFile;

        /// <summary>Cells written on axis 0.</summary>
        public uint Axis0WrittenCountInFile;

        /// <summary>Cells written on axis 1.</summary>
        public uint Axis1WrittenCountInFile;

        /// <summary>Cells written on axis 2.</summary>
        public uint Axis2WrittenCountInFile;

        /// <summary>Head of a wrapped-around file.</summary>
        public uint HeadIndex;

        /// <summary>Tail of a wrapped-around file.</summary>
        public uint TailIndex;

        /// <summary>Emplacement the next cycle goes to.</summary>
        public uint NextPositionIndex;
    }
}
