/*
 * Plain zoom settings for a layout: visibility, enabled state, start point and ratio.
 */
namespace Minoza.Model.Layout.Disposition
{
    internal class LayoutZoom
    {
        public bool Show { get; set; }
        public bool Enable { get; set; }
        public double Start { get; set; }
        public double Ratio { get; set; }
    }
}
