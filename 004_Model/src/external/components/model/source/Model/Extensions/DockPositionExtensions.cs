/*
 * Derives a layout orientation from a dock position: Top and Bottom give Horizontal, and every
 * other position gives Vertical.
 */
namespace Minoza.Model.Extensions
{
    using Minoza.Model.Layout;
    using Minoza.Model.Layout.Axes;

    internal static class DockPositionExtensions
    {
        public static Orientation GetOrientation(this DockPosition dockPosition)
        {
            if (dockPosition == DockPosition.Top || dockPosition == DockPosition.Bottom)
            {
                return Orientation.Horizontal;
            }
            return Orientation.Vertical;
        }
    }
}
