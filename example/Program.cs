/*
 * Runs one job per command line and turns its outcome into the process exit code. Main matches the
 * first argument, ignoring case, and parses the remaining arguments by position with int, double,
 * uint, long or Enum parsers. Each parsed argument goes to a job method here or in the job
 * classes. Jobs that return their lines go through Print, which writes them and returns 0; the
 * others return their own code, and an empty or unknown command prints Usage and returns 1.
 * ParseLayout turns 'a,b,c[,d[,e]]' arguments into the Group list that the raw cycle, GPU buffer
 * and file jobs share. The T jobs are implemented in this class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.Data;
using Minoza.DataLayerToolbox.GpuBufferAllocator;
using Minoza.DataLayerToolbox.HsgUtils;
using Minoza.DataLayerToolbox.RAWCycleData.File;
using Minoza.DataLayerToolbox.RawCycleData;

namespace Minoza.Example
{
    /// <summary>
    /// The start: does the host's part and runs one job per command.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The text is not checked against the switch in Main, so a command added there is listed
        /// here only if it is added by hand; its order does not follow the switch.
        /// </summary>
        private const string Usage =
            "usage: <command> <args>\n" +
            "  layout: one group per argument, 'ascans,points,cscansPerAscan,tfmColumns,tfmPointsPerColumn'\n" +
            "  T1 <layout>                      build a raw cycle and clone its descriptor\n" +
            "  T2 <buffers> <cycles> <layout>   acquire, recycle and release GPU display buffers\n" +
            "  T3 <sampleMin> <sampleMax> <valueMin> <valueMax> <samples...>   convert samples to amplitudes\n" +
            "  T4 <dump file>                   dump the HAL state\n" +
            "  L1 <folder> [Name=value...]      open a legacy setup file (header changed by the values) into the current setup, preview; one refused\n" +
            "  L2 <folder> <patch> [time]       convert a legacy data file of a cycle per position into an X3 RAW file, read it back; one refused\n" +
            "  L3 <type.value...>               map legacy values (e.g. tagESizingType.E_SIZING_TYPE_20DB) to the setup's\n" +
            "  F1 <file> historical|encoder <patch> <cycles> <layout>   write an .odat file and read it back (F1, F2)\n" +
            "  F4 <file> <patch> <layout>       write an OVD (HDF5) file at each position of the patch and read it back\n" +
            "  F3 <file> <patch> <layout>       data section size and disk space for a patch\n" +
            "  F5 <file> <patch> <layout>       write an encoder file, play it over a box, a sparse set, the box reversed\n" +
            "  F7 on|off <file> <layout>        developer validations and playback statistics switched by their files\n" +
            "  F6 <layout>                      check cycles against their descriptor\n" +
            "  M1 <root folder>                 start the model: groups and layout, detach and attach again, dispose\n" +
            "  M2 <root folder>                 setup, acquisition, pause/resume, analysis, acquisition, calibration, setup (refused), ...\n" +
            "  M3 <root folder> <rate Hz> <PRF Hz> <cycles while paused> <disk reserve MB>   rates, PRF, max scan speed, envelope, pause, overflow, low disk space\n" +
            "  M4 <root folder> <file name prefix>   extract, validate, apply and compare the setup\n" +
            "  M7 <root folder> <form file> <data file name> <cycles>   identity, storage locations, traceability of a recorded data file\n" +
            "  M8 <root folder> <latitude> <longitude>   the GPS receiver's fix geo-tags the setup while the service is enabled\n" +
            "  M5 <root folder> <cycles>        save and load a setup, record cycles through a new stream, save and load them, previews\n" +
            "  M6 <root folder> <cycles>        record cycles, export the C-scan and B-scan to text and the raw cycles\n" +
            "  M9 <root folder> <probe model> <serial number> <frequency MHz>   probe database: browse, add, update, remove, export, import, refusals\n" +
            "  M10 <root folder> <probe model> <elements> <wedge angle>   probe assemblies: configure, add, refuse, remove, clone, receiver\n" +
            "  M11 <root folder> <plate thickness> <pipe diameter> <pipe thickness> <bar diameter> <material>   specimen: plate, pipe, bar, material\n" +
            "  M12 <root folder> <plate thickness> <groove depth> <groove width>   weld templates, HAZ, fill; custom DXF weld overlay\n" +
            "  M13 <root folder> <PA transducer,wedge> <UT transducer,wedge>   create, clone, select and remove groups; the group limit\n" +
            "  M14 <root folder> <first,last,step> <law>...   focal laws: sectorial sweep, linear, compound, custom law file ('angle first-element aperture' a law), conventional\n" +
            "  M15 <root folder> <index min,max,step> <depth min,max>   TFM group: computation zone, columns, zone of influence, a zone too large\n" +
            "  M16 <root folder> <gain dB> <start,range mm> <frequency MHz> <velocity m/s>   gain, A-scan window, pulser and filters, velocity, wedge delay, units\n" +
            "  M17 <root folder> <gate A start,width,threshold> <gate B start,width> <thickness min,max>   gates, thickness, C-scan sources\n" +
            "  M19 <root folder> <scan mm> <index mm> <resolution mm> <preset> <scan positions...>   raster patch, preset encoders, simulated positions\n" +
            "  M20 <root folder> <distance mm> <steps>   calibrate the first encoder: the probe moved the distance while it counted the steps\n" +
            "  M21 <root folder> <block velocity m/s> <wedge delay us> <first echo mm> <second echo mm>   velocity, wedge delay, both combined, on a block\n" +
            "  M22 <root folder> <sound path mm>:<amplitude %>...   sensitivity on the first reflector, TCG points on each\n" +
            "  M23 <root folder> <UT transducer,wedge> <hole mm> <registration level mm> <sound path mm>:<amplitude %>...   conventional group: DAC on flat bottom holes, DGS on the first\n" +
            "  M24 <root folder> <UT transducer,wedge> <sound path mm>:<amplitude %> <sound path mm>:<amplitude %> <probe separation mm> <thickness mm> <lateral wave> <back wall>   state a calibration changes and puts back, set to reference, envelope; TOFD calibrations\n" +
            "  M25 <root folder> <cycles> DAC|DGS|TCG <µs:value...>   the sizing type, the engine's curve: the A-scan's curve, the sizing reading\n" +
            "  M26 <root folder> <cycles> <scan reference> <scan measure> <list> <readings...>   the reading catalogue; readings set into a list, their values\n" +
            "  M27 <root folder> <cycles> <scan> <reference> <measure>   data cursor, cursor pairs of each axis, moving modes, C-scan clicks\n" +
            "  M28 <root folder> <cycles> <scan> <comment> <defect type>   indications: add, edit, remove (twice), capacity, cleared by setup\n" +
            "  M29 <root folder> <cycles> [layouts...]   layouts offered (TFM end refused); each shown in acquisition: what its scans received\n" +
            "  M30 <root folder> <cycles> <zoom> <pan>   record, zoom and pan the ACS layout's axes in analysis, reset; refused in acquisition\n" +
            "  M33 <root folder> <cycles>       record; in analysis the data cursor plays each cycle, play all, not on layout A (refused), a loaded file\n" +
            "  M34 <root folder> <alarm> And|Or <count>   alarm with no group (refused), on the current group's gate A and thickness, enabled\n" +
            "  M35 <root folder> <input>=<command>...     digital inputs: the host's actions, enabled in setup (refused), in acquisition, triggered\n" +
            "  M31 <root folder> <plate thickness> <colours...>   palettes (one replaced, one refused); gates, weld, legs, echoes, grid, envelope on the ACS layout; the TCG envelope scan's overlays\n" +
            "  M32 <root folder> <first,last,step> <plate thickness>   a sectorial sweep's beams, their ray tracing, the scan plans\n" +
            "  M18 <root folder> <beam index> <angle> <cycles>   current beam by index and angle, tracking of gate A in acquisition";

        public static int Main(string[] args)
        {
            // With no command at all there is nothing to dispatch, so the usage text is printed
            // and 1 is returned.
            if (args.Length == 0)
            {
                Console.WriteLine(Usage);
                return 1;
            }
            // Each case reads its arguments from this array by position, so a missing argument
            // throws IndexOutOfRangeException and does not reach the usage text.
            var rest = args.Skip(1).ToArray();
            // Upper-casing with the invariant culture makes 'm11' match "M11" whatever the system
            // culture.
            switch (args[0].ToUpperInvariant())
            {
                case "T1": return BuildRawCycle(ParseLayout(rest));
                // T2 takes the buffer count and the cycles per bunch, then the layout groups; for
                // example 'T2 3 4 2,100,1' gives 3 buffers, 4 cycles per bunch and one group of 2
                // A-scans of 100 points with 1 C-scan per A-scan.
                case "T2": return UseGpuBuffers(int.Parse(rest[0]), int.Parse(rest[1]), ParseLayout(rest.Skip(2)));
                // Every T3 argument, the interval bounds included, is parsed as a float here;
                // ConvertSamples truncates the bounds and the samples afterwards.
                case "T3": return ConvertSamples(rest.Select(float.Parse).ToArray());
                case "T4": return DumpHal(rest[0]);
                case "L1": return LegacyJobs.OpenSetup(rest[0], rest.Skip(1).ToArray());
                // The word 'time' anywhere after the patch sets the flag; other extra words are
                // ignored.
                case "L2": return LegacyJobs.ConvertData(rest[0], rest[1], rest.Skip(2).Contains("time"));
                case "L3": return LegacyJobs.MapEnums(rest);
                case "F1": return FileJobs.WriteAndRead(rest[0], rest[1], rest[2], int.Parse(rest[3]), ParseLayout(rest.Skip(4)));
                case "F4": return FileJobs.WriteAndReadOvd(rest[0], rest[1], ParseLayout(rest.Skip(2)));
                case "F3": return FileJobs.PlanSize(rest[0], rest[1], ParseLayout(rest.Skip(2)));
                case "F5": return FileJobs.PlayBack(rest[0], rest[1], ParseLayout(rest.Skip(2)));
                // Only the exact lowercase 'on' switches the validations on; 'ON' or any other
                // word means off.
                case "F7": return FileJobs.DeveloperSwitches(rest[0] == "on", rest[1], ParseLayout(rest.Skip(2)));
                case "M1": return Print(ModelJobs.StartAttachDispose(rest[0]));
                case "M2": return Print(ModelJobs.SwitchStates(rest[0]));
                // The rates are parsed with the invariant culture, so '.' is the decimal separator
                // on any system; the double.Parse calls without a culture, such as those of M11 or
                // M19, follow the current culture.
                case "M3": return ModelJobsAcquisition.ControlAcquisition(rest[0], double.Parse(rest[1], CultureInfo.InvariantCulture), double.Parse(rest[2], CultureInfo.InvariantCulture), int.Parse(rest[3]), long.Parse(rest[4]));
                case "M4": return ModelJobsAcquisition.ExtractApplyCompare(rest[0], rest[1]);
                case "M7": return ModelJobsAcquisition.TraceFiles(rest[0], rest[1], rest[2], int.Parse(rest[3]));
                case "M8": return ModelJobsAcquisition.GeoTag(rest[0], double.Parse(rest[1], CultureInfo.InvariantCulture), double.Parse(rest[2], CultureInfo.InvariantCulture));
                case "F6": return FileJobs.Validate(ParseLayout(rest));
                case "M5": return ModelFileJobs.SaveAndLoad(rest[0], int.Parse(rest[1]));
                case "M6": return ModelFileJobs.Export(rest[0], int.Parse(rest[1]));
                case "M9": return Print(ModelJobsProbe.Database(rest[0], rest[1], rest[2], double.Parse(rest[3])));
                case "M10": return Print(ModelJobsProbe.Assemblies(rest[0], rest[1], int.Parse(rest[2]), double.Parse(rest[3])));
                // With a current culture that uses ',' as its decimal separator, a thickness such
                // as '12.5' is not read as twelve and a half.
                case "M11": return Print(ModelJobsSpecimen.Specimen(rest[0], double.Parse(rest[1]), double.Parse(rest[2]), double.Parse(rest[3]), double.Parse(rest[4]), rest[5]));
                case "M12": return Print(ModelJobsSpecimen.Weld(rest[0], double.Parse(rest[1]), double.Parse(rest[2]), double.Parse(rest[3])));
                case "M13": return Print(ModelJobsGroups.CreateCloneSelectRemove(rest[0], rest[1], rest[2]));
                case "M14": return Print(ModelJobsGroups.FocalLaws(rest[0], rest[1], rest.Skip(2)));
                case "M15": return Print(ModelJobsGroups.TotalFocusingMethod(rest[0], rest[1], rest[2]));
                case "M17": return Print(ModelJobsGroups.GatesThicknessCScanSources(rest[0], rest[1], rest[2], rest[3]));
                case "M16": return Print(ModelJobsGroups.UltrasonicParameters(rest[0], double.Parse(rest[1], CultureInfo.InvariantCulture), rest[2],
                                                                              double.Parse(rest[3], CultureInfo.InvariantCulture), double.Parse(rest[4], CultureInfo.InvariantCulture)));
                // Every argument after the preset is one simulated scan position, parsed as a
                // double.
                case "M19": return Print(ModelJobsInspection.DefineScan(rest[0], double.Parse(rest[1]), double.Parse(rest[2]), double.Parse(rest[3]), rest[4], rest.Skip(5).Select(double.Parse)));
                case "M20": return Print(ModelJobsCalibration.CalibrateEncoder(rest[0], double.Parse(rest[1]), int.Parse(rest[2])));
                case "M21": return Print(ModelJobsCalibration.CalibrateVelocityAndWedgeDelay(rest[0], double.Parse(rest[1]), double.Parse(rest[2]), double.Parse(rest[3]), double.Parse(rest[4])));
                // Each argument after the root folder is one reflector written as 'sound
                // path:amplitude' and read by Pair.
                case "M22": return Print(ModelJobsCalibration.CalibrateSensitivityAndTcg(rest[0], rest.Skip(1).Select(Pair).ToList()));
                case "M23": return Print(ModelJobsCalibration.CalibrateDacAndDgs(rest[0], rest[1], double.Parse(rest[2]), double.Parse(rest[3]), rest.Skip(4).Select(Pair).ToList()));
                case "M24": return Print(ModelJobsCalibration.CalibrationStateAndTofd(rest[0], rest[1], Pair(rest[2]), Pair(rest[3]), double.Parse(rest[4]), double.Parse(rest[5]), double.Parse(rest[6]), double.Parse(rest[7])));
                case "M25": return Print(ModelJobsReadings.Sizing(rest[0], int.Parse(rest[1]), rest[2], rest.Skip(3).ToList()));
                // Each name from the sixth argument on is parsed case-sensitively into a
                // ReadingType; an unknown name throws ArgumentException.
                case "M26": return Print(ModelJobsReadings.Readings(rest[0], int.Parse(rest[1]), double.Parse(rest[2]), double.Parse(rest[3]), int.Parse(rest[4]),
                                                                    rest.Skip(5).Select(name => (Minoza.Model.Reading.ReadingType)Enum.Parse(typeof(Minoza.Model.Reading.ReadingType), name)).ToList()));
                case "M27": return Print(ModelJobsReadings.Cursors(rest[0], int.Parse(rest[1]), double.Parse(rest[2]), double.Parse(rest[3]), double.Parse(rest[4])));
                case "M28": return Print(ModelJobsReadings.Indications(rest[0], int.Parse(rest[1]), double.Parse(rest[2]), rest[3], rest[4]));
                case "M29": return Print(ModelJobsLayout.Layouts(rest[0], int.Parse(rest[1]), rest.Skip(2)));
                case "M30": return Print(ModelJobsLayout.Zoom(rest[0], int.Parse(rest[1]), double.Parse(rest[2]), double.Parse(rest[3])));
                case "M33": return ModelJobsAlarms.Playback(rest[0], int.Parse(rest[1]));
                case "M34": return ModelJobsAlarms.Alarms(rest[0], uint.Parse(rest[1]), (Minoza.Model.Tool.BooleanOperator)Enum.Parse(typeof(Minoza.Model.Tool.BooleanOperator), rest[2]), int.Parse(rest[3]));
                // Each 'input=command' argument becomes one dictionary entry; the same input
                // number given twice makes ToDictionary throw, and an argument with no '=' fails
                // at p[1].
                case "M35": return ModelJobsAlarms.DigitalInputs(rest[0], rest.Skip(1).Select(p => p.Split('=')).ToDictionary(p => uint.Parse(p[0]), p => (Minoza.Model.DigitalInput.DigitalInputCommand)Enum.Parse(typeof(Minoza.Model.DigitalInput.DigitalInputCommand), p[1])));
                case "M31": return Print(ModelJobsLayout.Display(rest[0], double.Parse(rest[1]), rest.Skip(2).ToList()));
                case "M32": return Print(ModelJobsLayout.Beams(rest[0], rest[1], double.Parse(rest[2])));
                // Only the angle is parsed with the invariant culture; the beam index and cycle
                // count are integers.
                case "M18": return Print(ModelJobsGroups.CurrentBeamAndTracking(rest[0], int.Parse(rest[1]), double.Parse(rest[2], CultureInfo.InvariantCulture), int.Parse(rest[3])));
                // An unknown command is treated like an empty one: the usage text is printed and 1
                // is returned.
                default:
                    Console.WriteLine(Usage);
                    return 1;
            }
        }

        /// <summary>
        /// The exit code is always 0 once every line is written, whatever the lines say; an
        /// exception thrown by the job or while enumerating leaves Main unhandled.
        /// </summary>
        private static int Print(IEnumerable<string> lines)
        {
            foreach (string line in lines)
            {
                Console.WriteLine(line);
            }
            return 0;
        }

        /// <summary>Reads 'a:b' (a reflector: sound path mm, amplitude %).</summary>
        private static Tuple<double, double> Pair(string text)
        {
            // For '50:80' the reflector is (50, 80); text after a second colon is ignored, and a
            // missing colon throws at parts[1].
            string[] parts = text.Split(':');
            return Tuple.Create(double.Parse(parts[0]), double.Parse(parts[1]));
        }

        /// <summary>Reads a layout: one group per argument, 'ascans,points,cscansPerAscan,tfmColumns,tfmPoints'.</summary>
        public static List<Group> ParseLayout(IEnumerable<string> groups)
        {
            // The first three numbers are required; the TFM column and point counts default to 0,
            // so '2,100,1' gives no TFM data, while '2,100,1,8,64' gives 8 columns of 64 points
            // each.
            return groups.Select(text => text.Split(',').Select(int.Parse).ToArray())
                         .Select(n => new Group
                         {
                             AscanCount = n[0],
                             AscanPointCount = n[1],
                             CscanCountPerAscan = n[2],
                             TfmColumnCount = n.Length > 3 ? n[3] : 0,
                             TfmPointCountPerColumn = n.Length > 4 ? n[4] : 0
                         }).ToList();
        }

        /// <summary>
        /// Builds one raw cycle for the layout and prints its descriptor totals next to the totals
        /// that CountEverything derives from the same groups. This makes any mismatch between the
        /// builder and the count visible.
        /// </summary>
        private static int BuildRawCycle(List<Group> groups)
        {
            var builder = new RawCycleDataBuilder(groups);
            // 42 is the value passed to CreateRawCycle; the printed cycle id shows what the
            // builder made of it.
            var cycle = builder.CreateRawCycle(42);
            var descriptor = cycle.Descriptor;
            var counts = RawCycleDataBuilder.CountEverything(groups);
            Console.WriteLine($"cycle {cycle.Information.CycleId}: encoders {descriptor.EncodersDescriptor.TotalCount}, " +
                              $"a-scans {descriptor.AscanDescriptors.TotalCount}, c-scans {descriptor.CscanDescriptors.TotalCount}, " +
                              $"tfm columns {descriptor.TfmColumnDescriptor.TotalCount}");
            Console.WriteLine($"samples {cycle.AscanAmplitude16.TotalCount} (expected {counts.AscanTotalPointsCount}), " +
                              $"tfm points {cycle.TfmAmplitudeNormalized.TotalCount} (expected {counts.TfmTotalPointsCount})");
            // One line per A-scan memory zone, showing the zone's first descriptor and the first
            // sample stored in that zone.
            for (int i = 0; i < descriptor.AscanDescriptors.DiscreteMemoryZones.Count; i++)
            {
                var a = descriptor.AscanDescriptors.DiscreteMemoryZones[i][0];
                Console.WriteLine($"  a-scan {i}: context {a.ContextId}, samples {a.SampleQuantity}/{a.SampleCapacity}, " +
                                  $"first sample {cycle.AscanAmplitude16.DiscreteMemoryZones[i][0]}");
            }
            // The clone is compared on its A-scan, C-scan and TFM column totals only; the encoder
            // count is not part of the 'same layout' check.
            var clone = RawCycleDescriptorImpl.Factory.CloneFrom(descriptor);
            var same = clone.AscanDescriptors.TotalCount == descriptor.AscanDescriptors.TotalCount
                       && clone.CscanDescriptors.TotalCount == descriptor.CscanDescriptors.TotalCount
                       && clone.TfmColumnDescriptor.TotalCount == descriptor.TfmColumnDescriptor.TotalCount;
            Console.WriteLine($"clone: a-scans {clone.AscanDescriptors.TotalCount}, c-scans {clone.CscanDescriptors.TotalCount}, " +
                              $"tfm columns {clone.TfmColumnDescriptor.TotalCount}, same layout {same}");
            return 0;
        }

        /// <summary>
        /// Takes every buffer of the allocator, then tries one more to show exhaustion. It recycles
        /// buffer 0 after handing it on, releases buffer 1 and then releases buffer 1 again,
        /// printing the allocator's counts and owners after each step.
        /// </summary>
        private static int UseGpuBuffers(int bufferCount, int cycleCountInBunch, List<Group> groups)
        {
            var allocator = new GpuBufferAllocator(groups, bufferCount, cycleCountInBunch);
            Print(allocator, "created");
            var taken = new List<IGpuBufferData>();
            // Owners are named 'view0', 'view1', and so on, so the owner list printed afterwards
            // shows which buffer each acquisition took.
            for (int i = 0; i < bufferCount; i++)
            {
                taken.Add(allocator.Acquire("view" + i));
            }
            Print(allocator, "all acquired");
            // Every buffer is already held here, so a null result is printed as 'none left'.
            Console.WriteLine($"one more: {(allocator.Acquire("late") == null ? "none left" : "got one")}");
            var first = taken[0];
            // Each size is the sum of the amplitude array lengths over all entries of that buffer
            // kind.
            Console.WriteLine($"buffer 0 sizes: c-scan {first.CscanBuffer.Sum(b => b.Amplitudes.Length)}, " +
                              $"b-scan {first.BscanBuffer.Sum(b => b.Amplitudes.Length)}, tfm end {first.TfmEndBuffer.Sum(b => b.Amplitudes.Length)}");
            // The value Acquire returns on the buffer itself is printed as it stands, after the
            // 'exporter' owner is added.
            Console.WriteLine($"buffer 0 handed on by {first.Acquire("exporter")}");
            // Recycling comes after the hand-on, so the next snapshot shows how the allocator
            // counts a buffer with two owners once it is recycled.
            first.Recycle();
            Print(allocator, "buffer 0 recycled");
            allocator.Release(taken[1]);
            Print(allocator, "buffer 1 released");
            try
            {
                // The second release of the same buffer is expected to throw
                // InvalidOperationException, whose message is printed; any other exception type is
                // not caught.
                allocator.Release(taken[1]);
            }
            catch (InvalidOperationException e)
            {
                Console.WriteLine($"release again: {e.Message}");
            }
            return 0;
        }

        private static void Print(GpuBufferAllocator allocator, string step)
        {
            // One snapshot line: the fixed maximum, the available and used counts, and the current
            // owners joined by commas.
            Console.WriteLine($"{step}: max {allocator.MaxCount}, available {allocator.AvailableCount}, used {allocator.UsedCount}, " +
                              $"owners [{string.Join(", ", allocator.CurrentBuffersOwners())}]");
        }

        private static int ConvertSamples(float[] numbers)
        {
            // The first two numbers are truncated to ints for the sample interval and the next two
            // are used as floats for the value interval; for 'T3 0 100 0 1 50', sample 50 is
            // converted against 0..100 and 0..1.
            var samples = new IntInterval((int)numbers[0], (int)numbers[1]);
            var values = new FloatInterval(numbers[2], numbers[3]);
            var converter = SampleConverter.CreateNewFromIntervals(samples, values);
            // Every number after the four bounds is cast to a short sample, so fractional parts
            // are dropped.
            var input = numbers.Skip(4).Select(n => (short)n).ToArray();
            var output = converter.ToFloat(input);
            for (int i = 0; i < input.Length; i++)
            {
                Console.WriteLine($"{input[i]} -> {output[i]}");
            }
            Console.WriteLine($"samples {samples.Begin}..{samples.End} (length {samples.Length}), values {values.Begin}..{values.End} (length {values.Length})");
            // Both rectangles come from the sample count; with 4 samples the zone is (0, 4, 0, 10)
            // and the view is (2, 8, 5, 20), so the view starts halfway through the zone.
            var zone = new ZoneRect(0, input.Length, 0, 10);
            var view = new ZoneRect(input.Length / 2, input.Length * 2, 5, 20);
            Console.WriteLine($"zone {zone} and view {view}: intersect {zone.IntersectsWith(view)}, intersection {zone.Intersection(view)}");
            return 0;
        }

        private static int DumpHal(string path)
        {
            var dumper = new HALDumper();
            // The dump is written to the full path, and the relative path read back resolves to
            // the same file because GetFullPath uses the current directory.
            dumper.Dump(Path.GetFullPath(path));
            Console.Write(File.ReadAllText(path));
            return 0;
        }
    }
}
