// Stand-in for Minoza.DiagnosticFoundation, the maker's diagnostic library, which can't be had: a small working
// replacement that writes its log through System.Diagnostics.Trace.
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Minoza.DiagnosticFoundation
{
    /// <summary>
    /// The diagnostic services of a component: its logger.
    /// </summary>
    public class Diagnostic
    {
        /// <summary>The component's logger.</summary>
        public ILogger Logger { get; } = new TraceLogger();

        /// <summary>
        /// Opens a logged scope: its start and its end are written as information entries.
        /// </summary>
        /// <param name="message">What the scope does.</param>
        /// <param name="caller">The calling member.</param>
        /// <returns>The scope; disposing it writes its end.</returns>
        public IDisposable Scope(string message, [CallerMemberName] string caller = "")
        {
            Logger.LogInformation("Begin: " + message, caller);
            return new LogScope(Logger, message, caller);
        }

        private sealed class LogScope : IDisposable
        {
            private readonly ILogger _logger;
            private readonly string _message;
            private readonly string _caller;
            private bool _disposed;

            public LogScope(ILogger logger, string message, string caller)
            {
                _logger = logger;
                _message = message;
                _caller = caller;
            }

            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                _logger.LogInformation("End: " + _message, _caller);
            }
        }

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

            public void LogError(string message, string caller = "")
            {
                Trace.TraceError("{0}: {1}", caller, message);
            }
        }
    }
}
