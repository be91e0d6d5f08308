namespace Minoza.Model.Indication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DefectTypeDataSource;

    /// <summary>
    /// Defines the <see cref="DefectTypeUtils" />
    /// </summary>
    internal static class DefectTypeUtils
    {
        /// <summary>
        /// This method creates a defect types collection from a defect type source.
        /// </summary>
        /// <param name="defectTypeSource">The defectTypeSource<see cref="IDefectTypeSource"/></param>
        internal static List<IDefectType> CreateDefectTypes(IDefectTypeSource defectTypeSource)
        {
            // The result keeps the order of the keys the source returns. It holds one new
            // DefectType per key, and duplicate keys are not removed.
            var defectTypes = defectTypeSource.GetKeys();
            var defectTypesList = new List<IDefectType>();

            foreach (var key in defectTypes)
            {
                var defectType = GetDefectType(defectTypeSource, key);

                defectTypesList.Add(defectType);
            }

            return defectTypesList;
        }

        /// <summary>
        /// This method gets a defect type from defect type source.
        /// </summary>
        /// <param name="defectSource">The defectSource<see cref="IDefectTypeSource"/></param>
        /// <param name="key">The key<see cref="string"/></param>
        internal static DefectType GetDefectType(IDefectTypeSource defectSource, string key)
        {
            // A single key the source rejects aborts the whole creation with the source's error
            // text; no partial list is returned.
            if (!defectSource.TryGet(key, out var defectTuple, out string error))
            {
                throw new InvalidOperationException("Invalid defect: " + error);
            }

            // The key stored is the one from the source's tuple, not the key argument.
            return new DefectType(defectTuple.Item1.Key, defectTuple.Item2);
        }

        /// <summary>
        /// This method gets a defect type corresponding to the specified key.
        /// </summary>
        /// <param name="defectTypes">The defectTypes<see cref="IEnumerable{IDefectType}"/></param>
        /// <param name="key">The key<see cref="string"/></param>
        internal static IDefectType GetDefectType(IEnumerable<IDefectType> defectTypes, string key)
        {
            // If several entries share the key, the first one wins. A missing key throws instead
            // of returning null.
            var defectType = defectTypes.FirstOrDefault(m => m.Key == key);

            if (defectType == null)
            {
                throw new InvalidOperationException("DefectType not found: " + key);
            }

            return defectType;
        }
    }
}
