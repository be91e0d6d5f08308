// Stand-in for UltrasoundFoundation, the maker's ultrasound library, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;

namespace UltrasoundFoundation.Data
{
    /// <summary>
    /// The times at which a data cycle passed the stages of the acquisition (stage name, time).
    /// </summary>
    public class TimeStamps
    {
        private readonly Dictionary<string, DateTime> _times = new Dictionary<string, DateTime>();

        /// <summary>Records that the cycle passed <paramref name="stage"/> at <paramref name="time"/>.</summary>
        public void Add(string stage, DateTime time)
        {
            _times[stage] = time;
        }

        /// <summary>Gets when the cycle passed <paramref name="stage"/>; false when it is not recorded.</summary>
        public bool TryGetValue(string stage, out DateTime time)
        {
            return _times.TryGetValue(stage, out time);
        }

        /// <summary>Gets a copy of these time stamps.</summary>
        public TimeStamps Clone()
        {
            var clone = new TimeStamps();
            foreach (KeyValuePair<string, DateTime> entry in _times)
            {
                clone.Add(entry.Key, entry.Value);
            }

            return clone;
        }
    }
}
