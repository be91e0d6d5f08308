/*
 * Keeps C-scan readings in two dictionaries keyed by identifier: the six minimum-thickness
 * identifiers go to a thickness store and everything else goes to a data-cursor store. Add picks
 * the store. GetCScanSample searches the data-cursor store first, then the thickness store, and a
 * miss returns one shared default instance. The two stores can be cleared together or separately,
 * and the Gate2 thickness readings can be cleared as a zone group.
 */
using System.Collections.Generic;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model
{
    internal class CScanReadingsDataCollection
    {
        /// <summary>
        /// Created once and returned for every missing identifier, so every caller that misses gets
        /// the same object.
        /// </summary>
        private static readonly CScanData NoCScanData = CScanData.CreateDefault();

        private readonly Dictionary<CScanDataIdentifier, CScanData> _cScanDataCollection = new Dictionary<CScanDataIdentifier, CScanData>();
        private readonly Dictionary<CScanDataIdentifier, CScanData> _cScanReadingThicknessDataCollection = new Dictionary<CScanDataIdentifier, CScanData>();

        public CScanData GetCScanSample(CScanDataIdentifier dataId)
        {
            CScanData cscanData;
            if (_cScanDataCollection.TryGetValue(dataId, out cscanData))
            {
                return cscanData;
            }
            if (_cScanReadingThicknessDataCollection.TryGetValue(dataId, out cscanData))
            {
                return cscanData;
            }
            return NoCScanData;
        }

        /// <summary>
        /// A repeated identifier overwrites the earlier reading in its store instead of throwing.
        /// </summary>
        public void Add(CScanDataIdentifier dataId, CScanData data)
        {
            if (IsMinimumThicknessReading(dataId))
            {
                _cScanReadingThicknessDataCollection[dataId] = data;
                return;
            }
            _cScanDataCollection[dataId] = data;
        }

        public void Clear()
        {
            _cScanDataCollection.Clear();
            _cScanReadingThicknessDataCollection.Clear();
        }

        public bool IsEmpty()
        {
            return _cScanDataCollection.Count == 0 && _cScanReadingThicknessDataCollection.Count == 0;
        }

        /// <summary>
        /// Leaves the minimum-thickness readings in place, so IsEmpty can still return false
        /// afterwards.
        /// </summary>
        public void ClearOnlyDataCursorReadings()
        {
            _cScanDataCollection.Clear();
        }

        /// <summary>
        /// Any Gate2 identifier removes all three Gate2 readings, for groups A, B and C. A Gate1 or
        /// non-thickness identifier removes nothing.
        /// </summary>
        public void ClearOnlyScanIndexZoneDataReadings(CScanDataIdentifier dataId)
        {
            if (IsMinimumThicknessZoneReading(dataId))
            {
                foreach (var readingTypeEnumValue in ThicknessZoneReadingTypeEnumValues)
                {
                    _cScanReadingThicknessDataCollection.Remove(readingTypeEnumValue);
                }
            }
        }

        public static bool IsMinimumThicknessZoneReading(CScanDataIdentifier readingTypeEnumValue)
        {
            return ThicknessZoneReadingTypeEnumValues.Contains(readingTypeEnumValue);
        }

        private static bool IsMinimumThicknessReading(CScanDataIdentifier readingTypeEnumValue)
        {
            return ThicknessReadingTypeEnumValues.Contains(readingTypeEnumValue);
        }

        private static readonly List<CScanDataIdentifier> ThicknessReadingTypeEnumValues = new List<CScanDataIdentifier>
        {
            CScanDataIdentifier.MinimumThicknessGroupAGate1,
            CScanDataIdentifier.MinimumThicknessGroupAGate2,
            CScanDataIdentifier.MinimumThicknessGroupBGate1,
            CScanDataIdentifier.MinimumThicknessGroupBGate2,
            CScanDataIdentifier.MinimumThicknessGroupCGate1,
            CScanDataIdentifier.MinimumThicknessGroupCGate2
        };

        /// <summary>
        /// This is a subset of the list above, so every zone identifier is also stored in the
        /// thickness dictionary.
        /// </summary>
        private static readonly List<CScanDataIdentifier> ThicknessZoneReadingTypeEnumValues = new List<CScanDataIdentifier>
        {
            CScanDataIdentifier.MinimumThicknessGroupAGate2,
            CScanDataIdentifier.MinimumThicknessGroupBGate2,
            CScanDataIdentifier.MinimumThicknessGroupCGate2
        };
    }
}
