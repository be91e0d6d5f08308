using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// A cursor: a line indicator the user can move and select.
    /// </summary>
    public interface ICursor : ILineIndicator
    {
        /// <summary>
        /// Gets the color of the cursor.
        /// </summary>
        Color Color { get; }

        /// <summary>
        /// Gets what the cursor is used for.
        /// </summary>
        CursorUsage Usage { get; }

        /// <summary>
        /// Gets whether the cursor is selected.
        /// </summary>
        IValueProperty<bool> IsSelected { get; }
    }
}
