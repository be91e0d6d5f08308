// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using ITofdCalibrationReporter = Minoza.Model.ITofdCalibrationReporter;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The lateral wave processing of TOFD groups: synchronizing the data on the lateral wave, or removing it.
    /// </summary>
    public interface ILateralWave
    {
        /// <summary>Synchronizes the data of a group on the lateral wave found at a scan position.</summary>
        void SynchronizeLateralWave(uint groupIdentifier, double scanPositionInMillimeter, double referenceCursorInMillimeter, double measureCursorInMillimeter, ITofdCalibrationReporter reporter);

        /// <summary>Restores the data of a group as acquired.</summary>
        void ResetToOriginalData(uint groupIdentifier, double referenceCursorInMillimeter, double measureCursorInMillimeter, ITofdCalibrationReporter reporter);

        /// <summary>Removes the lateral wave found at a scan position from the data of a group.</summary>
        void RemoveLateralWave(uint groupIdentifier, double scanPositionInMillimeter, double referenceCursorInMillimeter, double measureCursorInMillimeter, ITofdCalibrationReporter reporter);

        /// <summary>Restores the data of a group as synchronized.</summary>
        void ResetToSynchronizedData(uint groupIdentifier, double referenceCursorInMillimeter, double measureCursorInMillimeter, ITofdCalibrationReporter reporter);
    }
}
