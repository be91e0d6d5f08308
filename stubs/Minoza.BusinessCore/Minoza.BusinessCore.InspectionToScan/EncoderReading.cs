// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Mechanical;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// The reading of an encoder in a cycle.
    /// </summary>
    public sealed class EncoderReading : IEncoderData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EncoderReading"/> class.
        /// </summary>
        /// <param name="identifier">The encoder.</param>
        /// <param name="unit">The unit of the position.</param>
    /// <param name="value">The position.</param>
        /// <param name="rawEncoderPosition">The raw position, in encoder steps.</param>
        /// <param name="isInsideDataArea">Whether the position lies inside the data area.</param>
        public EncoderReading(EncoderIdentifier identifier, UnitType unit, double value, int rawEncoderPosition, bool isInsideDataArea)
        {
            Identifier = identifier;
            Unit = unit;
            Value = value;
            RawEncoderPosition = rawEncoderPosition;
            IsInsideDataArea = isInsideDataArea;
        }

        /// <inheritdoc />
        public EncoderIdentifier Identifier { get; }

        /// <inheritdoc />
        public UnitType Unit { get; }

        /// <inheritdoc />
        public double Value { get; }

        /// <inheritdoc />
        public int RawEncoderPosition { get; }

        /// <inheritdoc />
        public bool IsInsideDataArea { get; }
    }
}
