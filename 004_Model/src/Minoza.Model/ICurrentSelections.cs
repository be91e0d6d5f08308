using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;

namespace Minoza.Model
{
    /// <summary>
    /// The current cursor selection of the displays: its usage, its axis and whether a cursor is selected.
    /// </summary>
    public interface ICurrentSelections
    {
        /// <summary>
        /// Gets the usage of the current cursor.
        /// </summary>
        IChoiceProperty<CursorUsage> CurrentCursorUsage { get; }

        /// <summary>
        /// Gets a value indicating whether a cursor is selected.
        /// </summary>
        IValueProperty<bool> IsCursorSelected { get; }

        /// <summary>
        /// Gets the axis of the current cursor.
        /// </summary>
        IChoiceProperty<AxisType> CurrentCursorAxis { get; }
    }
}
