// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using IReadOnlySizingPoint = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingPoint;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A point of a time corrected gain curve: a time in seconds and a gain in decibels.
    /// </summary>
    public sealed class TcgPoint : IReadOnlySizingPoint
    {
        /// <summary>
        /// Creates the point giving <paramref name="gain"/> at <paramref name="time"/>.
        /// </summary>
        public TcgPoint(double time, double gain)
        {
            Position = time;
            Value = gain;
        }

        /// <summary>
        /// The time of the point, in seconds.
        /// </summary>
        public double Position { get; }

        /// <summary>
        /// The gain of the point, in decibels.
        /// </summary>
        public double Value { get; }
    }
}
