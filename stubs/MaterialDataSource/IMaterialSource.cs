// Stand-in for MaterialDataSource, the maker's material database, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;

namespace MaterialDataSource
{
    /// <summary>
    /// A database of materials, by key.
    /// </summary>
    public interface IMaterialSource
    {
        /// <summary>Gets the keys of the materials.</summary>
        IEnumerable<string> GetKeys();

        /// <summary>Gets the material of <paramref name="key"/> and its display name.</summary>
        /// <returns>False, with <paramref name="errorMessage"/>, when there is no such material.</returns>
        bool TryGet(string key, out Tuple<Minoza.BusinessCore.Specimen.Material, string> material, out string errorMessage);
    }
}
