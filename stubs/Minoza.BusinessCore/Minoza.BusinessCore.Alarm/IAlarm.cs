// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Alarm
{
    /// <summary>
    /// An alarm of a group: its conditions, how they combine, and when it raises.
    /// </summary>
    public interface IAlarm
    {
        /// <summary>
        /// The number of the alarm.
        /// </summary>
        uint ID { get; }

        /// <summary>
        /// Whether the alarm is on.
        /// </summary>
        IObservableValue<bool> Enabled { get; }

        /// <summary>
        /// The first condition.
        /// </summary>
        IObservableValue<AlarmCondition> FirstCondition { get; }

        /// <summary>
        /// Whether the second condition is used.
        /// </summary>
        IObservableValue<bool> SecondConditionEnabled { get; }

        /// <summary>
        /// How the second condition combines with the first.
        /// </summary>
        IObservableValue<AlarmOperator> SecondOperator { get; }

        /// <summary>
        /// The second condition.
        /// </summary>
        IObservableValue<AlarmCondition> SecondCondition { get; }

        /// <summary>
        /// How many consecutive cycles must meet the conditions before the alarm raises.
        /// </summary>
        IBoundedValue<int> CountToRaise { get; }

        /// <summary>
        /// The delay before the output is set, in seconds.
        /// </summary>
        IBoundedValue<double> Delay { get; }

        /// <summary>
        /// How long the output stays set, in seconds.
        /// </summary>
        IBoundedValue<double> HoldTime { get; }
    }
}
