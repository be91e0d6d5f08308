namespace Minoza.Model.Setup
{
    /// <summary>
    /// The setup of a part that may hold a weld.
    /// </summary>
    public class WeldedPartSetup
    {
        /// <summary>
        /// Gets or sets the setup of the weld.
        /// </summary>
        public WeldSetup Weld { get; set; } = new WeldSetup();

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
