namespace Minoza.Model.UltrasoundTechnology.Sizing
{
    /// <summary>
    /// A point of a sizing curve that can only be read.
    /// </summary>
    public interface IReadOnlySizingPoint
    {
        /// <summary>
        /// Gets the position of the point along the beam.
        /// </summary>
        double Position { get; }

        /// <summary>
        /// Gets the value of the point (amplitude or gain).
        /// </summary>
        double Value { get; }
    }
}
