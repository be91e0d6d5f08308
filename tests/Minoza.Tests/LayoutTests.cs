using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Minoza.BusinessCore.Pipeline;
using Minoza.Example;
using Minoza.Model.Display;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Scans;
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
                    Assert.Equal(new[] { LayoutType.ACC, LayoutType.ABC, LayoutType.AB, LayoutType.ABCS, LayoutType.ACS, LayoutType.AS, LayoutType.C, LayoutType.A },
                                 offered.ToArray());
                    Assert.Throws<ArgumentException>(() => display.LayoutId.Value = LayoutType.TFMEnd);
                    Assert.Equal("ACS", display.Layout.Selected.Value.Name);
                    Assert.False(display.Layout.Selected.Value.IsActivated);

                    start.StateMachine.StartAcquisition();
                    var pipeline = (DataPipeline)start.Engine.BusinessCore.DataPipeline;
                    foreach (LayoutType type in offered)
                    {
                        display.LayoutId.Value = type;
                        ILayout layout = display.Layout.Selected.Value;
                        layout.Show();
                        Assert.True(layout.IsActivated);
                        Assert.Equal(new[] { layout.Name }, display.Layout.NameSelector.AvailableValues);
                        int aScanCycles = 0;
                        int sScanBeams = 0;
                        foreach (var ascan in layout.GetScansOfType<IAscan>())
                        {
                            ascan.SubscribeCycleHandler(cycle => aScanCycles += cycle.DataSets.Values.Count(set => set.PointCount > 0));
                        }
                        foreach (var sscan in layout.GetScansOfType<IFormationScan>())
                        {
                            sscan.SubscribeCycleHandler(cycle => sScanBeams += cycle.LineCollections.Values.Sum(collection => collection.Lines.Count));
                        }
                        start.Gpu.Reset();
                        pipeline.PublishCycle();
                        pipeline.PublishCycle();

                        var scans = layout.GetScanTypes().ToList();
                        Assert.Equal(scans.Contains(ScanType.AScan) ? 2 : 0, aScanCycles);
                        Assert.Equal(scans.Contains(ScanType.SScan) ? 2 : 0, sScanBeams);
                        Assert.Equal(scans.Contains(ScanType.CScan) ? 2 : 0, start.Gpu.CScanLines(0).Count);
                        Assert.Equal(scans.Contains(ScanType.BScan) ? 2 : 0, start.Gpu.BScanLines(0).Count);
                    }
                });
            }
        }
    }
}
