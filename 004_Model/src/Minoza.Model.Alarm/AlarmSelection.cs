/*
 * Builds one Alarm per alarm setup and offers them as a choice property, with the first alarm
 * selected at the start. Each alarm gets the shared groups, a fresh list of conditions and the
 * model's change callback. ApplySetup matches incoming setups to existing alarms by identifier and
 * neither creates nor removes alarms, so the set of alarms is fixed at construction. ExtractSetup
 * returns one setup per alarm, in construction order. Dispose releases the property and every
 * alarm, then empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Setup;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Alarm
{
    /// <summary>
    /// The alarms of the model, one per alarm of the setup, and the alarm selected.
    /// </summary>
    internal sealed class AlarmSelection : IInternalAlarmSelection, IDisposable
    {
        private readonly IObservableReadOnlyList<IInternalGroup> _groups;
        private readonly Action _notifyModelSetupChanged;
        private readonly List<Alarm> _alarms = new List<Alarm>();
        private readonly ChoiceProperty<IAlarm> _alarmsProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmSelection"/> class.
        /// </summary>
        /// <param name="groups">The groups the alarms can watch.</param>
        /// <param name="alarmSetups">The setups of the alarms.</param>
        /// <param name="notifyModelSetupChanged">Tells the model its setup changed.</param>
        internal AlarmSelection(IObservableReadOnlyList<IInternalGroup> groups, IReadOnlyList<AlarmSetup> alarmSetups, Action notifyModelSetupChanged)
        {
            _groups = groups ?? throw new ArgumentNullException(nameof(groups));
            _notifyModelSetupChanged = notifyModelSetupChanged ?? throw new ArgumentNullException(nameof(notifyModelSetupChanged));

            // A null setup list yields no alarms; the choice property then has no available items
            // and a null selection.
            foreach (AlarmSetup alarmSetup in alarmSetups ?? new List<AlarmSetup>())
            {
                _alarms.Add(CreateAlarm(alarmSetup));
            }

            _alarmsProperty = PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<IAlarm>()
                .SetAvailableItems(_alarms.Cast<IAlarm>().ToList())
                .SetValue(_alarms.FirstOrDefault())
                .BuildResult(nameof(Alarms) + "_Property");
        }

        /// <summary>
        /// Gets the alarms and the one selected.
        /// </summary>
        public IChoiceProperty<IAlarm> Alarms => _alarmsProperty;

        /// <inheritdoc />
        public void ApplySetup(IReadOnlyList<AlarmSetup> alarmSetups)
        {
            if (alarmSetups == null)
            {
                throw new ArgumentNullException(nameof(alarmSetups));
            }

            foreach (AlarmSetup alarmSetup in alarmSetups)
            {
                // A setup whose ID matches no alarm is skipped, and with duplicate alarm IDs only
                // the first matching alarm receives it; alarms without a matching setup keep their
                // current values.
                Alarm alarm = _alarms.FirstOrDefault(a => a.ID.ToUint() == alarmSetup.ID);
                alarm?.ApplySetup(alarmSetup);
            }
        }

        /// <inheritdoc />
        public List<AlarmSetup> ExtractSetup()
        {
            return _alarms.Select(alarm => alarm.ExtractSetup()).ToList();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _alarmsProperty.Dispose();
            foreach (Alarm alarm in _alarms)
            {
                alarm.Dispose();
            }

            _alarms.Clear();
        }

        private static IReadOnlyList<IAlarmCondition> CreateAlarmConditions()
        {
            var gates = new[] { GateID.GateA, GateID.GateB, GateID.GateI };
            var conditions = new List<IAlarmCondition>();
            conditions.AddRange(gates.Select(gate => AlarmCondition.OfGate(gate, true)));
            conditions.AddRange(gates.Select(gate => AlarmCondition.OfGate(gate, false)));
            conditions.Add(AlarmCondition.OfThickness(ThicknessLimitType.Lower));
            conditions.Add(AlarmCondition.OfThickness(ThicknessLimitType.Higher));
            return conditions;
        }

        private Alarm CreateAlarm(AlarmSetup alarmSetup)
        {
            return new Alarm(alarmSetup, _groups, CreateAlarmConditions(), _notifyModelSetupChanged);
        }
    }
}
