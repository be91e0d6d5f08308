/*
 * Timer with a Tick event and Start, Stop and Restart controls.
 */
using System;

namespace Minoza.Model.Tool.Timer
{
    public interface IDispatcherTimer
    {
        event EventHandler Tick;

        void Start();

        void Stop();

        void Restart();
    }
}
