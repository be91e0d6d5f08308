/*
 * Tracks the formation settings of whichever group a GroupSelector currently points to, and raises
 * CurrentFormationTypeChanged both when the selected group changes and when the selected
 * formation's Type value changes. The constructor subscribes to the selector and then runs
 * UpdateCurrentGroup, so the state is filled in from construction onward. Each later group change
 * swaps in the new group's formation and replaces the trigger that watches its Type. Dispose
 * unsubscribes from the selector and releases the trigger.
 */
using System;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
    internal sealed class CurrentFormationNotifier : IInternalFormationNotifier
    {
        private GroupSelector _groupSelector;
        private PropertyChangeActionTrigger _formationTypeChangeActionTrigger;

        /// <summary>
        /// Throws InvalidOperationException while no group is selected; check IsValid first to
        /// avoid it.
        /// </summary>
        public FormationType CurrentGroupCurrentFormationType => CurrentGroupFormationSettings?.Type.Value ??
                                                                 throw new InvalidOperationException("Current group is null and therefore, no current formation is available.");
        
        public IInternalFormationSettings InternalCurrentFormation { get; private set; }
        
        public IFormationSettings CurrentGroupFormationSettings => InternalCurrentFormation;

        public bool IsValid => CurrentGroupFormationSettings != null;

        public event Action CurrentFormationTypeChanged;

        public CurrentFormationNotifier(GroupSelector groupSelector)
        {
            groupSelector.ThrowIfNull(nameof(groupSelector));

            _groupSelector = groupSelector;
            _groupSelector.ValueChanged += OnCurrentGroupChanged;
            UpdateCurrentGroup();
        }

        public void Dispose()
        {
            // A null selector marks an already disposed instance, so repeated Dispose calls do
            // nothing.
            if (_groupSelector == null)
                return;

            _groupSelector.ValueChanged -= OnCurrentGroupChanged;
            _groupSelector = null;

            _formationTypeChangeActionTrigger?.Dispose();
            _formationTypeChangeActionTrigger = null;
        }

        public IContextSelector GetContextSelector() => InternalCurrentFormation?.Contexts.Value?.ContextSelector;

        private void UpdateCurrentGroup()
        {
            // Disposing the previous trigger first stops the old formation's Type changes from
            // raising the event after the group switches; with no current group, no new trigger is
            // created.
            _formationTypeChangeActionTrigger?.Dispose();
            _formationTypeChangeActionTrigger = null;

            var currentGroup = _groupSelector.Current;
            if (currentGroup == null)
            {
                InternalCurrentFormation = null;
                return;
            }

            InternalCurrentFormation = currentGroup.InternalFormationSettings;
            _formationTypeChangeActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(InternalCurrentFormation.Type, OnFormationTypeChanged);
        }

        private void OnCurrentGroupChanged(object sender, EventArgs e)
        {
            // Updating before raising the event lets handlers read the new group's formation, and
            // the event fires on every group change even when the formation type stays the same.
            UpdateCurrentGroup();
            CurrentFormationTypeChanged?.Invoke();
        }

        private void OnFormationTypeChanged(FormationType formationType)
        {
            CurrentFormationTypeChanged?.Invoke();
        }
    }
}
