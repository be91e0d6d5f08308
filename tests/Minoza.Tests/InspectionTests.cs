using System;
using System.IO;
using System.Linq;
using Minoza.Example;
using Xunit;

namespace Minoza.Tests
{
    /// <summary>
    /// The scan definition, encoders, presets and simulation (M19) through the model the start creates.
    /// </summary>
    [Collection("Model")]
    public class InspectionTests
    {
        [Fact]
        public void M19_PresetAppliedPutsItsEncodersOnTheAxesAndSimulatedPositionsReachTheInspection()
        {
            // The patch is 200 by 50 mm with a 2 mm scan step. 30.3 comes back as 30.313 because
            // 30.3 × 19.2 = 581.76 gives 582 steps, and 582 / 19.2 = 30.3125.
            var lines = ModelJobsInspection.DefineScan(Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N")), 200, 50, 2, "ChainScanner",
                                                       new[] { 30.3, 250 });

            // The default setup scans in time: a position preset is refused there.
            Assert.Contains(lines, line => line.StartsWith("scan position preset at 10 mm refused"));
            // The preset's encoders (their resolutions) are what the inspection uses once applied.
            Assert.Contains("preset applied: axes scan Encoder 1, index Encoder 2, encoders Encoder 1 Line Positive 19.2 steps/mm, Encoder 2 Line Positive 226.8 steps/mm", lines);
            // Cells count both ends: 200 / 2 + 1 = 101 and 50 / 1 + 1 = 51. The 0.01 mm fallback
            // gives 200 / 0.01 + 1 = 20001.
            Assert.Contains("inspection raster, axes scan Encoder 1, index Encoder 2; patch scan 0..200 mm by 2 (101 cells), index 0..50 mm by 1 (51 cells)", lines);
            // A resolution out of bounds is brought to the smallest one.
            Assert.Contains("scan resolution -2 mm: 0.01 mm (20001 cells)", lines);
            // Simulated counts come back as positions, to the encoder's resolution; past the patch is said so.
            Assert.Contains("encoders simulated at 30.3 and 25 mm: scan position 30.313 mm (out of patch False), index position 25 mm (out of patch False)", lines);
            // 250 mm is past the 200 mm patch end, so only the scan position is out. 25 mm stays
            // inside 0..50.
            Assert.Contains("encoders simulated at 250 and 25 mm: scan position 250 mm (out of patch True), index position 25 mm (out of patch False)", lines);
        }
    }
}
