using Minoza.Model.Display;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// Layout selector that switches layout by LayoutType, follows current-group changes, updates
    /// when the C-scan count changes, and holds an activate-on-selection flag.
    /// </summary>
    internal interface IInternalLayoutSelector : ILayoutSelector
    {
        bool ActivateOnSelection { get; set; }

        void ChangeLayout(LayoutType layoutId);
        void ChangeCurrentGroup();
        void UpdateLayoutIfCscansCountChanged();
    }
}
