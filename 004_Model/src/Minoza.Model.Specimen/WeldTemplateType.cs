namespace Minoza.Model.Specimen
{
    /// <summary>
    /// The predefined weld templates; each name is one of the templates of the template collection.
    /// </summary>
    public enum WeldTemplateType
    {
        /// <summary>
        /// A single V bevel without root.
        /// </summary>
        SingleV0,

        /// <summary>
        /// Same as <see cref="SingleV0"/>.
        /// </summary>
        SIMPLE_NO_ROOT = SingleV0,

        /// <summary>
        /// Same as <see cref="SingleV0"/>.
        /// </summary>
        V = SingleV0,

        /// <summary>
        /// Same as <see cref="SingleV0"/>.
        /// </summary>
        Groove = SingleV0,

        /// <summary>
        /// A single V bevel with a root.
        /// </summary>
        SingleVRoot,

        /// <summary>
        /// Same as <see cref="SingleVRoot"/>.
        /// </summary>
        SIMPLE_WITH_ROOT = SingleVRoot,

        /// <summary>
        /// A single V bevel with an offset, without root.
        /// </summary>
        SingleU0,

        /// <summary>
        /// Same as <see cref="SingleU0"/>.
        /// </summary>
        SIMPLE_OFFSET_NO_ROOT = SingleU0,

        /// <summary>
        /// A single V bevel with an offset and a root.
        /// </summary>
        SingleURoot,

        /// <summary>
        /// Same as <see cref="SingleURoot"/>.
        /// </summary>
        SIMPLE_OFFSET_WITH_ROOT = SingleURoot,

        /// <summary>
        /// A double V bevel without root.
        /// </summary>
        DoubleV0,

        /// <summary>
        /// Same as <see cref="DoubleV0"/>.
        /// </summary>
        LIMITED_ACCESSIBILITY_NO_ROOT = DoubleV0,

        /// <summary>
        /// A double V bevel with a root.
        /// </summary>
        DoubleVRoot,

        /// <summary>
        /// Same as <see cref="DoubleVRoot"/>.
        /// </summary>
        LIMITED_ACCESSIBILITY_WITH_ROOT = DoubleVRoot,

        /// <summary>
        /// A weld defined by hand.
        /// </summary>
        Manual,

        /// <summary>
        /// The fixed weld of a pipe scanned from the inside, with a root.
        /// </summary>
        PIPE_WELD_WITH_ROOT_INTERNAL_SCAN
    }
}
