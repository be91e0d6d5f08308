// Stand-in for Minoza.PlatformAccess, the maker's platform access library, which can't be had: a small working replacement.
namespace Minoza.PlatformAccess
{
    /// <summary>
    /// Passes the platform's shut down requests to the application.
    /// </summary>
    public interface IPlatformEventDispatcher
    {
        /// <summary>The platform asks the application to shut down.</summary>
        void RequestShutDown();

        /// <summary>The platform must shut down at once because of <paramref name="error"/>.</summary>
        void EmergencyShutDown(PlatformError error);
    }
}
