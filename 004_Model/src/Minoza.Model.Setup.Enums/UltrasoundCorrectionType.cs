namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The corrections of the ultrasound axis (saved form of the model's
    /// UltrasoundTechnology.UltrasoundCorrectionType).
    /// </summary>
    public enum UltrasoundCorrectionType
    {
        /// <summary>True Depth.</summary>
        TrueDepth,

        /// <summary>Same as TrueDepth.</summary>
        Depth = TrueDepth,

        /// <summary>Same as TrueDepth.</summary>
        Amplitude = TrueDepth,

        /// <summary>No correction (a group without ultrasound axis settings); read back as TrueDepth.</summary>
        Off = TrueDepth,

        /// <summary>Half Path.</summary>
        HalfPath,

        /// <summary>Full Path.</summary>
        FullPath
    }
}
