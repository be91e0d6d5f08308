// Stand-in for DefectTypeDataSource, the maker's defect type database, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;

namespace DefectTypeDataSource
{
    /// <summary>
    /// A database of defect types, by key.
    /// </summary>
    public interface IDefectTypeSource
    {
        /// <summary>Gets the keys of the defect types.</summary>
        IEnumerable<string> GetKeys();

        /// <summary>Gets the defect type of <paramref name="key"/> and its display name.</summary>
        /// <returns>False, with <paramref name="errorMessage"/>, when there is no such defect type.</returns>
        bool TryGet(string key, out Tuple<DefectTypeDefinition, string> defectType, out string errorMessage);
    }
}
