namespace Minoza.Model.Display
{
    /// <summary>
    /// How the A-scan signal is drawn.
    /// </summary>
    public enum SignalAppearanceType
    {
        /// <summary>
        /// The rectified (absolute) signal.
        /// </summary>
        Absolute
    }
}
