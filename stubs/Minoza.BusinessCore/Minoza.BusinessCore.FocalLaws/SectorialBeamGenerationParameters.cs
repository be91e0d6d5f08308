// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;
using Minoza.BusinessCore.Specimen;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The parameters of a sectorial formation: one aperture swept through refracted angles (degrees).
    /// </summary>
    public sealed class SectorialBeamGenerationParameters : PhasedArrayBeamGenerationParameters, ISectorialBeamGenerationParameters
    {
        /// <summary>
        /// Creates the parameters into a specimen, from another sectorial formation's, or from defaults (35 to 70 degrees by 1 degree).
        /// </summary>
        public SectorialBeamGenerationParameters(ISpecimen specimen, ISectorialBeamGenerationParameters source = null)
            : base(FormationType.SectorialScan, specimen, source)
        {
            FirstBeamRefractedAngle = Watch(EquipmentValues.Bounded(source?.FirstBeamRefractedAngle.Value ?? 35.0, -89.9, 89.9, UnitType.Degree, nameof(FirstBeamRefractedAngle)));
            LastBeamRefractedAngle = Watch(EquipmentValues.Bounded(source?.LastBeamRefractedAngle.Value ?? 70.0, -89.9, 89.9, UnitType.Degree, nameof(LastBeamRefractedAngle)));
            BeamRefractedAngleStep = Watch(EquipmentValues.Bounded(source?.BeamRefractedAngleStep.Value ?? 1.0, 0.1, 90.0, UnitType.Degree, nameof(BeamRefractedAngleStep)));
        }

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
