namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The kinds of scans of a formation (saved form of the model's Layout.ScanType).
    /// </summary>
    public enum ScanType
    {
        /// <summary>Sectorial.</summary>
        Sectorial,

        /// <summary>Linear.</summary>
        Linear,

        /// <summary>Total Focusing Method.</summary>
        TotalFocusingMethod,

        /// <summary>Depth0.</summary>
        Depth0
    }
}
