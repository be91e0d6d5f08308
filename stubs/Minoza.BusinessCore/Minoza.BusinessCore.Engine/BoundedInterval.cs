// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// An interval whose bounds are values.
    /// </summary>
    internal sealed class BoundedInterval : IBoundedInterval
    {
        /// <summary>
        /// Creates the interval, its bounds within <paramref name="minimum"/> and <paramref name="maximum"/>.
        /// </summary>
        internal BoundedInterval(double start, double end, double minimum, double maximum, double resolution, UnitType unit)
        {
            Minimum = ValueFactory.Bounded(start, minimum, maximum, resolution, unit);
            Maximum = ValueFactory.Bounded(end, minimum, maximum, resolution, unit);
        }

        /// <inheritdoc />
        public IBoundedValue<double> Minimum { get; }

        /// <inheritdoc />
        public IBoundedValue<double> Maximum { get; }
    }
}
