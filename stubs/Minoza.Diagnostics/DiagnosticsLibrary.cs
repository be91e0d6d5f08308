// Stand-in for Minoza.Diagnostics, the maker's diagnostics library, which can't be had: a small working replacement.
using System.Diagnostics;
using Minoza.Diagnostics.Model;

namespace Minoza.Diagnostics
{
    /// <summary>
    /// Sends diagnostics messages, through <see cref="Trace"/>.
    /// </summary>
    public static class DiagnosticsLibrary
    {
        /// <summary>Sends <paramref name="message"/> at <paramref name="level"/>.</summary>
        public static void SendMessage(LevelEnum level, string message)
        {
            Trace.WriteLine(message, level.ToString());
        }
    }
}
