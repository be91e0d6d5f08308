/*
 * Rebuilds a group's active readings and pushes the matching reading descriptors into the business
 * pipeline. ConfigureCurrentReadings does nothing when no acquisition is selected. Otherwise it
 * raises a LockableEventHandler built on the shared notification lock, and that handler,
 * FinalizeReadingConfiguration, runs ConfigureReadings and then raises the
 * reading-selection-changed notification. ConfigureReadings snapshots the active readings,
 * rebuilds them per acquisition, gathers descriptors, adjusts the A-scan part of the pipeline and
 * applies the descriptors. It then turns the zone-cursor updaters on or off and starts playback
 * for reading types that have just appeared. Dispose releases the two updaters and both event
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Utilities;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Playback;
using Minoza.Model.Reading.Accessor;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using UltrasoundFoundation;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// The group, the per-acquisition active reading lists, the pipeline configurator and the
    /// playback command manager used below all come from ReadingsConfiguratorBase.
    /// </summary>
    internal class ReadingsConfigurator : ReadingsConfiguratorBase, IReadingsConfigurator
    {
        #region Private

        /// <summary>
        /// The configuration work behind ConfigureCurrentReadings goes through this handler, which
        /// is created with ValueBuilderPool's notification lock, rather than being called directly.
        /// </summary>
        private readonly LockableEventHandler _lockableFinalizeReadingConfiguration;

        /// <summary>
        /// FMC groups never get the gate-based amplitude-percent descriptor that ConfigureReadings
        /// can add.
        /// </summary>
        private bool IsFmc => Group.GroupTechnology.Value == UltrasoundTechnology.Technology.Fmc;

        /// <summary>
        /// True when no acquisition is selected; ConfigureCurrentReadings and UpdateActiveReadings
        /// both stop early in that case.
        /// </summary>
        private bool IsEmpty => Group.Readings.ReadingSelection.Value.Count == 0;

        #endregion Private

        #region Public

        /// <summary>
        /// UpdateZoneCursorsIfNeeded turns its cursor tracking on only while a TfmCursorPosition
        /// reading is active.
        /// </summary>
        internal TfmZoneCursorUpdater TfmZoneCursorUpdater { get; }
        /// <summary>
        /// UpdateZoneCursorsIfNeeded turns its cursor tracking on only while a
        /// minimum-thickness-in-zone reading is active.
        /// </summary>
        internal ScanIndexZoneUpdater ScanIndexZoneUpdater { get; }

        #endregion Public

        #region Constructors

        /// <summary>
        /// The base receives 0 when the selection's current value equals the first available value,
        /// and 1 otherwise. group is dereferenced in that base argument, so it must not be null;
        /// playbackCommandManager is only null-checked after the base constructor has run.
        /// </summary>
        internal ReadingsConfigurator(IReadingAccessorFactory readingAccessorFactory,
                                      IReadingSource readingSource,
                                      IBusinessPipelineConfigurator businessPipelineConfigurator,
                                      IReadingDescriptorFactory readingDescriptorFactory,
                                      IInternalGroup group,
                                      IInternalSpecimen specimen,
                                      IPlaybackCommandManager playbackCommandManager)
            : base(readingAccessorFactory,
                   readingSource,
                   businessPipelineConfigurator,
                   readingDescriptorFactory,
                   specimen,
                   group,
                   group.Readings.ReadingSelection.Value == group.Readings.ReadingSelection.AvailableValues.First() ? 0 : 1,
                   true,
                   playbackCommandManager)
        {
            playbackCommandManager.ThrowIfNull("playbackCommandManager");

            _lockableFinalizeReadingConfiguration = new LockableEventHandler(this, ValueBuilderPool.Instance.NotificationLock);
            // Subscribed once here and removed in Dispose.
            _lockableFinalizeReadingConfiguration.LockableEvent += FinalizeReadingConfiguration;

            TfmZoneCursorUpdater = new TfmZoneCursorUpdater(playbackCommandManager, businessPipelineConfigurator);
            ScanIndexZoneUpdater = new ScanIndexZoneUpdater(playbackCommandManager, businessPipelineConfigurator);

            // Makes ConfigureCurrentReadings available to the base through
            // ConfigureCurrentReadingsAction.
            ConfigureCurrentReadingsAction = ConfigureCurrentReadings;
        }

        /// <summary>
        /// ConfigureReadings calls this on every run, so removing the handler before adding it
        /// keeps exactly one subscription to the current C-scan configurator's
        /// ClearMinimumThickness. It is only reached after ConfigureReadings has checked that the
        /// configurator is not null.
        /// </summary>
        void RegisterClearMinimumThicknessRequestedDelegate()
        {
            ISingleContextCScanDataConfigurator singleContextCscanConfigurator = GetSingleContextCScanDataConfigurator();
            PlaybackCommandManager.ClearMinimumThicknessRequested -= singleContextCscanConfigurator.ClearMinimumThickness;
            PlaybackCommandManager.ClearMinimumThicknessRequested += singleContextCscanConfigurator.ClearMinimumThickness;
        }
        #endregion Constructors

        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                TfmZoneCursorUpdater.Dispose();
                ScanIndexZoneUpdater.Dispose();
                _lockableFinalizeReadingConfiguration.LockableEvent -= FinalizeReadingConfiguration;
                // The C-scan configurator can be null, as ConfigureReadings also allows, so the
                // handler is removed only when a configurator exists.
                ISingleContextCScanDataConfigurator singleContextCscanConfigurator = GetSingleContextCScanDataConfigurator();
                if (singleContextCscanConfigurator != null)
                    PlaybackCommandManager.ClearMinimumThicknessRequested -= singleContextCscanConfigurator.ClearMinimumThickness;
            }

            base.Dispose(disposing);
        }

        #endregion Overrides

        #region Public Methods
        /// <summary>
        /// This is the public entry point. It raises the lockable event rather than calling
        /// ConfigureReadings directly.
        /// </summary>
        public void ConfigureCurrentReadings()
        {
            if(IsEmpty)
            {
                // If there is no acquisition selected, nothing to do
                return;
            }

            // Finalize the readings configuration
            _lockableFinalizeReadingConfiguration.RaiseEvent();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        ///     Configures the current readings
        ///     Activates the previously active readings
        /// </summary>
        private void ConfigureReadings()
        {
            // Without a single-context C-scan configurator nothing is rebuilt or applied.
            // FinalizeReadingConfiguration still raises the selection-changed notification
            // afterwards.
            ISingleContextCScanDataConfigurator configurator = GetSingleContextCScanDataConfigurator();
            if (configurator == null)
            {
                return;
            }

            // Save the previous readings
            HashSet<ActiveReading> previousActiveReadings = GetAllActiveReadings();

            // Activate previous readings that are still active
            UpdateActiveReadings();

            // Save the current readings and compare with the previous readings
            HashSet<ActiveReading> newActiveReadings = GetAllActiveReadings();

            // Get the reading descriptors
            List<ReadingDescriptor> readingDescriptors = new List<ReadingDescriptor>();
            readingDescriptors.AddRange(GetReadingDescriptors());

            // This applies only to non-FMC groups whose current C-scan gate selector offers at
            // least one gate. If the gate with ID 1 exists and is enabled, an AmplitudePercent
            // descriptor is ensured in the list sent to the pipeline.
            if (!IsFmc && Group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues is { } availableGates && availableGates.Count > 0)
            {
                IGate gate1 = availableGates.FirstOrDefault(g => g.ID == 1);
                if (gate1 is not null && gate1.IsEnabled.Value)
                {
                    AddAPercentIfNotPresent(readingDescriptors);
                }
            }

            // This calls GetReadingDescriptors again, so the A-scan check sees only the selected
            // readings and never the amplitude-percent descriptor added above.
            bool hasAScanReadingStretch = GetReadingDescriptors().ToList().Any(d => d.Type is ReadingType.AScanCoordinate or ReadingType.AScanSelection);
            if (hasAScanReadingStretch)
            {
                // According to Stretch validator AScan is only possible for one cscan context.
                // This means that when Stretch is active we can restrain the ascan source to only one CSan.
                // We can't rely on the CSAN that is active when we move to stretch readings because CScan position is fixed in time and no CSAN process are running.
                if (!_businessPipelineConfigurator.HasSingleAScanReadingConfigured(Group.ID))
                {
                    // Modify the readonly flag for the cscan/ascan pipeline as we will override/remove the configuration
                    _businessPipelineConfigurator.ClearReadOnlyFlags();
                }

                // Points the single-context A-scan configurator at the context of the C-scan
                // configurator's business source.
                GetSingleContextAScanDataConfigurator().SetContextSource(configurator.BusinessConfiguration.Source.Context.ContextId);
            }
            else if (_businessPipelineConfigurator.HasSingleAScanReadingConfigured(Group.ID))
            {
                if (_businessPipelineConfigurator.IsConfigurationApplied)
                {
                    // We freeze when we enter readings, this means pipeline is configured. 
                    // We need to remove the configuration so all readings can play (including futurs 3D AScans).
                    _businessPipelineConfigurator.ClearReadOnlyFlags();
                    _businessPipelineConfigurator.RemoveReadingAscanConfigurator(Group.ID);
                    _businessPipelineConfigurator.ApplyConfiguration();
                }
            }

            // Apply the new readings to the pipeline
            configurator.SetReadingDescriptors(readingDescriptors, true);
            Group.UpdateAscanDataSource();

            // Configuration is re-applied only if it was already applied; otherwise the
            // descriptors set above wait for a later apply.
            if (_businessPipelineConfigurator.IsConfigurationApplied)
            {
                _businessPipelineConfigurator.ApplyConfiguration();
            }

            // Uses the rebuilt set, so each updater follows the readings now active in any
            // acquisition list.
            UpdateZoneCursorsIfNeeded(newActiveReadings);
            RegisterClearMinimumThicknessRequestedDelegate();

            // Playback is decided from the difference between the snapshots taken before and after
            // UpdateActiveReadings.
            ExecutePlaybackForNewReadingsIfNeeded(previousActiveReadings, newActiveReadings);
        }

        /// <summary>
        /// Keeps at most one AmplitudePercent descriptor: if a selected reading already has that
        /// type, the list is left as it is.
        /// </summary>
        private void AddAPercentIfNotPresent(List<ReadingDescriptor> descriptors)
        {
            if (descriptors.All(d => d.Type != ReadingType.AmplitudePercent))
            {
                AddGateAPercentReading(descriptors);
            }
        }

        private static void AddGateAPercentReading(List<ReadingDescriptor> descriptors)
        {
            // The added descriptor reads the gate's amplitude event at its absolute peak, with
            // apparent-position correction and no gate synchronization.
            descriptors.Add(new ReadingDescriptor(ReadingType.AmplitudePercent, GateEventType.Amplitude, GatePeakType.AbsPeak, UltrasoundPositionCorrectionType.ApparentPosition, GateSynchronizationType.None));
        }
        private void UpdateZoneCursorsIfNeeded(IEnumerable<ActiveReading> newReadings)
        {
            TfmZoneCursorUpdater.SetUpdateZoneOnCursorChanges(newReadings.Any(reading => reading.Type == ReadingType.TfmCursorPosition));
            ScanIndexZoneUpdater.SetUpdateZoneOnCursorChanges(newReadings.Any(reading => IsReadingTypeMinimumThicknessInZone(reading.Type)));
        }

        /// <summary>
        /// previousReadings is a HashSet built with ActiveReadingComparer, so Contains matches by
        /// Type. For example, previous {A, B} and new {B, C} give a difference of {C}, so only
        /// reading types that were not active before can start playback.
        /// </summary>
        private void ExecutePlaybackForNewReadingsIfNeeded(IEnumerable<ActiveReading> previousReadings, IEnumerable<ActiveReading> newReadings)
        {
            IEnumerable<ActiveReading> diffReadings = newReadings.Where(reading => !previousReadings.Contains(reading));
            ExecutePlaybackIfNeeded(diffReadings);
        }

        /// <summary>
        /// The two checks are independent. A set that holds both playback types triggers both
        /// commands in this order, and an empty set triggers neither.
        /// </summary>
        private void ExecutePlaybackIfNeeded(IEnumerable<ActiveReading> activeReadings)
        {
            if (activeReadings.Any(reading => reading.PlaybackType == PlaybackType.AllFramesWithCursor))
            {
                PlaybackCommandManager.PlayAllWithMinimumThicknessReadings();
            }

            if (activeReadings.Any(reading => reading.PlaybackType == PlaybackType.CurrentFrame))
            {
                PlaybackCommandManager.PlayAtCurrentDataCursor();
            }
        }

        /// <summary>
        /// Runs when _lockableFinalizeReadingConfiguration is raised. The notification is raised
        /// after ConfigureReadings even if ConfigureReadings returned early.
        /// </summary>
        private void FinalizeReadingConfiguration(object o, EventArgs eventArgs)
        {
            // Activate readings
            ConfigureReadings();

            // Finally, fire FSM event
            RaiseCurrentReadingSelectionChanged("FinalizeReadingConfiguration");
        }

        /// <summary>
        /// Merges every acquisition list into one set keyed by reading Type, so a type that is
        /// active in several acquisitions counts once.
        /// </summary>
        private HashSet<ActiveReading> GetAllActiveReadings()
        {
            HashSet<ActiveReading> activeReadings = new HashSet<ActiveReading>(new ActiveReadingComparer());

            foreach (ObservableList<ActiveReading> readingList in ActiveReadingList)
            {
                activeReadings.AddRange(readingList);
            }

            return activeReadings;
        }

        /// <summary>
        /// Disposes the current active readings and rebuilds one list for each available
        /// acquisition. It then points CurrentActiveReadings at the list chosen by
        /// CurrentReadingListIndex. ActiveReadingList needs an entry for each available
        /// acquisition.
        /// </summary>
        private void UpdateActiveReadings()
        {
            // If there is no acquisition selected, nothing to do
            if (IsEmpty)
            {
                return;
            }

            DisposeAllActiveReadings();

            for (int acquisitionIndex = 0; acquisitionIndex < Group.Readings.ReadingSelection.AvailableValues.Count; acquisitionIndex++)
            {
                // Get the new reading list
                IEnumerable<ActiveReading> activeReadings = GetActiveReadingList(acquisitionIndex);
                // Swap the reading list
                ActiveReadingList[acquisitionIndex].Swap(activeReadings);
            }

            CurrentActiveReadings.Swap(ActiveReadingList[CurrentReadingListIndex.Value]);
        }

        /// <summary>
        /// CreateActiveReading is called once for each selectable value of the acquisition at
        /// listIndex, and each call is given the list to fill.
        /// </summary>
        private IEnumerable<ActiveReading> GetActiveReadingList(int listIndex)
        {
            List<ActiveReading> activeReadingsForGroup = new List<ActiveReading>();

            foreach (var availableValue in Group.Readings.ReadingSelection.AvailableValues[listIndex])
            {
                CreateActiveReading(activeReadingsForGroup, availableValue.Value);
            }

            return activeReadingsForGroup;
        }

        private static bool IsReadingTypeMinimumThicknessInZone(ReadingType readingType)
            => readingType == ReadingType.MinAbsThicknessInZone
               || readingType == ReadingType.MinPeakThicknessInZone
               || readingType == ReadingType.MinInterpolatedThicknessInZone;

        #endregion Private Methods
    }

    /// <summary>
    /// Equality and hashing use only Type, so two ActiveReading objects of the same type are the
    /// same element in any set built with this comparer.
    /// </summary>
    internal class ActiveReadingComparer : IEqualityComparer<ActiveReading>
    {
        public bool Equals(ActiveReading activeReading, ActiveReading otherActiveReading) =>
            activeReading.Type == otherActiveReading.Type;

        public int GetHashCode(ActiveReading activeReading) =>
            activeReading.Type.GetHashCode();
    }
}
