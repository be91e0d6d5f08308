using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model
{
    /// <summary>
    /// The positioning of a beam as the model presents it: refracted angle, skews and offsets.
    /// </summary>
    public interface IBeamPositioning
    {
        /// <summary>
        /// Gets the refracted angle.
        /// </summary>
        INumericProperty<double> RefractedAngle { get; }

        /// <summary>
        /// Gets the skew relative to the transducer.
        /// </summary>
        INumericProperty<double> SkewRelativeToTransducer { get; }

        /// <summary>
        /// Gets the skew relative to the probe.
        /// </summary>
        INumericProperty<double> SkewRelativeToProbe { get; }

        /// <summary>
        /// Gets the skew relative to the mechanical axes.
        /// </summary>
        INumericProperty<double> SkewRelativeToMechanical { get; }

        /// <summary>
        /// Gets the scan offset of the beam.
        /// </summary>
        INumericProperty<double> ScanOffset { get; }

        /// <summary>
        /// Gets the index offset of the beam.
        /// </summary>
        INumericProperty<double> IndexOffset { get; }
    }
}
