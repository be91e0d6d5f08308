// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;
using Minoza.BusinessCore.Specimen;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The parameters of a compound formation: each aperture position swept through refracted angles (degrees).
    /// </summary>
    public sealed class CompoundBeamGenerationParameters : PhasedArrayBeamGenerationParameters, ICompoundBeamGenerationParameters
    {
        /// <summary>
        /// Creates the parameters into a specimen, from another compound formation's, or from defaults (elements 1 to 64, 40 to 70 degrees by 5 degrees).
        /// </summary>
        public CompoundBeamGenerationParameters(ISpecimen specimen, ICompoundBeamGenerationParameters source = null)
            : base(FormationType.Compound, specimen, source)
        {
            LastElement = Watch(EquipmentValues.Bounded(source?.LastElement.Value ?? 64, 1, MaximumElement, UnitType.None, nameof(LastElement)));
            FirstBeamRefractedAngle = Watch(EquipmentValues.Bounded(source?.FirstBeamRefractedAngle.Value ?? 40.0, -89.9, 89.9, UnitType.Degree, nameof(FirstBeamRefractedAngle)));
            LastBeamRefractedAngle = Watch(EquipmentValues.Bounded(source?.LastBeamRefractedAngle.Value ?? 70.0, -89.9, 89.9, UnitType.Degree, nameof(LastBeamRefractedAngle)));
            BeamRefractedAngleStep = Watch(EquipmentValues.Bounded(source?.BeamRefractedAngleStep.Value ?? 5.0, 0.1, 90.0, UnitType.Degree, nameof(BeamRefractedAngleStep)));
        }

        /// <summary>
        /// Last element (from 1) of the last aperture.
        /// </summary>
        public IBoundedValue<int> LastElement { get; }

        /// <summary>
        /// Refracted angle of the first beam.
        /// </summary>
        public IBoundedValue<double> FirstBeamRefractedAngle { get; }

        /// <summary>
        /// Refracted angle of the last beam.
        /// </summary>
        public IBoundedValue<double> LastBeamRefractedAngle { get; }

        /// <summary>
        /// Angle between two beams.
        /// </summary>
        public IBoundedValue<double> BeamRefractedAngleStep { get; }
    }
}
