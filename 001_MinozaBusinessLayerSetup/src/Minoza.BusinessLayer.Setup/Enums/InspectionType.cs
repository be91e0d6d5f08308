namespace Minoza.BusinessCore.Setup.Enums
{
    /// <summary>
    /// Inspection type of the business setup
    /// </summary>
    public enum InspectionType
    {
        /// <summary>
        /// Pulse-echo inspection
        /// </summary>
        InspectionTypePulseEcho
    }
}
