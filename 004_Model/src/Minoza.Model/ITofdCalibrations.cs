namespace Minoza.Model
{
    /// <summary>
    /// The TOFD calibrations of a group, from the cursors, and the processing of its lateral wave.
    /// </summary>
    public interface ITofdCalibrations
    {
        /// <summary>
        /// Calibrates the wedge delay.
        /// </summary>
        void CalibrateWedgeDelay();

        /// <summary>
        /// Calibrates the wedge delay and the probe center separation.
        /// </summary>
        void CalibrateWedgeDelayAndPcs();

        /// <summary>
        /// Calibrates the wedge delay and calculates the velocity.
        /// </summary>
        void CalibrateWedgeDelayAndCalculateVelocity();

        /// <summary>
        /// Synchronizes the data on the lateral wave.
        /// </summary>
        void SynchronizeLateralWave();

        /// <summary>
        /// Undoes the lateral wave synchronization.
        /// </summary>
        void ResetSynchronizeLateralWave();

        /// <summary>
        /// Removes the lateral wave from the data.
        /// </summary>
        void RemoveLateralWave();

        /// <summary>
        /// Undoes the lateral wave removal.
        /// </summary>
        void ResetRemoveLateralWave();
    }
}
