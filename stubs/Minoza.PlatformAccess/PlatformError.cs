// Stand-in for Minoza.PlatformAccess, the maker's platform access library, which can't be had: a small working replacement.
namespace Minoza.PlatformAccess
{
    /// <summary>
    /// The error of the platform that calls for an emergency shut down.
    /// </summary>
    public class PlatformError
    {
        /// <summary>Creates the error described by <paramref name="message"/>.</summary>
        public PlatformError(string message)
        {
            Message = message;
        }

        /// <summary>What went wrong.</summary>
        public string Message { get; }
    }
}
