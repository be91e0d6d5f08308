using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model;
using Minoza.Model.Display;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Scans;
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
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    var display = start.Controller.DisplaySettings;
                    var offered = display.LayoutId.AvailableValues.ToList();
                    lines.Add($"setup: layouts offered to group '{start.Controller.Groups.CurrentSelection.Value.UserName.Value}': " +
                              $"{string.Join(", ", offered.Select(Name))}; '{display.Layout.Selected.Value.Name}' selected, activated {display.Layout.Selected.Value.IsActivated}");
                    try
                    {
                        display.LayoutId.Value = LayoutType.TFMEnd;
                        lines.Add("TFM end view selected");
                    }
                    catch (ArgumentException e)
                    {
                        lines.Add($"refused: the TFM end view for a phased array group: {e.Message.Split('\n')[0]}");
                    }

                    start.StateMachine.StartAcquisition();
                    lines.Add($"acquisition: layout '{display.Layout.Selected.Value.Name}' activated {display.Layout.Selected.Value.IsActivated}");
                    var chosen = layoutNames.Any() ? layoutNames.ToList() : offered.Select(Name).ToList();
                    foreach (string name in chosen)
                    {
                        display.LayoutId.Value = offered.First(type => Name(type) == name);
                        ILayout layout = display.Layout.Selected.Value;
                        layout.Show();
                        lines.Add($"layout '{layout.Name}' shown (activated {layout.IsActivated}); the layout selector offers " +
                                  $"[{string.Join(", ", display.Layout.NameSelector.AvailableValues)}], on '{display.Layout.NameSelector.Value}'");
                        var reports = layout.Tree.ScanNodes.Select(node => Subscribe(start, node)).ToList();
                        start.Gpu.Reset();
                        var pipeline = (DataPipeline)start.Engine.BusinessCore.DataPipeline;
                        for (int i = 0; i < cycleCount; i++)
                        {
                            pipeline.PublishCycle();
                        }
                        lines.AddRange(reports.Select(report => "  " + report()));
                    }
                });
            }
            return lines;
        }

        /// <summary>The name of a layout: its disposition's (the enumeration has synonyms).</summary>
        public static string Name(LayoutType type)
        {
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
            int count = 0;
            string last = "nothing";
            if (node.IsScanOfType<IAscan>())
            {
                node.GetScanAsType<IAscan>().SubscribeCycleHandler(cycle =>
                {
                    count++;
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
                    var beams = cycle.LineCollections.Values.SelectMany(collection => collection.Lines.Values).ToList();
                    last = $"{beams.Count} beam(s) of {beams.FirstOrDefault()?.PointCount ?? 0} points, peak " +
                           $"{beams.Max(beam => Enumerable.Range(0, beam.PointCount).Max(i => beam.AmplitudeAt(i))):0.#} %";
                });
                return () => $"{(node.ScanType == ScanType.SScan ? "S-scan" : "end view")}: {count} cycle(s), last {last}";
            }
            if (node.IsScanOfType<ICScan>())
            {
                var cscan = node.GetScanAsType<ICScan>();
                return () =>
                {
                    var gpuLines = start.Gpu.CScanLines(0);
                    return $"C-scan of data source {cscan.DataSourceIndex} (palette {cscan.PaletteType.Value}): {gpuLines.Count} line(s) on the GPU, " +
                           $"last [{string.Join(", ", gpuLines.LastOrDefault() ?? new byte[0])}] (255ths)";
                };
            }
            if (node.ScanType == ScanType.BScan)
            {
                return () =>
                {
                    var gpuLines = start.Gpu.BScanLines(0);
                    return $"B-scan: {gpuLines.Count} line(s) on the GPU, last of {gpuLines.LastOrDefault()?.Length ?? 0} samples, " +
                           $"peak {(gpuLines.Count == 0 ? 0 : gpuLines.Last().Max() * 100.0 / short.MaxValue):0.#} %";
                };
            }
            return () => $"{node.ScanType}: no data";
        }
    }
}
