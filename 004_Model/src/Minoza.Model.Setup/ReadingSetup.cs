using System.Collections.Generic;
using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The readings of a group: lists of readings and the list shown.
    /// </summary>
    public class ReadingSetup
    {
        /// <summary>
        /// Gets or sets the index of the list shown.
        /// </summary>
        public int ReadingListId { get; set; }

        /// <summary>
        /// The lists of readings (a field: the reading selector resizes it in place).
        /// </summary>
        public List<List<ReadingType>> Readings = new List<List<ReadingType>>();

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return SetupEquality.AreEqual(this, obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return SetupEquality.GetHashCode(this);
        }
    }
}
