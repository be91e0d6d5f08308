// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System.IO;
using System.Reflection;

namespace Minoza.Foundation
{
    /// <summary>
    /// Folders of the running program.
    /// </summary>
    public static class DirectoryHelper
    {
        /// <summary>Folder of the running assembly.</summary>
        public static string GetRunningDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
