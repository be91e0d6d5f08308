namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// How a gate detects its peak (saved form of the model's UltrasoundTechnology.Gate.GatePeakType).
    /// </summary>
    public enum GatePeakType
    {
        /// <summary>First Peak.</summary>
        FirstPeak,

        /// <summary>Strongest Peak.</summary>
        StrongestPeak
    }
}
