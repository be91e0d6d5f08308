/*
 * Triggers a HAL diagnostic dump in another process through named events and places the resulting
 * file. The constructor reads the event and file names from HALConfigurationFileEditor and enables
 * diagnostics. InternalDump signals the dump event and blocks until the matching done event is
 * set. Dump then copies the default file to a requested path, and Reset dumps and deletes it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using HALServiceGatewayEnvironement;

namespace Minoza.DataLayerToolbox.HsgUtils
{
    /// <summary>
    /// This class allows to dump HAL in a HAL Service Gateway environment
    /// </summary>
    public class HALDumper
    {
        private readonly string _dumpEventName;
        private readonly string _dumpDoneEventName;

        private readonly string _dumpFileName;

        /// <summary>
        /// Assembly HAL Gateway path
        /// </summary>
        private readonly string _assemblyPath;
        /// <summary>
        /// HAL Dump absolute path from HAL Gateway client folder
        /// </summary>
        private readonly string _hallDumpPath;

        /// <summary>
        /// Give the dll the possibility to create a HALDump with event
        /// </summary>
        public HALDumper()
        {
            _dumpEventName = HALConfigurationFileEditor.GetDiagnosticDumpEventName();
            // The done event is named after the dump event, so an event called Dump pairs with
            // Dump_Done.
            _dumpDoneEventName = _dumpEventName + "_Done";

            _dumpFileName = HALConfigurationFileEditor.GetDiagnosticDumpFileName();

            this._assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The default dump file sits beside the executing assembly.
            this._hallDumpPath = this._assemblyPath + "\\" + _dumpFileName;

            HALConfigurationFileEditor.ActivateDiagnostic();
        }

        /// <summary>
        /// Dump the HAL state
        /// </summary>
        public void Dump()
        {
            Dump(_hallDumpPath);
        }

        public void Dump(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("File path is null.");
            }
            CreateMissingDirectory(Path.GetDirectoryName(filePath));

            InternalDump();

            // This is an exact string comparison, so any path text other than the default gets a
            // copy, overwriting an existing file.
            if (!this._hallDumpPath.Equals(filePath))
            {
                File.Copy(this._hallDumpPath, filePath, true);
            }

        }

        public void Reset()
        {
            InternalDump();
            if (File.Exists(_hallDumpPath))
            {
                File.Delete(_hallDumpPath);
            }
        }

        private void InternalDump()
        {
            // OpenExisting throws when no process has created the dump event.
            using (var dumpEvent = EventWaitHandle.OpenExisting(this._dumpEventName))
            using (var dumpDoneEvent = new EventWaitHandle(false, EventResetMode.AutoReset, _dumpDoneEventName))
            {
                dumpEvent.Set();

                // Waits with no timeout until the other side sets the done event.
                dumpDoneEvent.WaitOne();
                dumpDoneEvent.Reset();
            }
        }

        private void CreateMissingDirectory(string path)
        {
            // An empty directory name, as for a bare file name, needs no folder to be created.
            if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
