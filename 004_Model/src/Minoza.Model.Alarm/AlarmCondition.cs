using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Alarm
{
    /// <summary>
    /// A condition an alarm can watch: the signal of a gate, or a thickness limit.
    /// </summary>
    internal sealed class AlarmCondition : IAlarmCondition
    {
        private AlarmCondition(IGateCondition gateCondition, ThicknessLimitType? thicknessCondition)
        {
            GateCondition = gateCondition;
            ThicknessCondition = thicknessCondition;
            IsReadOnly = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>()
                .SetValue(false)
                .BuildResult(nameof(IsReadOnly) + "_Property");
        }

        /// <inheritdoc />
        public IGateCondition GateCondition { get; }

        /// <inheritdoc />
        public ThicknessLimitType? ThicknessCondition { get; }

        /// <inheritdoc />
        public IValueProperty<bool> IsReadOnly { get; }

        /// <summary>
        /// Creates the condition on the signal of a gate.
        /// </summary>
        /// <param name="gateId">The gate.</param>
        /// <param name="isSignaled">Whether the condition is met when the gate is signaled.</param>
        /// <returns>The condition.</returns>
        internal static AlarmCondition OfGate(GateID gateId, bool isSignaled)
        {
            return new AlarmCondition(new GateCondition((uint)gateId, isSignaled), null);
        }

        /// <summary>
        /// Creates the condition on a thickness limit.
        /// </summary>
        /// <param name="thicknessLimitType">The limit.</param>
        /// <returns>The condition.</returns>
        internal static AlarmCondition OfThickness(ThicknessLimitType thicknessLimitType)
        {
            return new AlarmCondition(null, thicknessLimitType);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            if (GateCondition != null)
            {
                return (GateCondition.IsSignaled ? string.Empty : "Not ") + "Gate " + (GateID)GateCondition.GateId;
            }

            return "Thickness " + ThicknessCondition;
        }
    }
}
