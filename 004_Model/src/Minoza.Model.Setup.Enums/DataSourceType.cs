namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The sources of the A-scan data (saved form of the model's Data.DataSourceType).
    /// </summary>
    public enum DataSourceType
    {
        /// <summary>Normal.</summary>
        Normal,

        /// <summary>Gate.</summary>
        Gate,

        /// <summary>Thickness.</summary>
        Thickness,

        /// <summary>The C-scan (not supported as the source of an A-scan).</summary>
        CScan
    }
}
