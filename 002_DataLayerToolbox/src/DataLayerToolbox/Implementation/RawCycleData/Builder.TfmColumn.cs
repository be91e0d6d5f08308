using System;
using Minoza.DataComponent.RawData;
using RawData = Minoza.DataComponent.RawData;

namespace Minoza.DataLayerToolbox.RawCycleData
{
    internal static partial class Builder
    {
        /// <summary>
        /// Implementation of <see cref="TFMColumn" />
        /// </summary>
        public static class TfmColumn
        {
            #region Non API
            /// <summary>
            /// Every column gets this same mask, since Value takes no index.
            /// </summary>
            public const UInt32 StatusMask = 0xF7FF8;         // No clear rule. This rule was choosen to satisfy Unit tests

            /// <summary>
            /// Constructs a size properly populated <see cref="TFMColumn" />
            /// </summary>
            public static RawData.TFMColumn Value()
            {
                return new RawData.TFMColumn
                {
                    StatusMask = StatusMask
                };
            }
            #endregion

        }
    }
}
