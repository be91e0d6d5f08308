using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Minoza.BusinessCore.Pipeline;
using Minoza.DataAbstraction.RawCycleFile;
using Minoza.DataComponent;
using Minoza.Foundation.Storage;
using Minoza.Model.File;
using Minoza.Model.Setup;
using ModelFileAccess = Minoza.Model.File.FileAccess;

namespace Minoza.Example
{
    /// <summary>
    /// The jobs of the model's files (M5, M6), through the model's file controller over the file access the start gives it.
    /// </summary>
    public static class ModelFileJobs
    {
        /// <summary>A storage location on a folder.</summary>
        public static IStorageLocation Location(string folder)
        {
            return new StorageLocation(new StorageDevice(Path.GetPathRoot(folder)), folder, AccessRights.Read, Path.GetFileName(folder));
        }

        /// <summary>
        /// Records <paramref name="cycleCount"/> cycles into a new data file: acquisition, analysis and acquisition again (which
        /// starts a new stream), the engine publishing the cycles, then analysis. Returns the data file recorded.
        /// </summary>
        public static string Record(ModelStart start, int cycleCount)
        {
            return start.Run(() =>
            {
                start.StateMachine.StartAcquisition();
                start.StateMachine.GoToAnalysis();
                start.StateMachine.StartAcquisition();
                var pipeline = (DataPipeline)start.Engine.BusinessCore.DataPipeline;
                for (int i = 0; i < cycleCount; i++)
                {
                    pipeline.PublishCycle();
                }

                start.StateMachine.GoToAnalysis();
                return ((ModelFileAccess)start.Controller.DelegatedFileAccess).CurrentDataFilePath;
            });
        }

        /// <summary>Writes a setup file whose model setup comes from an application version older than the model accepts (0.9).</summary>
        public static void WriteOldSetup(ModelStart start, string path)
        {
            var setup = start.Run(() => start.Controller.ExtractSetup());
            setup.SoftwareInformation.MajorVersion = 0;
            setup.SoftwareInformation.MinorVersion = 9;
            using (var stream = new MemoryStream())
            using (var file = new OdatFile())
            {
                new XmlSerializer(typeof(ModelSetup)).Serialize(stream, setup);
                file.Create(path, FileMode.Create, RawCycleDataPlacementType.Historical);
                file.WriteModelSetup(stream.ToArray(), ModelFileAccess.SetupSectionVersion);
                file.SaveAndClose();
            }
        }

