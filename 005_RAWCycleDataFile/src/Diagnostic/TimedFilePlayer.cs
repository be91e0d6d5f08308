/*
 * Extends FilePlayer to time each cycle. ReadAt and Push restart one shared stopwatch and record
 * their elapsed time. CycleProcessed then adds those times, plus the time since the cycle's
 * timestamp, to running bunch totals. After the last cycle of a bunch, the totals go to Statistics
 * and are cleared. When statistics are disabled, ReadAt and Push still measure, but nothing is
 * accumulated.
 */
using System;
using System.Diagnostics;
using Minoza.DataAbstraction.RawCycleFile;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using SystemStopwatch = System.Diagnostics.Stopwatch;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Diagnostic;

internal sealed class TimedFilePlayer : FilePlayer
{
    private SystemStopwatch _watch;

    private TimeSpan _cycleReadTime;
    private TimeSpan _cyclePushTime;

    private TimeSpan _bunchTotalTime;
    private TimeSpan _bunchReadTime;
    private TimeSpan _bunchPushTime;

    public TimedFilePlayer(IRawCycleFile dataSource, IRawCycleDataSourceCallBack destination) : base(dataSource, destination)
    {
        _watch = new SystemStopwatch();
        ResetAllTimings();
    }

    protected override void CycleProcessed(PushParameter param)
    {
        // Leaves cycle timings in place; the next ReadAt and Push overwrite them anyway.
        if (!Statistics.IsEnabled) return;

        var now = SystemStopwatch.GetTimestamp();
        _bunchTotalTime += TimeSpan.FromTicks(now - param.CycleTimestamp);
        _bunchReadTime += _cycleReadTime;
        _bunchPushTime += _cyclePushTime;

        // Clears the per-cycle values so that a cycle skipping ReadAt or Push adds zero instead of
        // the previous cycle's time.
        ResetCycleTimings();

        // Bunch totals span every cycle since the last report, e.g. three cycles of 1 ms read each
        // report 3 ms read.
        if(param.IsLastInBunch())
        {
            Statistics.Instance?.AddPlayerStats(param.CycleQuantityInBunch, _bunchTotalTime, _bunchReadTime, _bunchPushTime);
            ResetAllTimings();
        }
    }

    protected override void Push(PushParameter parameters, IRawCycleData rawCycle)
    {
        _watch.Restart();
        base.Push(parameters, rawCycle);
        _cyclePushTime = _watch.Elapsed;
    }

    protected override PositionStatus ReadAt(Position patchPosition, out IRawCycleData rawCycle)
    {
        _watch.Restart();
        var r = base.ReadAt(patchPosition, out rawCycle);
        _cycleReadTime = _watch.Elapsed;
        return r;
    }

    private void ResetAllTimings()
    {
        _bunchTotalTime = TimeSpan.Zero;
        _bunchReadTime = TimeSpan.Zero;
        _bunchPushTime = TimeSpan.Zero;
        ResetCycleTimings();
    }

    private void ResetCycleTimings()
    {
        _cycleReadTime = TimeSpan.Zero;
        _cyclePushTime = TimeSpan.Zero;
    }
}
