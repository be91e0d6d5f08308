// Stand-in for the HAL Service Gateway, the device service that runs beside the instrument's hardware abstraction
// layer and can't be had here. It answers the diagnostic dump event that HALDumper raises: on each event it writes
// the dump file beside the assembly (the path HALDumper reads) with the state this stand-in keeps, then signals
// "<event>_Done". It does not pretend to be an instrument.
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace HALServiceGatewayEnvironement
{
    /// <summary>
    /// Names and switches of the HAL gateway's diagnostic dump.
    /// </summary>
    public static class HALConfigurationFileEditor
    {
        private const string DumpEventName = "HALServiceGateway_DiagnosticDump";
        private const string DumpFileName = "HALDump.txt";
        private static readonly object Sync = new object();
        private static EventWaitHandle _dumpEvent;
        private static int _dumpCount;

        /// <summary>Name of the event that asks the gateway for a dump.</summary>
        public static string GetDiagnosticDumpEventName()
        {
            return DumpEventName;
        }

        /// <summary>Name of the dump file the gateway writes beside the assembly.</summary>
        public static string GetDiagnosticDumpFileName()
        {
            return DumpFileName;
        }

        /// <summary>Turns the gateway's diagnostic on: from now on it answers dump events.</summary>
        public static void ActivateDiagnostic()
        {
            lock (Sync)
            {
                if (_dumpEvent != null)
                {
                    return;
                }
                _dumpEvent = new EventWaitHandle(false, EventResetMode.AutoReset, DumpEventName);
                var thread = new Thread(AnswerDumps) { IsBackground = true, Name = "HAL gateway stand-in" };
                thread.Start();
            }
        }

        private static void AnswerDumps()
        {
            var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            while (_dumpEvent.WaitOne())
            {
                var count = Interlocked.Increment(ref _dumpCount);
                File.WriteAllText(folder + "\\" + DumpFileName,
                                  $"HAL diagnostic dump {count}{Environment.NewLine}" +
                                  $"time: {DateTime.Now:O}{Environment.NewLine}" +
                                  $"process: {System.Diagnostics.Process.GetCurrentProcess().Id}{Environment.NewLine}");
                using (var done = EventWaitHandle.OpenExisting(DumpEventName + "_Done"))
                {
                    done.Set();
                }
            }
        }
    }
}
