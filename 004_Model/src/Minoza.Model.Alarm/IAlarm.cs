using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Property;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Alarm
{
    /// <summary>
    /// An alarm: the groups it watches, its conditions and its outputs.
    /// </summary>
    public interface IAlarm
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        AlarmIdentifier ID { get; }

        /// <summary>
        /// Gets whether the alarm is enabled.
        /// </summary>
        IValueProperty<bool> IsEnabled { get; }

        /// <summary>
        /// Gets the groups the alarm watches.
        /// </summary>
        IMultiChoiceProperty<IGroup> Groups { get; }

        /// <summary>
        /// Gets the first condition.
        /// </summary>
        IChoiceProperty<IAlarmCondition> FirstCondition { get; }

        /// <summary>
        /// Gets whether the alarm has a second condition.
        /// </summary>
        IValueProperty<bool> HasSecondCondition { get; }

        /// <summary>
        /// Gets how the two conditions combine.
        /// </summary>
        IChoiceProperty<BooleanOperator> Operator { get; }

        /// <summary>
        /// Gets the second condition.
        /// </summary>
        IChoiceProperty<IAlarmCondition> SecondCondition { get; }

        /// <summary>
        /// Gets whether the alarm sounds the buzzer.
        /// </summary>
        IValueProperty<bool> IsBuzzerEnabled { get; }

        /// <summary>
        /// Gets whether the alarm sets its digital output.
        /// </summary>
        IValueProperty<bool> IsDigitalOutputEnabled { get; }

        /// <summary>
        /// Gets the number of times the conditions must be met to raise the alarm.
        /// </summary>
        INumericProperty<int> CountToRaise { get; }

        /// <summary>
        /// Gets the delay before the outputs are set.
        /// </summary>
        INumericProperty<double> Delay { get; }

        /// <summary>
        /// Gets how long the outputs stay set.
        /// </summary>
        INumericProperty<double> HoldTime { get; }
    }
}
