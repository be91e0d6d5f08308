using Minoza.DataComponent;

namespace Minoza.DataLayerToolbox.RawCycleData
{
    internal static partial class Builder
    {
        /// <summary>
        /// Implementation of <see cref="Minoza.DataComponent.EncoderValue" />
        /// </summary>
        public static class Encoders
        {
            /// <summary>
            /// Constructs a size properly populated <see cref="Minoza.DataComponent.EncoderValue" />
            /// </summary>
            #region Public access
            public const int Qty = 3; // No clear rule. This rule was choosen to satisfy Unit tests

            /// <summary>
            /// Note that ^ is XOR in C#, not a power: i = 3 gives 9 and i = 10 gives 0.
            /// </summary>
            public static EncoderValue Value(int i)
            {
                return new EncoderValue
                {
                    Position = i ^ 10 // No clear rule. This rule was choosen to satisfy Unit tests
                };
            }
            #endregion
        }
    }
}
