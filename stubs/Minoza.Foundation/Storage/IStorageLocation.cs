// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
namespace Minoza.Foundation.Storage
{
    /// <summary>
    /// A folder where files are loaded from or saved to.
    /// </summary>
    public interface IStorageLocation
    {
        /// <summary>The full path of the folder.</summary>
        string FullPath { get; }
    }
}
