/*
 * Plays raw cycles from an IRawCycleFile to an IRawCycleDataSourceCallBack, one position at a
 * time. Each entry point checks and raises the _running counter under _lock, then runs DoPlaySync
 * on a pool task, on a dedicated long-running task, or on the caller's thread. DoPlaySync reads
 * each position, pushes valid cycles together with bunch metadata from a CycleBunchCounter,
 * reports progress in tenths, and ends with PlaybackFinished or Error. Its finally block lowers
 * the counter, so only one playback runs at a time. Push, ReadAt and CycleProcessed are virtual
 * hooks that a subclass can override to intercept each step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.DiagnosticFoundation;

namespace Minoza.DataAbstraction.RawCycleFile
{
    internal class FilePlayer : IFilePlayerAsync // sync mode is internal
    {
        private readonly DiagnosticFoundation.ILogger _logger;
        /// <summary>
        /// Counts active playbacks: raised by each entry point once RequireNotRunning passes, and
        /// lowered in DoPlaySync's finally. It stays at 1 while a started task is still queued,
        /// which is what rejects a second caller.
        /// </summary>
        private long _running;    // 0,1, use synchronisation to set it
        private readonly object _lock = new object();
        private readonly IRawCycleFile _dataSource;
        private IRawCycleDataSourceCallBack _dataDestination;
        /// <summary>
        /// Id of the thread executing DoPlaySync, reset to 0 when it exits, so ManagedThreadId
        /// returns 0 outside a playback.
        /// </summary>
        private int _managedThreadId;

        // given the 500Hz of PRIMA, 200 cycle bunch size corresponds to less than .5 second summary bunch
        public const long CycleBunchSizeMin = 200;

        // 4000 cycle bunch size corresponds to 8 second summary bunch
        public const long CycleBunchSizeMax = 4000;

        /// <summary>
        /// "FilePlayer" constructor
        /// </summary>
        /// <param name="dataSource">The input data source</param>
        /// <param name="destination">call back object</param>
        public FilePlayer(IRawCycleFile dataSource, IRawCycleDataSourceCallBack destination)
        {
            _logger = RAWCycleDataFile.DiagnosticSingleton.Instance.Logger;
            RequireNotNull(dataSource);
            RequireNotNull(destination);
            _dataSource = dataSource;
            _dataDestination = destination;
            return;
        }
        /// <summary>
        /// Get Playing Status
        /// </summary>
        public bool Running
        {
            get { return Interlocked.Read(ref _running) > 0; }
        }

        /// <summary>
        /// Play file asynchronously
        /// </summary>
        /// <param name="progress">progress report</param>
        public Task<long> PlayAllAsync(IProgress<float> progress, CancellationToken cancel)
        {
            // Goes through PlayAsync, so the same single-playback check and dedicated long-running
            // thread apply.
            return PlayAsync(_dataSource.GetAllPositions(), progress, cancel);
        }

        /// <summary>
        /// Play file asynchronously
        /// </summary>
        /// <param name="position">The position to read </param>
        /// <param name="progress">progress report</param>
        public Task<long> PlayAtAsync(Position position, IProgress<float> progress, CancellationToken cancel)
        {
            // The check and the increment happen together under the lock, so two concurrent
            // callers cannot both pass RequireNotRunning.
            lock (_lock)
            {
                RequireNotRunning();
                Interlocked.Increment(ref _running);
                // The lock is released once the task is queued, but _running is already 1, so
                // Running is true before DoPlaySync starts.
                return Task.Run(() =>
                {
                    long count = DoPlaySync(new[] { position }, progress, cancel);
                    return count;
                });
            }
        }

        /// <summary>
        /// Play file asynchronously
        /// </summary>
        /// <param name="progress">progress report</param>
        public Task<long> PlayAsync(IReadOnlyCollection<Position> positions, IProgress<float> progress, CancellationToken cancel)
        {
            lock (_lock)
            {
                RequireNotRunning();
                Interlocked.Increment(ref _running);
                // CancellationToken.None keeps the task from being cancelled before it starts. The
                // caller's token is only checked inside the loop, once per position.
                return Task.Factory.StartNew(() =>
                    {
                        long count = DoPlaySync(positions, progress, cancel);
                        return count;
                    },
                    CancellationToken.None,
                    TaskCreationOptions.LongRunning | TaskCreationOptions.DenyChildAttach,
                    TaskScheduler.Default);
            }
        }


        /// <summary>
        /// Play file synchronously
        /// </summary>
        /// <param name="progress">progress report</param>
        internal long PlaySync(IReadOnlyCollection<Position> positions, IProgress<float> progress, CancellationToken cancel = default)
        {
            // The lock is held for the whole playback on the caller's thread. Another caller
            // therefore waits on _lock, then finds _running back at 0 and plays, instead of
            // getting the "already running" exception.
            lock (_lock)
            {
                RequireNotRunning();
                Interlocked.Increment(ref _running);
                return DoPlaySync(positions, progress, cancel);
            }
        }

        internal int ManagedThreadId()
        {
            return _managedThreadId;
        }

        private long DoPlaySync(IReadOnlyCollection<Position> positions, IProgress<float> progress, CancellationToken cancel)
        {
            try
            {
                // Naming a thread that already has a name throws, so naming and raising the
                // priority are best-effort.
                SafeAction(() => { Thread.CurrentThread.Name = nameof(FilePlayer); });
                SafeAction(() => { Thread.CurrentThread.Priority = ThreadPriority.AboveNormal; });
                _managedThreadId = Thread.CurrentThread.ManagedThreadId;
                long cyclesToPlayQty = (long)positions.Count;
                long cyclesDonePlayedQty = 0;
                // With 1000 positions this is 100, so progress is reported at positions 0, 100, …
                // 900 as 0.0 up to 0.9. With fewer than 10 positions it is 1, so every position
                // reports.
                long progressReportBunchSize = Math.Max(1, (cyclesToPlayQty / 10L));
                // Example: 1000 positions gives 100, raised to 200; 20000 gives 2000; 100000 gives
                // 10000, lowered to 4000.
                long ackBunchSize = ComputeBunchIdealSize(cyclesToPlayQty);
                var cycleCounter = new RAWCycleDataFile.InternalImplementation.CycleBunchCounter(cyclesToPlayQty, ackBunchSize);

                var playerMetaData = new PushParameter();
                // Set from the count alone, so PlayAsync with a one-element collection is also
                // flagged as a play-at.
                playerMetaData.IsPlayAt = positions.Count == 1;
                foreach (var nextPosition in positions)
                {
                    playerMetaData.CycleTimestamp = Stopwatch.GetTimestamp();
                    // Throws OperationCanceledException (i don't like it)
                    cancel.ThrowIfCancellationRequested();
                    // Counts every position, whether valid or not. If the last position is not
                    // Valid, ForceBunchCompletion is never called.
                    bool isLastCycle = ((cyclesDonePlayedQty + 1) == cyclesToPlayQty);
                    IRawCycleData rawCycle;
                    var readStatus = ReadAt(nextPosition, out rawCycle);
                    if (readStatus == PositionStatus.OutOfRange)
                    {
                        _logger.LogInformation(CallerContext.Instance(), "{0} is outside patch", nextPosition.ToString());
                    }
                    if (readStatus == PositionStatus.Valid)
                    {

                        if (isLastCycle)
                        {
                            cycleCounter.ForceBunchCompletion();
                        }

                        playerMetaData.PatchPosition = nextPosition;
                        // Metadata is read from the counter before IncrementTotalPlayedCount, so
                        // it describes the cycle being pushed.
                        playerMetaData.CycleBunchId = (ulong)cycleCounter.CycleBunchId;
                        playerMetaData.CycleIndexInBunch = (ulong)cycleCounter.CycleIndexInBunch;
                        playerMetaData.CycleQuantityInBunch = (ulong)cycleCounter.CycleQuantityInBunch;
                        Push(playerMetaData, rawCycle);

                        cycleCounter.IncrementTotalPlayedCount();
                    }
                    else if (readStatus == PositionStatus.Undefined)
                    {
                        _logger.LogInformation(CallerContext.Instance(), "{0} not found in file", nextPosition.ToString());
                    }
                    // report progress (every 10%)
                    {
                        long progressReportCompletedQty;
                        long progressReportRemainderQty;
                        // The quotient is the number of completed tenths; a zero remainder marks a
                        // tenth boundary.
                        progressReportCompletedQty = Math.DivRem(cyclesDonePlayedQty, progressReportBunchSize, out progressReportRemainderQty);  //no op is remainder ==0
                        // index ends in zero,
                        if (progressReportRemainderQty == 0)
                        {
                            progress?.Report(progressReportCompletedQty * 0.1f);
                        }
                    }
                    // Called for every position, whatever its read status, after any push.
                    CycleProcessed(playerMetaData);
                    cyclesDonePlayedQty++;
                }

                // Reached only when the loop ends without an exception. The returned count
                // includes positions that were out of range or not found.
                _dataDestination.PlaybackFinished();

                return cyclesDonePlayedQty;
            }
            catch (Exception e)
            {
                // Any failure, cancellation included, is sent to the destination before being
                // rethrown to the caller or task.
                _dataDestination.Error(e);
                throw;
            }
            finally
            {
                _managedThreadId = 0;
                // A negative value means more decrements than increments; the exception thrown
                // here replaces any exception already propagating.
                var runningValue = Interlocked.Decrement(ref _running);
                if (runningValue < 0)
                {
                    throw new Exception($"Use count should be >= 0 but is {runningValue}");
                }
            }
        }

        /// <summary>
        /// Virtual so a subclass can intercept each cycle before it reaches the destination.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected virtual void Push(PushParameter parameters, IRawCycleData rawCycle)
        {
            _dataDestination.Push(rawCycle, parameters);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected virtual PositionStatus ReadAt(Position patchPosition, out IRawCycleData rawCycle)
        {
            return _dataSource.ReadAt(patchPosition, out rawCycle);
        }

        #region helper functions
        /// <summary>
        /// Empty by default; a subclass can observe every visited position through this hook.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        protected virtual void CycleProcessed(PushParameter p)
        {
        }
        private void RequireNotRunning()
        {
            // Only the counter is checked here; callers hold _lock so that the check and their
            // increment happen together.
            if (Interlocked.Read(ref _running) != 0)
            {
                throw new System.Exception("Playback is already running");
            }
        }

        private static void RequireNotNull<T>(T patente) where T : class
        {
            if (null == patente)
            {
                // The parameter name reported is the type name, for example IRawCycleFile, not the
                // argument name.
                throw new ArgumentNullException(typeof(T).Name);
            }
        }

        private static long ComputeBunchIdealSize(long positionsCountToPlay)
        {
            // A tenth of the positions, clamped to the range from CycleBunchSizeMin to
            // CycleBunchSizeMax.
            var result = positionsCountToPlay / 10L;
            // Lower bound
            if (result < CycleBunchSizeMin)
            {
                return CycleBunchSizeMin;
            }
            // Upper bound
            if (result > CycleBunchSizeMax)
            {
                return CycleBunchSizeMax;
            }
            return result;
        }

        /// <summary>
        /// Helper function to run an action, ignoring any exception
        /// </summary>
        /// <param name="action">action to run</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void SafeAction(Action action)
        {
            // Any exception is swallowed, so the action must be one whose failure playback can
            // ignore.
            try
            {
                action();
            }
            catch (Exception)
            {
                //nop no need to stop program since missing functionality is not critical
            }
        }
        #endregion helper functions
    }
}
