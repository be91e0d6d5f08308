namespace Minoza.Model.Reading
{
    /// <summary>
    /// The status of a reading or of a C-scan sample: valid, not detected, saturated, out of range...
    /// </summary>
    public enum ReadingStatus
    {
        /// <summary>
        /// The value is valid.
        /// </summary>
        Ok,

        /// <summary>
        /// Same as <see cref="Ok"/>.
        /// </summary>
        OK = Ok,

        /// <summary>
        /// Same as <see cref="Ok"/>.
        /// </summary>
        Normal = Ok,

        /// <summary>
        /// Same as <see cref="Ok"/>.
        /// </summary>
        Correct = Ok,

        /// <summary>
        /// Same as <see cref="Ok"/>.
        /// </summary>
        Valid = Ok,

        /// <summary>
        /// The amplitude is below the expected level.
        /// </summary>
        Low,

        /// <summary>
        /// The amplitude is above the expected level.
        /// </summary>
        High,

        /// <summary>
        /// The value is computed with a low confidence.
        /// </summary>
        LowConfidence,

        /// <summary>
        /// The signal is saturated.
        /// </summary>
        Saturated,

        /// <summary>
        /// The signal is saturated and shown highlighted.
        /// </summary>
        SaturatedHighlighted,

        /// <summary>
        /// The sample was missed.
        /// </summary>
        Missed,

        /// <summary>
        /// The gate was not synchronized.
        /// </summary>
        NotSynchronized,

        /// <summary>
        /// No reflection was detected in the gate.
        /// </summary>
        NoReflectionDetected,

        /// <summary>
        /// Same as <see cref="NoReflectionDetected"/>.
        /// </summary>
        NotDetected = NoReflectionDetected,

        /// <summary>
        /// The value is out of range.
        /// </summary>
        OutOfRange,

        /// <summary>
        /// The value is invalid.
        /// </summary>
        Invalid,

        /// <summary>
        /// Same as <see cref="Invalid"/>.
        /// </summary>
        Error = Invalid,

        /// <summary>
        /// Same as <see cref="Invalid"/>.
        /// </summary>
        InvalidData = Invalid,

        /// <summary>
        /// The reading does not apply.
        /// </summary>
        NotApplicable,

        /// <summary>
        /// Same as <see cref="NotApplicable"/>.
        /// </summary>
        ValueIsNotRelevant = NotApplicable,

        /// <summary>
        /// The value was not computed.
        /// </summary>
        NotComputed,

        /// <summary>
        /// The sample is not used.
        /// </summary>
        NotUsed,

        /// <summary>
        /// The value comes from a frozen snapshot.
        /// </summary>
        FrozenSnapshot
    }
}
