namespace Minoza.Model.Inspection
{
    /// <summary>
    /// The techniques of a total focusing method inspection.
    /// </summary>
    public enum InspectionTechnique
    {
        /// <summary>
        /// Pulse-echo.
        /// </summary>
        PulseEcho,

        /// <summary>
        /// Tandem (pitch-catch).
        /// </summary>
        Tandem
    }
}
