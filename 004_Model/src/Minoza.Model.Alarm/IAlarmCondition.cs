using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Alarm
{
    /// <summary>
    /// A condition an alarm can watch: a gate signal or a thickness limit.
    /// </summary>
    public interface IAlarmCondition : IReadOnly
    {
        /// <summary>
        /// Gets the gate condition, null for a thickness condition.
        /// </summary>
        IGateCondition GateCondition { get; }

        /// <summary>
        /// Gets the thickness limit, null for a gate condition.
        /// </summary>
        ThicknessLimitType? ThicknessCondition { get; }

        /// <summary>
        /// Gets whether the condition cannot be chosen (its gate is not enabled on all the groups of the alarm).
        /// </summary>
        IValueProperty<bool> IsReadOnly { get; }
    }
}
