using System;

namespace Minoza.DataLayerToolbox.RawCycleData
{
    internal static partial class Builder
    {
        /// <summary>
        /// Implementation of <see cref="Single[]" />
        /// </summary>
        public static class TfmAmplitudeNormalized
        {
            public static Single[] Value(uint contextId,
                                         int  pointsQty)
            {
                var result = new float[pointsQty];
                for (int i = 0; i < pointsQty; i++)
                {
                    // contextId 5 at i 2 gives 7. Sums above 16,777,216 are no longer exact in
                    // float.
                    result[i] = (i + contextId); // No clear rule. This rule was choosen to satisfy Unit tests
                }
                return result;
            }
        }
    }
}
