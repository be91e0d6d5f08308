using System;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Header at the start of the position section: the positions that follow and the patch they lie in.
    /// </summary>
    internal struct PositionSectionCustomHeader
    {
        /// <summary>What a position section holds.</summary>
        [Flags]
        public enum DataInfoEnum : uint
        {
            /// <summary>Positions of cycles.</summary>
            PositionalFile = 2
        }

        /// <summary>An empty header.</summary>
        public static PositionSectionCustomHeader Default => new PositionSectionCustomHeader();

        /// <summary>Flags of the data section (<see cref="DataSectionCustomHeader.DataInfoEnum"/>).</summary>
        public uint DataInfoMask;

        /// <summary>Coordinates per position.</summary>
        public uint Dimenstions;

        /// <summary>Positions that follow.</summary>
        public uint Count;

        /// <summary>First cell of the patch on axis 0.</summary>
        public uint Axis0Start;

        /// <summary>Last cell of the patch on axis 0.</summary>
        public uint Axis0End;

        /// <summary>First cell of the patch on axis 1.</summary>
        public uint Axis1Start;

        /// <summary>Last cell of the patch on axis 1.</summary>
        public uint Axis1End;
    }
}
