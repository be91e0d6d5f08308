/*
 * Drives the model's file controller from ModelStart roots in fresh temp folders. It covers saving
 * and reloading setups and recorded data, previews of setup files, and the C-scan, B-scan and
 * raw-cycle exports. Cycles are recorded first through ModelFileJobs, and each controller call is
 * made inside start.Run, which also returns the call's result. The Model collection makes xUnit
 * run these tests one after another with the other Model classes rather than in parallel.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Minoza.Example;
using Xunit;

namespace Minoza.Tests
{
    [Collection("Model")]
    public class FileAccessTests
    {
        private static string NewRoot()
        {
            // A new unique folder per test, so saved files never collide between runs.
            return Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void M5_SetupAndRecordedDataAreSavedAndLoadedBack()
        {
            using (var start = ModelStart.Create(NewRoot()))
            {
                var files = start.Controller.FileController;
                var setups = ModelFileJobs.Location(Path.Combine(start.RootFolder, "Setups"));
                var data = ModelFileJobs.Location(Path.Combine(start.RootFolder, "Data"));
                // Four cycles are recorded before any load, and an old-format setup is written
                // beside the one saved later.
                ModelFileJobs.Record(start, 4);
                ModelFileJobs.WriteOldSetup(start, Path.Combine(setups.FullPath, "Old.ustp"));

                start.Run(() =>
                {
                    // The prefix is part of the setup. It is changed after saving, so a successful
                    // load shows by putting the saved value back.
                    var prefix = files.SaveNameGenerator.Prefix.Value;
                    files.SaveSetup(setups, "Test.ustp");
                    files.SaveNameGenerator.Prefix.Value = "Changed";
                    Assert.False(files.LoadSetup(setups, "Test.ustp").AnyValidation);
                    Assert.Equal(prefix, files.SaveNameGenerator.Prefix.Value);

                    files.SaveNameGenerator.Prefix.Value = "Changed";
                    // A setup of an older version is refused with SetupVersionNotLatest and none
                    // of it is applied, so the changed prefix stays.
                    var refused = files.LoadSetup(setups, "Old.ustp");
                    Assert.True(refused.AnyValidation);
                    Assert.Contains("SetupVersionNotLatest", refused.Validation);
                    Assert.Equal("Changed", files.SaveNameGenerator.Prefix.Value);

                    files.SaveData(data, "Test.odat");
                    // Loading data sets the delegated access's current file name, and the four
                    // recorded cycles are still counted after Run.
                    Assert.False(files.LoadData(data, "Test.odat", true).AnyValidation);
                    Assert.Equal("Test.odat", start.Controller.DelegatedFileAccess.CurrentFileName);
                });
                Assert.Equal(4, ModelFileJobs.CountCycles(start));

                var preview = start.Run(() => files.PreviewFile(Path.Combine(setups.FullPath, "Test.ustp")));
                Assert.Null(preview.Error);
                // A PNG file starts with one non-ASCII byte followed by the letters PNG, so bytes
                // 1 to 3 identify the preview image.
                Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(preview.Preview, 1, 3));
                // The old setup gives a preview error instead of an image.
                Assert.NotNull(start.Run(() => files.PreviewFile(Path.Combine(setups.FullPath, "Old.ustp"))).Error);
            }
        }

        [Fact]
        public void M6_ExportsWriteTheValuesAfterTheHeaders()
        {
            using (var start = ModelStart.Create(NewRoot()))
            {
                var files = start.Controller.FileController;
                var exports = Directory.CreateDirectory(Path.Combine(start.RootFolder, "Exports")).FullName;
                ModelFileJobs.Record(start, 3);

                // Header lines are the ones holding " = ". SkipWhile stops at the first line
                // without it, so every header must come before the values.
                var cscan = File.ReadAllLines(start.Run(() => files.ExportCScanData(exports, 0)));
                var body = cscan.SkipWhile(line => line.Contains(" = ")).ToList();
                Assert.Contains(cscan, line => line.StartsWith("Type = C-Scan", StringComparison.Ordinal));
                // Three recorded cycles give three C-scan rows, and every cell is either ND or a
                // number in invariant culture.
                Assert.Equal(3, body.Count);
                Assert.All(body, line => Assert.True(line.Split('\t').All(value => value == "ND" || double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _))));

                var bscan = File.ReadAllLines(start.Run(() => files.ExportBScanData(exports)));
                // The sample count is the text after '=' on the USound Qty. header. Each A-scan
                // line must hold that many tab-separated values, and the number of lines is
                // expected to be a multiple of three.
                var samples = int.Parse(bscan.Single(line => line.StartsWith("USound Qty.", StringComparison.Ordinal)).Split('=')[1]);
                var ascans = bscan.SkipWhile(line => line.Contains(" = ")).ToList();
                Assert.Equal(0, ascans.Count % 3);
                Assert.All(ascans, line => Assert.Equal(samples, line.Split('\t').Length));

                var raw = Path.Combine(exports, "raw.txt");
                start.Run(() => files.ExportRawCycleData(raw));
                // The raw export writes one line starting with "Cycle " per recorded cycle.
                Assert.Equal(3, File.ReadLines(raw).Count(line => line.StartsWith("Cycle ", StringComparison.Ordinal)));
            }
        }
    }
}
