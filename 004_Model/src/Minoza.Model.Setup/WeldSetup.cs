using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The weld settings a setup keeps.
    /// </summary>
    public class WeldSetup
    {
        /// <summary>
        /// Gets or sets whether the weld has an offset.
        /// </summary>
        public bool HasOffset { get; set; }

        /// <summary>
        /// Gets or sets whether the weld has a root.
        /// </summary>
        public bool HasRoot { get; set; }

        /// <summary>
        /// Gets or sets the template of the weld; null to deduce it from the weld.
        /// </summary>
        public WeldTemplateType? WeldTemplateType { get; set; }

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
