// Stand-in for Minoza.DiagnosticFoundation, the maker's diagnostic library, which can't be had: a small working
// replacement that writes its log through System.Diagnostics.Trace.
using System.Diagnostics;

namespace Minoza.DiagnosticFoundation
{
    /// <summary>
    /// The diagnostic services of a component: its logger.
    /// </summary>
    public class Diagnostic
    {
        /// <summary>The component's logger.</summary>
        public ILogger Logger { get; } = new TraceLogger();

        private sealed class TraceLogger : ILogger
        {
            public bool IsInformationEnabled => true;

            public void LogInformation(string message, string caller = "")
            {
                Trace.TraceInformation("{0}: {1}", caller, message);
            }

            public void LogInformation(CallerContext context, string format, params object[] args)
            {
                Trace.TraceInformation("{0}: {1}", context, string.Format(format, args));
            }

            public void LogWarning(string message, string caller = "")
            {
                Trace.TraceWarning("{0}: {1}", caller, message);
            }
        }
    }
}
