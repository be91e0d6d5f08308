// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Alarm
{
    /// <summary>
    /// What an alarm condition watches.
    /// </summary>
    public enum AlarmConditionKind
    {
        /// <summary>
        /// The amplitude in a gate against the gate alarm level.
        /// </summary>
        GateAmplitudeOnAlarmLevel,

        /// <summary>
        /// A position measured in a gate against a limit.
        /// </summary>
        GatePosition,

        /// <summary>
        /// A thickness measured between two gates against a limit.
        /// </summary>
        Thickness
    }
}
