// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Playback;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The data area with its playback of the acquired cycles.
    /// </summary>
    public interface IDataAreaWithPlayback : IDataArea
    {
        /// <summary>Raised when the patch was resized to fit the storage capacity.</summary>
        event EventHandler<PatchResizedEventArgs> PatchResizedToFitCapacity;

        /// <summary>Raised when the space left on the disk changes.</summary>
        event Action<HardDiskSpaceStatus> HardDiskSpaceStatusChanged;

        /// <summary>Gets whether the data can be played back.</summary>
        IObservableValue<bool> CanPlayback { get; }

        /// <summary>Creates a playback of the data, through filters.</summary>
        IDataPlayback CreatePlayback(IPlaybackFilters playbackFilters);

        /// <summary>Sets the scan end back to its default.</summary>
        void ResetToDefaultScanEnd();
    }
}
