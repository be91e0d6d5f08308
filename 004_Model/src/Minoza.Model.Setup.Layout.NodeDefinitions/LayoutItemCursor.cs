using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup.Layout.NodeDefinitions
{
    /// <summary>
    /// A cursor of a layout axis.
    /// </summary>
    public class LayoutItemCursor
    {
        /// <summary>
        /// Gets or sets the kind of cursor.
        /// </summary>
        public CursorType Type { get; set; }

        /// <summary>
        /// Gets or sets whether the cursor is shown.
        /// </summary>
        public bool Show { get; set; }

        /// <summary>
        /// Gets or sets the position of the cursor on the axis.
        /// </summary>
        public double Value { get; set; }
    }
}
