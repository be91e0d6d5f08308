/*
 * Checks the display model through a fresh ModelStart per test. Cycles are pushed by calling
 * PublishCycle on the engine's DataPipeline, and what reaches the display is read back from
 * start.Gpu, which is reset before each count. Layouts only become activated, and feed their
 * scans, once Show is called. All model calls run inside start.Run, and the Model collection keeps
 * these tests from running in parallel with the other model tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Minoza.BusinessCore.Pipeline;
using Minoza.Example;
using Minoza.Model.Data;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Setup;
using Minoza.Model.UltrasoundTechnology;
using Xunit;

namespace Minoza.Tests
{
    /// <summary>
    /// The layouts and the views they feed (M29), zoom and pan (M30), palettes, display options and overlays (M31), beams and
    /// ray tracing (M32).
    /// </summary>
    [Collection("Model")]
    public class LayoutTests
    {
        private static string NewFolder()
        {
            // A unique folder per test, so roots never collide.
            return Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void M29_EachLayoutOfferedIsShownAndItsScansGetTheEngineCycles()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                start.Run(() =>
                {
                    var display = start.Controller.DisplaySettings;
                    var offered = display.LayoutId.AvailableValues.ToList();
                    // Offered in exactly this order. A layout outside the list, such as TFMEnd, is
                    // refused with ArgumentException.
                    Assert.Equal(new[] { LayoutType.ACC, LayoutType.ABC, LayoutType.AB, LayoutType.ABCS, LayoutType.ACS, LayoutType.AS, LayoutType.C, LayoutType.A },
                                 offered.ToArray());
                    Assert.Throws<ArgumentException>(() => display.LayoutId.Value = LayoutType.TFMEnd);
                    // ACS is selected by default but not activated until it is shown.
                    Assert.Equal("ACS", display.Layout.Selected.Value.Name);
                    Assert.False(display.Layout.Selected.Value.IsActivated);

                    start.StateMachine.StartAcquisition();
                    var pipeline = (DataPipeline)start.Engine.BusinessCore.DataPipeline;
                    // Each layout in turn is selected, shown and fed two cycles. The counters are
                    // local to each pass, so handlers still subscribed from an earlier layout only
                    // add to that earlier pass's counters.
                    foreach (LayoutType type in offered)
                    {
                        display.LayoutId.Value = type;
                        ILayout layout = display.Layout.Selected.Value;
                        layout.Show();
                        Assert.True(layout.IsActivated);
                        // The name selector offers only the layout just chosen.
                        Assert.Equal(new[] { layout.Name }, display.Layout.NameSelector.AvailableValues);
                        int aScanCycles = 0;
                        int sScanCycles = 0;
                        int beams = start.Controller.Groups.CurrentSelection.Value.FormationSettings.Contexts.Value.Count;
                        foreach (var ascan in layout.GetScansOfType<IAscan>())
                        {
                            // Counts, across all A-scans, the data sets of a cycle that carry
                            // points.
                            ascan.SubscribeCycleHandler(cycle => aScanCycles += cycle.DataSets.Values.Count(set => set.PointCount > 0));
                        }
                        foreach (var sscan in layout.GetScansOfType<IFormationScan>())
                        {
                            // Counts a cycle only when its line collections together hold exactly
                            // one line per beam.
                            sscan.SubscribeCycleHandler(cycle => sScanCycles += cycle.LineCollections.Values.Sum(collection => collection.Lines.Count) == beams ? 1 : 0);
                        }
                        // Clears lines captured for earlier layouts, so the C-scan and B-scan
                        // counts cover this layout's two cycles only.
                        start.Gpu.Reset();
                        pipeline.PublishCycle();
                        pipeline.PublishCycle();

                        var scans = layout.GetScanTypes().ToList();
                        // Two cycles give 2 where the layout has that scan type and 0 where it
                        // does not. Each C-scan line holds one value per beam.
                        Assert.Equal(scans.Contains(ScanType.AScan) ? 2 : 0, aScanCycles);
                        Assert.Equal(scans.Contains(ScanType.SScan) ? 2 : 0, sScanCycles);
                        Assert.Equal(scans.Contains(ScanType.CScan) ? 2 : 0, start.Gpu.CScanLines(0).Count);
                        Assert.All(start.Gpu.CScanLines(0), line => Assert.Equal(beams, line.Length));
                        Assert.Equal(scans.Contains(ScanType.BScan) ? 2 : 0, start.Gpu.BScanLines(0).Count);
                    }

                    // A linear formation: the C-scan's vertical axis is the beams' virtual probe aperture, not their angle.
                    start.StateMachine.GoToSetup();
                    // The formation is switched to linear in setup, then acquisition is started
                    // again and ACS shown before the single cycle.
                    start.Controller.Groups.CurrentSelection.Value.FormationSettings.Type.Value = FormationType.Linear;
                    start.StateMachine.StartAcquisition();
                    display.LayoutId.Value = LayoutType.ACS;
                    display.Layout.Selected.Value.Show();
                    start.Gpu.Reset();
                    pipeline.PublishCycle();
                    Assert.Equal(start.Controller.Groups.CurrentSelection.Value.FormationSettings.Contexts.Value.Count, start.Gpu.CScanLines(0).Single().Length);
                });
            }
        }
        [Fact]
        public void M30_AxesOfTheShownScansZoomAndPanInAnalysisAndAreRefusedInAcquisition()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                ModelFileJobs.Record(start, 4);
                start.Run(() =>
                {
                    ILayout layout = start.Controller.DisplaySettings.Layout.Selected.Value;
                    layout.Show();
                    // The A-scan's ultrasound axis and the S-scan's scan-index and index-probe
                    // axes are kept to check how zoom spreads between scans.
                    var ultrasound = layout.GetScansOfType<IAscan>().Single().DisplayAxes.DataAxes[AxisType.Ultrasound];
                    var sscan = layout.GetScansOfType<IFormationScan>().Single();
                    var depth = sscan.DisplayAxes.DataAxes[AxisType.ScanIndex];
                    var probe = sscan.DisplayAxes.DataAxes[AxisType.IndexProbe];

                    // Zooming the A-scan's ultrasound axis by 2 at pan 0.25 is expected to give
                    // the S-scan's scan-index axis the same start and end.
                    ultrasound.Zoom.SetZoomPan(2, 0.25);
                    Assert.Equal(2, ultrasound.Zoom.ZoomFactor.Value, 6);
                    Assert.Equal(ultrasound.Zoom.ZoomStart.Value, depth.Zoom.ZoomStart.Value, 6);
                    Assert.Equal(ultrasound.Zoom.ZoomEnd.Value, depth.Zoom.ZoomEnd.Value, 6);

                    // SetAll takes the horizontal zoom and pan, which land on the index-probe
                    // axis, then the vertical zoom and pan. At zoom 2 half the range is shown, and
                    // pan 0.25 moves the window a quarter of the hidden half. The start therefore
                    // lies 0.25 × 0.5 = 0.125 of the range past the reference start.
                    sscan.Zoom.SetAll(2, 0.25, 4, 0.25);
                    Assert.Equal(2, probe.Zoom.ZoomFactor.Value, 6);
                    Assert.Equal(0.25, probe.Zoom.PanFactor.Value, 6);
                    Assert.Equal(4, sscan.Zoom.VerticalZoomFactor.Value, 6);
                    Assert.Equal(probe.ReferenceAxis.Start.Value + 0.125 * probe.ReferenceAxis.Range.Value, probe.Zoom.ZoomStart.Value, 6);

                    // Resetting the layout brings every axis back to factor 1.
                    layout.ResetZoom();
                    Assert.Equal(1, probe.Zoom.ZoomFactor.Value, 6);
                    Assert.Equal(1, depth.Zoom.ZoomFactor.Value, 6);

                    start.StateMachine.StartAcquisition();
                    // In acquisition the axes are not zoomable, and SetZoomPan throws
                    // InvalidOperationException.
                    Assert.False(ultrasound.Zoom.IsZoomable.Value);
                    Assert.Throws<InvalidOperationException>(() => ultrasound.Zoom.SetZoomPan(2, 0.25));
                });
            }
        }
        [Fact]
        public void M31_PalettesOfEachKindTheScansTakeTheFirstAndTheOverlaysFollowTheDisplayOptions()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                start.Run(() =>
                {
                    var controller = start.Controller;
                    IPalettes palettes = controller.Palettes;
                    // Every palette kind holds exactly one palette, and each has main colours.
                    Assert.All(new[] { palettes.AmplitudePalettes, palettes.PositionPalettes, palettes.TofdPalettes, palettes.TFMZoneOfInfluencePalettes,
                                       palettes.TFMAmplitudePalettes, palettes.CouplingCheckPalettes },
                               kind => Assert.NotEmpty(Assert.Single(kind).MainColors));
                    // Three hex colours whose green channels are 0, 128 and 255.
                    var grey = new PaletteSetup { MainColors = { "000000", "808080", "ffffff" } };
                    palettes.ApplySetup(grey, PaletteType.Amplitude, 0);
                    // Index 1 does not exist beside the single amplitude palette, so it is
                    // refused.
                    Assert.Throws<ArgumentException>(() => palettes.ApplySetup(grey, PaletteType.Amplitude, 1));

                    var display = controller.DisplaySettings;
                    // The plate is given a weld and legs are turned on, so once ShowWeld is set
                    // the S-scan has weld sections and legs to show.
                    controller.Specimen.Plate.HasWeld.Value = true;
                    display.ShowLegs.Value = true;
                    start.StateMachine.StartAcquisition();
                    ILayout layout = display.Layout.Selected.Value;
                    var sscan = layout.GetScansOfType<IFormationScan>().Single();
                    // The S-scan takes the first amplitude palette, which now carries the grey
                    // setup.
                    Assert.Same(palettes.AmplitudePalettes[0], sscan.Palette.Value);
                    Assert.Equal(new byte[] { 0, 128, 255 }, sscan.Palette.Value.MainColors.Select(colour => colour.G).ToArray());

                    display.ShowWeld.Value = true;
                    Assert.True(sscan.IsWeldOverlayVisible.Value);
                    Assert.NotEmpty(sscan.WeldOverlay.Sections);
                    Assert.NotEmpty(sscan.Legs);
                    // The single gate overlay has one segment per beam.
                    Assert.Equal(controller.Groups.CurrentSelection.Value.FormationSettings.Contexts.Value.Count, Assert.Single(sscan.Gates).Segments.Count);
                    display.ShowWeld.Value = false;
                    // Hiding weld and gates turns those overlays off on the S-scan and the A-scan
                    // alike.
                    display.ShowGates.Value = false;
                    Assert.False(sscan.IsWeldOverlayVisible.Value);
                    Assert.False(sscan.AreEnabledGatesVisible.Value);
                    Assert.False(layout.GetScansOfType<IAscan>().Single().AreEnabledGatesVisible.Value);

                    // The TCG calibration's envelope scan: an overlay over the beams before the first one calibrated.
                    start.StateMachine.GoToCalibration();
                    var tcg = controller.CalibrationModel.StartTimeCorrectedGainCalibration();
                    var envelope = tcg.LayoutDisplayed.GetScansOfType<IEnvelopeScan>().Single();
                    Assert.Empty(envelope.EnvelopeOverlays);
                    // Choosing context 5 as the first calibrated one adds one overlay, from 35° to
                    // 40°, which fits the default beams one degree apart from 35°.
                    tcg.FirstContext.SelectedContextID.Value = 5;
                    var overlay = Assert.Single(envelope.EnvelopeOverlays);
                    Assert.Equal(new[] { 35.0, 40.0 }, new[] { overlay.StartAngle, overlay.EndAngle });
                });
            }
        }
        [Fact]
        public void M32_TheBeamsOfTheFocalLawsAreRayTracedAndDrawnOnTheScanPlans()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                start.Run(() =>
                {
                    var controller = start.Controller;
                    // A plate 20 thick and beams from 45 to 60 by 5 give four beams. Each first
                    // leg runs from depth 0 to 20 and advances 20 × tan(angle) in index: 20 at 45°
                    // and about 34.641 at 60°.
                    controller.Specimen.Plate.Thickness.Value = 20;
                    var sectorial = controller.Groups.CurrentSelection.Value.FormationSettings.Sectorial.Value;
                    sectorial.FirstBeamAngle.Value = 45;
                    sectorial.LastBeamAngle.Value = 60;
                    sectorial.BeamAngleStep.Value = 5;
                    var rays = sectorial.RayTracing;
                    Assert.Equal(4, rays.Lines.Count);
                    var firstLeg = rays.Lines[0][0];
                    Assert.Equal(0, firstLeg.Start.Depth, 3);
                    Assert.Equal(20, firstLeg.End.Depth, 3);
                    Assert.Equal(20 * Math.Tan(Math.PI / 4), firstLeg.End.Index - firstLeg.Start.Index, 3);
                    Assert.Equal(20 * Math.Tan(Math.PI / 3), rays.Lines[3][0].End.Index - rays.Lines[3][0].Start.Index, 3);
                    // Raising LegQuantity gives every beam three legs.
                    rays.LegQuantity.Value = 3;
                    Assert.All(rays.Lines, beam => Assert.Equal(3, beam.Count));

                    // The focal-law layout's scan plan draws the same four ray-traced beams.
                    var selector = controller.LayoutSelectors.LayoutFocalLawSets;
                    ILayout layout = selector.Selected.Value;
                    layout.Show();
                    var drawn = layout.GetScansOfType<IScanPlan>().Single().FormationVisualization.Values.Single();
                    Assert.True(drawn.IsVisible.Value);
                    Assert.Equal(4, drawn.PhasedArrayConventionalVisualization.BeamsRayTracing.Count);
                    // A name this selector does not offer is refused with ArgumentException.
                    Assert.Throws<ArgumentException>(() => selector.NameSelector.Value = "ScanPlanProbeWedge");
                });
            }
        }
    }
}
