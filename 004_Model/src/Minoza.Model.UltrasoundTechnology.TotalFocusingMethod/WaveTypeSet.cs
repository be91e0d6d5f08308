namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// The wave types along the legs of a TFM path, from the probe to the reflector or back.
    /// </summary>
    public enum WaveTypeSet
    {
        /// <summary>
        /// One longitudinal leg.
        /// </summary>
        Longitudinal,

        /// <summary>
        /// Same as <see cref="Longitudinal"/>.
        /// </summary>
        L = Longitudinal,

        /// <summary>
        /// One transverse vertical leg.
        /// </summary>
        TransverseVertical,

        /// <summary>
        /// Same as <see cref="TransverseVertical"/>.
        /// </summary>
        T = TransverseVertical,

        /// <summary>
        /// Two longitudinal legs.
        /// </summary>
        LongitudinalLongitudinal,

        /// <summary>
        /// Same as <see cref="LongitudinalLongitudinal"/>.
        /// </summary>
        Ll = LongitudinalLongitudinal,

        /// <summary>
        /// A longitudinal leg then a transverse vertical leg.
        /// </summary>
        LongitudinalTransverseVertical,

        /// <summary>
        /// Same as <see cref="LongitudinalTransverseVertical"/>.
        /// </summary>
        Lt = LongitudinalTransverseVertical,

        /// <summary>
        /// A transverse vertical leg then a longitudinal leg.
        /// </summary>
        TransverseVerticalLongitudinal,

        /// <summary>
        /// Same as <see cref="TransverseVerticalLongitudinal"/>.
        /// </summary>
        Tl = TransverseVerticalLongitudinal,

        /// <summary>
        /// Two transverse vertical legs.
        /// </summary>
        TransverseVerticalTransverseVertical,

        /// <summary>
        /// Same as <see cref="TransverseVerticalTransverseVertical"/>.
        /// </summary>
        Tt = TransverseVerticalTransverseVertical,

        /// <summary>
        /// Three longitudinal legs.
        /// </summary>
        LongitudinalLongitudinalLongitudinal,

        /// <summary>
        /// Three transverse vertical legs.
        /// </summary>
        TransverseVerticalTransverseVerticalTransverseVertical,

        /// <summary>
        /// Same as <see cref="TransverseVerticalTransverseVerticalTransverseVertical"/>.
        /// </summary>
        Ttt = TransverseVerticalTransverseVerticalTransverseVertical
    }
}
