using BaseUtil.Net.Data;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Utility class extending <see cref="DiscreteAxis"/>.
    /// </summary>
    internal static class DiscreteAxisExtensions
    {
        /// <summary>
        /// Creates a deep copy of the specified <paramref name="sourceAxis"/>.
        /// </summary>
        /// <param name="sourceAxis">The axis to copy.</param>
        /// <returns>A deep copy of <paramref name="sourceAxis"/>.</returns>
        public static DiscreteAxis CreateCopy(this IReadOnlyDiscreteAxis sourceAxis)
        {
            // Only the unit, start, range and resolution are carried over to the new instance.
            return new DiscreteAxis(sourceAxis.Unit, sourceAxis.Start, sourceAxis.Range, sourceAxis.Resolution);
        }
    }
}
