// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The beam generation parameters of a linear formation: one refracted angle (degrees), the aperture moved along the elements.
    /// </summary>
    public interface ILinearBeamGenerationParameters : IPhasedArrayBeamGenerationParameters
    {
        /// <summary>
        /// Last element (from 1) of the last beam.
        /// </summary>
        IBoundedValue<int> LastElement { get; }

        /// <summary>
        /// Number of elements the aperture moves between two beams.
        /// </summary>
        IBoundedValue<double> ElementStep { get; }

        /// <summary>
        /// Refracted angle of the beams.
        /// </summary>
        IBoundedValue<double> BeamRefractedAngle { get; }
    }
}
