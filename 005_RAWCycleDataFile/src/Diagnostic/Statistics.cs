/*
 * Collects file-player timing statistics through a single shared instance. The instance exists
 * only when the ini file sets both LiveTimings/Enabled and LiveTimings/ShowFilePlayer; otherwise
 * Instance stays null and IsEnabled is false. AddPlayerStats, Get and Reset all take the same
 * lock, so the four statistics always change and are read together.
 */
using System;
using Minoza.DataLayerToolbox.Tools;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Diagnostic;

public class Statistics
{
    private static readonly int _slidingWndSize;
    private static readonly string[] _titles;

    static Statistics()
    {
        _titles = ["Plyr Bunch Size", "Plyr Total (ms)", " -Plyr Read (ms)", " -Plyr Push (ms)"];
        // Must be set before the instance is created on the next lines, because the private
        // constructor reads it to size the three sliding-window stats; the default window is 20
        // samples.
        _slidingWndSize = AppIni.GetInt("LiveTimings", "SlidingWindow", 20);

        if (AppIni.GetBool("LiveTimings", "Enabled") && AppIni.GetBool("LiveTimings", "ShowFilePlayer"))
        {
            Instance = new Statistics();
        }
    }

    public static Statistics Instance { get; private set; }

    public static bool IsEnabled => Instance != null;

    private readonly ExhaustiveStats _readTime;
    private readonly ExhaustiveStats _pushTime;
    private readonly ExhaustiveStats _totalTime;
    private readonly SimpleStats _bunchSize;

    private readonly object _lock;

    private Statistics()
    {
        _lock = new object();
        _bunchSize = new SimpleStats("BunchSize");
        _totalTime = new ExhaustiveStats("Total", _slidingWndSize);
        _readTime = new ExhaustiveStats("Read", _slidingWndSize);
        _pushTime = new ExhaustiveStats("Push", _slidingWndSize);
    }

    /// <summary>
    /// Four labels in the same order as the fields of Value: bunch size, total, read, push.
    /// </summary>
    public static string[] Titles()
    {
        return _titles;
    }

    public void Reset()
    {
        lock (_lock)
        {
            _bunchSize.Reset();
            _totalTime.Reset();
            _readTime.Reset();
            _pushTime.Reset();
        }
    }

    public struct Value
    {
        public SimpleStats.Value BunchSize;
        public ExhaustiveStats.Value TotalTime;
        public ExhaustiveStats.Value ReadTime;
        public ExhaustiveStats.Value PushTime;
    }

    /// <summary>
    /// Copies all four values under the lock, so the snapshot never mixes values from before and
    /// after a concurrent AddPlayerStats or Reset.
    /// </summary>
    public Value Get()
    {
        lock (_lock)
        {
            var value = new Value
            {
                BunchSize = _bunchSize.Get(),
                TotalTime = _totalTime.Get(),
                ReadTime = _readTime.Get(),
                PushTime = _pushTime.Get(),
            };
            return value;
        }
    }

    /// <summary>
    /// One call per bunch; the durations are stored as milliseconds, e.g. a TimeSpan of 2.5 ms adds
    /// 2.5.
    /// </summary>
    internal void AddPlayerStats(double bunchSize, TimeSpan total, TimeSpan read, TimeSpan push)
    {
        lock (_lock)
        {
            _bunchSize.Add(bunchSize);
            _totalTime.Add(total.TotalMilliseconds);
            _readTime.Add(read.TotalMilliseconds);
            _pushTime.Add(push.TotalMilliseconds);
        }
    }
}
