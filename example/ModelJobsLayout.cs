/*
 * Runs scenario jobs on a started model and returns the lines that describe what happened. Each
 * job opens a ModelStart under a root folder, does all its work inside start.Run callbacks, and
 * returns its lines after the model is disposed. The jobs move the model through setup,
 * acquisition, analysis and calibration with start.StateMachine, and several steps depend on that
 * order. The engine's cycles are pushed by casting the data pipeline to DataPipeline and calling
 * PublishCycle, and scans receive them through handlers subscribed beforehand. The Describe and
 * Name helpers turn model objects into text, and Subscribe returns closures that report later what
 * their handlers gathered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.Engine;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model;
using Minoza.Model.Data;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Display.RayTracing;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Setup;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration;
using ScanType = Minoza.Model.Layout.ScanType;

namespace Minoza.Example
{
    /// <summary>
    /// The jobs of the layouts and the views they feed (M29), zoom and pan (M30), palettes, display options and overlays (M31),
    /// beams and ray tracing (M32), as the UI's views drive them.
    /// </summary>
    public static class ModelJobsLayout
    {
        /// <summary>
        /// M29: the layouts offered to the group in setup and the one selected; a layout the group's technology does not offer
        /// (refused); in acquisition each layout named (by its disposition: ACS, ABC, ...; all those offered when none) is
        /// selected through DisplaySettings.LayoutId and shown, its scans subscribed to as their views do, the engine publishing
        /// <paramref name="cycleCount"/> cycles: what each scan received, the C-scans and B-scans on the host's display GPU.
        /// </summary>
        public static List<string> Layouts(string rootFolder, int cycleCount, IEnumerable<string> layoutNames)
        {
            // The lambda passed to Run captures the list and fills it, and the method returns it
            // after the model is disposed.
            var lines = new List<string>();
            // The using block disposes the model once Run returns, so every call on start must
            // happen inside the callbacks.
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    var display = start.Controller.DisplaySettings;
                    // These are the layout types offered in setup; the names chosen in acquisition
                    // are matched against this list and it is not read again.
                    var offered = display.LayoutId.AvailableValues.ToList();
                    lines.Add($"setup: layouts offered to group '{start.Controller.Groups.CurrentSelection.Value.UserName.Value}': " +
                              $"{string.Join(", ", offered.Select(Name))}; '{display.Layout.Selected.Value.Name}' selected, activated {display.Layout.Selected.Value.IsActivated}");
                    // The TFM end view is set directly on LayoutId. An ArgumentException is
                    // reported as a refusal, and if nothing is thrown the line says it was
                    // selected.
                    try
                    {
                        display.LayoutId.Value = LayoutType.TFMEnd;
                        lines.Add("TFM end view selected");
                    }
                    catch (ArgumentException e)
                    {
                        // Only the first line of a multi-line message is kept, so each report
                        // stays on one output line.
                        lines.Add($"refused: the TFM end view for a phased array group: {e.Message.Split('\n')[0]}");
                    }

                    // Acquisition starts before any layout is shown, so the subscriptions and
                    // cycles below all happen in acquisition.
                    start.StateMachine.StartAcquisition();
                    lines.Add($"acquisition: layout '{display.Layout.Selected.Value.Name}' activated {display.Layout.Selected.Value.IsActivated}");
                    // With no names given, every offered layout is shown in the order offered.
                    // Given names are used as they are, so a repeated name is shown and reported
                    // again.
                    var chosen = layoutNames.Any() ? layoutNames.ToList() : offered.Select(Name).ToList();
                    foreach (string name in chosen)
                    {
                        // A name matches when it equals Name(type), for example "ACS". A name with
                        // no match gets a "not offered" line and is skipped.
                        if (!offered.Any(type => Name(type) == name))
                        {
                            lines.Add($"layout '{name}': not offered");
                            continue;
                        }
                        // When several offered types give the same name, the first one in the
                        // offered list is selected.
                        display.LayoutId.Value = offered.First(type => Name(type) == name);
                        ILayout layout = display.Layout.Selected.Value;
                        layout.Show();
                        lines.Add($"layout '{layout.Name}' shown (activated {layout.IsActivated}); the layout selector offers " +
                                  $"[{string.Join(", ", display.Layout.NameSelector.AvailableValues)}], on '{display.Layout.NameSelector.Value}'");
                        // ToList runs Subscribe on every scan node right away, so the handlers are
                        // attached before the cycles. A lazy Select would subscribe only when the
                        // reports are read, after the cycles had already gone.
                        var reports = layout.Tree.ScanNodes.Select(node => Subscribe(start, node)).ToList();
                        // The GPU is reset before this layout's cycles, and the C-scan and B-scan
                        // reports read its lines afterwards.
                        start.Gpu.Reset();
                        // The cast exposes PublishCycle. If the engine's pipeline is another type,
                        // it throws InvalidCastException.
                        var pipeline = (DataPipeline)start.Engine.BusinessCore.DataPipeline;
                        // With a cycleCount of zero or less nothing is published, and the handler
                        // reports show 0 cycles, last "nothing".
                        for (int i = 0; i < cycleCount; i++)
                        {
                            pipeline.PublishCycle();
                        }
                        // The report closures run only now, after every cycle, so they read the
                        // final counts and the last cycle's data.
                        lines.AddRange(reports.Select(report => "  " + report()));
                    }
                });
            }
            return lines;
        }

        /// <summary>
        /// M30: records <paramref name="cycleCount"/> cycles, then in analysis on the ACS layout: zooms the A-scan's ultrasound axis
        /// (the S-scan's, on the same group zoom, follows) and pans it by its zoom centre, zooms both axes of the S-scan at once,
        /// zooms the C-scan's scan axis on a position by the default scan zoom, resets an axis and all of the layout; in
        /// acquisition the axes are not zoomable and a zoom is refused.
        /// </summary>
        public static List<string> Zoom(string rootFolder, int cycleCount, double zoomFactor, double panFactor)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                // Cycles are recorded before Run, so the callback below works in analysis on the
                // recorded data.
                ModelFileJobs.Record(start, cycleCount);
                start.Run(() =>
                {
                    var display = start.Controller.DisplaySettings;
                    ILayout layout = display.Layout.Selected.Value;
                    layout.Show();
                    // Single throws unless the selected layout holds exactly one A-scan, one
                    // formation scan and one C-scan.
                    var ascan = layout.GetScansOfType<IAscan>().Single();
                    var sscan = layout.GetScansOfType<IFormationScan>().Single();
                    var cscan = layout.GetScansOfType<ICScan>().Single();
                    IDisplayAxis ultrasound = ascan.DisplayAxes.DataAxes[AxisType.Ultrasound];
                    // The formation scan's ScanIndex axis is read next to the A-scan's ultrasound
                    // axis to show that it follows the same group zoom.
                    IDisplayAxis depth = sscan.DisplayAxes.DataAxes[AxisType.ScanIndex];
                    lines.Add($"analysis, layout '{layout.Name}': zoomable scans {layout.ContainZoomableScan}");
                    lines.Add($"  A-scan ultrasound axis {Describe(ultrasound)}");
                    // SetZoomPan sets the zoom factor and the pan factor in a single call.
                    ultrasound.Zoom.SetZoomPan(zoomFactor, panFactor);
                    lines.Add($"zoom {zoomFactor}, pan {panFactor}: A-scan ultrasound {Describe(ultrasound)}");
                    lines.Add($"  S-scan ultrasound {Describe(depth)}");
                    // The zoom centre moves by a tenth of the reference axis range. With a range
                    // of 50, for example, a centre at 20 becomes 25.
                    ultrasound.Zoom.ZoomCenter.Value = ultrasound.Zoom.ZoomCenter.Value + ultrasound.ReferenceAxis.Range.Value / 10;
                    lines.Add($"centre moved by a tenth of the axis: {Describe(ultrasound)}");
                    // The arguments are horizontal zoom, horizontal pan, vertical zoom and
                    // vertical pan. With a zoomFactor of 2 the horizontal zoom is 2 and the
                    // vertical zoom is 4.
                    sscan.Zoom.SetAll(zoomFactor, panFactor, zoomFactor * 2, panFactor);
                    lines.Add($"S-scan zoomed on both axes ({zoomFactor}, {panFactor}) and ({zoomFactor * 2}, {panFactor}): horizontal zoom {sscan.Zoom.HorizontalZoomFactor.Value:0.###} pan {sscan.Zoom.HorizontalPanFactor.Value:0.###}, vertical zoom {sscan.Zoom.VerticalZoomFactor.Value:0.###} pan {sscan.Zoom.VerticalPanFactor.Value:0.###}");
                    foreach (var axis in sscan.DisplayAxes.DataAxes)
                    {
                        lines.Add($"  S-scan {Name(axis.Key)} axis: {Describe(axis.Value)}");
                    }
                    IDisplayAxis scan = cscan.DisplayAxes.DataAxes[AxisType.Scan];
                    // The position is half the cycle count, divided by 2.0 so an odd count keeps
                    // its half: 11 cycles give 5.5, where integer division would give 5.
                    layout.DefaultScanAxisZoom(cycleCount / 2.0, display.ScanDefaultZoom.Value);
                    lines.Add($"scan axis zoomed on {cycleCount / 2.0} by the default scan zoom ({display.ScanDefaultZoom.Value}): C-scan scan axis {Describe(scan)}");
                    // Only the A-scan's ultrasound axis is reset here; the layout reset two steps
                    // later returns all of the layout's zooms to their defaults.
                    ultrasound.Zoom.Reset();
                    lines.Add($"A-scan ultrasound axis reset: {Describe(ultrasound)}");
                    layout.ResetZoom();
                    lines.Add($"layout zooms reset: S-scan {string.Join(", ", sscan.DisplayAxes.DataAxes.Select(a => Describe(a.Value)))}; C-scan scan axis {Describe(scan)}");
                });
                // This second callback runs after the first one has finished, so the analysis
                // zooms above are done before acquisition starts.
                start.Run(() =>
                {
                    start.StateMachine.StartAcquisition();
                    ILayout layout = start.Controller.DisplaySettings.Layout.Selected.Value;
                    IDisplayAxis ultrasound = layout.GetScansOfType<IAscan>().Single().DisplayAxes.DataAxes[AxisType.Ultrasound];
                    lines.Add($"acquisition, layout '{layout.Name}': A-scan ultrasound {Describe(ultrasound)}");
                    // A zoom in acquisition is expected to throw InvalidOperationException, whose
                    // message is reported. Any other exception type is not caught.
                    try
                    {
                        ultrasound.Zoom.SetZoomPan(zoomFactor, panFactor);
                        lines.Add("zoom accepted");
                    }
                    catch (InvalidOperationException e)
                    {
                        lines.Add($"zoom refused: {e.Message}");
                    }
                });
            }
            return lines;
        }

        /// <summary>
        /// M31: the palettes of each kind; the amplitude palette replaced by <paramref name="colours"/> (a second one, which the
        /// palettes do not hold, refused); the plate <paramref name="plateThickness"/> mm thick with a weld; in acquisition on
        /// the ACS layout, the overlays the scans hold and what the display options switch: the gates on the A-scan and the
        /// S-scan, the weld and the legs over the S-scan, the centre line, the number of echoes, the A-scan grid, the envelope (the A-scan's
        /// curves, cycle by cycle); then the TCG calibration on a reflector at the plate's thickness: its envelope scan (the envelope over the
        /// beams, before and after a gain change) and the overlays over the beams before the first one calibrated, which follow it.
        /// </summary>
        public static List<string> Display(string rootFolder, double plateThickness, IReadOnlyList<string> colours)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    var controller = start.Controller;
                    IPalettes palettes = controller.Palettes;
                    // Each palette collection is paired with a label. Describe prints "none" when
                    // a collection is empty, because FirstOrDefault then gives null.
                    foreach (var kind in new[]
                    {
                        Tuple.Create("amplitude", palettes.AmplitudePalettes), Tuple.Create("position", palettes.PositionPalettes),
                        Tuple.Create("TOFD", palettes.TofdPalettes), Tuple.Create("TFM zone of influence", palettes.TFMZoneOfInfluencePalettes),
                        Tuple.Create("TFM amplitude", palettes.TFMAmplitudePalettes), Tuple.Create("coupling check", palettes.CouplingCheckPalettes)
                    })
                    {
                        lines.Add($"{kind.Item1} palettes: {kind.Item2.Count}, the first {Describe(kind.Item2.FirstOrDefault())}");
                    }
                    // The same PaletteSetup is applied twice: once to amplitude palette 0, then to
                    // index 1.
                    var palette = new PaletteSetup { MainColors = colours.ToList() };
                    palettes.ApplySetup(palette, PaletteType.Amplitude, 0);
                    lines.Add($"amplitude palette 0 given {colours.Count} colours: {Describe(palettes.AmplitudePalettes[0])}");
                    // Index 1 is expected to be refused with an ArgumentException, which is
                    // logged; if the call succeeds, the line says the palette was given.
                    try
                    {
                        palettes.ApplySetup(palette, PaletteType.Amplitude, 1);
                        lines.Add("amplitude palette 1 given");
                    }
                    catch (ArgumentException e)
                    {
                        lines.Add($"refused: amplitude palette 1: {e.Message}");
                    }

                    var display = controller.DisplaySettings;
                    var specimen = controller.Specimen;
                    // The plate gets its thickness and a weld in setup, before acquisition starts.
                    // The weld template and the starting value of each display switch are printed
                    // next.
                    specimen.Plate.Thickness.Value = plateThickness;
                    specimen.Plate.HasWeld.Value = true;
                    lines.Add($"plate {specimen.Plate.Thickness.Value} mm with a weld ({specimen.Weld.Template.Value}); display: gates {display.ShowGates.Value}, " +
                              $"weld {display.ShowWeld.Value}, legs {display.ShowLegs.Value}, several legs {display.ShowMultipleLegs.Value}, centre line {display.ShowCenterLine.Value}, " +
                              $"echoes {display.EchoQuantity.Value}, A-scan grid {display.ShowAscanGrid.Value} ({display.AscanGridUltrasoundCellQuantity.Value} x {display.AscanGridAmplitudeCellQuantity.Value}, {display.AscanGridColor.Value})");
                    start.StateMachine.StartAcquisition();
                    ILayout layout = display.Layout.Selected.Value;
                    layout.Show();
                    var ascan = layout.GetScansOfType<IAscan>().Single();
                    var sscan = layout.GetScansOfType<IFormationScan>().Single();
                    // A closure rather than a string, so each call rereads the scans' overlay
                    // state after the display switches change. A null weld section list counts as
                    // 0 sections and 0 segments.
                    Func<string> overlays = () =>
                        $"A-scan: gates shown {ascan.AreEnabledGatesVisible.Value} ({string.Join(", ", ascan.LayoutGateCollection.Gates.Keys)}), legs shown {ascan.AreLegsVisible.Value}, " +
                        $"{ascan.Legs.Count} leg(s); S-scan: palette {Describe(sscan.Palette.Value)}, gates shown {sscan.AreEnabledGatesVisible.Value} " +
                        $"({string.Join(", ", sscan.Gates.Select(gate => $"{gate.Id} of {gate.Segments.Count} segment(s)"))}), weld shown {sscan.IsWeldOverlayVisible.Value} " +
                        $"({sscan.WeldOverlay.Sections?.Count ?? 0} section(s) of {sscan.WeldOverlay.Sections?.Sum(section => section.LeftSegments.Count + section.RightSegments.Count) ?? 0} segments), " +
                        $"centre line {sscan.IsCenterLineVisible.Value}, legs shown {sscan.AreLegsVisible.Value}, {sscan.Legs.Count} leg(s)";
                    lines.Add($"acquisition, layout '{layout.Name}': {overlays()}");
                    // Five switches change before the overlays are read again, so a single line
                    // shows their combined effect.
                    display.ShowGates.Value = false;
                    display.ShowWeld.Value = false;
                    display.ShowLegs.Value = true;
                    display.ShowMultipleLegs.Value = true;
                    display.ShowCenterLine.Value = false;
                    lines.Add($"gates, weld and centre line hidden, several legs shown: {overlays()}");
                    display.ShowWeld.Value = true;
                    display.ShowGates.Value = true;
                    display.EchoQuantity.Value = 3;
                    display.ShowAscanGrid.Value = true;
                    display.AscanGridUltrasoundCellQuantity.Value = 8;
                    // The grid's axis definitions may be null; the null-conditional operators then
                    // print an empty cell count instead of throwing.
                    lines.Add($"weld and gates shown again, 3 echoes, A-scan grid of 8 ultrasound cells: echoes {display.EchoQuantity.Value}, A-scan grid shown {ascan.Grid.IsVisible.Value} ({ascan.Grid.HorizontalAxisDefinition?.CellQuantity?.Value} x {ascan.Grid.VerticalAxisDefinition?.CellQuantity?.Value} cells); {overlays()}");

                    // The envelope option: the curves the A-scan hands its view (0 the signal, 1 and 2 the lower and upper envelopes), cycle by cycle.
                    var pipeline = (DataPipeline)start.Engine.BusinessCore.DataPipeline;
                    // The curves list is reused: first for the A-scan's cycles, then, after being
                    // cleared, for the envelope scan's cycles.
                    var curves = new List<string>();
                    // The handler adds one entry per cycle it receives. The amplitudes of each
                    // data set are read point by point from 0 to PointCount - 1.
                    ascan.SubscribeCycleHandler(cycle => curves.Add(Describe(cycle, set => Enumerable.Range(0, set.PointCount).Select(set.AmplitudeAt))));
                    // Three cycles are published: one with the envelope hidden, then two with it
                    // shown, each cycle published after its switch is set.
                    foreach (bool shown in new[] { false, true, true })
                    {
                        display.ShowEnvelope.Value = shown;
                        pipeline.PublishCycle();
                    }
                    lines.Add($"envelope hidden, then shown over 2 cycles: A-scan curves {string.Join("; ", curves)}");

                    // The envelope scan of the TCG calibration's layout, on a reflector at the plate's thickness (sound path, 5 % at 0 dB): the
                    // envelope over the beams (0, 1 uncorrected, 2 the cycle's gate A), the overlays over the beams before the first one calibrated.
                    IGroup group = controller.Groups.CurrentSelection.Value;
                    ((BusinessCoreEngine)start.Engine.BusinessCore).Block = new CalibrationBlock(group.Velocity.TotalVelocity.Value, 0.0,
                        new[] { new Reflector(plateThickness * 1e-3, false, 5) });
                    // Calibration is entered from acquisition, the state the steps above left the
                    // model in.
                    start.StateMachine.GoToCalibration();
                    ISignalCorrectionByPositionCurveEditor tcg = controller.CalibrationModel.StartTimeCorrectedGainCalibration();
                    // Gate A starts 5 mm above the reflector and spans 10 mm, so it is centred on
                    // it: a 20 mm plate gives a gate from 15 to 25 mm.
                    tcg.GateAStart.Value = plateThickness - 5;
                    tcg.GateAWidth.Value = 10;
                    IEnvelopeScan envelope = tcg.LayoutDisplayed.GetScansOfType<IEnvelopeScan>().Single();
                    // Clearing drops the A-scan entries, so only the envelope scan's two cycles
                    // are printed.
                    curves.Clear();
                    envelope.SubscribeCycleHandler(cycle => curves.Add(Describe(cycle, set => set.AbsoluteYValues)));
                    pipeline.PublishCycle();
                    // The gain drops by 6 dB between the two published cycles, so the second entry
                    // reflects the lower gain.
                    group.AmplitudeSettings.TotalGain.Value -= 6;
                    pipeline.PublishCycle();
                    lines.Add($"TCG calibration, layout '{tcg.LayoutDisplayed.Name}', gate A {tcg.GateAStart.Value:0.##} mm + {tcg.GateAWidth.Value:0.##} mm, a cycle, " +
                              $"then {group.AmplitudeSettings.TotalGain.Value:0.#} dB (the envelope restarts) and a cycle: envelope scan curves {string.Join("; ", curves)}; first beam {tcg.FirstContext.CurrentContextAngle.Value}: overlays {Describe(envelope.EnvelopeOverlays)}");
                    // Context 5 becomes the first beam, and the overlays are read again to show
                    // how they change with it.
                    tcg.FirstContext.SelectedContextID.Value = 5;
                    lines.Add($"first beam {tcg.FirstContext.CurrentContextAngle.Value}: overlays {Describe(envelope.EnvelopeOverlays)}");
                });
            }
            return lines;
        }

        /// <summary>
        /// M32: the sectorial sweep <paramref name="angles"/> ('first,last,step') of the group in a plate
        /// <paramref name="plateThickness"/> mm thick: its beams and their ray tracing (legs, focal points, spread), with a leg
        /// more; the scan plan layouts (focal laws, specimen and weld, probe and wedge) shown: the beams each draws, the probe
        /// solids; a layout the focal laws' selector does not hold refused.
        /// </summary>
        public static List<string> Beams(string rootFolder, string angles, double plateThickness)
        {
            var lines = new List<string>();
            // The sweep is parsed with the invariant culture, so decimals use a dot: "40,70,0.5"
            // gives 40, 70 and 0.5. Fewer than three values make sweep[2] throw
            // IndexOutOfRangeException, extra values are ignored, and a value that is not a number
            // throws FormatException.
            double[] sweep = angles.Split(',').Select(a => double.Parse(a, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    var controller = start.Controller;
                    // Plate thickness and weld are set before the sweep, so the ray tracing read
                    // afterwards is for this plate.
                    controller.Specimen.Plate.Thickness.Value = plateThickness;
                    controller.Specimen.Plate.HasWeld.Value = true;
                    IGroup group = controller.Groups.CurrentSelection.Value;
                    var sectorial = group.FormationSettings.Sectorial.Value;
                    // The first angle, last angle and step are set in this order, one value at a
                    // time.
                    sectorial.FirstBeamAngle.Value = sweep[0];
                    sectorial.LastBeamAngle.Value = sweep[1];
                    sectorial.BeamAngleStep.Value = sweep[2];
                    IRayTracingAccessor rays = sectorial.RayTracing;
                    lines.Add($"sectorial {sectorial.FirstBeamAngle.Value}..{sectorial.LastBeamAngle.Value} by {sectorial.BeamAngleStep.Value} in a {controller.Specimen.Plate.Thickness.Value} mm plate: " +
                              $"{group.FormationSettings.Contexts.Value.Count} beams; ray tracing: {Describe(rays)}");
                    // One leg is added to the current leg quantity, and the ray tracing is then
                    // described again.
                    rays.LegQuantity.Value = rays.LegQuantity.Value + 1;
                    lines.Add($"a leg more: {Describe(rays)}");

                    var selectors = controller.LayoutSelectors;
                    // The focal laws, specimen and probe layout selectors are shown in this order,
                    // each through the layout it has selected.
                    foreach (var selector in new[] { selectors.LayoutFocalLawSets, selectors.LayoutSpecimen, selectors.LayoutProbe })
                    {
                        ILayout layout = selector.Selected.Value;
                        layout.Show();
                        // Single throws unless the shown layout holds exactly one scan plan.
                        var plan = layout.GetScansOfType<IScanPlan>().Single();
                        // BeamsRayTracing and Lines may be null-free but
                        // PhasedArrayConventionalVisualization may be null; such a formation
                        // prints 0 beams of 0 legs.
                        var visualizations = plan.FormationVisualization.Values.ToList();
                        lines.Add($"scan plan '{layout.Name}' (its selector offers [{string.Join(", ", selector.NameSelector.AvailableValues)}]): perspective {plan.Perspective.Value}, " +
                                  $"{plan.PartType} with {plan.WeldSolid?.LeftSideSegments.Count ?? 0} + {plan.WeldSolid?.RightSideSegments.Count ?? 0} weld segments, " +
                                  $"probes {plan.ProbeSolidsSelector.AvailableValues.Count} (solids shown {plan.ProbeSolidsSelector.Value?.AreSolidsVisible.Value}), " +
                                  $"formations drawn: {string.Join("; ", visualizations.Select(v => $"shown {v.IsVisible.Value}, {v.CurrentType.Value}, {v.PhasedArrayConventionalVisualization?.BeamsRayTracing.Count ?? 0} beam(s) of {v.PhasedArrayConventionalVisualization?.BeamsRayTracing.FirstOrDefault()?.Lines.Count ?? 0} leg(s)"))}");
                    }
                    try
                    {
                        // The name is set on the focal laws' selector, which is expected to reject
                        // it with an ArgumentException; only the first line of the message is
                        // kept.
                        selectors.LayoutFocalLawSets.NameSelector.Value = "ScanPlanProbeWedge";
                        lines.Add("the focal laws' selector shows the probe layout");
                    }
                    catch (ArgumentException e)
                    {
                        lines.Add($"refused: the probe layout on the focal laws' selector: {e.Message.Split('\n')[0]}");
                    }
                });
            }
            return lines;
        }

        /// <summary>
        /// The first and last beams are null when there are no ray lines, and the leg overload then
        /// prints "none". With no focal points, "none" is printed in place of a position.
        /// </summary>
        private static string Describe(IRayTracingAccessor rays)
        {
            var first = rays.Lines.FirstOrDefault();
            var last = rays.Lines.LastOrDefault();
            // A null BeamSpread value counts as 0 legs of spread.
            return $"{rays.Lines.Count} beam(s) of {rays.LegQuantity.Value} leg(s); first beam {Describe(first)}, last beam {Describe(last)}; " +
                   $"{rays.FocalPoints.Count} focal point(s), the first at {(rays.FocalPoints.Count == 0 ? "none" : Describe(rays.FocalPoints[0]))}; spread of the first beam {rays.BeamSpread.Value?.Spreads.Count ?? 0} leg(s)";
        }

        private static string Describe(IReadOnlyList<IAScanLeg> legs)
        {
            // Each leg is written as start->end using the position overload, with legs separated
            // by spaces.
            return legs == null ? "none" : string.Join(" ", legs.Select(leg => $"{Describe(leg.Start)}->{Describe(leg.End)}"));
        }

        private static string Describe(VolumePosition position)
        {
            // Index and depth are written with up to three decimals: 12.34567 prints as 12.346.
            return $"({position.Index:0.###}, {position.Depth:0.###})";
        }

        /// <summary>
        /// Each data set shows its id, its point count and the peak of the values the caller
        /// selects. DefaultIfEmpty makes an empty set report a peak of 0 instead of throwing.
        /// </summary>
        private static string Describe(ITwoDimensionalCycle cycle, Func<ITwoDimensionalDataSet, IEnumerable<float>> amplitudes)
        {
            return string.Join(", ", cycle.DataSets.Values.Select(set => $"{set.Id}: {set.PointCount} points, peak {amplitudes(set).DefaultIfEmpty().Max():0.##}"));
        }

        private static string Describe(IEnumerable<IEnvelopeOverlay> overlays)
        {
            // Each overlay's angle span is printed to one decimal with its visibility, all inside
            // square brackets.
            return "[" + string.Join(" ", overlays.Select(overlay => $"{overlay.StartAngle:0.#}..{overlay.EndAngle:0.#} shown {overlay.IsVisible.Value}")) + "]";
        }

        private static string Describe(IPalette palette)
        {
            // Each colour is written as six hex digits in R, G, B order: red 255, green 128, blue
            // 0 prints as ff8000.
            return palette == null ? "none" : $"[{string.Join(" ", palette.MainColors.Select(c => $"{c.R:x2}{c.G:x2}{c.B:x2}"))}]";
        }

        private static string Describe(IDisplayAxis axis)
        {
            var zoom = axis.Zoom;
            // The axis's full reference range comes first, then its zoom state and the window
            // actually shown between ZoomStart and ZoomEnd.
            return $"[{axis.ReferenceAxis.Start.Value:0.######}, {axis.ReferenceAxis.End.Value:0.######}] zoomable {zoom.IsZoomable.Value}, zoom {zoom.ZoomFactor.Value:0.###}, " +
                   $"pan {zoom.PanFactor.Value:0.###}, shown [{zoom.ZoomStart.Value:0.######}, {zoom.ZoomEnd.Value:0.######}]";
        }

        /// <summary>The name of an axis type (the enumeration has synonyms).</summary>
        public static string Name(AxisType type)
        {
            // Enum synonyms share a value, so one case covers all of them and always prints the
            // same text, whereas ToString could print any one of the synonyms. Values without a
            // case fall back to ToString.
            switch (type)
            {
                case AxisType.Ultrasound: return "ultrasound";
                case AxisType.Amplitude: return "amplitude";
                case AxisType.Scan: return "scan";
                case AxisType.Index: return "index";
                case AxisType.IndexProbe: return "probe index";
                case AxisType.ScanProbe: return "probe scan";
                case AxisType.Depth: return "depth";
                case AxisType.Angle: return "angle";
                default: return type.ToString();
            }
        }

        /// <summary>The name of a layout: its disposition's (the enumeration has synonyms).</summary>
        public static string Name(LayoutType type)
        {
            // Synonymous layout types share a case, so every type with the same disposition gives
            // the same name. Layouts uses this name to match the names it is given.
            switch (type)
            {
                case LayoutType.A: return "A";
                case LayoutType.C: return "C";
                case LayoutType.AB: return "AB";
                case LayoutType.AS: return "AS";
                case LayoutType.ACC: return "ACC";
                case LayoutType.ACS: return "ACS";
                case LayoutType.ABC: return "ABC";
                case LayoutType.ABCS: return "ABCS";
                default: return type.ToString();
            }
        }

        // Subscribes to a scan as its view does; returns what tells of the data it received.
        private static Func<string> Subscribe(ModelStart start, IScanNode node)
        {
            // The counter and the last description are captured both by the cycle handler and by
            // the returned closure, so the closure reports whatever the handler has written so
            // far.
            int count = 0;
            string last = "nothing";
            // The type checks run in order: A-scan, formation scan, C-scan, then B-scan by scan
            // type. The first match decides the report.
            if (node.IsScanOfType<IAscan>())
            {
                node.GetScanAsType<IAscan>().SubscribeCycleHandler(cycle =>
                {
                    count++;
                    // Only the cycle's first data set is read for the point count and peak.
                    var set = cycle.DataSets.Values.First();
                    float peak = Enumerable.Range(0, set.PointCount).Max(i => set.AmplitudeAt(i));
                    last = $"{set.PointCount} points, peak {peak:0.#} %, {cycle.Gates.Count} gate(s)";
                });
                return () => $"A-scan: {count} cycle(s), last {last}";
            }
            if (node.IsScanOfType<IFormationScan>())
            {
                node.GetScanAsType<IFormationScan>().SubscribeCycleHandler(cycle =>
                {
                    count++;
                    // The lines of every line collection are flattened into one beam list, and the
                    // peak is the highest amplitude over all beams.
                    var beams = cycle.LineCollections.Values.SelectMany(collection => collection.Lines.Values).ToList();
                    last = $"{beams.Count} beam(s) of {beams.FirstOrDefault()?.PointCount ?? 0} points, peak " +
                           $"{beams.Max(beam => Enumerable.Range(0, beam.PointCount).Max(i => beam.AmplitudeAt(i))):0.#} %";
                });
                // A formation scan of type SScan is reported as "S-scan"; any other is reported as
                // "end view".
                return () => $"{(node.ScanType == ScanType.SScan ? "S-scan" : "end view")}: {count} cycle(s), last {last}";
            }
            if (node.IsScanOfType<ICScan>())
            {
                // No handler is attached here. The report reads the GPU's C-scan lines for index 0
                // only when the closure is called.
                var cscan = node.GetScanAsType<ICScan>();
                return () =>
                {
                    var gpuLines = start.Gpu.CScanLines(0);
                    // With no lines, an empty array stands in, and the minimum and maximum print
                    // as 0.
                    var lastLine = gpuLines.LastOrDefault() ?? new byte[0];
                    return $"C-scan of data source {cscan.DataSourceIndex} (palette {cscan.PaletteType.Value}): {gpuLines.Count} line(s) on the GPU, " +
                           $"last of {lastLine.Length} gate peaks from {(lastLine.Length == 0 ? 0 : lastLine.Min())} to {(lastLine.Length == 0 ? 0 : lastLine.Max())} (255 full screen)";
                };
            }
            // A B-scan node is recognised by its ScanType alone, and its report reads the GPU's
            // B-scan lines for index 0 when it is called.
            if (node.ScanType == ScanType.BScan)
            {
                return () =>
                {
                    var gpuLines = start.Gpu.BScanLines(0);
                    // The peak is a percentage of short.MaxValue: a sample of 16384 gives about 50
                    // %. It is 0 when there are no lines.
                    return $"B-scan: {gpuLines.Count} line(s) on the GPU, last of {gpuLines.LastOrDefault()?.Length ?? 0} samples, " +
                           $"peak {(gpuLines.Count == 0 ? 0 : gpuLines.Last().Max() * 100.0 / short.MaxValue):0.#} %";
                };
            }
            // Any other scan type gets a fixed "no data" report.
            return () => $"{node.ScanType}: no data";
        }
    }
}
