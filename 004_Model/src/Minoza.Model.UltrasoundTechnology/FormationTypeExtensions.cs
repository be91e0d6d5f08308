namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Tells the family of a <see cref="FormationType"/>.
    /// </summary>
    public static class FormationTypeExtensions
    {
        /// <summary>
        /// Tells whether a formation is a linear scan (linear, coupling check or linear at zero degree), whose contexts are
        /// those of the linear formation.
        /// </summary>
        public static bool IsLinear(this FormationType formationType)
        {
            return formationType == FormationType.Linear
                   || formationType == FormationType.CouplingCheck
                   || formationType == FormationType.LinearScan;
        }
    }
}
