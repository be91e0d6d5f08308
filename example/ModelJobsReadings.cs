using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model;
using Minoza.Model.Data;
using Minoza.Model.Indication;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Position;
using Minoza.Model.Reading;
using Minoza.Model.UltrasoundTechnology.Sizing;
using ScanType = Minoza.Model.Layout.ScanType;

namespace Minoza.Example
{
    /// <summary>
    /// The jobs of the sizing curves, the readings, the cursors and the indications (M25-M28), through the public surface
    /// of the model that a <see cref="ModelStart"/> creates.
    /// </summary>
    public static class ModelJobsReadings
    {
        /// <summary>
        /// M25: the group's sizing type set in setup; the engine's curve of that type given its points (what a calibration of
        /// the instrument leaves: position in µs of sound path, value); in acquisition the A-scan's sizing curve (the layout
        /// shown takes the type) and, after <paramref name="cycleCount"/> cycles, the sizing reading computed from the gate A
        /// echo and the curve; the curve cut to its first point, the echo beyond it: the sizing reading not computed.
        /// </summary>
        public static List<string> Sizing(string rootFolder, int cycleCount, string sizingType, IReadOnlyList<string> points)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                SizingCurve[] curves = null;
                start.Run(() =>
                {
                    var controller = (IUltrasoundController)start.Controller;
                    var sizing = controller.Groups.CurrentSelection.Value.Sizing.SizingType;
                    lines.Add($"sizing types offered: {string.Join(", ", sizing.AvailableValues.Select(Name))}");
                    sizing.Value = sizing.AvailableValues.First(type => string.Equals(Name(type), sizingType, StringComparison.OrdinalIgnoreCase));

                    // The instrument's side: the curve of each beam of the engine, as a calibration leaves it (positions in ms; TCG in s).
                    double perUnit = sizing.Value == SizingType.Tcg ? 1e6 : 1000.0;
                    var curvePoints = points.Select(text => text.Split(':').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray())
                                            .Select(n => (IReadOnlySizingPoint)new TcgPoint(n[0] / perUnit, n[1])).ToList();
                    curves = ((IPhasedArrayConventionalContextGroup)start.Engine.BusinessCore.ContextGroups[0]).Contexts
                                 .Select(context => (SizingCurve)GetCurve(context, sizing.Value)).ToArray();
                    foreach (SizingCurve curve in curves)
                    {
                        curve.SetPoints(curvePoints);
                    }
                    lines.Add($"sizing {Name(sizing.Value)}: the engine's curve of each of the {curves.Length} beam(s): " +
                              string.Join(" ", curvePoints.Select(p => $"{Number(p.Position * perUnit)} µs:{Number(p.Value)}")));

                    start.StateMachine.StartAcquisition();
                    var layout = controller.DisplaySettings.Layout.Selected.Value;
                    lines.Add($"acquisition, layout '{layout.Name}': {Describe(layout.GetScansOfType<IAscan>().Single().SizingCurve)}");
                    Publish(start, cycleCount);
                });
                lines.Add($"{cycleCount} cycle(s): {DescribeSizingReadings(start)}");

