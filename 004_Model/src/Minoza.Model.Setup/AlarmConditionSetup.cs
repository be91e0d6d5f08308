using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// A condition of an alarm: a gate signaled or not, or a thickness past a limit.
    /// </summary>
    public class AlarmConditionSetup
    {
        /// <summary>
        /// Gets or sets the gate of a gate condition.
        /// </summary>
        public uint? GateID { get; set; }

        /// <summary>
        /// Gets or sets whether a gate condition is met when the gate is signaled.
        /// </summary>
        public bool? IsSignaled { get; set; }

        /// <summary>
        /// Gets or sets the limit of a thickness condition.
        /// </summary>
        public ThicknessLimitType? ThicknessLimitType { get; set; }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return SetupEquality.AreEqual(this, obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return SetupEquality.GetHashCode(this);
        }
    }
}
