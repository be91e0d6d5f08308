using System;
using Minoza.DataComponent.RawData;
using RawData = Minoza.DataComponent.RawData;

namespace Minoza.DataLayerToolbox.RawCycleData
{
    internal static partial class Builder
    {
        /// <summary>
        /// Implementation of <see cref="Minoza.DataComponent.RawData.DigitalInput" />
        /// </summary>
        public static class DigitalInput
        {
            /// <summary>
            /// Constructs a size properly populated <see cref="Minoza.DataComponent.RawData.DigitalInput" />
            /// </summary>
            #region Public access
            public const UInt64 InputsMask = 3; //Only 2 bits

            /// <summary>
            /// Keeps the two low bits of cycleId, so inputs repeat 0, 1, 2, 3. For example, cycle 6
            /// gives 2.
            /// </summary>
            public static RawData.DigitalInput Value(UInt64 cycleId)
            {
                return new RawData.DigitalInput
                {
                    InputsMask = InputsMask & cycleId // No clear rule. This rule was choosen to satisfy Unit tests
                };
            }
            #endregion
        }
    }
}
