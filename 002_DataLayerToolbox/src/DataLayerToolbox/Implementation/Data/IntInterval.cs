/*
 * Integer counterpart of the float interval. Length is End minus Begin with no inclusive
 * adjustment, so -100..100 gives 200, and the checksum is the plain sum of both bounds.
 */
using System;

namespace Minoza.DataLayerToolbox.Data
{
    public class IntInterval
    {
        public int Begin { get; set; }
        public int End { get; set; }

        public int Length => (End - Begin);
        public Tuple<int, int> Tuple => new Tuple<int, int>(Begin, End);

        public static uint StaticSizeOf => sizeof(int)
                                            * 2;

        public uint SizeOf => StaticSizeOf;

        public IntInterval(int begin, int end)
        {
            Begin = begin;
            End = end;
        }

        public int CalculateChecksum()
        {
            return (Begin + End);
        }
    }
}
