// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.BusinessCore.Alarm
{
    /// <summary>
    /// Keeps the settings of an alarm of a group.
    /// </summary>
    public sealed class GroupAlarm : IAlarm, IDisposable
    {
        private readonly ObservableValue<bool> _enabled;
        private readonly ObservableValue<AlarmCondition> _firstCondition;
        private readonly ObservableValue<bool> _secondConditionEnabled;
        private readonly ObservableValue<AlarmOperator> _secondOperator;
        private readonly ObservableValue<AlarmCondition> _secondCondition;
        private readonly BoundedValue<int> _countToRaise;
        private readonly BoundedValue<double> _delay;
        private readonly BoundedValue<double> _holdTime;

        /// <summary>
        /// Creates the alarm number <paramref name="id"/>, off, raising on the amplitude of gate A.
        /// </summary>
        public GroupAlarm(uint id)
        {
            ID = id;
            _enabled = new ObservableValueBuilder<bool>(nameof(GroupAlarm)).SetValue(false).BuildResult(nameof(Enabled));
            _firstCondition = new ObservableValueBuilder<AlarmCondition>(nameof(GroupAlarm))
                .SetValue(AlarmCondition.OfGateAmplitudeOnAlarmLevel(1, LimitType.Higher))
                .BuildResult(nameof(FirstCondition));
            _secondConditionEnabled = new ObservableValueBuilder<bool>(nameof(GroupAlarm)).SetValue(false).BuildResult(nameof(SecondConditionEnabled));
            _secondOperator = new ObservableValueBuilder<AlarmOperator>(nameof(GroupAlarm)).SetValue(AlarmOperator.And).BuildResult(nameof(SecondOperator));
            _secondCondition = new ObservableValueBuilder<AlarmCondition>(nameof(GroupAlarm))
                .SetValue(AlarmCondition.OfGateAmplitudeOnAlarmLevel(2, LimitType.Higher))
                .BuildResult(nameof(SecondCondition));
            _countToRaise = new BoundedValueBuilder<int>(nameof(GroupAlarm))
                .SetValue(1)
                .SetFullBoundary(1, 100)
                .SetFixedResolution(1)
                .BuildResult(nameof(CountToRaise));
            _delay = CreateTime(nameof(Delay));
            _holdTime = CreateTime(nameof(HoldTime));
        }

        /// <inheritdoc/>
        public uint ID { get; }

        /// <inheritdoc/>
        public IObservableValue<bool> Enabled => _enabled;

        /// <inheritdoc/>
        public IObservableValue<AlarmCondition> FirstCondition => _firstCondition;

        /// <inheritdoc/>
        public IObservableValue<bool> SecondConditionEnabled => _secondConditionEnabled;

        /// <inheritdoc/>
        public IObservableValue<AlarmOperator> SecondOperator => _secondOperator;

        /// <inheritdoc/>
        public IObservableValue<AlarmCondition> SecondCondition => _secondCondition;

        /// <inheritdoc/>
        public IBoundedValue<int> CountToRaise => _countToRaise;

        /// <inheritdoc/>
        public IBoundedValue<double> Delay => _delay;

        /// <inheritdoc/>
        public IBoundedValue<double> HoldTime => _holdTime;

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            _enabled.Dispose();
            _firstCondition.Dispose();
            _secondConditionEnabled.Dispose();
            _secondOperator.Dispose();
            _secondCondition.Dispose();
            _countToRaise.Dispose();
            _delay.Dispose();
            _holdTime.Dispose();
        }

        private static BoundedValue<double> CreateTime(string name)
        {
            return new BoundedValueBuilder<double>(nameof(GroupAlarm))
                .SetValue(0.0)
                .SetFullBoundary(0.0, 5.0)
                .SetFixedResolution(0.001)
                .SetUnitType(UnitType.Second)
                .BuildResult(name);
        }
    }
}
