/*
 * Base of the layout tree: a node kind set only by subclasses, plus width and height that default
 * to Fill.
 */
namespace Minoza.Model.Layout.Disposition
{
    public abstract class LayoutNode
    {
        public NodeType NodeType { get; protected set; }

        public Dimension Width { get; set; } = Dimension.Fill;

        public Dimension Height { get; set; } = Dimension.Fill;
    }
}
