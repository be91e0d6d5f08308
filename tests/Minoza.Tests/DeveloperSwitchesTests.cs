/*
 * Runs the example program in child processes to check that its F7 switch turns descriptor
 * validation and playback statistics on or off. Each run starts from a fresh copy of the build
 * folder, and only the printed output is asserted.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Minoza.Tests
{
    public class DeveloperSwitchesTests
    {
        /// <summary>Runs the start in a process of its own, from a copy of its folder: the switches are read once per process.</summary>
        private static string RunStart(string arguments)
        {
            // The folder of the built example; every file in it, including Example.exe, is copied
            // into the new folder.
            var source = Path.GetDirectoryName(typeof(Minoza.Example.Program).Assembly.Location);
            var folder = Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            // Run through mono with the copy as the working directory, so relative paths such as
            // data.odat resolve inside the copy.
            var start = new ProcessStartInfo("mono", $"Example.exe {arguments}")
            {
                WorkingDirectory = folder,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            using (var process = Process.Start(start))
            {
                // Standard error is drained asynchronously while standard output is read to its
                // end. Because both pipes keep draining, neither can fill up and block the child
                // before WaitForExit.
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A non-zero exit code fails the run, with both streams as the message.
                Assert.True(process.ExitCode == 0, output + error.Result);
                return output;
            }
        }

        [Fact]
        public void F7_ValidationsAndStatisticsFollowTheirFiles()
        {
            // With the switch on, the descriptor is refused and statistics are printed. With it
            // off, the descriptor is written and no Plyr line appears at all.
            var on = RunStart("F7 on data.odat 2,16,3");
            Assert.Contains("descriptor: refused", on);
            Assert.Contains("playback statistics: on", on);
            Assert.Contains("Plyr Bunch Size: 6 over 1 bunch(es)", on);

            var off = RunStart("F7 off data.odat 2,16,3");
            Assert.Contains("descriptor: written", off);
            Assert.Contains("playback statistics: off", off);
            Assert.DoesNotContain("Plyr", off);
        }
    }
}
