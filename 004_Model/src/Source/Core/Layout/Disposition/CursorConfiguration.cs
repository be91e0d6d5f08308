/*
 * Holds one cursor's layout settings: the usage slot it fills, whether it shows, and its position.
 */
using Minoza.Model.Data;

namespace Minoza.Model.Layout.Disposition
{
    internal class LayoutCursor
    {
        public CursorUsage Type { get; set; }
        public bool Show { get; set; }
        public double Position { get; set; }
    }
}
