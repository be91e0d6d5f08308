/*
 * Wraps a business C-scan status and exposes its flags read-only; each property reads the wrapped
 * value at call time, so Update changes what an existing wrapper reports.
 */
namespace Minoza.Model.Layout.Data
{
    using Minoza.BusinessCore.Data;

    internal class DataStatus : IDataStatus
    {
        public DataStatus(CScanDataStatus businessDataStatus)
        {
            _businessDataStatus = businessDataStatus;
        }

        public bool IsDetected => _businessDataStatus.IsDetected;

        public bool IsSaturated => _businessDataStatus.IsSaturated;

        public bool IsSynchronized => _businessDataStatus.IsSynchronized;

        public bool IsOutOfRange => _businessDataStatus.IsOutOfRange;

        public bool IsMissed => _businessDataStatus.IsMissed;

        public bool IsCleared => _businessDataStatus.IsCleared;

        /// <summary>
        /// Replaces the wrapped status so the same wrapper can be reused for another sample.
        /// </summary>
        public void Update(CScanDataStatus businessDataStatus)
        {
            _businessDataStatus = businessDataStatus;
        }

        private CScanDataStatus _businessDataStatus;
    }
}
