namespace Minoza.Model.Inspection
{
    /// <summary>
    /// How an acquisition restarts.
    /// </summary>
    public enum RestartMode
    {
        /// <summary>
        /// From the start, the data is cleared.
        /// </summary>
        Reset,

        /// <summary>
        /// Where it stopped.
        /// </summary>
        Resume
    }
}
