/*
 * Defines shared, ready-made C-scan status values, each a fixed combination of flags for one case,
 * from missing data to fully valid; every one leaves IsSaturated false.
 */
namespace Minoza.Model.Layout.Data
{
    using Minoza.BusinessCore.Data;

    internal static class BusinessCoreCScanDataStatusConstants
    {
        public static readonly CScanDataStatus NoData;

        public static readonly CScanDataStatus NoDetection;

        public static readonly CScanDataStatus NoSynchronization;

        public static readonly CScanDataStatus OutOfRange;

        public static readonly CScanDataStatus AllValid;

        /// <summary>
        /// Builds all five values once, before the class is first used; none of the initializers
        /// sets IsCleared, so it keeps its default.
        /// </summary>
        static BusinessCoreCScanDataStatusConstants()
        {
            // Missing sample: apart from IsSynchronized, IsMissed is the only flag set.
            NoData = new CScanDataStatus
            {
                IsMissed = true,
                IsDetected = false,
                IsSaturated = false,
                IsSynchronized = true,
                IsOutOfRange = false
            };

            // Present but undetected: no flag other than IsSynchronized is set.
            NoDetection = new CScanDataStatus
            {
                IsMissed = false,
                IsDetected = false,
                IsSaturated = false,
                IsSynchronized = true,
                IsOutOfRange = false
            };

            // Detected but not synchronized.
            NoSynchronization = new CScanDataStatus
            {
                IsMissed = false,
                IsDetected = true,
                IsSaturated = false,
                IsSynchronized = false,
                IsOutOfRange = false
            };

            // Detected and synchronized, yet flagged out of range.
            OutOfRange = new CScanDataStatus
            {
                IsMissed = false,
                IsDetected = true,
                IsSaturated = false,
                IsSynchronized = true,
                IsOutOfRange = true
            };

            // Detected, synchronized and in range; it differs from OutOfRange only in
            // IsOutOfRange.
            AllValid = new CScanDataStatus
            {
                IsMissed = false,
                IsDetected = true,
                IsSaturated = false,
                IsSynchronized = true,
                IsOutOfRange = false
            };
        }
    }
}
