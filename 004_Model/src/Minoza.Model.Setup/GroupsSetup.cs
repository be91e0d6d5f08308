using System.Collections.Generic;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The groups of a setup and the group selected.
    /// </summary>
    public class GroupsSetup
    {
        /// <summary>
        /// Gets or sets the setups of the groups.
        /// </summary>
        public List<GroupSetup> GroupSetupList { get; set; } = new List<GroupSetup>();

        /// <summary>
        /// Gets or sets the identifier of the group selected.
        /// </summary>
        public uint CurrentGroupID { get; set; }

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
