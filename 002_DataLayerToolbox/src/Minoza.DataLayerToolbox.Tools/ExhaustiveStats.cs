using System.Collections.Generic;
using System.Linq;

namespace Minoza.DataLayerToolbox.Tools
{
    /// <summary>
    /// Statistics of the last values added (a sliding window): mean, minimum, maximum and standard deviation, and the
    /// count of all the values added since the last reset.
    /// </summary>
    public class ExhaustiveStats
    {
        private readonly int _windowSize;
        private readonly Queue<double> _window = new Queue<double>();
        private long _count;

        /// <summary>Statistics named <paramref name="name"/> over the last <paramref name="windowSize"/> values.</summary>
        public ExhaustiveStats(string name, int windowSize)
        {
            Name = name;
            _windowSize = System.Math.Max(1, windowSize);
        }

        /// <summary>Name of the statistics.</summary>
        public string Name { get; }

        /// <summary>The statistics at one moment.</summary>
        public struct Value
        {
            /// <summary>Values added since the last reset.</summary>
            public long Count;

            /// <summary>Mean of the window.</summary>
            public double Mean;

            /// <summary>Smallest value of the window.</summary>
            public double Min;

            /// <summary>Largest value of the window.</summary>
            public double Max;

            /// <summary>Standard deviation of the window.</summary>
            public double StandardDeviation;
        }

        /// <summary>Adds a value, dropping the oldest of a full window.</summary>
        public void Add(double value)
        {
            _count++;
            _window.Enqueue(value);
            if (_window.Count > _windowSize)
            {
                _window.Dequeue();
            }
        }

        /// <summary>Forgets the values added.</summary>
        public void Reset()
        {
            _count = 0;
            _window.Clear();
        }

        /// <summary>The statistics now.</summary>
        public Value Get()
        {
            if (_window.Count == 0)
            {
                return new Value();
            }
            var mean = _window.Average();
            return new Value
            {
                Count = _count,
                Mean = mean,
                Min = _window.Min(),
                Max = _window.Max(),
                StandardDeviation = System.Math.Sqrt(_window.Sum(v => (v - mean) * (v - mean)) / _window.Count)
            };
        }
    }
}
