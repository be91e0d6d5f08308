using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model.Inspection.Increments
{
    /// <summary>
    /// The increments the position properties of an inspection offer, in millimetres and in inches.
    /// </summary>
    public static class DefaultIncrements
    {
        private static readonly double[] MillimeterIncrements = { 0.1, 1.0, 10.0, 100.0 };

        private static readonly double[] InchesIncrements = { 0.001, 0.01, 0.1, 1.0 };

        /// <summary>
        /// Gets the increments in millimetres.
        /// </summary>
        /// <returns>The increments, smallest first.</returns>
        public static IReadOnlyList<double> GetMillimeterIncrements()
        {
            return MillimeterIncrements;
        }

        /// <summary>
        /// Gets the increments in inches.
        /// </summary>
        /// <returns>The increments, smallest first.</returns>
        public static IReadOnlyList<double> GetInchesIncrements()
        {
            return InchesIncrements;
        }

        /// <summary>
        /// Gets increments with a value added, sorted, without duplicates.
        /// </summary>
        /// <param name="increments">The increments.</param>
        /// <param name="value">The value to add (a resolution).</param>
        /// <returns>The sorted increments.</returns>
        public static List<double> GetSortedListWithValue(IEnumerable<double> increments, double value)
        {
            return increments.Concat(new[] { value }).Where(increment => increment > 0).Distinct().OrderBy(increment => increment).ToList();
        }
    }
}
