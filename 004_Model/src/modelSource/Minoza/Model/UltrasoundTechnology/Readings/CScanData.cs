/*
 * Immutable C-scan sample that pairs a float value with a ReadingStatus, converted from ICScanData
 * by folding its status flags into a single status. CreateDefault returns a zero value marked
 * NotUsed.
 */
using Minoza.BusinessCore.Data;
using Minoza.Model.Reading;

namespace Minoza.Model.UltrasoundTechnology
{
    public struct CScanData
    {
        internal CScanData(float value, ReadingStatus status)
        {
            Value = value;
            Status = status;
        }

        public float Value { get; }
        public ReadingStatus Status { get; }
        
        /// <summary>
        /// Only Ok and Saturated count as valid positions; every other status, including NotUsed,
        /// does not.
        /// </summary>
        public bool IsPositionValid => Status == ReadingStatus.Ok || Status == ReadingStatus.Saturated;

        public static CScanData Create(ICScanData data)
        {
            return new CScanData(data.Value, GetStatus(data.Status));
        }

        public static CScanData CreateDefault() => Default;

        private static ReadingStatus GetStatus(CScanDataStatus status)
        {
            // Flags are checked in priority order and the first match wins, so a sample both
            // missed and saturated maps to Missed, and Saturated is reported only when all earlier
            // checks pass.
            if (status.IsMissed)
                return ReadingStatus.Missed;
            else if (!status.IsSynchronized)
                return ReadingStatus.NotSynchronized;
            else if (!status.IsDetected)
                return ReadingStatus.NoReflectionDetected;
            else if (status.IsOutOfRange)
                return ReadingStatus.OutOfRange;
            else if (status.IsSaturated)
                return ReadingStatus.Saturated;
            else
                return ReadingStatus.Ok;
        }

        private static readonly CScanData Default = new CScanData(0, ReadingStatus.NotUsed);
    }
}
