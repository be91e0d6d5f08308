using System;
using Minoza.Model.Reading;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Indication
{
    /// <summary>
    /// What an indication entry records: a position, or a reading with the gates it is measured on.
    /// </summary>
    public sealed class EntryType : IEquatable<EntryType>
    {
        private EntryType(DataPositionType? positionType, ReadingType? readingType, IThicknessSource thicknessSource)
        {
            PositionType = positionType;
            ReadingType = readingType;
            ThicknessSource = thicknessSource;
        }

        /// <summary>
        /// Gets the position recorded, null for a reading.
        /// </summary>
        public DataPositionType? PositionType { get; }

        /// <summary>
        /// Gets the reading recorded, null for a position.
        /// </summary>
        public ReadingType? ReadingType { get; }

        /// <summary>
        /// Gets the gates the reading is measured on, or null.
        /// </summary>
        public IThicknessSource ThicknessSource { get; }

        /// <summary>
        /// Creates the type of an entry that records a position.
        /// </summary>
        /// <param name="positionType">The position.</param>
        /// <returns>The type.</returns>
        public static EntryType Create(DataPositionType positionType)
        {
            return new EntryType(positionType, null, null);
        }

        /// <summary>
        /// Creates the type of an entry that records a reading.
        /// </summary>
        /// <param name="readingType">The reading.</param>
        /// <param name="thicknessSource">The gates the reading is measured on, or null.</param>
        /// <returns>The type.</returns>
        public static EntryType Create(ReadingType readingType, IThicknessSource thicknessSource)
        {
            return new EntryType(null, readingType, thicknessSource);
        }

        /// <inheritdoc />
        public bool Equals(EntryType other)
        {
            return other != null
                && PositionType == other.PositionType
                && ReadingType == other.ReadingType
                && Equals(ThicknessSource, other.ThicknessSource);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as EntryType);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                return ((PositionType?.GetHashCode() ?? -1) * 397) ^ (ReadingType?.GetHashCode() ?? -1);
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return PositionType.HasValue ? PositionType.Value.ToString() : ReadingType.ToString();
        }
    }
}
