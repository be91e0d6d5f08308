// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// A pulser probe and a receiver probe placed face to face (pitch-catch, TOFD): where the pair sits on the part
    /// and how far apart its probes are.
    /// </summary>
    public interface IPitchCatchProbeAssembly
    {
        /// <summary>
        /// The skew angle of the pair, in degrees.
        /// </summary>
        IBoundedValue<double> Skew { get; }

        /// <summary>
        /// The offset of the pair along the scan axis, in millimetres.
        /// </summary>
        IBoundedValue<double> ScanOffset { get; }

        /// <summary>
        /// The offset of the pair along the index axis, in millimetres.
        /// </summary>
        IBoundedValue<double> IndexOffset { get; }

        /// <summary>
        /// The depth where the beams of the two probes cross, in millimetres.
        /// </summary>
        IBoundedValue<double> CrossingDepth { get; }

        /// <summary>
        /// The crossing depth as a percentage of the part thickness.
        /// </summary>
        IBoundedValue<double> CrossingDepthPercentage { get; }

        /// <summary>
        /// The distance between the centres of the two probes (PCS), in millimetres.
        /// </summary>
        IBoundedValue<double> ProbeCenterSeparation { get; }
    }
}
