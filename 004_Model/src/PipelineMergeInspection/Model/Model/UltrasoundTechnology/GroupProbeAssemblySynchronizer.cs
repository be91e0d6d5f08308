// ReSharper disable once CheckNamespace
namespace Minoza.Model.UltrasoundTechnology
{
    using System;
    using System.Linq;

    using BaseUtil.Net;
    using BaseUtil.Net.Extensions;
    using BaseUtil.Net.Utilities;
    using BaseUtil.Net.Value.Presentation;

    using Model.Probe;

    /// <summary>
    /// Keeps the probe assembly and the group selection synchronized.
    /// \note \p ProbeAssembly = \p WedgeSetup.
    /// </summary>
    public class GroupProbeAssemblySynchronizer : IDisposable
    {
        /// <summary>
        /// The two selectors this class keeps in step; each one's changes drive the handler that
        /// writes the other.
        /// </summary>
        private readonly IChoiceProperty<IGroup> _groupSelector;
        private readonly IChoiceProperty<IProbeAssembly> _probeAssemblySelector;
        private readonly PropertyChangeActionTrigger _groupChangeTrigger;
        private readonly PropertyChangeActionTrigger _probeAssemblyChangeTrigger;
        /// <summary>
        /// True only while this class is itself writing one selector. The change notification that
        /// write raises then reaches the opposite handler, which returns at once instead of writing
        /// back and bouncing between the two selectors.
        /// </summary>
        private bool _ignoreEvent;

        /// <inheritdoc />
        public GroupProbeAssemblySynchronizer(IChoiceProperty<IGroup> groupSelector, IChoiceProperty<IProbeAssembly> probeAssemblySelector)
        {
            groupSelector.ThrowIfNull(nameof(groupSelector));
            probeAssemblySelector.ThrowIfNull(nameof(probeAssemblySelector));

            _groupSelector = groupSelector;
            _probeAssemblySelector = probeAssemblySelector;

            // Aligns the probe assembly with the group already selected. It runs before the
            // triggers exist, so this initial write raises no handler here.
            OnGroupChanged(_groupSelector.Value);

            _groupChangeTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(groupSelector, OnGroupChanged);
            _probeAssemblyChangeTrigger =
                PropertyChangeActionTriggerFactory.CreateValueActionTrigger(probeAssemblySelector, OnProbeAssemblyChanged);
        }

        /// <nodoc />
        public void OnGroupChanged(IGroup group)
        {
            if (_ignoreEvent)
            {
                return;
            }

            if (group == null)
            {
                return;
            }

            var probeAssemblyOfGroup = group.SourceProbeAssembly.Value;
            // A group whose probe assembly is not offered by the probe assembly selector leaves
            // that selector unchanged.
            if (!_probeAssemblySelector.AvailableValues.Contains(probeAssemblyOfGroup))
            {
                return; // Ignore this change. We are loading a file.
            }

            using (GetIgnoreEventScopeWrapper())
            {
                _probeAssemblySelector.Value = probeAssemblyOfGroup;
            }
        }

        /// <nodoc />
        public void OnProbeAssemblyChanged(IProbeAssembly probeAssembly)
        {
            if (_ignoreEvent)
            {
                return;
            }

            // Both current selections are read here, not only the argument. If the selected group
            // already uses the selected assembly, nothing is written, which also covers a change
            // that agrees with the group.
            var selectedGroup = _groupSelector.Value;
            var selectedProbeAssembly = _probeAssemblySelector.Value;

            // Same, nothing to do.
            if (selectedGroup != null && selectedGroup.SourceProbeAssembly.Value == selectedProbeAssembly)
            {
                return;
            }

            // Takes the first available group whose source probe assembly equals the new one. For
            // example, if groups A and B both use assembly P, selecting P selects A.
            var group = _groupSelector.AvailableValues.FirstOrDefault(g => g.SourceProbeAssembly.Value == probeAssembly);
            if (group == null)
            {
                return; // This should not an error. Could not find suitable group.
            }

            using (GetIgnoreEventScopeWrapper())
            {
                _groupSelector.Value = group;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposing the triggers stops both handlers from being called on later selector
            // changes.
            _groupChangeTrigger?.Dispose();
            _probeAssemblyChangeTrigger?.Dispose();
        }

        /// <summary>
        /// The scope sets _ignoreEvent on creation and clears it on dispose, so the flag only
        /// covers the body of each using block.
        /// </summary>
        private ScopeWrapper GetIgnoreEventScopeWrapper()
        {
            return new ScopeWrapper(
                () => { _ignoreEvent = true; },
                () => { _ignoreEvent = false; });
        }
    }
}
