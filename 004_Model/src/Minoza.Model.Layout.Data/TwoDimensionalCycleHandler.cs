namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// Receives the curves of a two-dimensional scan for each data cycle.
    /// </summary>
    /// <param name="cycle">The cycle.</param>
    public delegate void TwoDimensionalCycleHandler(ITwoDimensionalCycle cycle);
}
