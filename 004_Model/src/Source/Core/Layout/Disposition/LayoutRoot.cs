/*
 * Entry point of one layout: an id, a debug name and the top node.
 */
namespace Minoza.Model.Layout.Disposition
{
    public class LayoutRoot
    {
        public int LayoutId { get; set; }

        public string DebugName { get; set; }

        public LayoutNode Root { get; set; }
    }
}
