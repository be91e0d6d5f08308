namespace Minoza.BusinessCore.Setup.Enums
{
    /// <summary>
    /// Total focusing methods
    /// </summary>
    public enum TotalFocusingMethodInspectionTechnique
    {
        /// <summary>
        /// Pulse Echo
        /// </summary>
        PulseEcho,

        /// <summary>
        /// Tandem
        /// </summary>
        Tandem
    }
}
