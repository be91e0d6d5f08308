namespace Minoza.Model.Tool
{
    /// <summary>
    /// Converts the positions of the data (times) into distances.
    /// </summary>
    public interface IPositionConverter
    {
        /// <summary>
        /// Converts a time position of a context into a distance.
        /// </summary>
        float TimePositionToDistance(float timePositionInSecond, int contextId);

        /// <summary>
        /// Converts a time interval into a length.
        /// </summary>
        float TimeIntervalToLength(float timePositionInSecond);

        /// <summary>
        /// Sets the refracted angle the conversion corrects for.
        /// </summary>
        void SetAngle(double angle);
    }
}
