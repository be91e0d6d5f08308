/*
 * Captures the layout type selected when constructed and sets the property back to it on Restore.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology.Calibration.StateRestorer
{
    internal class LayoutSelectionRestorer: IStateRestorer
    {
        private readonly IChoiceProperty<LayoutType> _layoutId;
        private readonly LayoutType _layoutType;
        
        public LayoutSelectionRestorer(IChoiceProperty<LayoutType> layoutId)
        {
            _layoutId = layoutId;
            // The snapshot is taken once, so later layout changes do not alter what Restore
            // writes.
            _layoutType = layoutId.Value;
        }
        
        public void Restore()
        {
            _layoutId.Value = _layoutType;
        }
    }
}
