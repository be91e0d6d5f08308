using System;

namespace Minoza.DataLayerToolbox.RawCycleData
{
    internal static partial class Builder
    {
        /// <summary>
        /// Implementation of <see cref="Int16[]" />
        /// </summary>
        public static class AscanAmplitude16
        {
            public static short[] Value(uint contextId,
                                        int  pointsQty)
            {
                var result = new short[pointsQty];
                for (int i = 0; i < pointsQty; i++)
                {
                    // Values from 32768 upward wrap negative after the cast. For example, i +
                    // contextId = 32768 gives -32768.
                    result[i] = (Int16)((i + contextId) % 0x10000); // No clear rule. This rule was choosen to satisfy Unit tests
                }
                return result;
            }
        }
    }
}
