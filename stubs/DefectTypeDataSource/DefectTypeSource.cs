// Stand-in for DefectTypeDataSource, the maker's defect type database, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DefectTypeDataSource
{
    /// <summary>
    /// The defect types of weld inspection (ISO 6520 groups), with "None" for an indication of no defect type.
    /// </summary>
    public class DefectTypeSource : IDefectTypeSource
    {
        private static readonly KeyValuePair<string, string>[] Entries =
        {
            new KeyValuePair<string, string>("None", "None"),
            new KeyValuePair<string, string>("Crack", "Crack"),
            new KeyValuePair<string, string>("Porosity", "Porosity"),
            new KeyValuePair<string, string>("SolidInclusion", "Solid inclusion"),
            new KeyValuePair<string, string>("LackOfFusion", "Lack of fusion"),
            new KeyValuePair<string, string>("IncompletePenetration", "Incomplete penetration"),
            new KeyValuePair<string, string>("ImperfectShape", "Imperfect shape"),
        };

        /// <inheritdoc/>
        public IEnumerable<string> GetKeys()
        {
            return Entries.Select(entry => entry.Key);
        }

        /// <inheritdoc/>
        public bool TryGet(string key, out Tuple<DefectTypeDefinition, string> defectType, out string errorMessage)
        {
            foreach (KeyValuePair<string, string> entry in Entries)
            {
                if (entry.Key == key)
                {
                    defectType = Tuple.Create(new DefectTypeDefinition(entry.Key), entry.Value);
                    errorMessage = string.Empty;
                    return true;
                }
            }

            defectType = null;
            errorMessage = $"No defect type '{key}'.";
            return false;
        }
    }
}
