/*
 * Builds an internal, disposable layout from a LayoutRoot.
 */
using Minoza.Model.Layout.Disposition;

namespace Minoza.Model.Layout.Builders
{
    public interface ILayoutBuilder
    {
        IInternalLayout Build(LayoutRoot layoutRoot);
    }
}
