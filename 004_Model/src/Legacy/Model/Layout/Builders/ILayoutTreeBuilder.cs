/*
 * Builds a layout tree from the LayoutRoot held in its Layout property.
 */
using Minoza.Model.Layout.Disposition;

namespace Minoza.Model.Layout.Builders
{
    public interface ILayoutTreeBuilder
    {
        LayoutRoot Layout { get; set; }
        LayoutTree Build();
    }
}
