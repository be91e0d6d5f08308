using System;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;

namespace Minoza.DataLayerToolbox.RawCycleData
{
    internal static partial class Builder
    {
        /// <summary>
        /// Implementation of <see cref="RawCScan" />
        /// </summary>
        public static class CscanData
        {
            #region Non API

            /// <summary>
            /// Public so tests can compare built C-scans against these same constants.
            /// </summary>
            public const UInt32 StatusMask = 0;         // No clear rule. This rule was choosen to satisfy Unit tests
            public const Single AbsolutePositionCrossing = 1.333E-8F;  // No clear rule. This rule was choosen to satisfy Unit tests
            public const Single AbsolutePositionPeak = 2.222E-6F;  // No clear rule. This rule was choosen to satisfy Unit tests
            public const UInt64 AbsoluteStart = 1;       // No clear rule. This rule was choosen to satisfy Unit tests
            public const UInt64 AbsoluteEnd = 100;     // No clear rule. This rule was choosen to satisfy Unit tests

            /// <summary>
            /// Constructs a properly populated <see cref="RawCScan" />
            /// </summary>
            public static RawCScan Value(int i)
            {
                return new RawCScan
                {
                    StatusMask = StatusMask,
                    Peak = i,      // No clear rule. This rule was choosen to satisfy Unit tests
                    AbsolutePositionCrossing = AbsolutePositionCrossing,
                    AbsolutePositionPeak = AbsolutePositionPeak,
                    AbsoluteStart = AbsoluteStart,
                    AbsoluteEnd = AbsoluteEnd
                };
            }
            #endregion

        }

        public static class CscanValue
        {
            /// <summary>
            /// Value carries the index unchanged.
            /// </summary>
            public static CScanValue Value(int i)
            {
                return new CScanValue
                {
                    Value = i
                };
                
            }
        }
    }
}
