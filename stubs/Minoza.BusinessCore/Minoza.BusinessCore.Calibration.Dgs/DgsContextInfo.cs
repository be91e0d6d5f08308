// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration.Dgs
{
    /// <summary>
    /// Keeps the distance gain sizing calibration of a context, as the last accepted curve gave it.
    /// </summary>
    public sealed class DgsContextInfo : IDGSContextInfo
    {
        /// <inheritdoc/>
        public double EchoAmplitude { get; private set; }

        /// <inheritdoc/>
        public double EchoPosition { get; private set; }

        /// <inheritdoc/>
        public double CalibrationBlockAttenuation { get; private set; }

        /// <inheritdoc/>
        public double SpecimenAttenuation { get; private set; }

        /// <inheritdoc/>
        public double DeltaVk { get; private set; }

        /// <inheritdoc/>
        /// <remarks>The engine works it out from the probe and wedge; the stand-in knows neither and keeps 0.</remarks>
        public double SpecimenWedgeEquivalentHalfPathInMeter { get; }

        /// <inheritdoc/>
        /// <remarks>The engine works it out from the probe and wedge; the stand-in knows neither and keeps 0.</remarks>
        public double SpecimenNearFieldInMeter { get; }

        /// <summary>
        /// Keeps the reference echo and attenuations of <paramref name="input"/>.
        /// </summary>
        public void Record(DistanceGainSizingInput input)
        {
            EchoAmplitude = input.EchoAmplitudeInPercent;
            EchoPosition = input.EchoFullPathPositionInSecond;
            CalibrationBlockAttenuation = input.CalibrationBlockAttenuationIndBPerMeter;
            SpecimenAttenuation = input.SpecimenAttenuationIndBPerMeter;
            DeltaVk = input.DeltaVkIndB;
        }
    }
}
