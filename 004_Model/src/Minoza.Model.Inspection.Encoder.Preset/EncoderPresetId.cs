namespace Minoza.Model.Inspection.Encoder.Preset
{
    /// <summary>
    /// The encoder presets of the scanners.
    /// </summary>
    public enum EncoderPresetId
    {
        /// <summary>
        /// The DefaultPreset preset.
        /// </summary>
        DefaultPreset,

        /// <summary>
        /// The AxSEAM preset.
        /// </summary>
        AxSEAM,

        /// <summary>
        /// The ChainScanner preset.
        /// </summary>
        ChainScanner,

        /// <summary>
        /// The Cobra preset.
        /// </summary>
        Cobra,

        /// <summary>
        /// The FlexoForm preset.
        /// </summary>
        FlexoForm,

        /// <summary>
        /// The Glider preset.
        /// </summary>
        Glider,

        /// <summary>
        /// The HsmtCompact preset.
        /// </summary>
        HsmtCompact,

        /// <summary>
        /// The HsmtFlex preset.
        /// </summary>
        HsmtFlex,

        /// <summary>
        /// The HstLite preset.
        /// </summary>
        HstLite,

        /// <summary>
        /// The HstX04 preset.
        /// </summary>
        HstX04,

        /// <summary>
        /// The HydroForm preset.
        /// </summary>
        HydroForm,

        /// <summary>
        /// The MapRover preset.
        /// </summary>
        MapRover,

        /// <summary>
        /// The MapScanner preset.
        /// </summary>
        MapScanner,

        /// <summary>
        /// The MiniWheel preset.
        /// </summary>
        MiniWheel,

        /// <summary>
        /// The RollerFormL preset.
        /// </summary>
        RollerFormL,

        /// <summary>
        /// The RollerFormXL preset.
        /// </summary>
        RollerFormXL,

        /// <summary>
        /// The SteerRover preset.
        /// </summary>
        SteerRover,

        /// <summary>
        /// The VersaMouse preset.
        /// </summary>
        VersaMouse,

        /// <summary>
        /// The WeldRover preset.
        /// </summary>
        WeldRover
    }
}
