using Minoza.Model.Layout.Data.Buffer;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// Receives the colored lines of a data buffer each time the buffer changes.
    /// </summary>
    /// <param name="cycle">The cycle.</param>
    public delegate void TwoDimensionalCycleWithPaletteAndStatusHandler(ITwoDimensionalCycleWithPaletteAndStatus cycle);
}
