namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// Updates the synchronization sources available to the gates of a group.
    /// </summary>
    public interface IGateSynchronizerSourceUpdater
    {
        /// <summary>
        /// Gets whether a scan synchronization enabled.
        /// </summary>
        bool IsAScanSynchronizationEnabled { get; }

        /// <summary>
        /// Updates available synchronization source.
        /// </summary>
        void UpdateAvailableSynchronizationSource(GateID changedGateId);
    }
}
