// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The beam generation parameters of a compound formation: each aperture position swept through refracted angles (degrees).
    /// </summary>
    public interface ICompoundBeamGenerationParameters : IPhasedArrayBeamGenerationParameters
    {
        /// <summary>
        /// Last element (from 1) of the last aperture.
        /// </summary>
        IBoundedValue<int> LastElement { get; }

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
