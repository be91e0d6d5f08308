using System;

namespace Minoza.Model.Playback
{
    /// <summary>
    /// Replays the acquired data: all of it, at the data cursor, between the cursors, for a group...
    /// </summary>
    public interface IPlaybackCommandManager
    {
        /// <summary>
        /// Raised when the minimum thickness readings must be cleared before a playback.
        /// </summary>
        event Action ClearMinimumThicknessRequested;

        /// <summary>
        /// Replays all the data for all the groups.
        /// </summary>
        void PlayAll();

        /// <summary>
        /// Replays all the C-scans of a group.
        /// </summary>
        void PlayAllCscanForOneGroup(int groupId);

        /// <summary>
        /// Replays all the data but the C-scans.
        /// </summary>
        void PlayAllWithoutRefreshingCscans();

        /// <summary>
        /// Replays the data at the data cursor.
        /// </summary>
        void PlayAtCurrentDataCursor();

        /// <summary>
        /// Replays the data at the data cursor when a gate is synchronized.
        /// </summary>
        void PlayAtIfGateSynchronized();

        /// <summary>
        /// Replays the data after the current context changed.
        /// </summary>
        void PlayOnContextChange();

        /// <summary>
        /// Replays all the data of the current group with the soft processing (A-scans too if forced), for a gate if given.
        /// </summary>
        void PlayAllWithSoftProcessing(bool forceAscanPlayback = false, ushort? gateId = null);

        /// <summary>
        /// Replays all the data to compute the minimum thickness readings.
        /// </summary>
        void PlayAllWithMinimumThicknessReadings();

        /// <summary>
        /// Moves the data cursor to the position of the current group.
        /// </summary>
        void MoveDataCursorToCurrentGroupPosition();

        /// <summary>
        /// Replays the last cycle acquired.
        /// </summary>
        void PlayLastCycle();

        /// <summary>
        /// Replays all the data, even when nothing changed.
        /// </summary>
        void ForcePlayAll();

        /// <summary>
        /// Replays the data at the data cursor, even when nothing changed.
        /// </summary>
        void ForcePlayAt();

        /// <summary>
        /// Replays the data of the current group between the cursors.
        /// </summary>
        void PlayCurrentGroupBetweenCursors();

        /// <summary>
        /// Stops replaying on cursor changes.
        /// </summary>
        void DisableCursorChangesEvent();

        /// <summary>
        /// Replays again on cursor changes.
        /// </summary>
        void EnableCursorChangesEvent();
    }
}
