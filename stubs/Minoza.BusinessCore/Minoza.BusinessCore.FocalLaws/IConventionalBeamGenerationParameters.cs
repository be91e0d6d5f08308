// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Conventional;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The beam generation parameters of a conventional formation: the probe, its refracted angle (degrees) and the
    /// beam offsets (metres).
    /// </summary>
    public interface IConventionalBeamGenerationParameters : ICommonBeamGenerationParameters
    {
        /// <summary>
        /// The probe of the beam.
        /// </summary>
        IConventionalProbe Probe { get; }

        /// <summary>
        /// Refracted angle of the beam.
        /// </summary>
        IBoundedValue<double> RefractedAngle { get; }

        /// <summary>
        /// Offset of the beam along the index axis.
        /// </summary>
        IBoundedValue<double> BeamIndexOffset { get; }

        /// <summary>
        /// Offset of the beam along the scan axis.
        /// </summary>
        IBoundedValue<double> BeamScanOffset { get; }
    }
}
