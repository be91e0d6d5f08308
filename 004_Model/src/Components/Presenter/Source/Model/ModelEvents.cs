/*
 * Exposes model-side events and raises them through internal Notify methods. Subscriptions to the
 * playback tracker are forwarded to the playback command manager, which holds those handlers. The
 * other two events are stored and raised here.
 */
using System.Collections.Generic;
using Minoza.BusinessCore;
using Minoza.Model.Data;
using Minoza.Model.Playback;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Minoza.Model.Validation;
using Minoza.PlatformAccess;

namespace Minoza.Model
{
    /// <summary>
    /// Model part of aggregated presentation and model events
    /// </summary>
    public class ModelEvents : IEvents
    {
        /// <summary>
        /// Tracks the current playback state (BF31252)
        /// </summary>
        public event PlaybackTrackerEventHandler PlayBackTracker
        {
            // The playback command manager keeps these handlers, so subscribing here is the same
            // as subscribing there.
            add
            {
                _playbackCommandManager.PlayBackTracker += value;
            }

            remove
            {
                _playbackCommandManager.PlayBackTracker -= value;
            }
        }

        public event BusinessParameterAdjustedHandler BusinessParameterAdjusted;
        public event InvalidTfmDelaysHandler InvalidTfmDelays;

        private readonly PlaybackCommandManager _playbackCommandManager;

        internal ModelEvents(PlaybackCommandManager playbackCommandManager)
        {
            _playbackCommandManager = playbackCommandManager;
        }

        /// <summary>
        /// Turns each group's ID and error message into an InvalidDelaysGroupInformation and builds
        /// the full list before raising the event. With no subscribers, the list is built and then
        /// dropped.
        /// </summary>
        internal void NotifyInvalidTfmDelays(IEnumerable<GroupInformation> businessGroupInformations)
        {
            List<InvalidDelaysGroupInformation> processedGroupInformations = new List<InvalidDelaysGroupInformation>();
            foreach (var businessGroupInfo in businessGroupInformations)
            {
                processedGroupInformations.Add(new InvalidDelaysGroupInformation(businessGroupInfo.GroupId, businessGroupInfo.ErrorMessage));
            }

            InvalidTfmDelays?.Invoke(processedGroupInformations);
        }

        internal void NotifyBusinessParameterAdjusted(IEnumerable<AdjustmentType> adjustments)
        {
            // Passes the adjustments through unchanged, and nothing happens when no handler is
            // attached.
            BusinessParameterAdjusted?.Invoke(adjustments);
        }
    }
}
