// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Which context of a group a single context configuration reads: a fixed one, or one tracked from the gates.
    /// </summary>
    public class SourceContextConfiguration
    {
        /// <summary>
        /// How the source context is chosen.
        /// </summary>
        public enum SourceType
        {
            /// <summary>A fixed context.</summary>
            Normal,

            /// <summary>The context with the highest amplitude in a gate.</summary>
            Amplitude,

            /// <summary>The context with the smallest thickness between two gate events.</summary>
            Thickness,

            /// <summary>The context with the smallest position of a gate event.</summary>
            Position
        }

        /// <summary>
        /// When a tracking source switches to another context.
        /// </summary>
        public enum SourceCondition
        {
            /// <summary>The tracked context follows the maximum at every cycle.</summary>
            Always = 0,

            /// <summary>Same as <see cref="Always"/>.</summary>
            Maximum = 0,

            /// <summary>The tracked context stays the current context.</summary>
            NEVER = 1,

            /// <summary>Same as <see cref="NEVER"/>.</summary>
            CurrentContext = 1,

            /// <summary>The tracked context follows the maximum when the gate starts.</summary>
            OnGateStart = 2
        }

        /// <summary>Gets how the source context is chosen.</summary>
        public SourceType Type { get; private set; } = SourceType.Normal;

        /// <summary>Gets when a tracking source switches to another context.</summary>
        public SourceCondition Condition { get; private set; }

        /// <summary>Gets the fixed context (or the context the tracking starts from).</summary>
        public ushort ContextId { get; private set; }

        /// <summary>Gets the gate the tracking reads (the second gate for a thickness).</summary>
        public ushort GateId { get; private set; }

        /// <summary>Gets the gate event the tracking reads (the second gate event for a thickness).</summary>
        public GateEventType GateEventType { get; private set; }

        /// <summary>Gets the first gate of a thickness.</summary>
        public ushort FirstGateId { get; private set; }

        /// <summary>Gets the event of the first gate of a thickness.</summary>
        public GateEventType FirstGateEventType { get; private set; }

        /// <summary>
        /// Reads a fixed context.
        /// </summary>
        /// <param name="contextId">The context.</param>
        public void SetNormalSource(ushort contextId)
        {
            Type = SourceType.Normal;
            ContextId = contextId;
        }

        /// <summary>
        /// Tracks the context with the highest amplitude in a gate.
        /// </summary>
        /// <param name="gateId">The gate.</param>
        /// <param name="condition">When the tracked context switches.</param>
        public void SetAmplitudeSource(ushort gateId, SourceCondition condition)
        {
            Type = SourceType.Amplitude;
            GateId = gateId;
            Condition = condition;
        }

        /// <summary>
        /// Tracks the context with the smallest thickness between two gate events.
        /// </summary>
        /// <param name="secondGateId">The second gate.</param>
        /// <param name="secondGateEventType">The event of the second gate.</param>
        /// <param name="firstGateId">The first gate.</param>
        /// <param name="firstGateEventType">The event of the first gate.</param>
        /// <param name="condition">When the tracked context switches.</param>
        public void SetThicknessSource(ushort secondGateId, GateEventType secondGateEventType, ushort firstGateId, GateEventType firstGateEventType,
            SourceCondition condition)
        {
            Type = SourceType.Thickness;
            GateId = secondGateId;
            GateEventType = secondGateEventType;
            FirstGateId = firstGateId;
            FirstGateEventType = firstGateEventType;
            Condition = condition;
        }

        /// <summary>
        /// Tracks the context with the smallest position of a gate event.
        /// </summary>
        /// <param name="gateId">The gate.</param>
        /// <param name="gateEventType">The gate event.</param>
        /// <param name="condition">When the tracked context switches.</param>
        public void SetPositionSource(ushort gateId, GateEventType gateEventType, SourceCondition condition)
        {
            Type = SourceType.Position;
            GateId = gateId;
            GateEventType = gateEventType;
            Condition = condition;
        }
    }
}
