/*
 * Records which available C-scan gates are enabled and the current alarm setup, then on Restore
 * re-enables or disables the gates present at that time and reapplies the saved alarm setup
 * afterwards.
 */
using System.Collections.Generic;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Alarm;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology.Calibration.StateRestorer
{
    internal class GateStatusRestorer : IStateRestorer
    {
        private readonly IGroup _group;
        private readonly IInternalAlarmSelection _alarmSelection;
        private readonly IReadOnlyList<AlarmSetup> _alarmsSetup;
        private readonly Dictionary<uint, bool> _initialGateStatuses;

        public GateStatusRestorer(IGroup group, IInternalAlarmSelection alarmSelection)
        {
            group.ThrowIfNull(nameof(group));
            alarmSelection.ThrowIfNull(nameof(alarmSelection));

            _group = group;
            _alarmSelection = alarmSelection;
            var availableGates = _group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues;

            _initialGateStatuses = new Dictionary<uint, bool>();
            foreach (var gate in availableGates)
            {
                // Add throws if two available gates share an ID.
                _initialGateStatuses.Add(gate.ID, gate.IsEnabled.Value);
            }
            _alarmsSetup = alarmSelection.ExtractSetup();
        }

        public void Restore()
        {
            // The gate selector is fetched again, so gates are matched by ID against whatever
            // selector is current at restore time.
            var availableGates = _group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues;
            foreach (var gate in availableGates)
            {
                bool isEnabled;
                if (_initialGateStatuses.TryGetValue(gate.ID, out isEnabled) && !gate.IsEnabled.IsReadOnly)
                {
                    gate.IsEnabled.Value = isEnabled;
                }
            }
            // Clearing the map makes a second Restore skip the gate statuses while still
            // reapplying the alarm setup.
            _initialGateStatuses.Clear();
            _alarmSelection.ApplySetup(_alarmsSetup);
        }
    }
}
