/*
 * Provides a cycle with no data sets and no gates, published in place of real data. A shared
 * instance is created by the static constructor.
 */
using System.Collections.Generic;
using Minoza.BusinessCore.Data;

namespace Minoza.Model.Layout.Data
{
    internal class EmptyAScanCycle : IAscanCycle
    {
        /// <summary>
        /// A single instance shared by all publishers; its offset ratio starts null and is
        /// settable, so it is shared state.
        /// </summary>
        public static EmptyAScanCycle Instance;

        public IReadOnlyDictionary<int, ITwoDimensionalDataSet> DataSets { get; }
        public IReadOnlyDictionary<int, IGate> Gates { get; }
        public double? GateICrossingOffsetRatio { get; set; }

        static EmptyAScanCycle()
        {
            Instance = new EmptyAScanCycle();
        }

        public EmptyAScanCycle()
        {
            DataSets = new Dictionary<int, ITwoDimensionalDataSet>();
            Gates = new Dictionary<int, IGate>();
        }
    }
}
