// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.ProbeWedge;
using Minoza.BusinessCore.Specimen;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The parameters of a conventional formation: the probe, its refracted angle (degrees) and the beam offsets (metres).
    /// </summary>
    public sealed class ConventionalBeamGenerationParameters : IConventionalBeamGenerationParameters
    {
        /// <summary>
        /// Creates the parameters of a probe into a specimen (the source's when none is given); the refracted angle
        /// starts at the source's, or at the probe's wedge angle.
        /// </summary>
        public ConventionalBeamGenerationParameters(IConventionalProbe probe, ISpecimen specimen, IConventionalBeamGenerationParameters source = null)
        {
            Probe = probe;
            Specimen = specimen ?? source?.Specimen;
            RefractedAngle = EquipmentValues.Bounded(source?.RefractedAngle.Value ?? probe?.Wedge?.Angle ?? 0.0, -89.9, 89.9, UnitType.Degree, nameof(RefractedAngle));
            BeamIndexOffset = EquipmentValues.Unbounded(source?.BeamIndexOffset.Value ?? 0.0, UnitType.Meter, nameof(BeamIndexOffset));
            BeamScanOffset = EquipmentValues.Unbounded(source?.BeamScanOffset.Value ?? 0.0, UnitType.Meter, nameof(BeamScanOffset));
        }

        /// <summary>
        /// The formation the parameters generate: a conventional one.
        /// </summary>
        public FormationType BeamFormationType => FormationType.PhasedArrayConventional;

        /// <summary>
        /// The probe of the beam.
        /// </summary>
        public IConventionalProbe Probe { get; }

        /// <summary>
        /// The specimen the beam goes into.
        /// </summary>
        public ISpecimen Specimen { get; }

        /// <summary>
        /// Refracted angle of the beam.
        /// </summary>
        public IBoundedValue<double> RefractedAngle { get; }

        /// <summary>
        /// Offset of the beam along the index axis.
        /// </summary>
        public IBoundedValue<double> BeamIndexOffset { get; }

        /// <summary>
        /// Offset of the beam along the scan axis.
        /// </summary>
        public IBoundedValue<double> BeamScanOffset { get; }
    }
}
