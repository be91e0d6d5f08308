using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using LegacyFileAdapter;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.Setup;
using Minoza.DataAbstraction.RawCycleFile;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.FileAccess.LegacyFile;
using Minoza.Model.File;
using Minoza.Model.Setup;
using Minoza.Model.Validation;

namespace Minoza.Example
{
    /// <summary>
    /// The jobs of the legacy file adapter (003): legacy setup and data files, written here in the plain format the
    /// legacy file reader stand-in reads, opened into the current setup and converted into X3 RAW files through
    /// <see cref="LegacyFileConverter"/>; legacy values mapped by <see cref="EnumsConverter"/>.
    /// </summary>
    public static class LegacyJobs
    {
        /// <summary>
        /// The setup header of the legacy files made here (lengths in millimetres, times in microseconds): a scan group,
        /// pulse echo, 20 dB sizing, a raster of 5 x 3 positions, A-scans of 8 samples from 2 to 10 µs, gates A, B and I,
        /// the A-scan and sized C-scan layout, and a preview.
        /// </summary>
        public static readonly string[] DefaultHeader =
        {
            "Technology = TECH_SCAN", "InspectionTechnic = E_PULSE_ECHO", "SizingType = E_SIZING_TYPE_20DB",
            "DacCurveType = eRelative", "DacCompliance = eFamilyMode", "EncoderType = eEncoderX2",
            "ScanStart = 0", "ScanEnd = 20", "ScanResolution = 5",
            "IndexStart = 0", "IndexEnd = 2", "IndexResolution = 1", "AmplitudeMode = eAScanAmplitudeScreenHeight",
            "Layout = eSimpleAX", "GridColor = 65280", "AscanStart = 2", "AscanRange = 8", "AscanPoints = 8",
            "Gate = GATE_A eGateMeasurement eGateTrueMaximum eFTPositiveEdge eGateSound",
            "Gate = GATE_B eGateDetection eGateFlankMaximum eFTBothEdges eGatePath",
            "Gate = GATE_I eGateMeasurement eGateTrueMaximum eFTPositiveEdge eGateStraightBeam",
            "Preview = 89504E470D0A1A0A"
        };

