namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// Receives the curves and the gates of an A-scan for each data cycle.
    /// </summary>
    /// <param name="cycle">The cycle.</param>
    public delegate void AscanCycleHandler(IAscanCycle cycle);
}
