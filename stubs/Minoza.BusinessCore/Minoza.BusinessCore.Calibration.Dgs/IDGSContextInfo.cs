// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration.Dgs
{
    /// <summary>
    /// The distance gain sizing calibration of a context: the reference echo and the attenuations it was made with.
    /// </summary>
    public interface IDGSContextInfo
    {
        /// <summary>
        /// The amplitude of the reference echo, in percent.
        /// </summary>
        double EchoAmplitude { get; }

        /// <summary>
        /// The full path position of the reference echo, in seconds.
        /// </summary>
        double EchoPosition { get; }

        /// <summary>
        /// The attenuation in the calibration block, in decibels per metre.
        /// </summary>
        double CalibrationBlockAttenuation { get; }

        /// <summary>
        /// The attenuation in the part, in decibels per metre.
        /// </summary>
        double SpecimenAttenuation { get; }

        /// <summary>
        /// The notch correction, in decibels.
        /// </summary>
        double DeltaVk { get; }

        /// <summary>
        /// The half path in the part equivalent to the wedge, in metres.
        /// </summary>
        double SpecimenWedgeEquivalentHalfPathInMeter { get; }

        /// <summary>
        /// The near field length of the probe in the part, in metres.
        /// </summary>
        double SpecimenNearFieldInMeter { get; }
    }
}
