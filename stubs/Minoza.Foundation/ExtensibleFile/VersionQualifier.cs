// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
namespace Minoza.Foundation.ExtensibleFile
{
    /// <summary>
    /// Release state of a section format version.
    /// </summary>
    public enum VersionQualifier : byte
    {
        /// <summary>Not released yet.</summary>
        PreRelease = 0
    }
}