                start.Run(() =>
                {
                    foreach (SizingCurve curve in curves)
                    {
                        curve.SetPoints(curve.Points.Take(1).ToList());
                    }
                    var layout = start.Controller.DisplaySettings.Layout.Selected.Value;
                    lines.Add($"the curve cut to its first point: {Describe(layout.GetScansOfType<IAscan>().Single().SizingCurve)}");
                    Publish(start, 1);
                });
                lines.Add($"a cycle, the echo beyond the curve: {DescribeSizingReadings(start)}");
            }
            return lines;
        }

        /// <summary>
        /// M26: the reading catalogue by category and by measurement mode; the readings given set into list
        /// <paramref name="listIndex"/> of the current group and that list shown; in acquisition, after
        /// <paramref name="cycleCount"/> cycles, each reading's value; the scan cursors set to <paramref name="reference"/> and
        /// <paramref name="measure"/> (mm), the readings again; a reading set past the end of the list (refused).
        /// </summary>
        public static List<string> Readings(string rootFolder, int cycleCount, double reference, double measure, int listIndex,
                                            IReadOnlyList<ReadingType> readings)
        {
            var lines = new List<string>();
            var catalogue = new ReadingSource();
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    var controller = (IUltrasoundController)start.Controller;
                    IReadingsSettings settings = controller.ReadingsSettings;
                    foreach (var category in settings.ReadingService.GetReadingDefinitionsByCategory())
                    {
                        lines.Add($"category {category.Key.Name}: {string.Join(", ", category.Value.Select(d => catalogue.GetReadingName(d.Type)))}");
                    }
                    foreach (MeasurementMode mode in Enum.GetValues(typeof(MeasurementMode)))
                    {
                        lines.Add($"mode {mode}: {string.Join(", ", settings.ReadingService.GetReadingTypes(mode).Select(t => catalogue.GetReadingName(t)))}");
                    }

                    var lists = controller.Groups.CurrentSelection.Value.Readings.ReadingSelection.AvailableValues;
                    lines.Add($"group '{controller.Groups.CurrentSelection.Value.UserName.Value}': {lists.Count} reading lists of " +
                              $"{string.Join(", ", lists.Select(list => list.Count))}, list {settings.ReadingSelection.CurrentReadingListIndex.Value} shown");
                    for (int i = 0; i < readings.Count; i++)
                    {
                        settings.ReadingsSetter.SetCurrentReading(readings[i], listIndex, i);
                    }
                    settings.ReadingSelection.CurrentReadingListIndex.Value = listIndex;
                    lines.Add($"list {listIndex} set: {string.Join(", ", lists[listIndex].Select(r => catalogue.GetReadingName(r.Value)))}; shown");

                    start.StateMachine.StartAcquisition();
                    Publish(start, cycleCount);
                });
                lines.Add($"acquisition, {cycleCount} cycle(s):");
                lines.AddRange(DescribeReadings(start));

                start.Run(() =>
                {
                    IPositionPairWithDelta scan = ((IUltrasoundController)start.Controller).CursorPositions.GetAccessorPairForCurrentGroup(AxisType.Scan);
                    scan.Reference.Value = reference / 1000.0;
                    scan.Measure.Value = measure / 1000.0;
                });
                lines.Add($"scan cursors set to {Number(reference)} and {Number(measure)} mm:");
                lines.AddRange(DescribeReadings(start));

                start.Run(() =>
                {
                    IReadingsSettings settings = ((IUltrasoundController)start.Controller).ReadingsSettings;
                    int count = settings.SelectedReadings.Value.Count;
                    try
                    {
                        settings.ReadingsSetter.SetCurrentReading(readings[0], listIndex, count);
                        lines.Add($"reading set at index {count} of list {listIndex}");
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        lines.Add($"reading set at index {count} of list {listIndex}: refused ({e.Message})");
                    }
                });
            }
            return lines;
        }

        /// <summary>
        /// M27: <paramref name="cycleCount"/> cycles recorded; in analysis, on the C-scan of the layout shown: the data cursor
        /// clicked at <paramref name="scan"/> (m): the inspection's scan position, the group's scan data cursor; the scan data
        /// position of the group's positions set past the scan (clipped to it); the reference and measure pairs of each axis set
        /// to <paramref name="reference"/> and <paramref name="measure"/> (the axis' own unit) and their deltas; the scan
        /// reference moved by 1 in each moving mode (jump: the delta changes; step: the measure follows); all the C-scan's
        /// reference and measure cursors clicked; the measure cursor of the scan axis selected.
        /// </summary>
        public static List<string> Cursors(string rootFolder, int cycleCount, double scan, double reference, double measure)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                ModelFileJobs.Record(start, cycleCount);
                start.Run(() =>
                {
                    var controller = (IUltrasoundController)start.Controller;
                    var layout = controller.DisplaySettings.Layout.Selected.Value;
                    ISurfaceScan cscan = layout.Tree.ScanNodes.First(node => node.ScanType == ScanType.CScan).GetScanAsType<ISurfaceScan>();
                    ICursorPositions positions = controller.CursorPositions;
                    lines.Add($"analysis, {cycleCount} cycle(s) recorded, layout '{layout.Name}': C-scan cursors {Describe(cscan)}");
                    lines.Add($"moving modes offered: {string.Join(", ", positions.MovingMode.AvailableValues.Select(Name))}; {Name(positions.MovingMode.Value)}");

                    Click(cscan, CursorUsage.Data, scan);
                    lines.Add($"C-scan data cursor clicked at {Number(scan)}: inspection scan position {Number(controller.Inspection.ScanPosition.Value)}");
                    IPositionAccessor scanData = positions.GetDataAccessorForCurrentGroup(AxisType.Scan);
                    scanData.Position.Value = 1000.0;
                    lines.Add($"the group's scan data position set to 1000: {Number(scanData.Position.Value)} (clipped to the scan)");

                    foreach (AxisType axis in new[] { AxisType.Scan, AxisType.Index, AxisType.Ultrasound, AxisType.Amplitude })
                    {
                        IPositionPairWithDelta pair = positions.GetAccessorPairForCurrentGroup(axis);
                        pair.Reference.Value = reference;
                        pair.Measure.Value = measure;
                        lines.Add($"{Name(axis)} cursors: {Describe(pair)}");
                    }
                    IPositionPairWithDelta scanPair = positions.GetAccessorPairForCurrentGroup(AxisType.Scan);
                    foreach (CursorMovingMode mode in positions.MovingMode.AvailableValues.ToList())
                    {
                        positions.MovingMode.Value = mode;
                        scanPair.Reference.Value += 1;
                        lines.Add($"{Name(mode)}: scan reference moved by 1: {Describe(scanPair)}");
                    }

                    Click(cscan, CursorUsage.Reference, scan);
                    Click(cscan, CursorUsage.Measure, 2 * scan);
                    lines.Add($"C-scan reference cursors clicked at {Number(scan)}, measure cursors at {Number(2 * scan)}: C-scan cursors {Describe(cscan)}; " +
                              $"scan cursors {Describe(scanPair)}");

                    ICurrentSelections selections = controller.CurrentSelections;
                    selections.CurrentCursorAxis.Value = AxisType.Scan;
                    selections.CurrentCursorUsage.Value = CursorUsage.Measure;
                    selections.IsCursorSelected.Value = true;
                    lines.Add($"selected: the {Name(selections.CurrentCursorUsage.Value)} cursor of the {Name(selections.CurrentCursorAxis.Value)} axis");
                });
            }
            return lines;
        }

        /// <summary>A click of the view of a scan: all its cursors of a usage moved to a point at a scan position.</summary>
        public static void Click(ISurfaceScan scan, CursorUsage usage, double scanPosition)
        {
            scan.MoveAllCursorsAt(usage, new System.Windows.Point(scanPosition, 0));
        }

        /// <summary>The name of a cursor usage (the enumeration has synonyms).</summary>
        public static string Name(CursorUsage usage)
        {
            switch (usage)
            {
                case CursorUsage.Reference: return "reference";
                case CursorUsage.Measure: return "measure";
                case CursorUsage.Data: return "data";
                default: return usage.ToString();
            }
        }

        /// <summary>The name of a moving mode (the enumeration has synonyms).</summary>
        public static string Name(CursorMovingMode mode)
        {
            return mode == CursorMovingMode.Jump ? "jump" : "step";
        }

        /// <summary>The name of an axis (the enumeration has synonyms).</summary>
        public static string Name(AxisType axis)
        {
            switch (axis)
            {
                case AxisType.Scan: return "scan";
                case AxisType.Index: return "index";
                case AxisType.Ultrasound: return "ultrasound";
                case AxisType.Amplitude: return "amplitude";
                default: return axis.ToString();
            }
        }

        private static string Describe(ISurfaceScan scan)
        {
            return string.Join(", ", scan.Cursors.Select(c => $"{Name(c.Usage)} {Number(c.Value.Value)}"));
        }

        private static string Describe(IPositionPairWithDelta pair)
        {
            return $"reference {Number(pair.Reference.Value)}, measure {Number(pair.Measure.Value)}, delta {Number(pair.Delta.Value)}";
        }

        /// <summary>
        /// M28: <paramref name="cycleCount"/> cycles recorded; in analysis, the data cursor on <paramref name="scan"/> (m): an
        /// indication added (its key entries and the active readings' entries), given a comment, a defect type and a status; a
        /// second at the start of the scan; the first removed, and again (refused); the table limited to the identifiers given
        /// so far: no more added (refused); the setup applied again: the table emptied.
        /// </summary>
        public static List<string> Indications(string rootFolder, int cycleCount, double scan, string comment, string defectType)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                ModelFileJobs.Record(start, cycleCount);
                IIndication first = null;
                start.Run(() =>
                {
                    var controller = (IUltrasoundController)start.Controller;
                    IIndicationTable table = controller.IndicationTable;
                    table.ScreenShotRequested += (sender, e) => lines.Add("  screen shot asked for (the console has none)");
                    controller.Inspection.ScanPosition.Value = scan;
                });
                start.Run(() =>
                {
                    var controller = (IUltrasoundController)start.Controller;
                    IIndicationTable table = controller.IndicationTable;
                    first = table.Add();
                    lines.Add($"data cursor on {Number(scan)}: added {Describe(first)}");
                    first.Comment.Value = comment;
                    first.DefectType.Value = first.DefectType.AvailableValues.First(type => type.Key == defectType);
                    first.EvaluationStatus.Value = first.EvaluationStatus.AvailableValues.Last();
                    lines.Add($"edited: {Describe(first)}");
                    controller.Inspection.ScanPosition.Value = 0;
                });
                start.Run(() =>
                {
                    var controller = (IUltrasoundController)start.Controller;
                    IIndicationTable table = controller.IndicationTable;
                    IIndication second = table.Add();
                    lines.Add($"data cursor on 0: added {Describe(second)}");
                    lines.Add($"removed {first.Identifier.ToUint()}: {table.Remove(first.Identifier)}; again: {table.Remove(first.Identifier)} " +
                              $"(refused); table [{string.Join(", ", table.Indications.Keys.Select(id => id.ToUint()))}]");
                    table.SetMaximumIdSupported(second.Identifier.ToUint() + 1);
                    IIndication third = table.Add();
                    lines.Add($"capacity of {second.Identifier.ToUint() + 1} identifier(s): can add {table.CanAddIndication.Value}, " +
                              $"{(third == null ? "none added (refused)" : "added " + third.Identifier.ToUint())}");
                    controller.ApplySetup(controller.ExtractSetup());
                    lines.Add($"setup applied: {table.Indications.Count} indication(s), can add {table.CanAddIndication.Value}");
                });
            }
            return lines;
        }

        private static string Describe(IIndication indication)
        {
            return $"indication {indication.Identifier.ToUint()} of group {indication.Group.AutoName} '{indication.Comment.Value}' " +
                   $"{indication.DefectType.Value?.Name.Value} {indication.EvaluationStatus.Value}: " +
                   string.Join(", ", indication.Entries.Select(e => $"{(e.IsKeyInformation ? e.Type.PositionType.ToString() : e.Caption.Value)} {Number(e.Value)}{(e.IsKeyInformation || e.Status == ReadingStatus.Ok ? "" : $" ({e.Status})")}"));
        }

        /// <summary>The readings of the list shown, once the model's thread took the values of the cycles published.</summary>
        public static List<string> DescribeReadings(ModelStart start)
        {
            // The readings take their new values on the model's thread, after the cycles (the engine's thread in the product).
            return start.Run(() => ((IUltrasoundController)start.Controller).ReadingsSettings.SelectedReadings.Value.Select(Describe).ToList());
        }

        /// <summary>A reading: its caption, value and state, and whether it comes from the gate data the pipeline computes.</summary>
        public static string Describe(IReading reading)
        {
            return $"  {reading.Caption.Value}: {Number(reading.Value)} ({reading.Status.Value}" +
                   $"{(reading.IsReadingAvailable ? ", gate data" : string.Empty)})";
        }

        /// <summary>The name of a sizing type (the enumeration has synonyms).</summary>
        public static string Name(SizingType type)
        {
            switch (type)
            {
                case SizingType.None: return "none";
                case SizingType.Dac: return "DAC";
                case SizingType.Tcg: return "TCG";
                case SizingType.Dgs: return "DGS";
                default: return ((int)type).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>A number, invariant, to four decimals at most.</summary>
        public static string Number(double value)
        {
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }

        private static void Publish(ModelStart start, int cycleCount)
        {
            var pipeline = (DataPipeline)start.Engine.BusinessCore.DataPipeline;
            for (int i = 0; i < cycleCount; i++)
            {
                pipeline.PublishCycle();
            }
        }

        private static object GetCurve(IContext context, SizingType type)
        {
            switch (type)
            {
                case SizingType.Dac: return context.DistanceAmplitudeCorrection;
                case SizingType.Dgs: return context.DistanceGainSizing;
                default: return context.TimeCorrectedGainCurve.Value;
            }
        }

        internal static string Describe(ISizingCurve curve)
        {
            if (curve.RatioOfXAxisValues == null)
            {
                return "the A-scan shows no sizing curve";
            }
            return $"the A-scan's {Name(curve.SizingType)} curve, visible {curve.IsVisible}, {curve.RatioOfXAxisValues.Count} point(s) at " +
                   string.Join(" ", curve.RatioOfXAxisValues.Zip(curve.RatioOfYAxisValues, (x, y) => $"({Number(x)}, {Number(y)})")) +
                   " of the ultrasound and amplitude axes" +
                   (curve.ShowReferenceAmplitudeLine ? $", reference line at {Number(curve.GetRatioOfYAxisReferenceAmplitude())}" : string.Empty);
        }

        private static string DescribeSizingReadings(ModelStart start)
        {
            return start.Run(() =>
            {
                IReadingsSettings settings = ((IUltrasoundController)start.Controller).ReadingsSettings;
                return string.Join(", ", new[] { ReadingType.AmplitudeC, ReadingType.SizingDacAmplitudeC }
                                        .Select(type => Describe(settings.GetReading(type)).Trim()));
            });
        }
    }
}
