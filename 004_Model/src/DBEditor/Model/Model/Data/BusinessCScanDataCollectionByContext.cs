/*
 * Holds its own set of C-scan data entries keyed by identifier, filled from another collection
 * through CopyFrom or DeepClone. Each entry is wrapped in a private Data class. The wrapper takes
 * the source entry's value, axis and gate settings when it is built. It reads configuration
 * number, cycle and timestamps live from the owning collection. A separate key list records the
 * order in which entries were copied, and ElementAt and CopyTo walk that order. Count and
 * TotalDataQuantity are taken from the source rather than computed from the entries held.
 */
using System;
using System.Collections.Generic;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Pipeline;
using UltrasoundFoundation.Data;

namespace Minoza.Model.Data
{
    internal class BusinessCScanDataCollectionByContext : ICScanDataCollectionByContext
    {
        /// <summary>
        /// Entries are kept as the private Data wrapper so CopyTo can reach their CScanData. The
        /// indexer and Values expose them only as ICScanData.
        /// </summary>
        private readonly Dictionary<CScanDataIdentifier, Data> _interfacedData;
        /// <summary>
        /// Copy order of the keys. CopyFrom clears and refills this list together with
        /// _interfacedData, so the two stay in step.
        /// </summary>
        private readonly List<CScanDataIdentifier> _orderedKeys;


        public ICScanData this[CScanDataIdentifier key] => _interfacedData[key];

        public ulong ConfigurationNumber { get; private set; }

        public int Count { get; private set; }

        public ulong CycleID { get; set; }

        public int GroupDataID { get; set; }
        /// <summary>
        /// Keys and Values enumerate the dictionary, whose order is unspecified and may differ from
        /// _orderedKeys.
        /// </summary>
        public IEnumerable<CScanDataIdentifier> Keys => _interfacedData.Keys;

        public TimeStamps PublishedTimeStamps { get; private set; }

        public int TotalDataQuantity { get; private set; }

        public IEnumerable<ICScanData> Values => _interfacedData.Values;


        public BusinessCScanDataCollectionByContext()
        {
            _interfacedData = new Dictionary<CScanDataIdentifier, Data>();
            _orderedKeys = new List<CScanDataIdentifier>();
            // GroupDataID starts at int.MaxValue until CopyFrom overwrites it.
            this.GroupDataID = Int32.MaxValue;
        }

        /// <summary>
        /// Replaces all state. The scalar fields are copied first, and timestamps are cloned when
        /// present; null stays null. Both key stores are then cleared and rebuilt. Each entry is
        /// wrapped with this collection as parent, so afterwards its header values come from this
        /// collection. A key repeated in other.Keys makes Dictionary.Add throw, and the collection
        /// is left only partly filled.
        /// </summary>
        public void CopyFrom(ICScanDataCollectionByContext other)
        {
            this.ConfigurationNumber = other.ConfigurationNumber;
            this.CycleID = other.CycleID;
            this.PublishedTimeStamps = other.PublishedTimeStamps?.Clone();
            this.GroupDataID = other.GroupDataID;
            this.Count = other.Count;
            this.TotalDataQuantity = other.TotalDataQuantity;

            _interfacedData.Clear();
            _orderedKeys.Clear();
            foreach (CScanDataIdentifier id in other.Keys)
            {
                ICScanData data = other[id];

                _interfacedData.Add(id, new Data(data, this));
                _orderedKeys.Add(id);
            }
        }

        /// <summary>
        /// Builds a fresh instance and fills it through CopyFrom, so every entry is rebuilt by the
        /// Data constructor.
        /// </summary>
        public BusinessCScanDataCollectionByContext DeepClone()
        {
            BusinessCScanDataCollectionByContext clone = new BusinessCScanDataCollectionByContext();
            clone.CopyFrom(this);
            return clone;
        }

        public bool ContainsKey(CScanDataIdentifier key)
        {
            return _interfacedData.ContainsKey(key);
        }
        /// <summary>
        /// Throws InvalidOperationException unless at least TotalDataQuantity slots remain after
        /// destinationOffset. It then writes one CScanData per entry, in copy order. Example: a
        /// 10-element array with offset 2 accepts a TotalDataQuantity of up to 8, and writing
        /// starts at index 2.
        /// </summary>
        public void CopyTo(CScanData[] destination, int destinationOffset)
        {
            if (destination.Length - destinationOffset < this.TotalDataQuantity)
            {
                throw new InvalidOperationException("Not enough space in destination to copy data.");
            }
            int count = destinationOffset;
            foreach (CScanDataIdentifier cScanDataIdentifier in this._orderedKeys)
            {
                destination[count++] = this._interfacedData[cScanDataIdentifier].CScanData;
            }
        }

        /// <summary>
        /// Indexes by copy order; an index out of range throws from the list.
        /// </summary>
        public ICScanData ElementAt(int index)
        {
            return _interfacedData[_orderedKeys[index]];
        }

        /// <summary>
        /// Entry wrapper. Value and status flags come from its CScanData, while configuration
        /// number, cycle and timestamps come from the parent collection.
        /// </summary>
        private class Data : ICScanData
        {
            private readonly IUltrasoundData _parent;

            public ulong ConfigurationNumber => _parent.ConfigurationNumber;

            public ulong CycleID => _parent.CycleID;

            public TimeStamps PublishedTimeStamps => _parent.PublishedTimeStamps;

            public CScanDataStatus Status
            {
                get { return CScanData.Status; }
            }

            public BaseUtil.Net.Data.IReadOnlyAxis Axis { get; }

            public float GateStart { get; internal set; }

            public float GateRange { get; internal set; }

            public float GateThreshold { get; internal set; }

            public UltrasoundPositionCorrectionType CorrectionType { get; internal set; }
            public bool IsDetected
            {
                get
                {
                    CScanData data = CScanData;
                    return data.Status.IsDetected;
                }
            }

            public bool IsOutOfRange
            {
                get
                {
                    CScanData data = CScanData;
                    return data.Status.IsOutOfRange;
                }
            }
            public bool IsNoData { get; }

            public bool IsSaturated
            {
                get
                {
                    CScanData data = CScanData;
                    return data.Status.IsSaturated;
                }
            }

            public bool IsSynchronized
            {
                get
                {
                    CScanData data = CScanData;
                    return data.Status.IsSynchronized;
                }
            }

            public bool IsValid
            {
                get
                {
                    CScanData data = CScanData;
                    // An entry counts as valid when either its amplitude or its position is valid.
                    return data.Status.IsAmplitudeValid || data.Status.IsPositionValid;
                }
            }

            public float Value
            {
                get { return CScanData.Value; }
            }

            public BusinessCore.DataType Type { get; }

            public CScanData CScanData { get; }

            /// <summary>
            /// Axis, type, no-data flag, gate settings and correction type are read from the source
            /// once, here. Only the header fields stay linked, through parent.
            /// </summary>
            public Data(ICScanData other, IUltrasoundData parent)
            {
                _parent = parent;
                CScanData = new CScanData(other);
                Axis = other.Axis.CloneAxis();
                Type = other.Type;
                IsNoData = other.IsNoData;
                GateStart = other.GateStart;
                GateRange = other.GateRange;
                GateThreshold = other.GateThreshold;
                CorrectionType = other.CorrectionType;
            }

            public CScanData ToData()
            {
                return CScanData;
            }
        }
    }
}
