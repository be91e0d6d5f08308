namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The encoder presets (saved form of the model's Inspection.Encoder.Preset.EncoderPresetId).
    /// </summary>
    public enum EncoderPresetId
    {
        /// <summary>Default Preset.</summary>
        DefaultPreset,

        /// <summary>Ax SEAM.</summary>
        AxSEAM,

        /// <summary>Chain Scanner.</summary>
        ChainScanner,

        /// <summary>Cobra.</summary>
        Cobra,

        /// <summary>Flexo Form.</summary>
        FlexoForm,

        /// <summary>Glider.</summary>
        Glider,

        /// <summary>Hsmt Compact.</summary>
        HsmtCompact,

        /// <summary>Hsmt Flex.</summary>
        HsmtFlex,

        /// <summary>Hst Lite.</summary>
        HstLite,

        /// <summary>Hst X04.</summary>
        HstX04,

        /// <summary>Hydro Form.</summary>
        HydroForm,

        /// <summary>Map Rover.</summary>
        MapRover,

        /// <summary>Map Scanner.</summary>
        MapScanner,

        /// <summary>Mini Wheel.</summary>
        MiniWheel,

        /// <summary>Roller Form L.</summary>
        RollerFormL,

        /// <summary>Roller Form XL.</summary>
        RollerFormXL,

        /// <summary>Steer Rover.</summary>
        SteerRover,

        /// <summary>Versa Mouse.</summary>
        VersaMouse,

        /// <summary>Weld Rover.</summary>
        WeldRover
    }
}
