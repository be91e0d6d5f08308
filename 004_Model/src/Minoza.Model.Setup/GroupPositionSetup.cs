using System.Collections.Generic;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The positions of a group.
    /// </summary>
    public class GroupPositionSetup
    {
        /// <summary>
        /// Gets or sets the positions.
        /// </summary>
        public List<PositionSetup> Positions { get; set; } = new List<PositionSetup>();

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
