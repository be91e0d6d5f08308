// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;
using Minoza.BusinessCore.Specimen;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The parameters of a linear formation: one refracted angle (degrees), the aperture moved along the elements.
    /// </summary>
    public sealed class LinearBeamGenerationParameters : PhasedArrayBeamGenerationParameters, ILinearBeamGenerationParameters
    {
        /// <summary>
        /// Creates the parameters of a linear formation of the given type into a specimen, from another linear formation's, or from
        /// defaults (elements 1 to 64 by 1, 45 degrees).
        /// </summary>
        public LinearBeamGenerationParameters(FormationType beamFormationType, ISpecimen specimen, ILinearBeamGenerationParameters source = null)
            : base(beamFormationType, specimen, source)
        {
            LastElement = Watch(EquipmentValues.Bounded(source?.LastElement.Value ?? 64, 1, MaximumElement, UnitType.None, nameof(LastElement)));
            ElementStep = Watch(EquipmentValues.Bounded(source?.ElementStep.Value ?? 1.0, 1.0, MaximumElement, UnitType.None, nameof(ElementStep)));
            BeamRefractedAngle = Watch(EquipmentValues.Bounded(source?.BeamRefractedAngle.Value ?? 45.0, -89.9, 89.9, UnitType.Degree, nameof(BeamRefractedAngle)));
        }

        /// <summary>
        /// Last element (from 1) of the last beam.
        /// </summary>
        public IBoundedValue<int> LastElement { get; }

        /// <summary>
        /// Number of elements the aperture moves between two beams.
        /// </summary>
        public IBoundedValue<double> ElementStep { get; }

        /// <summary>
        /// Refracted angle of the beams.
        /// </summary>
        public IBoundedValue<double> BeamRefractedAngle { get; }
    }
}
