/*
 * Turns cursor moves, context changes and explicit commands into playback requests against the
 * business data area. Each request sets the shared playback filters to choose which outputs are
 * refreshed (C-scan, A-scan, B-scan, readings, minimum thickness, TFM). It then creates a playback
 * from the data area with those filters and either waits on a replay-all or box command, or
 * replays at one position while passing itself as the no-data reporter. Setup runs in this order:
 * the constructor, Initialize, InitializeDataCursors and InitializeScanIndexPositionAccessor, then
 * SetCurrentGroup before any group-based command. Under FMC shot-cut formation, a play-all caused
 * by an index move or a context change is deferred through a 500 ms timer. Cursor-driven playback
 * can be paused with DisableCursorChangesEvent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Playback;
using Minoza.Model.Extensions;
using Minoza.Model.Inspection;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Position;
using Minoza.Model.Reading;
using Minoza.Model.Tool.Timer;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Playback
{
    internal sealed class PlaybackCommandManager :  IPlaybackCommandManager, IDebugMenuPlaybackCommand, IDisposable, INoDataReporter
    {
        /// <summary>
        /// Interval shared by both timers created in the constructor. Each trigger under FMC
        /// shot-cut formation restarts a timer, and its tick handler stops it before processing.
        /// </summary>
        private const double PlayAllDelayMilliseconds = 500.0;

        private readonly IDataAreaWithPlayback _businessDataArea;
        /// <summary>
        /// Called on every check rather than cached, so NeedToPlayAll and IsBScanPresent always see
        /// the layout that is current at that moment.
        /// </summary>
        private readonly Func<ILayout> _currentLayoutAccessor;
        private readonly IDispatcherTimer _playAllOnIndexCursorMoveTimer;
        private readonly IDispatcherTimer _playAllOnContextChangeTimer;
        private readonly EmptyCyclePublisher _emptyCyclePublisher;
        private readonly ApplicationSequencesHelper _applicationSequencesHelper;

        /// <summary>
        /// Both cursors are null until InitializeDataCursors runs; while either is null,
        /// CanPlaybackAt returns false and every play-at path is skipped.
        /// </summary>
        private INumericProperty<double> _scanDataCursor;
        private INumericProperty<double> _indexDataCursor;
        private IInternalStateMachine _stateMachine;
        private IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private IInternalInspection _inspection;
        /// <summary>
        /// Replaced each time the inspection reports that its playback index position changed; the
        /// PropertyChanged subscription moves with it.
        /// </summary>
        private IObservableValue<long> _observablePlaybackIndexPosition;
        private IPositionPairWithDelta _scanAxisPositionAccessor;
        private IPositionPairWithDelta _indexAxisPositionAccessor;
        /// <summary>
        /// Owns the scan cursor trigger; Dispose disposes it and sets the field to null.
        /// </summary>
        private DisposableComposite _disposables;
        private IInternalGroup _currentGroup;
        private INumericProperty<double> _volumetricIndexCursor;
        /// <summary>
        /// Shared and mutable: every command reconfigures it before creating a playback, and
        /// ProcessPlayAll re-enables all groups once its replay ends.
        /// </summary>
        private readonly IPlaybackFilters _playbackFilters;

        /// <summary>
        /// When false, scan-cursor moves, playback index changes and
        /// PlayAllWithMinimumThicknessReadings all return without playing.
        /// </summary>
        private bool _enableCursorChangesEvent = true;

        public event PlaybackTrackerEventHandler PlayBackTracker;
        public event Action ClearMinimumThicknessRequested;

        /// <summary>
        /// Starts as a predicate returning false, so nothing plays until the owner assigns a real
        /// one. Dispose sets it to null, so paths that invoke it must not run after disposal.
        /// </summary>
        internal Func<bool> CanPlayBack { private get; set; }

        public PlaybackCommandManager(IDataAreaWithPlayback businessDataArea, Func<ILayout> currentLayoutAccessor, EmptyCyclePublisher emptyCyclePublisher, IPlaybackFilters playbackFilters,
            IDispatcherTimerFactory dispatcherTimerFactory, ApplicationSequencesHelper applicationSequencesHelper)
        {
            businessDataArea.ThrowIfNull("businessDataArea");
            currentLayoutAccessor.ThrowIfNull("currentLayoutAccessor");
            emptyCyclePublisher.ThrowIfNull("emptyCyclePublisher");
            dispatcherTimerFactory.ThrowIfNull("dispatcherTimerFactory");
            applicationSequencesHelper.ThrowIfNull("applicationSequencesHelper");

            _businessDataArea = businessDataArea;
            _currentLayoutAccessor = currentLayoutAccessor;
            _emptyCyclePublisher = emptyCyclePublisher;
            _playbackFilters = playbackFilters;
            _applicationSequencesHelper = applicationSequencesHelper;

            _disposables = new DisposableComposite();

            TimeSpan delay = TimeSpan.FromMilliseconds(PlayAllDelayMilliseconds);

            _playAllOnIndexCursorMoveTimer = dispatcherTimerFactory.CreateNew(delay);
            _playAllOnIndexCursorMoveTimer.Tick += OnPlayAllOnIndexCursorMoveTimerElapsed;

            _playAllOnContextChangeTimer = dispatcherTimerFactory.CreateNew(delay);
            _playAllOnContextChangeTimer.Tick += OnPlayAllOnContextChangeTimerElapsed;

            // Default gate: playback stays off until the owner replaces this predicate.
            CanPlayBack = () => false;
        }

        public void Initialize(IInternalStateMachine stateMachine, IBusinessPipelineConfigurator businessPipelineConfigurator, IInternalInspection inspection)
        {
            _stateMachine = stateMachine;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _inspection = inspection;

            // The subscription lets a later replacement of the inspection's position object rewire
            // the handler. The immediate call hooks the current object and pushes its value into
            // the B-scan pipeline configuration, which needs the configurator assigned just above.
            _inspection.PlaybackIndexPositionPropertyChanged += UpdatePlaybackIndexPositionReference;
            UpdatePlaybackIndexPositionReference();
        }

        private void OnPlaybackIndexPositionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_enableCursorChangesEvent)
            {
                return;
            }

            // With a B-scan present, the data area playable and FMC shot-cut formation, the work
            // is deferred to the timer tick. Otherwise it runs now, and that immediate path still
            // plays all first whenever a B-scan is present.
            if (ShouldPlayAllOnIndexDataCursorMove() && ShouldDelayPlayback())
            {
                _playAllOnIndexCursorMoveTimer.Restart();
                return;
            }

            // Reads the index data cursor's own value, not the observable playback index position
            // that raised the event.
            ProcessPlaybackOnIndexCursorMove(_indexDataCursor.Value);
        }

        private void UpdatePlaybackIndexPositionReference()
        {
            // Detaches from the previous object first, so a replaced position object stops calling
            // back and no handler is attached twice.
            if (_observablePlaybackIndexPosition != null)
            {
                _observablePlaybackIndexPosition.PropertyChanged -= OnPlaybackIndexPositionChanged;
            }

            _observablePlaybackIndexPosition = _inspection.PlaybackIndexPosition;
            if (_observablePlaybackIndexPosition != null)
            {
                _observablePlaybackIndexPosition.PropertyChanged += OnPlaybackIndexPositionChanged;
            }

            SetPlaybackIndexPositionInPipelineConfiguration();
        }

        public void InitializeDataCursors(INumericProperty<double> scanDataCursor, INumericProperty<double> indexDataCursor, INumericProperty<double> volumetricIndexCursor)
        {
            scanDataCursor.ThrowIfNull("scanDataCursor");
            indexDataCursor.ThrowIfNull("indexDataCursor");

            // A second call throws. The volumetric cursor may be null, but in that case
            // CanPlaybackAt stays false.
            if (_scanDataCursor != null || _indexDataCursor != null)
            {
                throw new InvalidOperationException("Cannot initialize data cursors twice");
            }

            _scanDataCursor = scanDataCursor;
            // Only the scan cursor gets a trigger. Index moves arrive through the inspection's
            // playback index position instead.
            PropertyChangeActionTrigger scanDataCursorTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_scanDataCursor, OnScanDataCursorMoved);
            _disposables.Add(scanDataCursorTrigger);

            _indexDataCursor = indexDataCursor;

            _volumetricIndexCursor = volumetricIndexCursor;
        }

        public void SetCurrentGroup(IInternalGroup group)
        {
            // A null group is ignored and the previous group stays current.
            if ( group == null )
            {
                return;
            }

            _currentGroup = group;
        }

        public void PlayAll()
        {
            if (!NeedToPlayAll())
            {
                return;
            }

            // All filters are switched on, and then only the TFM top-side filter is adjusted to
            // the current state.
            _playbackFilters.EnableForAllGroups();

            ConfigureFiltersForTfm();

            InternalPlayAll();
        }

        public void PlayAllCscanForOneGroup(int groupId)
        {
            if (!NeedToPlayAll())
            {
                return;
            }

            _playbackFilters.DisableForAllGroups();
            _playbackFilters.CscanPlaybackFilter.EnableForGroupId(groupId);

            // The minimum-thickness filter is enabled for the current group, not for groupId, so
            // _currentGroup must already be set. A clear is requested before the replay refills
            // the values.
            if ( IsReadingSelectionHasAny(IsMinimumThicknessReadingType))
            {
                _playbackFilters.MinimumThicknessReadingsPlaybackFilter.EnableForGroupId((int)_currentGroup.ID);
                ClearMinimumThickness();
            }

            InternalPlayAll();
        }

        /// <summary>
        /// Unlike PlayAll, this method does not check NeedToPlayAll; only InternalPlayAll's gates
        /// apply.
        /// </summary>
        public void PlayAllWithoutRefreshingCscans()
        {
            _playbackFilters.DisableForAllGroups();
            if (IsReadingSelectionHasAny(IsMinimumThicknessReadingType))
            {
                _playbackFilters.MinimumThicknessReadingsPlaybackFilter.EnableForGroupId((int)_currentGroup.ID);
                ClearMinimumThickness();
            }
            InternalPlayAll();
            // If the replay above ran, ProcessPlayAll has already re-enabled every filter. The
            // A-scan follow-up then plays at the cursor for the current group.
            if (_currentGroup.HasGateSynchronizationEnabled)
            {
                _playbackFilters.AScanPlaybackFilter.EnableForGroupId((int)_currentGroup.ID);
                PlayAtCurrentDataCursor();
            }
        }

        public void PlayAtCurrentDataCursor()
        {
            // Requires a playable data area, all three cursors set and CanPlayBack returning true.
            if (!ShouldPlayAt())
            {
                return;
            }

            double scanBusinessPosition = GetScanBusinessPosition();
            double indexBusinessPosition = GetIndexBusinessPosition();
            ProcessPlayAt(scanBusinessPosition, indexBusinessPosition);
        }

        public void PlayAtIfGateSynchronized()
        {
            if (_currentGroup.HasGateSynchronizationEnabled)
            {
                PlayAtCurrentDataCursor();
            }
        }

        public void PlayOnContextChange()
        {
            // Mirrors the index-move flow: defer when a play-all is due and the formation is FMC
            // shot-cut, otherwise process at once.
            if (ShouldPlayAllOnContextChange())
            {
                if (ShouldDelayPlayback())
                {
                    _playAllOnContextChangeTimer.Restart();
                    return;
                }

                ProcessPlayOnContextChange();
                return;
            }

            ProcessPlayOnContextChange();
        }

        public void PlayAllWithSoftProcessing(bool forceAscanPlayback, ushort? gateId = null)
        {
            if (_currentGroup == null)
            {
                return;
            }

            _playbackFilters.DisableForAllGroups();
            _playbackFilters.CscanPlaybackFilter.EnableForGroupId((int)_currentGroup.ID);

            // Without a gate id the gate counts as part of the thickness source. For example, a
            // gateId missing from the group's thickness source leaves the minimum-thickness filter
            // disabled even when Tmin readings are selected.
            bool isCurrentGateInThicknessSource = true;
            if (gateId != null)
            {
                isCurrentGateInThicknessSource = _currentGroup.ThicknessSource.Value.IsGateInThicknessSource(gateId.Value);
            }

            if (IsReadingSelectionHasAny(IsMinimumThicknessReadingType) && isCurrentGateInThicknessSource)
            {
                _playbackFilters.MinimumThicknessReadingsPlaybackFilter.EnableForGroupId((int)_currentGroup.ID);
                ClearMinimumThickness();
            }

            InternalPlayAll();

            // After the C-scan replay, readings (and the A-scan when forced or gate-synchronized)
            // are replayed at the current cursor.
            PlayAtWithSoftProcessing(forceAscanPlayback);
        }

        public void PlayAllWithMinimumThicknessReadings()
        {
            if(_currentGroup == null)
            {
                return;
            }

            // Skipped while cursor events are disabled, like the cursor-driven paths.
            if (!_enableCursorChangesEvent)
            {
                return;
            }

            if ( !IsReadingSelectionHasAny(IsMinimumThicknessReadingType))
            {
                return;
            }

            _playbackFilters.DisableForAllGroups();
            _playbackFilters.MinimumThicknessReadingsPlaybackFilter.EnableForGroupId((int)_currentGroup.ID);

            ClearMinimumThickness();

            // Any plain Tmin reading replays the whole layout. Only Tminz readings restrict the
            // replay to the box between the reference and measure cursors.
            if ( IsReadingSelectionHasAny(IsTminReadingType))
            {
                InternalPlayAll();
            }
            else
            {
                // Tmin^z is played back only for the current group, not for all the layout
                InternalPlayBoxForCurrentGroup();
            }

            // Restores the default afterwards: every filter on except minimum thickness.
            _playbackFilters.EnableForAllGroups();
            _playbackFilters.MinimumThicknessReadingsPlaybackFilter.DisableForAllGroups();
        }

        public void MoveDataCursorToCurrentGroupPosition()
        {
            _scanDataCursor.Value = _currentGroup.ScanDataCursor.Position.Value;
            // The index cursor is written only when it is writable; the scan cursor is always
            // written.
            if(!_indexDataCursor.IsReadOnly)
            {
                _indexDataCursor.Value = _currentGroup.IndexDataCursor.Position.Value;
            }
        }

        public void PlayLastCycle()
        {
            if (!ShouldPlayAt())
            {
                return;
            }

            _playbackFilters.MinimumThicknessReadingsPlaybackFilter.DisableForAllGroups();

            using (IDataPlayback dataPlayback = _businessDataArea.CreatePlayback(_playbackFilters))
            {
                // Converts the last cycle's business offset from Inch_2001 into the cursor unit,
                // then adds the probe's scan offset. For example, a last-cycle offset of 2.0 and a
                // scan offset of 0.5 in the same unit give 2.5. The assignment can then start a
                // play-at through the trigger registered in InitializeDataCursors.
                double scanOffsetOfLastCycle = UnitUtils.Convert(dataPlayback.GetScanOffsetOfLastCycle(), UnitType.Inch_2001, _scanDataCursor.Unit);
                double currentScanOffset = _currentGroup.SourceProbeAssembly.Value.MechanicalSettings.ScanOffset.Value;
                _scanDataCursor.Value = scanOffsetOfLastCycle + currentScanOffset;
            }
        }

        /// <summary>
        /// Still subject to the buffer-scan check in PlayAll.
        /// </summary>
        public void ForcePlayAll()
        {
            PlayAll();
        }

        public void ForcePlayAt()
        {
            PlayAtCurrentDataCursor();
        }

        public void PlayCurrentGroupBetweenCursors()
        {
            InternalPlayBoxForCurrentGroup();
        }

        public void Dispose()
        {
            // Guards cover disposal before Initialize or before any position object was attached.
            if (_inspection != null)
            {
                _inspection.PlaybackIndexPositionPropertyChanged -= UpdatePlaybackIndexPositionReference;
            }

            if (_observablePlaybackIndexPosition != null)
            {
                _observablePlaybackIndexPosition.PropertyChanged -= OnPlaybackIndexPositionChanged;
            }

            _disposables?.Dispose();
            _disposables = null;

            CanPlayBack = null;

            // Stopping the timers prevents a pending deferred playback from running after
            // disposal.
            _playAllOnContextChangeTimer.Stop();
            _playAllOnIndexCursorMoveTimer.Stop();
        }

        public void DisableCursorChangesEvent()
        {
            _enableCursorChangesEvent = false;
        }

        public void EnableCursorChangesEvent()
        {
            _enableCursorChangesEvent = true;
        }

        public void ReportNoData(uint groupId)
        {
            _emptyCyclePublisher.Publish(groupId);
        }

        /// <summary>
        /// These accessors supply the reference and measure positions that define the box replayed
        /// for the current group.
        /// </summary>
        internal void InitializeScanIndexPositionAccessor(Position.IPositionPairWithDelta scanAxisPositionAccessor, Position.IPositionPairWithDelta indexAxisPositionAccessor)
        {
            scanAxisPositionAccessor.ThrowIfNull("scanAxisPositionAccessor");
            indexAxisPositionAccessor.ThrowIfNull("indexAxisPositionAccessor");

            if (_scanAxisPositionAccessor != null || _indexAxisPositionAccessor != null)
            {
                throw new InvalidOperationException("Cannot initialize scan and index positions twice");
            }

            _scanAxisPositionAccessor = scanAxisPositionAccessor;
            _indexAxisPositionAccessor = indexAxisPositionAccessor;
        }

        internal void ClearMinimumThickness()
        {
            ClearMinimumThicknessRequested?.Invoke();
        }

        /// <summary>
        /// Both the data area and the owner's predicate must allow playback.
        /// </summary>
        private void InternalPlayAll()
        {
            if (!CanPlaybackAll())
            {
                return;
            }

            if (!CanPlayBack())
            {
                return;
            }

            ProcessPlayAll();
        }

        private void InternalPlayBoxForCurrentGroup()
        {
            if ( !CanPlaybackAll() )
            {
                return;
            }

            if ( ! CanPlayBack() )
            {
                return;
            }

            // Each position is converted to Inch_2001 from its own unit, so the two cursors may
            // use different units.
            double refScan = ConvertModelToBusinessPosition(_scanAxisPositionAccessor.Reference.Value, _scanAxisPositionAccessor.Reference.Unit);
            double measureScan = ConvertModelToBusinessPosition(_scanAxisPositionAccessor.Measure.Value, _scanAxisPositionAccessor.Measure.Unit);
            double refIndex = ConvertModelToBusinessPosition(_indexAxisPositionAccessor.Reference.Value, _indexAxisPositionAccessor.Reference.Unit);
            double measureIndex = ConvertModelToBusinessPosition(_indexAxisPositionAccessor.Measure.Value, _indexAxisPositionAccessor.Measure.Unit);
            
            // Normalises the box so that start is never greater than end. For example, a reference
            // of 5 and a measure of 2 give the range 2 to 5.
            double scanStart = Math.Min(refScan, measureScan);
            double scanEnd = Math.Max(refScan, measureScan);
            double indexStart = Math.Min(refIndex, measureIndex);
            double indexEnd = Math.Max(refIndex, measureIndex);

            ProcessPlayBoxForCurrentGroup(scanStart, scanEnd, indexStart, indexEnd);
        }

        private void ConfigureFiltersForTfm()
        {
            // The first play-all in Measure state after a file load enables the TFM top-side
            // filter once and clears the flag; later play-alls keep that filter disabled.
            if (_stateMachine.CurrentState == State.Measure && _applicationSequencesHelper.FileWasLoadedButNotPlayedBackYet)
            {
                _applicationSequencesHelper.FileWasLoadedButNotPlayedBackYet = false;
                _playbackFilters.TFMTopSidePlaybackFilter.EnableForAllGroups();
                return;
            }

            _playbackFilters.TFMTopSidePlaybackFilter.DisableForAllGroups();
        }

        private bool IsReadingSelectionHasAny(Func<ReadingType, bool> readingTypePredicate)
        {
            // Returns true as soon as any choice property in any available reading list holds a
            // matching type. An empty set of lists gives false.
            foreach ( IObservableReadOnlyList<IChoiceProperty<ReadingType>> readingTypeList in _currentGroup.Readings.ReadingSelection.AvailableValues)
            {
                if ( readingTypeList.Any( currentReadingType => readingTypePredicate(currentReadingType.Value)) )
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsMinimumThicknessReadingType(ReadingType readingType)
        {
            return IsTminReadingType(readingType) || IsTminZReadingType(readingType);
        }

        private static bool IsTminReadingType(ReadingType readingType)
        {
            return readingType == ReadingType.Tmin ||
                readingType == ReadingType.Tmin_Sample_A ||
                readingType == ReadingType.Tmin_Sample_B ||
                readingType == ReadingType.Tmin_Sample_C;
        }

        private static bool IsTminZReadingType(ReadingType readingType)
        {
            return readingType == ReadingType.Tminz ||
                readingType == ReadingType.Tminz_Sample_A ||
                readingType == ReadingType.Tminz_Sample_B ||
                readingType == ReadingType.Tminz_Sample_C;
        }

        private bool CanPlaybackAll()
        {
            return _businessDataArea.CanPlayback.Value;
        }

        private bool CanPlaybackAt()
        {
            // Adds a requirement to the play-all check: all three cursors must be set.
            bool underlyingCanPlaybackAt = _businessDataArea.CanPlayback.Value;
            bool hasPlaybackCursors = _scanDataCursor != null && _indexDataCursor != null && _volumetricIndexCursor != null;

            return underlyingCanPlaybackAt && hasPlaybackCursors;
        }

        private bool NeedToPlayAll()
        {
            ILayout layout = _currentLayoutAccessor();

            // A null layout counts as having no buffer scans.
            return layout?.ContainsBufferScans() ?? false;
        }

        private bool IsBScanPresent()
        {
            ILayout layout = _currentLayoutAccessor();

            return layout?.GetScansOfType<IBScan>().Any() ?? false;
        }

        private void PlayAtWithSoftProcessing(bool forceAscanPlayback)
        {
            // Narrows the filters to readings, plus the A-scan when needed, and re-enables
            // everything once the play-at returns.
            _playbackFilters.DisableForAllGroups();
            _playbackFilters.ReadingsPlaybackFilter.EnableForGroupId((int)_currentGroup.ID);

            if (forceAscanPlayback || _currentGroup.HasGateSynchronizationEnabled)
            {
                _playbackFilters.AScanPlaybackFilter.EnableForGroupId((int)_currentGroup.ID);
            }

            PlayAtCurrentDataCursor();

            _playbackFilters.EnableForAllGroups();
        }

        private void OnScanDataCursorMoved(double newPosition)
        {
            if (!_enableCursorChangesEvent)
            {
                return;
            }

            if (!CanPlayBack())
            {
                return;
            }

            if (!ShouldPlayAt())
            {
                return;
            }
            
            // Uses the new value passed by the trigger instead of reading the cursor again.
            double scanBusinessPosition = ConvertModelToBusinessPosition(newPosition, _scanDataCursor.Unit);
            double indexBusinessPosition = GetIndexBusinessPosition();
            ProcessPlayAt(scanBusinessPosition, indexBusinessPosition);
        }

        private void OnPlayAllOnIndexCursorMoveTimerElapsed(object sender, EventArgs e)
        {
            // Stopped first so the deferred work runs once per restart.
            _playAllOnIndexCursorMoveTimer.Stop();
            ProcessPlaybackOnIndexCursorMove(_indexDataCursor.Value);
        }

        private void ProcessPlaybackOnIndexCursorMove(double indexCursorPosition)
        {
            if (ShouldPlayAllOnIndexDataCursorMove())
            {
                // ProcessPlayAll re-enables all filters. The play-at that follows then runs with
                // B-scans excluded, and they are switched back on afterwards.
                ProcessPlayAll();
            }

            if (ShouldPlayAt())
            {
                _playbackFilters.BscanPlaybackFilter.DisableForAllGroups();
                double scanBusinessPosition = GetScanBusinessPosition();
                double indexBusinessPosition = ConvertModelToBusinessPosition(indexCursorPosition, _indexDataCursor.Unit);
                ProcessPlayAt(scanBusinessPosition, indexBusinessPosition);
                _playbackFilters.BscanPlaybackFilter.EnableForAllGroups();
            }
        }

        private void OnPlayAllOnContextChangeTimerElapsed(object sender, EventArgs e)
        {
            _playAllOnContextChangeTimer.Stop();
            ProcessPlayOnContextChange();
        }

        private void ProcessPlayOnContextChange()
        {
            if (ShouldPlayAllOnContextChange())
            {
                ProcessPlayAll();
            }

            if (ShouldPlayAt())
            {
                _playbackFilters.BscanPlaybackFilter.DisableForAllGroups();
                double scanBusinessPosition = GetScanBusinessPosition();
                double indexBusinessPosition = GetIndexBusinessPosition();
                ProcessPlayAt(scanBusinessPosition, indexBusinessPosition);
                _playbackFilters.BscanPlaybackFilter.EnableForAllGroups();
            }
        }

        private void ProcessPlayAll()
        {
            // The index position is pushed into every B-scan pipeline configuration before the
            // replay.
            SetPlaybackIndexPositionInPipelineConfiguration();

            using (IDataPlayback dataPlayback = _businessDataArea.CreatePlayback(_playbackFilters))
            {
                NotifyPlaybackTracker(PlaybackType.PlayAll);
                WaitForCommand(dataPlayback.ReplayAll());
            }

            // Resets filters set by the caller, so callers that need a narrower set must configure
            // it again before the next playback.
            _playbackFilters.EnableForAllGroups();
        }

        private void SetPlaybackIndexPositionInPipelineConfiguration()
        {
            // long.MinValue is used when no observable playback index position is attached.
            long playbackIndexPosition = _observablePlaybackIndexPosition?.Value ?? long.MinValue;

            foreach (PipelineConfigurationKey key in _businessPipelineConfigurator.BScanDatas.Keys)
            {
                _businessPipelineConfigurator.BScanDatas[key].SetIndexPosition(playbackIndexPosition);
            }
        }

        private void ProcessPlayBoxForCurrentGroup(double scanStart, double scanEnd, double indexStart, double indexEnd)
        {
            using (IDataPlayback dataPlayback = _businessDataArea.CreatePlayback(_playbackFilters))
            {
                NotifyPlaybackTracker(PlaybackType.PlayAll);

                WaitForCommand(dataPlayback.ReplayBoxForCurrentGroup(scanStart, scanEnd, indexStart, indexEnd, _currentGroup.ID));
            }
        }

        private void ProcessPlayAt(double scan, double index)
        {
            // Play-at never refreshes minimum thickness and switches the filters to TFM snapshot
            // views only before creating the playback.
            _playbackFilters.MinimumThicknessReadingsPlaybackFilter.DisableForAllGroups();

            _playbackFilters.EnableTfmSnapshotViewsOnly();

            using (IDataPlayback dataPlayback = _businessDataArea.CreatePlayback(_playbackFilters))
            {
                NotifyPlaybackTracker(PlaybackType.PlayAt);

                ProcessPlayAt(dataPlayback, scan, index);
            }
        }

        private void ProcessPlayAt(IDataPlayback dataPlayback, double scan, double index)
        {
            // Passes this object as the no-data reporter; ReportNoData forwards the group id to
            // the empty cycle publisher.
            dataPlayback.ReplayAtPosition(scan, index, this);
        }

        private void NotifyPlaybackTracker(PlaybackType type)
        {
            PlayBackTracker?.Invoke(new PlaybackTrackerEventArgs { PlaybackType = type });
        }

        private static void WaitForCommand(IPlaybackCommand playbackCommand)
        {
            // A null command means there is nothing to wait for. Otherwise the call blocks until
            // the command finishes and then disposes it.
            if (playbackCommand == null)
            {
                return;
            }

            using (playbackCommand)
            {
                playbackCommand.Wait();
            }
        }

        private double GetScanBusinessPosition()
        {
            return ConvertModelToBusinessPosition(_scanDataCursor.Value, _scanDataCursor.Unit);
        }

        private double GetIndexBusinessPosition()
        {
            return ConvertModelToBusinessPosition(_indexDataCursor.Value, _indexDataCursor.Unit);
        }

        private bool ShouldPlayAllOnIndexDataCursorMove()
        {
            if (!CanPlaybackAll())
            {
                return false;
            }

            if (!CanPlayBack())
            {
                return false;
            }
            
            return IsBScanPresent();
        }

        private bool ShouldPlayAllOnContextChange()
        {
            if (!CanPlaybackAll())
            {
                return false;
            }

            if (!CanPlayBack())
            {
                return false;
            }

            return IsBScanPresent();
        }

        private bool ShouldPlayAt()
        {
            if (!CanPlaybackAt())
            {
                return false;
            }

            if (!CanPlayBack())
            {
                return false;
            }

            return true;
        }

        private bool ShouldDelayPlayback()
        {
            // Needs _currentGroup set, since its formation type is read directly.
            return _currentGroup.FormationSettings.Type.Value == FormationType.FMCShotCut;
        }

        private static double ConvertModelToBusinessPosition(double modelValue, UnitType sourceUnit)
        {
            // Business positions are always expressed in Inch_2001, whatever unit the model cursor
            // uses.
            return UnitUtils.Convert(modelValue, sourceUnit, UnitType.Inch_2001);
        }
    }
}
