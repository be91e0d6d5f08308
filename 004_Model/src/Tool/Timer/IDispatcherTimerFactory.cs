/*
 * Creates a dispatcher timer for a given tick interval.
 */
using System;

namespace Minoza.Model.Tool.Timer
{
    public interface IDispatcherTimerFactory
    {
        IDispatcherTimer CreateNew(TimeSpan interval);
    }
}
