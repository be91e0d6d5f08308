// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The correction level of positions computed along a beam.
    /// </summary>
    public enum UltrasoundPositionCorrectionLevel
    {
        /// <summary>Half path distance along the beam, uncorrected.</summary>
        Uncorrected,

        /// <summary>Corrected with the refracted angle (surface and depth).</summary>
        AngleCorrected,

        /// <summary>Corrected in the volume of the specimen (index and depth).</summary>
        VolumeCorrected,

        /// <summary>The same as <see cref="Uncorrected"/>.</summary>
        Raw = Uncorrected,

        /// <summary>The same as <see cref="Uncorrected"/>.</summary>
        HalfPath = Uncorrected,

        /// <summary>The same as <see cref="Uncorrected"/>.</summary>
        HalfPathDistance = Uncorrected,

        /// <summary>The same as <see cref="Uncorrected"/>.</summary>
        Armed = Uncorrected,

        /// <summary>The same as <see cref="Uncorrected"/>.</summary>
        None = Uncorrected,

        /// <summary>The same as <see cref="Uncorrected"/>.</summary>
        AcStyleSoundPath = Uncorrected,

        /// <summary>The same as <see cref="Uncorrected"/>.</summary>
        MATERIAL = Uncorrected,

        /// <summary>The same as <see cref="AngleCorrected"/>.</summary>
        Angle = AngleCorrected,

        /// <summary>The same as <see cref="AngleCorrected"/>.</summary>
        AngleCorrectedWedgeDelayAndProfile = AngleCorrected,

        /// <summary>The same as <see cref="AngleCorrected"/>.</summary>
        Corrected = AngleCorrected,

        /// <summary>The same as <see cref="VolumeCorrected"/>.</summary>
        Volume = VolumeCorrected,

        /// <summary>The same as <see cref="VolumeCorrected"/>.</summary>
        Volumetric = VolumeCorrected,

        /// <summary>The same as <see cref="VolumeCorrected"/>.</summary>
        SoundPath = VolumeCorrected,

        /// <summary>The same as <see cref="VolumeCorrected"/>.</summary>
        WedgeDelayed = VolumeCorrected
    }
}
