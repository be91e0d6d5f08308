// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The positioning of a beam: refracted angle, skews and offsets.
    /// </summary>
    public interface IBeamPositioning
    {
        /// <summary>Gets the refracted angle.</summary>
        IBoundedValue<double> RefractedAngle { get; }

        /// <summary>Gets the skew relative to the probe.</summary>
        IBoundedValue<double> SkewRelativeToProbe { get; }

        /// <summary>Gets the skew relative to the mechanical axes.</summary>
        IBoundedValue<double> SkewRelativeToMechanical { get; }

        /// <summary>Gets the skew relative to the transducer.</summary>
        IBoundedValue<double> SkewRelativeToTransducer { get; }

        /// <summary>Gets the scan offset of the beam.</summary>
        IBoundedValue<double> ScanOffset { get; }

        /// <summary>Gets the scan offset relative to the universe.</summary>
        IBoundedValue<double> ScanOffsetRelativeToUniverse { get; }

        /// <summary>Gets the index offset relative to the universe.</summary>
        IBoundedValue<double> IndexOffsetRelativeToUniverse { get; }
    }
}
