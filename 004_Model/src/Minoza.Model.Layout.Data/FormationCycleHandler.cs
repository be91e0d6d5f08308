namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// Receives the colored lines of a formation for each data cycle.
    /// </summary>
    /// <param name="cycle">The cycle.</param>
    public delegate void FormationCycleHandler(IFormationCycle cycle);
}
