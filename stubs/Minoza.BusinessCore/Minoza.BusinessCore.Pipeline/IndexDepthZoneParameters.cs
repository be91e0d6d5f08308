// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// A zone of the A-scan between two cursors (index and depth), in which zone readings are computed.
    /// </summary>
    public class IndexDepthZoneParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IndexDepthZoneParameters"/> class.
        /// </summary>
        /// <param name="indexReference">The reference cursor on the index axis.</param>
        /// <param name="indexMeasure">The measure cursor on the index axis.</param>
        /// <param name="depthReference">The reference cursor on the depth axis.</param>
        /// <param name="depthMeasure">The measure cursor on the depth axis.</param>
        public IndexDepthZoneParameters(double indexReference, double indexMeasure, double depthReference, double depthMeasure)
        {
            IndexReference = indexReference;
            IndexMeasure = indexMeasure;
            DepthReference = depthReference;
            DepthMeasure = depthMeasure;
        }

        /// <summary>Gets the reference cursor on the index axis.</summary>
        public double IndexReference { get; }

        /// <summary>Gets the measure cursor on the index axis.</summary>
        public double IndexMeasure { get; }

        /// <summary>Gets the reference cursor on the depth axis.</summary>
        public double DepthReference { get; }

        /// <summary>Gets the measure cursor on the depth axis.</summary>
        public double DepthMeasure { get; }
    }
}
