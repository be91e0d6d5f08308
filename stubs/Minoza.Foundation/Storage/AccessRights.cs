// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System;

namespace Minoza.Foundation.Storage
{
    /// <summary>
    /// What may be done in a storage location.
    /// </summary>
    [Flags]
    public enum AccessRights
    {
        /// <summary>Files may be read.</summary>
        Read = 1,
    }
}
