using System.Runtime.InteropServices;

namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Describes one TFM column of a raw cycle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct TfmColumnDescriptor
    {
        /// <summary>Column identifier.</summary>
        public uint ColumnId;

        /// <summary>Points actually computed.</summary>
        public uint PointQuantity;

        /// <summary>Points reserved for this column.</summary>
        public uint PointCapacity;

        /// <summary>Lowest amplitude value.</summary>
        public float AmplitudeValueMin;

        /// <summary>Highest amplitude value.</summary>
        public float AmplitudeValueMax;
    }
}
