using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// The position of a probe or probe assembly on the specimen.
    /// </summary>
    public interface IMechanicalSettings
    {
        /// <summary>
        /// Gets the index offset.
        /// </summary>
        INumericProperty<double> IndexOffset { get; }

        /// <summary>
        /// Gets whether the probe is oriented along the index axis.
        /// </summary>
        IValueProperty<bool> IsProbeIndexAxisOriented { get; }

        /// <summary>
        /// Gets the scan offset.
        /// </summary>
        INumericProperty<double> ScanOffset { get; }

        /// <summary>
        /// Gets the skew angle.
        /// </summary>
        INumericProperty<double> SkewAngle { get; }
    }
}
