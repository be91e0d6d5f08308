namespace Minoza.Model.Version
{
    /// <summary>
    /// The instrument platforms.
    /// </summary>
    public enum PlatformType
    {
        /// <summary>
        /// The EPOCH Vision platform.
        /// </summary>
        EPOCHVision
    }
}
