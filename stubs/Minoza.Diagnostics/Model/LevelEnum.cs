// Stand-in for Minoza.Diagnostics, the maker's diagnostics library, which can't be had: a small working replacement.
namespace Minoza.Diagnostics.Model
{
    /// <summary>
    /// The severity of a diagnostics message.
    /// </summary>
    public enum LevelEnum
    {
        /// <summary>An error the application does not survive.</summary>
        FATAL,
    }
}
