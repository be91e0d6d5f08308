namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// The status of a point of C-scan data.
    /// </summary>
    public interface IDataStatus
    {
        /// <summary>
        /// Gets whether a signal was detected.
        /// </summary>
        bool IsDetected { get; }

        /// <summary>
        /// Gets whether the signal is saturated.
        /// </summary>
        bool IsSaturated { get; }

        /// <summary>
        /// Gets whether the gate was synchronized.
        /// </summary>
        bool IsSynchronized { get; }

        /// <summary>
        /// Gets whether the value is out of range.
        /// </summary>
        bool IsOutOfRange { get; }

        /// <summary>
        /// Gets whether the point was missed by the acquisition.
        /// </summary>
        bool IsMissed { get; }

        /// <summary>
        /// Gets whether the point was cleared.
        /// </summary>
        bool IsCleared { get; }
    }
}
