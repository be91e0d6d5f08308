namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The weld templates (saved form of the model's Specimen.WeldTemplateType).
    /// </summary>
    public enum WeldTemplateType
    {
        /// <summary>Single V0.</summary>
        SingleV0,

        /// <summary>Single VRoot.</summary>
        SingleVRoot,

        /// <summary>Single U0.</summary>
        SingleU0,

        /// <summary>Single URoot.</summary>
        SingleURoot,

        /// <summary>Double V0.</summary>
        DoubleV0,

        /// <summary>Double VRoot.</summary>
        DoubleVRoot,

        /// <summary>Manual.</summary>
        Manual,

        /// <summary>PIPE WELD WITH ROOT INTERNAL SCAN.</summary>
        PIPE_WELD_WITH_ROOT_INTERNAL_SCAN
    }
}