        /// <summary>
        /// M5: saves the setup and loads it back (a setup changed since comes back as saved; a setup of an old version is
        /// refused), records a short acquisition through a new stream, saves it, loads it back and previews the files.
        /// </summary>
        public static int SaveAndLoad(string rootFolder, int cycleCount)
        {
            using (var start = ModelStart.Create(rootFolder))
            {
                var files = start.Controller.FileController;
                var setups = Location(Path.Combine(start.RootFolder, "Setups"));
                var data = Location(Path.Combine(start.RootFolder, "Data"));
                string recorded = Record(start, cycleCount);
                Console.WriteLine($"recorded {Path.GetFileName(recorded)}: {CountCycles(start)} cycles, {new FileInfo(recorded).Length} bytes");

                start.Run(() =>
                {
                    string prefix = files.SaveNameGenerator.Prefix.Value;
                    files.SaveSetup(setups, "M5.ustp");
                    Console.WriteLine($"saved setup M5.ustp: {new FileInfo(Path.Combine(setups.FullPath, "M5.ustp")).Length} bytes, file name prefix '{prefix}'");
                    files.SaveNameGenerator.Prefix.Value = "Changed";
                    OpenResult loaded = files.LoadSetup(setups, "M5.ustp");
                    Console.WriteLine($"loaded setup: {Describe(loaded)}, file name prefix 'Changed' before, '{files.SaveNameGenerator.Prefix.Value}' after, " +
                                      $"current file {start.Controller.DelegatedFileAccess.CurrentFileName}");
                });

                WriteOldSetup(start, Path.Combine(setups.FullPath, "Old.ustp"));
                start.Run(() => Console.WriteLine($"setup of version 0.9: {Describe(files.LoadSetup(setups, "Old.ustp"))}, " +
                                                  $"current file {start.Controller.DelegatedFileAccess.CurrentFileName}"));

                start.Run(() =>
                {
                    files.SaveData(data, "M5.odat");
                    Console.WriteLine($"saved data M5.odat: current file {start.Controller.DelegatedFileAccess.CurrentFileName}");
                    OpenResult loaded = files.LoadData(data, "M5.odat", true);
                    Console.Write($"loaded data: {Describe(loaded)}, current file {start.Controller.DelegatedFileAccess.CurrentFileName}");
                });
                Console.WriteLine($", {CountCycles(start)} cycles");

                foreach (var path in new[] { Path.Combine(setups.FullPath, "M5.ustp"), Path.Combine(data.FullPath, "M5.odat"), Path.Combine(setups.FullPath, "Old.ustp") })
                {
                    FilePreviewInfo preview = start.Run(() => files.PreviewFile(path));
                    Console.WriteLine($"preview of {Path.GetFileName(path)}: {preview.Preview.Length} bytes" +
                                      (preview.Preview.Length >= 4 ? $" ({System.Text.Encoding.ASCII.GetString(preview.Preview, 1, 3)})" : "") +
                                      (preview.Error == null ? "" : $", error: {preview.Error}"));
                }
            }

            return 0;
        }

        /// <summary>
        /// M6: records a short acquisition, then exports the C-scan of the first C-scan source and the B-scan of the current group
        /// to text, and the raw cycles to a text dump.
        /// </summary>
        public static int Export(string rootFolder, int cycleCount)
        {
            using (var start = ModelStart.Create(rootFolder))
            {
                var files = start.Controller.FileController;
                string exports = Directory.CreateDirectory(Path.Combine(start.RootFolder, "Exports")).FullName;
                string recorded = Record(start, cycleCount);
                Console.WriteLine($"recorded {Path.GetFileName(recorded)}: {CountCycles(start)} cycles");

                int sources = start.Run(() => start.Controller.Groups.CurrentSelection.Value.CScanDataSources.Count);
                for (int source = 0; source < sources; source++)
                {
                    int index = source;
                    Print($"c-scan of source {index} ({start.Run(() => start.Controller.Groups.CurrentSelection.Value.CScanDataSources[index].Value)})",
                          start.Run(() => files.ExportCScanData(exports, index)));
                }

                string bscan = start.Run(() => files.ExportBScanData(exports));
                Print("b-scan", bscan);
                string raw = Path.Combine(exports, "RawCycles.txt");
                start.Run(() => files.ExportRawCycleData(raw));
                Print("raw cycles", raw);
            }

            return 0;
        }

        /// <summary>The number of cycles in the current data file.</summary>
        public static int CountCycles(ModelStart start)
        {
            string dump = Path.GetTempFileName();
            start.Run(() => start.Controller.DelegatedFileAccess.ExportRawCycleData(dump));
            int count = File.ReadLines(dump).Count(line => line.StartsWith("Cycle ", StringComparison.Ordinal));
            File.Delete(dump);
            return count;
        }

        private static string Describe(OpenResult result)
        {
            return result.AnyValidation ? "refused (" + string.Join(", ", result.Validation) + ")"
                                        : "applied" + (result.Adjustment.Any() ? " with adjustments " + string.Join(", ", result.Adjustment) : "");
        }

        private static void Print(string what, string path)
        {
            var lines = File.ReadAllLines(path);
            Console.WriteLine($"{what}: {Path.GetFileName(path)}, {lines.Length} lines");
            foreach (var line in lines.Take(30))
            {
                Console.WriteLine("  " + (line.Length > 110 ? line.Substring(0, 110) + " ..." : line));
            }
        }
    }
}
