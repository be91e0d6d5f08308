// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
namespace Minoza.Foundation.Storage
{
    /// <summary>
    /// The kinds of storage locations.
    /// </summary>
    public enum LocationTypes
    {
        /// <summary>A folder of data (setup and data files).</summary>
        DataFolder,
    }
}
