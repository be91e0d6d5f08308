namespace Minoza.DataLayerToolbox.Tools
{
    /// <summary>
    /// Count, mean, minimum and maximum of the values added since the last reset.
    /// </summary>
    public class SimpleStats
    {
        private long _count;
        private double _sum;
        private double _min;
        private double _max;

        /// <summary>Statistics named <paramref name="name"/>.</summary>
        public SimpleStats(string name)
        {
            Name = name;
            Reset();
        }

        /// <summary>Name of the statistics.</summary>
        public string Name { get; }

        /// <summary>The statistics at one moment.</summary>
        public struct Value
        {
            /// <summary>Values added.</summary>
            public long Count;

            /// <summary>Mean of the values.</summary>
            public double Mean;

            /// <summary>Smallest value.</summary>
            public double Min;

            /// <summary>Largest value.</summary>
            public double Max;
        }

        /// <summary>Adds a value.</summary>
        public void Add(double value)
        {
            _count++;
            _sum += value;
            _min = _count == 1 ? value : System.Math.Min(_min, value);
            _max = _count == 1 ? value : System.Math.Max(_max, value);
        }

        /// <summary>Forgets the values added.</summary>
        public void Reset()
        {
            _count = 0;
            _sum = 0;
            _min = 0;
            _max = 0;
        }

        /// <summary>The statistics now.</summary>
        public Value Get()
        {
            return new Value { Count = _count, Mean = _count == 0 ? 0 : _sum / _count, Min = _min, Max = _max };
        }
    }
}
