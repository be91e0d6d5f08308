/*
 * Maps an orientation to a default direction: Right gives Negative and every other orientation
 * gives Positive.
 */
using Minoza.Model.Layout;

namespace Minoza.Model.Extensions
{
    internal static class OrientationExtensions
    {
        public static Direction GetDefaultDirection(this Orientation orientation)
        {
            return orientation == Orientation.Right ? Direction.Negative : Direction.Positive;
        }
    }
}
