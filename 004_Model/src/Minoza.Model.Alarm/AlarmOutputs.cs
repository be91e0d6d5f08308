using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using IBusinessAlarm = Minoza.BusinessCore.Alarm.IAlarm;

namespace Minoza.Model.Alarm
{
    /// <summary>
    /// The outputs of an alarm (count to raise, delay, hold time, buzzer, digital output), bounded by what the
    /// business alarms of the watched groups accept and written to them.
    /// </summary>
    internal sealed class AlarmOutputs : IDisposable
    {
        private readonly AlarmIdentifier _id;
        private readonly IObservableReadOnlyList<IInternalGroup> _groups;
        private readonly IObservableList<IGroup> _selectedGroups;
        private readonly Action _notifyModelSetupChanged;
        private readonly NumericProperty<int> _countToRaise;
        private readonly NumericProperty<double> _delay;
        private readonly NumericProperty<double> _holdTime;
        private readonly ValueProperty<bool> _isBuzzerEnabled;
        private readonly ValueProperty<bool> _isDigitalOutputEnabled;

        private BusinessAlarmCapabilities _capabilities;
        private int _countToRaiseValue;
        private double _delayValue;
        private double _holdTimeValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmOutputs"/> class.
        /// </summary>
        /// <param name="id">The alarm.</param>
        /// <param name="alarmSetup">The setup of the alarm.</param>
        /// <param name="groups">All the groups.</param>
        /// <param name="selectedGroups">The groups the alarm watches.</param>
        /// <param name="notifyModelSetupChanged">Tells the model its setup changed.</param>
        internal AlarmOutputs(AlarmIdentifier id, AlarmSetup alarmSetup, IObservableReadOnlyList<IInternalGroup> groups, IObservableList<IGroup> selectedGroups, Action notifyModelSetupChanged)
        {
            _id = id;
            _groups = groups ?? throw new ArgumentNullException(nameof(groups));
            _selectedGroups = selectedGroups ?? throw new ArgumentNullException(nameof(selectedGroups));
            _notifyModelSetupChanged = notifyModelSetupChanged ?? throw new ArgumentNullException(nameof(notifyModelSetupChanged));
            _countToRaiseValue = alarmSetup.CountToRaise;
            _delayValue = alarmSetup.Delay;
            _holdTimeValue = alarmSetup.HoldTime;
            UpdateCapabilities();

            _countToRaise = CreateNumericProperty(() => _countToRaiseValue, SetCountToRaise, () => _capabilities.CountToRaise, UnitType.None, nameof(CountToRaise));
            _delay = CreateNumericProperty(() => _delayValue, SetDelay, () => _capabilities.Delay, UnitType.Second, nameof(Delay));
            _holdTime = CreateNumericProperty(() => _holdTimeValue, SetHoldTime, () => _capabilities.HoldTime, UnitType.Second, nameof(HoldTime));
            _isBuzzerEnabled = CreateValueProperty(alarmSetup.IsBuzzerEnabled, nameof(IsBuzzerEnabled));
            _isDigitalOutputEnabled = CreateValueProperty(alarmSetup.IsDigitalOutputEnabled, nameof(IsDigitalOutputEnabled));

            _selectedGroups.CollectionChanged += OnSelectedGroupsChanged;
        }

        /// <summary>
        /// Gets the number of times the conditions must be met to raise the alarm.
        /// </summary>
        internal INumericProperty<int> CountToRaise => _countToRaise;

        /// <summary>
        /// Gets the delay before the outputs are set.
        /// </summary>
        internal INumericProperty<double> Delay => _delay;

        /// <summary>
        /// Gets how long the outputs stay set.
        /// </summary>
        internal INumericProperty<double> HoldTime => _holdTime;

        /// <summary>
        /// Gets whether the alarm sounds the buzzer.
        /// </summary>
        internal IValueProperty<bool> IsBuzzerEnabled => _isBuzzerEnabled;

        /// <summary>
        /// Gets whether the alarm sets its digital output.
        /// </summary>
        internal IValueProperty<bool> IsDigitalOutputEnabled => _isDigitalOutputEnabled;

        /// <summary>
        /// Applies the outputs of a setup.
        /// </summary>
        /// <param name="alarmSetup">The setup of the alarm.</param>
        internal void ApplySetup(AlarmSetup alarmSetup)
        {
            _countToRaise.Value = alarmSetup.CountToRaise;
            _delay.Value = alarmSetup.Delay;
            _holdTime.Value = alarmSetup.HoldTime;
            _isBuzzerEnabled.Value = alarmSetup.IsBuzzerEnabled;
            _isDigitalOutputEnabled.Value = alarmSetup.IsDigitalOutputEnabled;
        }

