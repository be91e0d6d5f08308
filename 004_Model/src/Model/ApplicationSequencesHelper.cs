/*
 * Holds a single settable boolean flag, named for a loaded file that has not yet been played back.
 */
namespace Minoza.Model
{
    public class ApplicationSequencesHelper
    {
        public bool FileWasLoadedButNotPlayedBackYet { get; set; }
    }
}
