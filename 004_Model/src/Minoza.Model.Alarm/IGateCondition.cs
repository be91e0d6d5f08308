namespace Minoza.Model.Alarm
{
    /// <summary>
    /// An alarm condition on the signal of a gate.
    /// </summary>
    public interface IGateCondition
    {
        /// <summary>
        /// Gets the identifier of the gate.
        /// </summary>
        uint GateId { get; }

        /// <summary>
        /// Gets whether the condition is met when the gate is signaled (otherwise when it is not).
        /// </summary>
        bool IsSignaled { get; }
    }
}
