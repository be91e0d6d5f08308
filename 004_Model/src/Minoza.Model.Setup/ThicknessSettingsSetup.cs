namespace Minoza.Model.Setup
{
    /// <summary>
    /// The thickness settings of a group: the thickness range and how the thickness is measured.
    /// </summary>
    public class ThicknessSettingsSetup
    {
        /// <summary>
        /// Gets or sets the minimum thickness.
        /// </summary>
        public double MinimumThickness { get; set; }

        /// <summary>
        /// Gets or sets the maximum thickness.
        /// </summary>
        public double MaximumThickness { get; set; }

        /// <summary>
        /// Gets or sets the gate measures the thickness comes from; null when there is none.
        /// </summary>
        public ThicknessSourceSetup ThicknessSource { get; set; }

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