        /// <summary>
        /// Writes the outputs to a business alarm.
        /// </summary>
        /// <param name="businessAlarm">The business alarm.</param>
        /// <param name="force">Whether to write the values even when the business alarm already has them.</param>
        internal void UpdateBusinessAlarm(IBusinessAlarm businessAlarm, bool force)
        {
            if (businessAlarm == null)
            {
                return;
            }

            Write(businessAlarm.CountToRaise, _countToRaiseValue, force);
            Write(businessAlarm.Delay, _delayValue, force);
            Write(businessAlarm.HoldTime, _holdTimeValue, force);
        }

        /// <summary>
        /// Makes the outputs read only or editable.
        /// </summary>
        /// <param name="isReadOnly">Whether they are read only.</param>
        internal void UpdateAllPropertyReadOnly(bool isReadOnly)
        {
            _countToRaise.IsReadOnly = isReadOnly;
            _delay.IsReadOnly = isReadOnly;
            _holdTime.IsReadOnly = isReadOnly;
            _isBuzzerEnabled.IsReadOnly = isReadOnly;
            _isDigitalOutputEnabled.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Gets whether a business alarm of the watched groups does not accept new outputs.
        /// </summary>
        /// <returns>True when one of them is read only.</returns>
        internal bool IsBusinessAlarmReadOnly()
        {
            return GetBusinessAlarms().Any(alarm => alarm.CountToRaise.IsReadOnly || alarm.Delay.IsReadOnly || alarm.HoldTime.IsReadOnly);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _selectedGroups.CollectionChanged -= OnSelectedGroupsChanged;
            _countToRaise.Dispose();
            _delay.Dispose();
            _holdTime.Dispose();
            _isBuzzerEnabled.Dispose();
            _isDigitalOutputEnabled.Dispose();
        }

        private static void Write<T>(IBoundedValue<T> businessValue, T value, bool force)
        {
            if (businessValue.IsReadOnly || (!force && EqualityComparer<T>.Default.Equals(businessValue.Value, value)))
            {
                return;
            }

            businessValue.Value = value;
        }

        private static ValueProperty<bool> CreateValueProperty(bool value, string name)
        {
            return PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>()
                .SetValue(value)
                .BuildResult(name + "_Property");
        }

        private static NumericProperty<T> CreateNumericProperty<T>(Func<T> getter, Action<T> setter, Func<BoundedValueCapabilities<T>> capabilities, UnitType unit, string name)
            where T : struct, IComparable
        {
            BoundedValue<T> value = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<T>()
                .SetValue(getter, setter)
                .SetDelegatedBoundary(() => capabilities().Minimum, () => capabilities().Maximum)
                .SetUnitType(unit)
                .BuildResult(name + "_Value");
            return new NumericProperty<T>(value, new NotificationLock(null));
        }

        private IEnumerable<IInternalGroup> GetSelectedInternalGroups()
        {
            return _groups.Where(group => group.BusinessPhasedArrayConventionalGroup != null && _selectedGroups.Contains(group));
        }

        private IEnumerable<IBusinessAlarm> GetBusinessAlarms()
        {
            return GetSelectedInternalGroups()
                .Select(group => group.BusinessPhasedArrayConventionalGroup.Alarms.FirstOrDefault(alarm => alarm.ID == _id.ToUint()))
                .Where(alarm => alarm != null);
        }

        private void UpdateCapabilities()
        {
            _capabilities = BusinessAlarmCapabilitiesExtractor.Extract(GetSelectedInternalGroups(), _id);
        }

        private void UpdateBusinessAlarms()
        {
            foreach (IBusinessAlarm businessAlarm in GetBusinessAlarms())
            {
                UpdateBusinessAlarm(businessAlarm, false);
            }

            _notifyModelSetupChanged();
        }

        private void SetCountToRaise(int value)
        {
            _countToRaiseValue = value;
            UpdateBusinessAlarms();
        }

        private void SetDelay(double value)
        {
            _delayValue = value;
            UpdateBusinessAlarms();
        }

        private void SetHoldTime(double value)
        {
            _holdTimeValue = value;
            UpdateBusinessAlarms();
        }

        private void OnSelectedGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCapabilities();
        }
    }
}
