// Stand-in for Minoza.DiagnosticFoundation, the maker's diagnostic library, which can't be had: a small working
// replacement that writes its log through System.Diagnostics.Trace.
using System.Runtime.CompilerServices;

namespace Minoza.DiagnosticFoundation
{
    /// <summary>
    /// Where a log entry comes from.
    /// </summary>
    public class CallerContext
    {
        private CallerContext(string member, string file, int line)
        {
            Member = member;
            File = file;
            Line = line;
        }

        /// <summary>Calling member.</summary>
        public string Member { get; }

        /// <summary>Calling source file.</summary>
        public string File { get; }

        /// <summary>Calling line.</summary>
        public int Line { get; }

        /// <summary>The context of the caller.</summary>
        public static CallerContext Instance([CallerMemberName] string member = "", [CallerFilePath] string file = "",
                                             [CallerLineNumber] int line = 0)
        {
            return new CallerContext(member, file, line);
        }

        public override string ToString()
        {
            return $"{System.IO.Path.GetFileName(File)}:{Line} {Member}";
        }
    }
}
