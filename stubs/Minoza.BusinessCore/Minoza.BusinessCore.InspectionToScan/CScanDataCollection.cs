// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Pipeline;
using UltrasoundFoundation.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// The C-scan data of one cycle and one configuration, in the order they were added.
    /// </summary>
    public sealed class CScanDataCollection : ICScanDataCollectionByContext
    {
        private readonly Dictionary<CScanDataIdentifier, ICScanData> _data = new Dictionary<CScanDataIdentifier, ICScanData>();
        private readonly List<CScanDataIdentifier> _orderedKeys = new List<CScanDataIdentifier>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanDataCollection"/> class.
        /// </summary>
        /// <param name="groupDataId">The identifier that tags the data.</param>
        /// <param name="configurationNumber">The number of the acquisition configuration.</param>
        /// <param name="cycleId">The identifier of the cycle.</param>
        /// <param name="publishedTimeStamps">When the cycle passed the stages of the acquisition.</param>
        public CScanDataCollection(int groupDataId, ulong configurationNumber, ulong cycleId, TimeStamps publishedTimeStamps)
        {
            GroupDataID = groupDataId;
            ConfigurationNumber = configurationNumber;
            CycleID = cycleId;
            PublishedTimeStamps = publishedTimeStamps;
        }

        /// <inheritdoc />
        public ulong ConfigurationNumber { get; }

        /// <inheritdoc />
        public ulong CycleID { get; }

        /// <inheritdoc />
        public TimeStamps PublishedTimeStamps { get; }

        /// <inheritdoc />
        public int Count => _orderedKeys.Count;

        /// <inheritdoc />
        public int GroupDataID { get; }

        /// <inheritdoc />
        public IEnumerable<CScanDataIdentifier> Keys => _orderedKeys;

        /// <inheritdoc />
        public IEnumerable<ICScanData> Values => _orderedKeys.Select(key => _data[key]);

        /// <inheritdoc />
        public int TotalDataQuantity => _orderedKeys.Count;

        /// <inheritdoc />
        public ICScanData this[CScanDataIdentifier key] => _data[key];

        /// <summary>
        /// Adds a datum.
        /// </summary>
        /// <param name="key">The identifier of the datum.</param>
        /// <param name="data">The datum.</param>
        public void Add(CScanDataIdentifier key, ICScanData data)
        {
            if (!_data.ContainsKey(key))
            {
                _orderedKeys.Add(key);
            }

            _data[key] = data;
        }

        /// <inheritdoc />
        public bool ContainsKey(CScanDataIdentifier key)
        {
            return _data.ContainsKey(key);
        }

        /// <inheritdoc />
        public ICScanData ElementAt(int index)
        {
            return _data[_orderedKeys[index]];
        }

        /// <inheritdoc />
        public void CopyTo(CScanData[] destination, int destinationOffset)
        {
            if (destination.Length - destinationOffset < TotalDataQuantity)
            {
                throw new InvalidOperationException("Not enough space in destination to copy data.");
            }

            foreach (CScanDataIdentifier key in _orderedKeys)
            {
                destination[destinationOffset++] = _data[key].ToData();
            }
        }
    }
}
