// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using ITofdCalibrationReporter = Minoza.Model.ITofdCalibrationReporter;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The lateral wave processing of TOFD groups: records what it is asked for, by group, and reports success.
    /// </summary>
    internal sealed class LateralWave : ILateralWave
    {
        /// <summary>
        /// The processings asked for, by group: the last one and the cursors it was given (millimetres).
        /// </summary>
        internal Dictionary<uint, string> Processings { get; } = new Dictionary<uint, string>();

        /// <inheritdoc />
        public void SynchronizeLateralWave(uint groupIdentifier, double scanPositionInMillimeter, double referenceCursorInMillimeter, double measureCursorInMillimeter, ITofdCalibrationReporter reporter)
        {
            Record(groupIdentifier, $"Synchronized at {scanPositionInMillimeter} mm between {referenceCursorInMillimeter} and {measureCursorInMillimeter} mm", reporter);
        }

        /// <inheritdoc />
        public void ResetToOriginalData(uint groupIdentifier, double referenceCursorInMillimeter, double measureCursorInMillimeter, ITofdCalibrationReporter reporter)
        {
            Record(groupIdentifier, "Original", reporter);
        }

        /// <inheritdoc />
        public void RemoveLateralWave(uint groupIdentifier, double scanPositionInMillimeter, double referenceCursorInMillimeter, double measureCursorInMillimeter, ITofdCalibrationReporter reporter)
        {
            Record(groupIdentifier, $"Removed at {scanPositionInMillimeter} mm between {referenceCursorInMillimeter} and {measureCursorInMillimeter} mm", reporter);
        }

        /// <inheritdoc />
        public void ResetToSynchronizedData(uint groupIdentifier, double referenceCursorInMillimeter, double measureCursorInMillimeter, ITofdCalibrationReporter reporter)
        {
            Record(groupIdentifier, "Synchronized", reporter);
        }

        private void Record(uint groupIdentifier, string processing, ITofdCalibrationReporter reporter)
        {
            Processings[groupIdentifier] = processing;
            reporter?.ReportLateralWaveProcessingSuccess();
        }
    }
}
