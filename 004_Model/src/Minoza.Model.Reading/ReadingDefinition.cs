using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// The definition of a reading of the reading catalogue: the reading, its decimal digits and its color.
    /// </summary>
    public sealed class ReadingDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadingDefinition"/> class.
        /// </summary>
        public ReadingDefinition(ReadingType type, uint decimalDigits, Color color)
        {
            Type = type;
            DecimalDigits = decimalDigits;
            Color = color;
        }

        /// <summary>
        /// Gets the reading.
        /// </summary>
        public ReadingType Type { get; }

        /// <summary>
        /// Gets the number of decimal digits the reading is shown with.
        /// </summary>
        public uint DecimalDigits { get; }

        /// <summary>
        /// Gets the color the reading is shown with.
        /// </summary>
        public Color Color { get; }
    }
}
