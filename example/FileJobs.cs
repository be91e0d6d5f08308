/*
 * Drives the RAW cycle data file components from a console, job by job. It builds cycles of a
 * group layout, writes them to .odat or OVD files, reads them back and counts those equal to the
 * ones written. It also plans section and disk sizes, plays positions through a data source into a
 * Recorder, and exercises the consistency validator and the developer settings. Write and WriteOvd
 * take a file through Create, SetPatchSize and Initialize with a template cycle before any cycle
 * is written, and SaveAndClose after; they return the written cycles keyed by the position a
 * reader will find them at, which the reading jobs look up. Each job returns 0 when it completes
 * and prints its results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Minoza.DataAbstraction.RAWCycleDataFile;
using Minoza.DataAbstraction.RawCycleFile;
using Minoza.DataComponent;
using Minoza.DataComponent.RawCycleStream;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.RAWCycleData.File;
using Minoza.DataLayerToolbox.RawCycleData;
using Version = Minoza.Foundation.ExtensibleFile.Version;
using VersionQualifier = Minoza.Foundation.ExtensibleFile.VersionQualifier;

namespace Minoza.Example
{
    /// <summary>
    /// The jobs of the RAW cycle data file (005): write, read, size, play and check cycles.
    /// </summary>
    public static class FileJobs
    {
        /// <summary>Version given to the setup and preview sections.</summary>
        public static readonly Version SetupVersion = new Version(1, 0, VersionQualifier.PreRelease, 0);

        /// <summary>A cycle of the layout, filled by the builder and marked with its id so that no two cycles are equal.</summary>
        public static RawCycleDataImpl CreateCycle(RawCycleDataBuilder builder, ulong cycleId)
        {
            // The builder gives a cycle laid out for the groups; the marks below make cycles with
            // different ids differ in their data.
            var cycle = builder.CreateRawCycle(cycleId);
            foreach (var zone in cycle.AscanAmplitude16.DiscreteMemoryZones)
            {
                // The first 16-bit sample of each A-scan zone holds the id cast to short, so id 5
                // puts 5 in every first sample.
                zone[0] = (short)cycleId;
            }
            // The low bit of the id becomes the digital input mask: even ids give 0, odd ids 1.
            cycle.ConcreteDigitalInput.InputsMask = cycleId & 1;
            return cycle;
        }

        /// <summary>
        /// F1: writes an .odat file. Historical: <paramref name="cycleCount"/> cycles after each other in a patch of
        /// <paramref name="patch"/>[0] (wrapping around past it). Encoder: one cycle at each position of the 2-D patch.
        /// Then the setup and preview sections. Returns the cycles written by position.
        /// </summary>
        public static Dictionary<Position, RawCycleDataImpl> Write(string path, bool encoder, long[] patch, int cycleCount, List<Group> groups)
        {
            // A single builder makes every cycle, so all share the same layout and the one
            // descriptor that the read jobs expect.
            var builder = new RawCycleDataBuilder(groups);
            var written = new Dictionary<Position, RawCycleDataImpl>();
            var file = new OdatFile();
            // The placement is chosen here: Encoder places cycles by 2-D position, Historical
            // appends them one after another.
            file.Create(path, FileMode.Create, encoder ? RawCycleDataPlacementType.Encoder : RawCycleDataPlacementType.Historical);
            file.SetPatchSize(encoder ? new Size(patch[0], patch[1]) : new Size(patch[0]));
            // Initialize takes a template cycle for the layout before any cycle is written.
            file.Initialize(CreateCycle(builder, 0));
            if (encoder)
            {
                // Ids run row by row, scan outer and index inner: a 3x2 patch gives (0,0)#0,
                // (0,1)#1, (1,0)#2 and so on up to (2,1)#5.
                ulong id = 0;
                for (long scan = 0; scan < patch[0]; scan++)
                {
                    for (long index = 0; index < patch[1]; index++)
                    {
                        var cycle = CreateCycle(builder, id++);
                        var position = new Position(scan, index);
                        file.WriteAt(position, cycle);
                        written[position] = cycle;
                    }
                }
            }
            else
            {
                // WriteNext appends; the map is first keyed by write order and remapped below.
                for (int i = 0; i < cycleCount; i++)
                {
                    var cycle = CreateCycle(builder, (ulong)i);
                    file.WriteNext(cycle);
                    written[new Position(i)] = cycle;
                }
                // A historical file is read oldest first: position 0 is the oldest cycle kept.
                var kept = Math.Min(cycleCount, patch[0]);
                // For 7 cycles in a patch of 5, kept is 5 and position p maps to the cycle written
                // at 2 + p, so positions 0 to 4 hold cycles 2 to 6.
                written = Enumerable.Range(0, (int)kept).ToDictionary(p => new Position(p), p => written[new Position(cycleCount - kept + p)]);
            }
            // The business setup embeds the layout as text from Describe; all three sections are
            // written after the cycles and before SaveAndClose.
            file.WriteBusinessSetup(Encoding.UTF8.GetBytes("<BusinessSetup layout=\"" + Describe(groups) + "\"/>"), SetupVersion);
            file.WriteModelSetup(Encoding.UTF8.GetBytes("<ModelSetup/>"), SetupVersion);
            // The preview is a four-byte payload, enough for ReadPreview to report a length.
            file.WritePreview(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, SetupVersion);
            // SaveAndClose ends the write; the file is reopened read-only by the read jobs.
            file.SaveAndClose();
            return written;
        }

        /// <summary>Opens an .odat file for reading.</summary>
        public static OdatFile OpenForReading(string path)
        {
            var file = new OdatFile();
            // Opens the existing file read-only; the caller disposes it.
            file.Open(path, RawCycleStreamMode.ReadOnly, FileMode.Open, false);
            return file;
        }

        /// <summary>
        /// True when two cycles hold the same data, field by field. The configuration of a cycle read follows its
        /// descriptor, so of the configuration only the stopping count, the descriptor's key, is compared.
        /// </summary>
        public static bool AreEqual(IRawCycleData a, IRawCycleData b)
        {
            // Fields are compared one by one; of the configuration only the stopping count is
            // compared.
            return a.Information.CycleId == b.Information.CycleId && a.Information.TimeStamp == b.Information.TimeStamp
                   && a.Information.ConfigId.StoppingAcquisition == b.Information.ConfigId.StoppingAcquisition && a.DigitalInput.Equals(b.DigitalInput) && a.TfmCycleInfo.Equals(b.TfmCycleInfo)
                   && Same(a.Encoders, b.Encoders) && Same(a.ContextCycleInfo, b.ContextCycleInfo) && Same(a.AscanData, b.AscanData)
                   && Same(a.AscanAmplitude16, b.AscanAmplitude16) && Same(a.AscanAmplitudeNormalized, b.AscanAmplitudeNormalized)
                   && Same(a.CscanData, b.CscanData) && Same(a.CscanValue, b.CscanValue)
                   && Same(a.TfmAmplitudeNormalized, b.TfmAmplitudeNormalized) && Same(a.TFMColumnData, b.TFMColumnData)
                   && Same(a.Descriptor.AscanDescriptors, b.Descriptor.AscanDescriptors) && Same(a.Descriptor.CscanDescriptors, b.Descriptor.CscanDescriptors);
        }

        private static bool Same<T>(BaseUtil.Net.MemoryZone.IMemoryZoneCollection<T> a, BaseUtil.Net.MemoryZone.IMemoryZoneCollection<T> b) where T : struct
        {
            // Zone counts must match first, then each zone pair must have the same item count and
            // the same memory contents, compared as arrays.
            return a.DiscreteMemoryZones.Count == b.DiscreteMemoryZones.Count
                   && a.DiscreteMemoryZones.Zip(b.DiscreteMemoryZones, (x, y) => x.Count == y.Count && x.Memory.ToArray().SequenceEqual(y.Memory.ToArray())).All(same => same);
        }

        /// <summary>F1 and F2 from the start: writes, then reads every cycle back.</summary>
        public static int WriteAndRead(string path, string placement, string patchText, int cycleCount, List<Group> groups)
        {
            // Only the word encoder, in any case, selects encoder placement; any other text writes
            // a historical file.
            var encoder = placement.Equals("encoder", StringComparison.OrdinalIgnoreCase);
            // A patch text such as 4x3 gives [4, 3]; historical files use only the first number,
            // while encoder files need two.
            var patch = patchText.Split('x').Select(long.Parse).ToArray();
            var written = Write(path, encoder, patch, cycleCount, groups);
            // For a historical file the count written is cycleCount, while the map holds only the
            // cycles kept.
            Console.WriteLine($"wrote {path}: {placement}, patch {patchText}, {(encoder ? written.Count : cycleCount)} cycles of {Describe(groups)}, {new FileInfo(path).Length} bytes on disk");

            using (var file = OpenForReading(path))
            {
                // Every position the file reports is read back and compared with the cycle written
                // there.
                var positions = file.GetAllPositions();
                Console.WriteLine($"read: mode {file.StreamMode}, placement {file.DataPlacement}, patch {file.GetPatchSize()}, " +
                                  $"{positions.Count} positions from {file.GetPositionMin()} to {file.GetPositionMax()}");
                int equal = 0;
                foreach (var position in positions)
                {
                    var status = file.ReadAt(position, out var cycle);
                    // A cycle counts only when the position exists and every compared field
                    // matches.
                    if (status == PositionStatus.Existing && AreEqual(cycle, written[position]))
                    {
                        equal++;
                    }
                }
                Console.WriteLine($"cycles equal to those written: {equal} of {positions.Count}");
                // Single expects exactly one descriptor, since all cycles came from one builder,
                // and throws otherwise.
                var descriptor = file.GetDescriptors().Single();
                Console.WriteLine($"descriptors: {file.GetDescriptors().Count}, a-scans {descriptor.AscanDescriptors.TotalCount}, " +
                                  $"c-scans {descriptor.CscanDescriptors.TotalCount}, tfm columns {descriptor.TfmColumnDescriptor.TotalCount}");
                // A position past the patch: one scan beyond the last for encoder files, five
                // beyond the capacity for historical ones; its read status is printed.
                var outside = encoder ? new Position(patch[0], 0) : new Position(patch[0] + 5);
                Console.WriteLine($"read at {outside}: {file.ReadAt(outside, out _)}");
                // A copy of SetupVersion is passed by ref to each read.
                var version = SetupVersion;
                Console.WriteLine($"business setup ({version}): {Encoding.UTF8.GetString(file.ReadBusinessSetup(ref version))}");
                Console.WriteLine($"model setup: {Encoding.UTF8.GetString(file.ReadModelSetup(ref version))}, preview: {file.ReadPreview(ref version).Length} bytes");
                // X8 prints the checksum as eight hex digits.
                Console.WriteLine($"checksum of the data: {file.ComputeChecksumOnData():X8}");
            }
            return 0;
        }

        /// <summary>F3: data section size and disk space for a patch of the layout.</summary>
        public static int PlanSize(string path, string patchText, List<Group> groups)
        {
            // The patch text works as in WriteAndRead; with one number it is a 1-D size, otherwise
            // the first two numbers make a 2-D size.
            var patch = patchText.Split('x').Select(long.Parse).ToArray();
            var size = patch.Length == 1 ? new Size(patch[0]) : new Size(patch[0], patch[1]);
            // 1000 gives 1,000 cycles and 40x25 gives 40 * 25 = 1,000 cycles.
            var cycles = patch.Length == 1 ? patch[0] : patch[0] * patch[1];
            Console.WriteLine($"data section for {cycles} cycles: {OdatFile.DataSectionSizeInBytesFor(cycles, groups)} bytes");
            // 100 * 1024 * 1024 = 104,857,600 bytes is the file size asked about.
            Console.WriteLine($"cycles in a 100 MB file: {OdatFile.RawCycleCountForTotalFileSizeInBytes(100 * 1024 * 1024, groups)}");
            var diskSpace = new X3FileDiskSpace();
            // The disk space is computed for the disk of path; a null AdjustedPatchSize is printed
            // as fits.
            diskSpace.Compute(path, groups, size);
            Console.WriteLine($"on the disk of {path}: data section {diskSpace.DataSectionSizeInBytes} bytes, file {diskSpace.TotalFileSizeInBytes} bytes, " +
                              $"patch {(diskSpace.AdjustedPatchSize == null ? "fits" : "adjusted to " + diskSpace.AdjustedPatchSize)}");
            return 0;
        }

        /// <summary>Receives played cycles.</summary>
        public sealed class Recorder : IRawCycleDataSourceCallBack
        {
            /// <summary>Positions and cycle ids received, in order.</summary>
            public readonly List<Tuple<Position, ulong>> Received = new List<Tuple<Position, ulong>>();

            /// <summary>Set when the playback ends.</summary>
            public readonly ManualResetEventSlim Finished = new ManualResetEventSlim();

            public void Push(IRawCycleData rawCycle, PushParameter parameters)
            {
                // A clone of the patch position is stored with the cycle id, in the order cycles
                // are pushed.
                Received.Add(Tuple.Create(parameters.PatchPosition.Clone(), rawCycle.Information.CycleId));
            }

            public void PlaybackFinished()
            {
                // The end of playback sets Finished.
                Finished.Set();
            }

            /// <summary>
            /// An error is printed and also sets Finished, so either way the playback reports an
            /// end.
            /// </summary>
            public void Error(Exception exception)
            {
                Console.WriteLine($"playback error: {exception.Message}");
                Finished.Set();
            }
        }

        /// <summary>Plays a set of positions of a file into a recorder and returns what it received.</summary>
        public static List<Tuple<Position, ulong>> Play(RawCycleFileDataSource source, IReadOnlyCollection<Position> positions)
        {
            // The recorder is attached before Start and detached after Stop; PlayAsync is waited
            // on, so the received list is complete when returned.
            var recorder = new Recorder();
            source.SetCallBack(recorder);
            source.Start();
            source.FilePlayer.PlayAsync(positions, null, CancellationToken.None).Wait();
            source.Stop();
            source.SetCallBack(null);
            return recorder.Received;
        }

        /// <summary>F5: writes an encoder file of the patch, then plays it over a box, a sparse set and the box in reverse.</summary>
        public static int PlayBack(string path, string patchText, List<Group> groups)
        {
            // Writes an encoder file; the cycle count is not used by encoder placement, so 0 is
            // passed.
            Write(path, true, patchText.Split('x').Select(long.Parse).ToArray(), 0, groups);
            using (var file = OpenForReading(path))
            using (var source = new RawCycleFileDataSource(file))
            {
                // The patch is taken from the file rather than the text, so the positions below
                // follow what was stored.
                var size = file.GetPatchSize();
                var patch = new[] { size[0], size[1] };
                // A box with corners (1,0) and (last scan, 1).
                var box = source.CreateBoxPositionCollection(new Position(1, 0), new Position(patch[0] - 1, 1));
                Print("box", Play(source, box));
                // Three positions given out of order: the first, the last, then (1,0), to show the
                // order the player pushes them in.
                var sparse = source.CreatePositionCollection(new[] { new Position(0, 0), new Position(patch[0] - 1, patch[1] - 1), new Position(1, 0) });
                Print("sparse", Play(source, sparse));
                ((IBidirectionalPositionCollection)box).DefaultEnumeratorIsReversed = true;
                Print("reverse", Play(source, box));
            }
            return 0;
        }

        private static void Print(string name, List<Tuple<Position, ulong>> received)
        {
            // Prints each received item as position#cycle id, in the order received.
            Console.WriteLine($"{name}: {string.Join(" ", received.Select(r => $"{r.Item1}#{r.Item2}"))}");
        }

        /// <summary>
        /// F4: writes an OVD (HDF5) file with a cycle at each position of the patch, then opens it, gives it its patch
        /// (an OVD file does not keep it) and reads the cycles back. Returns the cycles written by position.
        /// </summary>
        public static Dictionary<Position, RawCycleDataImpl> WriteOvd(string path, long[] patch, List<Group> groups)
        {
            var builder = new RawCycleDataBuilder(groups);
            var written = new Dictionary<Position, RawCycleDataImpl>();
            var file = new OvdFile();
            // OVD files use Continuous placement; the positions come from GetAllPositions once the
            // patch is set.
            file.Create(path, FileMode.Create, RawCycleDataPlacementType.Continuous);
            file.SetPatchSize(OvdSize(patch));
            file.Initialize(CreateCycle(builder, 0));
            ulong id = 0;
            foreach (var position in file.GetAllPositions())
            {
                // The id is incremented before the C-scans are marked, so the cycle with id 0 gets
                // Peak 1 and AbsolutePositionPeak 1e-6.
                var cycle = CreateCycle(builder, id++);
                foreach (var zone in cycle.CscanData.DiscreteMemoryZones)
                {
                    // Only the first item of each C-scan zone is marked.
                    zone[0] = new RawCScan { Peak = (int)id, AbsolutePositionPeak = id * 1e-6f };
                }
                file.WriteAt(position, cycle);
                written[position] = cycle;
            }
            // SaveAndClose ends the write; OpenOvd reopens the file for reading.
            file.SaveAndClose();
            return written;
        }

        /// <summary>Opens an OVD file for reading with its patch.</summary>
        public static OvdFile OpenOvd(string path, long[] patch)
        {
            var file = new OvdFile();
            file.Open(path, RawCycleStreamMode.ReadOnly, FileMode.Open, false);
            // The patch is set again after opening, before any position is asked for.
            file.SetPatchSize(OvdSize(patch));
            return file;
        }

        /// <summary>True when the A-scans, their metadata and the C-scans of two cycles are equal: what an OVD file keeps.</summary>
        public static bool AreEqualInOvd(IRawCycleData a, IRawCycleData b)
        {
            // Only A-scan amplitudes, A-scan metadata, C-scans and their descriptors are compared.
            return Same(a.AscanAmplitude16, b.AscanAmplitude16) && Same(a.AscanData, b.AscanData) && Same(a.CscanData, b.CscanData)
                   && Same(a.Descriptor.AscanDescriptors, b.Descriptor.AscanDescriptors) && Same(a.Descriptor.CscanDescriptors, b.Descriptor.CscanDescriptors);
        }

        private static Size OvdSize(long[] patch)
        {
            // One number gives a 1-D size, more give a 2-D size from the first two.
            return patch.Length == 1 ? new Size(patch[0]) : new Size(patch[0], patch[1]);
        }

        /// <summary>F4 from the start.</summary>
        public static int WriteAndReadOvd(string path, string patchText, List<Group> groups)
        {
            var patch = patchText.Split('x').Select(long.Parse).ToArray();
            var written = WriteOvd(path, patch, groups);
            Console.WriteLine($"wrote {path}: patch {patchText}, {written.Count} cycles of {Describe(groups)}, {new FileInfo(path).Length} bytes");
            using (var file = OpenOvd(path, patch))
            {
                var positions = file.GetAllPositions();
                // Counts positions read as Existing whose cycle equals the one written there.
                var equal = positions.Count(p => file.ReadAt(p, out var cycle) == PositionStatus.Existing && AreEqualInOvd(cycle, written[p]));
                var descriptor = file.GetDescriptors().Single();
                Console.WriteLine($"read: {positions.Count} positions from {file.GetPositionMin()} to {file.GetPositionMax()}, " +
                                  $"{equal} cycles equal to those written; descriptors: a-scans {descriptor.AscanDescriptors.TotalCount}, " +
                                  $"c-scans {descriptor.CscanDescriptors.TotalCount}");
            }
            return 0;
        }

        /// <summary>
        /// F7: turns the developer validations and the playback statistics on or off with their files beside the
        /// assembly (Minoza.developpersettings, App.ini), before anything reads them; then writes a cycle that
        /// disagrees with its descriptor, and plays a file back.
        /// </summary>
        public static int DeveloperSwitches(bool on, string path, List<Group> groups)
        {
            // Both files sit beside the assembly of DeveloperSettings and are deleted first, so
            // the off run leaves neither behind.
            var folder = Path.GetDirectoryName(typeof(DeveloperSettings).Assembly.Location);
            var settingsPath = Path.Combine(folder, "Minoza.developpersettings");
            var iniPath = Path.Combine(folder, Minoza.DataLayerToolbox.Tools.AppIni.FileName);
            File.Delete(settingsPath);
            File.Delete(iniPath);
            if (on)
            {
                var settings = new DeveloperSettings();
                // All validations are turned on and the settings saved as XML.
                settings.ActivateAllValidations();
                using (var writer = new StreamWriter(settingsPath))
                {
                    new System.Xml.Serialization.XmlSerializer(typeof(DeveloperSettings)).Serialize(writer, settings);
                }
                // Turns on the live timings with the file player shown and a sliding window of 5.
                File.WriteAllText(iniPath, "[LiveTimings]\nEnabled=true\nShowFilePlayer=true\nSlidingWindow=5\n");
            }

            var builder = new RawCycleDataBuilder(groups);
            var cycle = builder.CreateRawCycle(1);
            // The descriptor comes from a layout with one more A-scan point per group, so the
            // cycle's zones disagree with it.
            cycle.Descriptor = new RawCycleDataBuilder(groups.Select(g => new Group { AscanCount = g.AscanCount, AscanPointCount = g.AscanPointCount + 1, CscanCountPerAscan = g.CscanCountPerAscan }).ToList()).GetDescriptor();
            var file = new OdatFile();
            file.Create(path, FileMode.Create, RawCycleDataPlacementType.Historical);
            // A historical file of two cycles is enough to try one write.
            file.SetPatchSize(new Size(2));
            // Whether the write is refused depends on the validations now on; only
            // InvalidDataException is caught and reported.
            try
            {
                file.WriteNext(cycle);
                Console.WriteLine("cycle disagreeing with its descriptor: written");
            }
            catch (InvalidDataException e)
            {
                Console.WriteLine($"cycle disagreeing with its descriptor: refused ({e.Message})");
            }
            // DiscardAndClose closes the file without saving.
            file.DiscardAndClose();

            // Prints whether the playback statistics are on.
            Console.WriteLine($"playback statistics: {(Minoza.DataAbstraction.RAWCycleDataFile.Diagnostic.Statistics.IsEnabled ? "on" : "off")}");
            // Writes a 3x2 encoder file over the same path for the playback.
            Write(path, true, new long[] { 3, 2 }, 0, groups);
            using (var read = OpenForReading(path))
            using (var source = new RawCycleFileDataSource(read))
            {
                read.GetPatchSize();
                // The box spans the whole 3x2 patch, from (0,0) to (2,1).
                Play(source, source.CreateBoxPositionCollection(new Position(0, 0), new Position(2, 1)));
            }
            var statistics = Minoza.DataAbstraction.RAWCycleDataFile.Diagnostic.Statistics.Instance;
            // Statistics are printed only when an instance exists.
            if (statistics != null)
            {
                var value = statistics.Get();
                var titles = Minoza.DataAbstraction.RAWCycleDataFile.Diagnostic.Statistics.Titles();
                // The first four titles go with bunch size, total time, read time and push time in
                // that order; F3 prints three decimals.
                Console.WriteLine($"{titles[0]}: {value.BunchSize.Mean} over {value.BunchSize.Count} bunch(es)");
                Console.WriteLine($"{titles[1]}: {value.TotalTime.Mean:F3}");
                Console.WriteLine($"{titles[2]}: {value.ReadTime.Mean:F3}");
                Console.WriteLine($"{titles[3]}: {value.PushTime.Mean:F3}");
            }
            return 0;
        }

        /// <summary>F6: the validator accepts a built cycle and rejects one whose zones disagree with its descriptor.</summary>
        public static int Validate(List<Group> groups)
        {
            // A cycle from the builder agrees with its descriptor, so Validate returns without
            // throwing.
            var validator = new RawCycleDataConsistencyValidator();
            var builder = new RawCycleDataBuilder(groups);
            var cycle = builder.CreateRawCycle(1);
            validator.Validate(cycle);
            Console.WriteLine("built cycle: consistent");
            var other = builder.CreateRawCycle(2);
            var layout = groups.Select(g => new Group { AscanCount = g.AscanCount, AscanPointCount = g.AscanPointCount + 1, CscanCountPerAscan = g.CscanCountPerAscan }).ToList();
            // The other cycle gets the descriptor of a layout with one more A-scan point per
            // group.
            other.Descriptor = new RawCycleDataBuilder(layout).GetDescriptor();
            // A rejection surfaces as InvalidDataException, which is caught and printed.
            try
            {
                validator.Validate(other);
                Console.WriteLine("cycle with another descriptor: consistent");
            }
            catch (InvalidDataException e)
            {
                Console.WriteLine($"cycle with another descriptor: rejected ({e.Message})");
            }
            return 0;
        }

        private static string Describe(List<Group> groups)
        {
            // Each group becomes five comma-separated numbers and groups are joined by spaces: a
            // group of 2 A-scans of 256 points, 1 C-scan per A-scan and no TFM gives 2,256,1,0,0.
            return string.Join(" ", groups.Select(g => $"{g.AscanCount},{g.AscanPointCount},{g.CscanCountPerAscan},{g.TfmColumnCount},{g.TfmPointCountPerColumn}"));
        }
    }
}
