// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Alarm
{
    /// <summary>
    /// A condition that raises an alarm: what it watches, in which gates, against which limit.
    /// </summary>
    public sealed class AlarmCondition
    {
        private AlarmCondition(AlarmConditionKind kind, uint gateId, GateEventType? gateEvent, uint? secondGateId, GateEventType? secondGateEvent,
            double limitValue, LimitType limitType)
        {
            Kind = kind;
            GateId = gateId;
            GateEvent = gateEvent;
            SecondGateId = secondGateId;
            SecondGateEvent = secondGateEvent;
            LimitValue = limitValue;
            LimitType = limitType;
        }

        /// <summary>
        /// What the condition watches.
        /// </summary>
        public AlarmConditionKind Kind { get; }

        /// <summary>
        /// The gate watched (the first gate of a thickness).
        /// </summary>
        public uint GateId { get; }

        /// <summary>
        /// The event measured in <see cref="GateId"/>, when a position is measured.
        /// </summary>
        public GateEventType? GateEvent { get; }

        /// <summary>
        /// The second gate of a thickness.
        /// </summary>
        public uint? SecondGateId { get; }

        /// <summary>
        /// The event measured in <see cref="SecondGateId"/>.
        /// </summary>
        public GateEventType? SecondGateEvent { get; }

        /// <summary>
        /// The limit of a position or thickness, in seconds (unused for a gate amplitude).
        /// </summary>
        public double LimitValue { get; }

        /// <summary>
        /// Which side of the limit raises the condition.
        /// </summary>
        public LimitType LimitType { get; }

        /// <summary>
        /// A condition on the amplitude in <paramref name="gateId"/> against the gate alarm level.
        /// </summary>
        public static AlarmCondition OfGateAmplitudeOnAlarmLevel(uint gateId, LimitType limitType)
        {
            return new AlarmCondition(AlarmConditionKind.GateAmplitudeOnAlarmLevel, gateId, null, null, null, 0.0, limitType);
        }

        /// <summary>
        /// A condition on the position of <paramref name="gateEvent"/> in <paramref name="gateId"/>.
        /// </summary>
        public static AlarmCondition OfGatePosition(uint gateId, double limitValue, LimitType limitType, GateEventType gateEvent)
        {
            return new AlarmCondition(AlarmConditionKind.GatePosition, gateId, gateEvent, null, null, limitValue, limitType);
        }

        /// <summary>
        /// A condition on the thickness between an event of <paramref name="gateId"/> and an event of <paramref name="secondGateId"/>.
        /// </summary>
        public static AlarmCondition OfThickness(uint gateId, GateEventType gateEvent, uint secondGateId, GateEventType secondGateEvent,
            double limitValue, LimitType limitType)
        {
            return new AlarmCondition(AlarmConditionKind.Thickness, gateId, gateEvent, secondGateId, secondGateEvent, limitValue, limitType);
        }
    }
}
