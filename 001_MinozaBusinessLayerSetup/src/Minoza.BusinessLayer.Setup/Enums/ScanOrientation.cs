namespace Minoza.BusinessCore.Setup.Enums
{
    /// <summary>
    /// Scan Orientation
    /// </summary>
    public enum ScanOrientation
    {
        /// <summary>
        /// Axial
        /// </summary>
        Axial,

        /// <summary>
        /// Circumferential
        /// </summary>
        Circumferential
    }
}
