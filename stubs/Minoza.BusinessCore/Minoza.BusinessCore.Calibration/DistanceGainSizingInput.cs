// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The inputs of a distance gain sizing curve: the reference echo, the reflector and the attenuations.
    /// </summary>
    public class DistanceGainSizingInput
    {
        /// <summary>
        /// Gets or sets the group the curve is for.
        /// </summary>
        public IPhasedArrayConventionalContextGroup TargetGroup { get; set; }

        /// <summary>
        /// Gets or sets the amplitude of the reference echo, in percent.
        /// </summary>
        public double EchoAmplitudeInPercent { get; set; }

        /// <summary>
        /// Gets or sets the full path position of the reference echo, in seconds.
        /// </summary>
        public double EchoFullPathPositionInSecond { get; set; }

        /// <summary>
        /// Gets or sets the reference reflector.
        /// </summary>
        public DistanceGainSizingReflectorType ReflectorType { get; set; }

        /// <summary>
        /// Gets or sets the diameter of the reference reflector, in metres.
        /// </summary>
        public double ReflectorDiameterInMeter { get; set; }

        /// <summary>
        /// Gets or sets the registration level, in metres.
        /// </summary>
        public double RegistrationLevelInMeter { get; set; }

        /// <summary>
        /// Gets or sets the attenuation in the calibration block, in decibels per metre.
        /// </summary>
        public double CalibrationBlockAttenuationIndBPerMeter { get; set; }

        /// <summary>
        /// Gets or sets the attenuation in the part, in decibels per metre.
        /// </summary>
        public double SpecimenAttenuationIndBPerMeter { get; set; }

        /// <summary>
        /// Gets or sets the transfer correction, in decibels.
        /// </summary>
        public double DeltaVIndB { get; set; }

        /// <summary>
        /// Gets or sets the notch correction, in decibels.
        /// </summary>
        public double DeltaVkIndB { get; set; }
    }
}
