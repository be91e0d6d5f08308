namespace Minoza.Model.UltrasoundTechnology.SingleElement
{
    /// <summary>
    /// The inspection technique of a conventional group.
    /// </summary>
    public enum InspectionTechnique
    {
        /// <summary>
        /// Pulse echo inspection (reflection).
        /// </summary>
        PulseEcho,

        /// <summary>
        /// Same as <see cref="PulseEcho"/>.
        /// </summary>
        Reflexion = PulseEcho,

        /// <summary>
        /// Same as <see cref="PulseEcho"/>.
        /// </summary>
        Contact = PulseEcho,

        /// <summary>
        /// Same as <see cref="PulseEcho"/>.
        /// </summary>
        Pulseecho = PulseEcho,

        /// <summary>
        /// Same as <see cref="PulseEcho"/>.
        /// </summary>
        Straight = PulseEcho,

        /// <summary>
        /// Same as <see cref="PulseEcho"/>.
        /// </summary>
        Manual = PulseEcho,

        /// <summary>
        /// Same as <see cref="PulseEcho"/>.
        /// </summary>
        ZScanLike = PulseEcho,

        /// <summary>
        /// Same as <see cref="PulseEcho"/>.
        /// </summary>
        Conventional = PulseEcho,

        /// <summary>
        /// Time of flight diffraction.
        /// </summary>
        Tofd,

        /// <summary>
        /// Same as <see cref="Tofd"/>.
        /// </summary>
        TimeOfFlightDiffraction = Tofd,

        /// <summary>
        /// Same as <see cref="Tofd"/>.
        /// </summary>
        Angled = Tofd,

        /// <summary>
        /// Same as <see cref="Tofd"/>.
        /// </summary>
        TOFD = Tofd,

        /// <summary>
        /// Through transmission: the part between the probes shadows the signal.
        /// </summary>
        Shadow,

        /// <summary>
        /// Shear wave (angle beam) inspection.
        /// </summary>
        Shear,

        /// <summary>
        /// Thickness measurement.
        /// </summary>
        Thickness
    }
}
