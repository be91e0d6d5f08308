/*
 * Captures the currently selected group and, when that group has contexts, its selected context
 * ID, so that Restore can put both back later.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology.Calibration.StateRestorer
{
    internal class CurrentSelectionRestorer : IStateRestorer
    {
        private readonly IChoiceProperty<IGroup> _groupSelector;
        private readonly IGroup _currentGroup;
        private readonly int? _currentContextId;

        public CurrentSelectionRestorer(IChoiceProperty<IGroup> groupSelector)
        {
            _groupSelector = groupSelector;
            _currentGroup = _groupSelector.Value;
            // The null-conditional makes the captured ID null when the group's Contexts value is
            // null at construction, and Restore then leaves the context selection alone.
            _currentContextId = _currentGroup.FormationSettings.Contexts.Value?.ContextSelector.SelectedContextID.Value;
        }

        public void Restore()
        {
            _groupSelector.Value = _currentGroup;
            if (_currentContextId.HasValue == true)
            {
                _currentGroup.FormationSettings.Contexts.Value.ContextSelector.SelectedContextID.Value = _currentContextId.Value;
            }
        }
    }
}
