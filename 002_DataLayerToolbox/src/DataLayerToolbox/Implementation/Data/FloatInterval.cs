/*
 * Stores a mutable float begin/end pair. It derives its length and a new tuple on each read,
 * reports a fixed size of two floats (8 bytes), and makes a checksum by truncating Begin + End to
 * int.
 */
using System;

namespace Minoza.DataLayerToolbox.Data
{
    public class FloatInterval
    {
        public float Begin { get; set; }
        public float End { get; set; }

        public float Length => (End - Begin);
        public Tuple<float, float> Tuple => new Tuple<float, float>(Begin, End);

        public static uint StaticSizeOf => sizeof(float)
                                            * 2;

        public uint SizeOf => StaticSizeOf;

        public FloatInterval(float begin, float end)
        {
            Begin = begin;
            End = end;
        }

        public int CalculateChecksum()
        {
            return (int)(Begin + End);
        }
    }
}
