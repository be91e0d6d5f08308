// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
namespace Minoza.Foundation.ExtensibleFile.Headers
{
    /// <summary>
    /// Checksum kept for each section of an extensible file.
    /// </summary>
    public enum ChecksumType
    {
        /// <summary>Sum of the data's little-endian 32-bit words.</summary>
        Raw32 = 1
    }
}
