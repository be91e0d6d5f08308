namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The platforms (saved form of the model's Version.PlatformType).
    /// </summary>
    public enum PlatformType
    {
        /// <summary>EPOCHVision.</summary>
        EPOCHVision
    }
}
