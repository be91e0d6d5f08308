using System;
using Minoza.DataComponent.RawData;
using RawData = Minoza.DataComponent.RawData;

namespace Minoza.DataLayerToolbox.RawCycleData
{
    internal static partial class Builder
    {
        /// <summary>
        /// Implementation of <see cref="RawAScan" />
        /// </summary>
        public static class AScanData
        {
            /// <summary>
            /// Constructs a properly populated <see cref="RawAScan" />
            /// </summary>
            public static RawData.RawAScan Value(int i)
            {
                const Single factor = 1E-7f; // No clear rule. This rule was choosen to satisfy Unit tests
                // For i = 100 the start is 1E-5 and the end 2E-5. Large i loses float precision.
                var start = i * factor;
                return new RawData.RawAScan
                {
                    StatusMask = 0,
                    AbsoluteStart = start,
                    AbsoluteEnd = start + 1E-5f // No clear rule. This rule was choosen to satisfy Unit tests
                };
            }
        }
    }
}
