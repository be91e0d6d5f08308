namespace Minoza.Model.Setup
{
    /// <summary>
    /// The formation settings a setup keeps: the focal law file of a custom formation, the time-of-flight diffraction
    /// targets of a conventional one.
    /// </summary>
    public class FormationSetup
    {
        /// <summary>
        /// Gets or sets the focal law file of a custom formation.
        /// </summary>
        public string CustomFormationLawFileName { get; set; }

        /// <summary>
        /// Gets or sets the distance between the entry points of the time-of-flight diffraction probes, in
        /// micrometres.
        /// </summary>
        public double TofdTargetEntryPointDistance { get; set; }

        /// <summary>
        /// Gets or sets the back wall distance targeted by time-of-flight diffraction, in micrometres.
        /// </summary>
        public double TofdTargetBackwallDistance { get; set; }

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
