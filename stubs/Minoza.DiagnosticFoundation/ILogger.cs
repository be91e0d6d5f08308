// Stand-in for Minoza.DiagnosticFoundation, the maker's diagnostic library, which can't be had: a small working
// replacement that writes its log through System.Diagnostics.Trace.
using System.Runtime.CompilerServices;

namespace Minoza.DiagnosticFoundation
{
    /// <summary>
    /// Writes log entries.
    /// </summary>
    public interface ILogger
    {
        /// <summary>True when information entries are written.</summary>
        bool IsInformationEnabled { get; }

        /// <summary>Writes an information entry.</summary>
        void LogInformation(string message, [CallerMemberName] string caller = "");

        /// <summary>Writes an information entry, formatted.</summary>
        void LogInformation(CallerContext context, string format, params object[] args);

        /// <summary>Writes a warning.</summary>
        void LogWarning(string message, [CallerMemberName] string caller = "");

        /// <summary>Writes an error.</summary>
        void LogError(string message, [CallerMemberName] string caller = "");
    }
}