        /// <summary>
        /// Writes a legacy file: the default header with <paramref name="overrides"/> ("Name=value" replaces the lines of
        /// that name, "Name=" removes them), then the cycle lines when there are any.
        /// </summary>
        public static void WriteLegacyFile(string path, IEnumerable<string> overrides, IEnumerable<string> cycles = null)
        {
            var header = DefaultHeader.ToList();
            foreach (string entry in overrides)
            {
                string name = entry.Substring(0, entry.IndexOf('=')).Trim();
                string value = entry.Substring(entry.IndexOf('=') + 1).Trim();
                header.RemoveAll(line => line.StartsWith(name + " ", StringComparison.Ordinal));
                if (value.Length > 0)
                {
                    header.Add($"{name} = {value}");
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            var lines = new List<string> { "RDTIFF 1" };
            lines.AddRange(header);
            if (cycles != null)
            {
                lines.Add("[Cycles]");
                lines.AddRange(cycles);
            }

            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// The cycle lines of a raster of <paramref name="scanCells"/> x <paramref name="indexCells"/> positions, acquired
        /// line by line (see <see cref="MakeCycle"/>).
        /// </summary>
        public static List<string> MakeCycles(int scanCells, int indexCells)
        {
            return Enumerable.Range(0, scanCells * indexCells).Select(i => MakeCycle(i % scanCells, i / scanCells)).ToList();
        }

        /// <summary>
        /// The line of a cycle at (<paramref name="scan"/>, <paramref name="index"/>): 8 amplitudes rising with the position;
        /// gate A at 50 % plus the scan position, at 3 µs plus a tenth of the index position; gate B crossed on even scan
        /// positions only, at 80 % and 6 µs; gate I at 90 % and 1 µs.
        /// </summary>
        public static string MakeCycle(int scan, int index)
        {
            string amplitudes = string.Join(" ", Enumerable.Range(0, 8).Select(k => (10 * scan + 5 * index + 3 * k).ToString(CultureInfo.InvariantCulture)));
            string gateB = scan % 2 == 0 ? "80 6" : "- -";
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} : {2} : {3} {4:0.0###} {5} 90 1", scan, index, amplitudes, 50 + scan, 3 + 0.1 * index, gateB);
        }

        /// <summary>
        /// L1: writes the legacy setup file setup.rdt in <paramref name="folder"/> (the default header changed by
        /// <paramref name="overrides"/>), opens it into the current setup and previews it; then a legacy file of a group
        /// technology the converter does not know (refused) and a file without preview.
        /// </summary>
        public static int OpenSetup(string folder, string[] overrides)
        {
            ILegacyFileConverter converter = new LegacyFileConverter();
            string path = Path.Combine(folder, "setup.rdt");
            WriteLegacyFile(path, overrides);
            LegacyFileOpenResult result = converter.OpenSetup(path);
            Console.WriteLine($"{Path.GetFileName(path)}: {DescribeResult(result)}");
            if (result.ErrorCode == null)
            {
                foreach (string line in Describe(result.Setup.Business).Concat(Describe(result.Setup.Model)))
                {
                    Console.WriteLine("  " + line);
                }
            }

            Console.WriteLine($"  preview: {DescribePreview(converter.GetPreviewInfo(path))}");

            string refused = Path.Combine(folder, "unknown-technology.rdt");
            WriteLegacyFile(refused, overrides.Concat(new[] { "Technology=7", "Preview=" }));
            Console.WriteLine($"{Path.GetFileName(refused)} (technology 7): {DescribeResult(converter.OpenSetup(refused))}");
            Console.WriteLine($"  preview: {DescribePreview(converter.GetPreviewInfo(refused))}");
            return 0;
        }

        /// <summary>
        /// L2: writes the legacy data file data.rdt in <paramref name="folder"/>, a cycle at each position of
        /// <paramref name="patch"/> ("scan x index" cells, or "scan" for one line; "time" acquires that many cycles in
        /// time), converts it into the X3 RAW file data.odat and reads that back with 005's OdatFile; then a legacy data
        /// file of DGS sizing (refused: no file written).
        /// </summary>
        public static int ConvertData(string folder, string patch, bool isTime)
        {
            int[] cells = patch.Split('x').Select(int.Parse).ToArray();
            int scanCells = cells[0];
            int indexCells = cells.Length > 1 ? cells[1] : 1;
            var header = new List<string> { $"ScanEnd={(scanCells - 1) * 5}", $"IndexEnd={indexCells - 1}" };
            if (isTime)
            {
                header.Add("EncoderType=eEncoderTimeBased");
            }

            string source = Path.Combine(folder, "data.rdt");
            string converted = Path.Combine(folder, "data.odat");
            WriteLegacyFile(source, header, MakeCycles(scanCells, indexCells));
            Console.WriteLine($"{Path.GetFileName(source)}: {scanCells * indexCells} cycles of 8 samples, " +
                              (isTime ? "acquired in time" : indexCells > 1 ? $"raster {scanCells} x {indexCells}" : $"a line of {scanCells}"));

            LegacyFileOpenResult result = new LegacyFileConverter().OpenData(source, converted);
            Console.WriteLine($"converted into {Path.GetFileName(converted)}: {DescribeResult(result)}");
            using (var file = new OdatFile())
            {
                file.Open(converted, RawCycleStreamMode.ReadOnly, FileMode.Open, false);
                IReadOnlyList<Position> positions = file.GetAllPositions();
                Console.WriteLine($"  placement {file.DataPlacement}, patch {file.GetPatchSize()}, {positions.Count} cycles " +
                                  $"from {file.GetPositionMin()} to {file.GetPositionMax()}; setups {file.HasModelSetupSection() && file.HasBusinessSetupSection()}, " +
                                  $"preview {file.HasPreviewSection()}");
                foreach (Position position in positions.Take(2).Concat(positions.Skip(Math.Max(2, positions.Count - 1))))
                {
                    file.ReadAt(position, out var cycle);
                    Console.WriteLine($"  {position}: {DescribeCycle(cycle)}");
                }
            }

            string refused = Path.Combine(folder, "dgs.rdt");
            string notWritten = Path.Combine(folder, "dgs.odat");
            File.Delete(notWritten);
            WriteLegacyFile(refused, header.Concat(new[] { "SizingType=eST_DGS" }), MakeCycles(scanCells, indexCells));
            LegacyFileOpenResult dgs = new LegacyFileConverter().OpenData(refused, notWritten);
            Console.WriteLine($"{Path.GetFileName(refused)} (DGS sizing): {DescribeResult(dgs)}, {Path.GetFileName(notWritten)} written {File.Exists(notWritten)}");
            return 0;
        }

        /// <summary>
        /// L3: maps legacy values, each "type.value" (the legacy file library's enumeration and a value by name or number,
        /// e.g. tagESizingType.E_SIZING_TYPE_20DB), through the <see cref="EnumsConverter"/> method that takes it: the
        /// setup's value and what was adjusted, or why it has none.
        /// </summary>
        public static int MapEnums(IEnumerable<string> values)
        {
            foreach (string entry in values)
            {
                string type = entry.Substring(0, entry.IndexOf('.'));
                string value = entry.Substring(entry.IndexOf('.') + 1);
                var adjustments = new HashSet<AdjustmentType>();
                string mapped;
                try
                {
                    mapped = Map(type, value, adjustments);
                }
                catch (ConversionException exception)
                {
                    mapped = $"refused, {exception.GetErrorCode()}: {exception.Message}";
                }

                Console.WriteLine($"{entry} -> {mapped}{(adjustments.Any() ? $" (adjusted: {string.Join(", ", adjustments)})" : "")}");
            }

            return 0;
        }

        /// <summary>What opening a legacy file gave: why it was not converted, or what was adjusted.</summary>
        public static string DescribeResult(LegacyFileOpenResult result)
        {
            return result.ErrorCode != null
                ? $"not converted ({result.ErrorCode})"
                : $"converted, adjustments: {(result.Adjustments.Any() ? string.Join(", ", result.Adjustments) : "none")}";
        }

        /// <summary>What a cycle read back holds: its id, encoders, A-scan in percent and its gates.</summary>
        public static string DescribeCycle(IRawCycleData cycle)
        {
            var ascan = cycle.Descriptor.AscanDescriptors.DiscreteMemoryZones[0][0];
            var samples = cycle.AscanAmplitude16.DiscreteMemoryZones[0];
            var text = new StringBuilder($"cycle {cycle.Information.CycleId}, encoders [{string.Join(" ", cycle.Encoders.DiscreteMemoryZones.Select(z => z[0].Position))}], ");
            text.Append(string.Format(CultureInfo.InvariantCulture, "A-scan {0:0.##}..{1:0.##} µs: ", ascan.RelativeStart * 1e6, ascan.RelativeEnd * 1e6));
            text.Append(string.Join(" ", Enumerable.Range(0, samples.Count).Select(k => ToPercent(samples[k], ascan.AmplitudeSampleMax, ascan.AmplitudeValueMax))));
            text.Append(" %; gates");
            for (int gate = 0; gate < cycle.CscanData.DiscreteMemoryZones.Count; gate++)
            {
                var descriptor = cycle.Descriptor.CscanDescriptors.DiscreteMemoryZones[gate][0];
                var cscan = cycle.CscanData.DiscreteMemoryZones[gate][0];
                text.Append($" {"ABI"[(int)descriptor.GateId]} ");
                text.Append(float.IsNaN(cscan.AbsolutePositionPeak)
                    ? "none"
                    : string.Format(CultureInfo.InvariantCulture, "{0} % at {1:0.0##} µs", ToPercent(cscan.Peak, descriptor.AmplitudeSampleMax, descriptor.AmplitudeValueMax), cscan.AbsolutePositionPeak * 1e6));
            }

            return text.ToString();
        }

        private static IEnumerable<string> Describe(BusinessSetup setup)
        {
            var area = setup.DataAreaSetup;
            var axes = setup.EncodingSetup.InspectionEncoderSetups.Select(a => a.EncoderIdentifier == EncoderIdentifier.TimeEncoderIdentifier ? "time" : $"encoder {a.EncoderIdentifier.Index}");
            yield return $"business setup {setup.Version}: axes on {string.Join(", ", axes)}";
            yield return string.Format(CultureInfo.InvariantCulture, "  data area: scan {0}..{1} m by {2}, index {3}..{4} m by {5}",
                                       area.ScanStart, area.ScanEnd, area.ScanResolution, area.IndexStart, area.IndexEnd, area.IndexResolution);
        }

        private static IEnumerable<string> Describe(ModelSetup setup)
        {
            yield return $"model setup {setup.Version}: layout {setup.GeneralDisplay.CurrentLayout}, amplitude range {setup.GeneralDisplay.PercentageMode} %, A-scan grid {setup.Ascan.GridColor}";
            foreach (GroupSetup group in setup.GroupSetups.GroupSetupList)
            {
                yield return $"  group {group.ID}: C-scans of {string.Join(", ", group.CScanSources.Select(s => s.IsThickness ? "the thickness" : $"the amplitude in {s.Gate}"))}; " +
                             $"palettes {string.Join(", ", group.PaletteZoomSetups.Select(p => $"{p.PaletteType} zoom {p.Zoom} pan {p.Pan}"))}";
            }

            foreach (ProbeAssemblySetup probe in setup.ConventionalTechnologySetup.SingleElementConnectorSetup.ProbeAssembliesSetup)
            {
                yield return $"  probe assembly on connector {probe.ConnectorIdentifier}: receiver {probe.ProbeAssemblyHasReceiver}, centred {probe.ProbeAssemblyIsCentered}, legs {probe.LegCount}";
            }
        }

        private static string DescribePreview(FilePreviewInfo preview)
        {
            return preview.Error ?? $"{preview.Preview.Length} bytes {BitConverter.ToString(preview.Preview).Replace("-", "")}";
        }

        private static string Map(string type, string value, ISet<AdjustmentType> adjustments)
        {
            switch (type)
            {
                case "_ETechnology": return EnumsConverter.ConvertGroupTechnology(Parse<Rdtiff._ETechnology>(value)).ToString();
                case "tageGroupMode": return EnumsConverter.ConvertGroupMode(Parse<Rdtiff.tageGroupMode>(value)).ToString();
                case "tagECursorMovingMode": return EnumsConverter.ConvertMovingMode(Parse<Rdtiff.tagECursorMovingMode>(value), adjustments).ToString();
                case "AscanAppearance": return EnumsConverter.ConvertAscanAppearance(byte.Parse(value), adjustments).ToString();
                case "GridColor": return EnumsConverter.ConvertGridColor(uint.Parse(value), adjustments).ToString();
                case "tagE_UT_ASCAN_SOURCE": return EnumsConverter.ConvertAscanDataSource(Parse<Rdtiff.tagE_UT_ASCAN_SOURCE>(value), adjustments).ToString();
                case "tagEReading": return EnumsConverter.ConvertReading(Parse<Rdtiff.tagEReading>(value), adjustments).ToString();
                case "tageGroupSoundPathUnit": return EnumsConverter.ConvertModelUnitType(Parse<Rdtiff.tageGroupSoundPathUnit>(value)).ToString();
                case "tagEReadingsList": return EnumsConverter.ConvertReadingsListIndex(Parse<Rdtiff.tagEReadingsList>(value), adjustments).ToString();
                case "tagEInspectionTechnic": return EnumsConverter.ConvertInspectionTechnique(Parse<Rdtiff.tagEInspectionTechnic>(value), adjustments).ToString();
                case "tagESizingType": return EnumsConverter.ConvertSizingType(Parse<Rdtiff.tagESizingType>(value), adjustments).ToString();
                case "tageLawConfiguration": return EnumsConverter.ConvertBeamFormationType(Parse<Rdtiff.tageLawConfiguration>(value)).ToString();
                case "tagEInspectionType": return EnumsConverter.ConvertInspectionType(Parse<Rdtiff.tagEInspectionType>(value)).ToString();
                case "tagFblUTReceiver_enumMode": return EnumsConverter.ConvertTransceiverMode(Parse<Rdtiff.tagFblUTReceiver_enumMode>(value), false).ToString();
                default: throw new ArgumentException($"No legacy value type {type}.");
            }
        }

        private static T Parse<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }

        private static string ToPercent(int sample, int sampleMax, float valueMax)
        {
            return (sample * (double)valueMax / sampleMax).ToString("0.#", CultureInfo.InvariantCulture);
        }
    }
}
