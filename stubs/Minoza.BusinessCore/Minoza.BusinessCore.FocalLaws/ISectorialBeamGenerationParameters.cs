// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The beam generation parameters of a sectorial formation: one aperture swept through refracted angles (degrees).
    /// </summary>
    public interface ISectorialBeamGenerationParameters : IPhasedArrayBeamGenerationParameters
    {
        /// <summary>
        /// Refracted angle of the first beam.
        /// </summary>
        IBoundedValue<double> FirstBeamRefractedAngle { get; }

        /// <summary>
        /// Refracted angle of the last beam.
        /// </summary>
        IBoundedValue<double> LastBeamRefractedAngle { get; }

        /// <summary>
        /// Angle between two beams.
        /// </summary>
        IBoundedValue<double> BeamRefractedAngleStep { get; }
    }
}
