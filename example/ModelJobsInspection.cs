/*
 * Runs a scan-definition scenario on a model instance and returns a text log of what it observed.
 * DefineScan opens a ModelStart and does its setup in one job on the model's thread. That job logs
 * the inspection, picks and applies an encoder preset, sizes the patch and starts acquisition.
 * Each requested scan position then gets its own pair of jobs through Acquire, which sets the
 * simulated encoder and publishes a cycle, and the resulting positions are logged after each pair.
 * Acquisition must start before the first Acquire, and the model returns to setup before the
 * ModelStart is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.Inspection;
using Minoza.Model.Inspection.Encoder;
using Minoza.Model.Inspection.Encoder.Preset;

namespace Minoza.Example
{
    /// <summary>
    /// The job of the scan definition (M19), on the model's thread of a <see cref="ModelStart"/>.
    /// </summary>
    public static class ModelJobsInspection
    {
        /// <summary>
        /// M19: a raster scan of <paramref name="scanLength"/> x <paramref name="indexLength"/> mm at <paramref name="resolution"/> mm, the
        /// encoders of the preset <paramref name="presetName"/> on its axes; a resolution out of bounds (clamped); in acquisition, the
        /// encoders simulated at the positions given, then the scan position preset.
        /// </summary>
        public static List<string> DefineScan(string rootFolder, double scanLength, double indexLength, double resolution, string presetName,
                                              IEnumerable<double> scanPositions)
        {
            // Collects every observation in order; it outlives the using block and is the method's
            // result.
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                // Captured once and reused by every job below, including the reads made after each
                // Acquire.
                IInspection inspection = start.Controller.Inspection;
                start.Run(() =>
                {
                    lines.Add($"inspection {Name(inspection.Type.Value)} (of {string.Join(", ", inspection.Type.AvailableValues.Select(Name))}), " +
                              $"axes {DescribeAxes(inspection)}; patch {Describe(inspection.Patch)}");

                    // A refusal is logged rather than thrown, so the scenario continues in setup.
                    try
                    {
                        inspection.SetScanPositionPreset(10);
                    }
                    catch (NotSupportedException e)
                    {
                        lines.Add("scan position preset at 10 mm refused: " + e.Message);
                    }

                    EncoderPresets presets = start.Controller.EncoderPresets;
                    lines.Add($"preset {Describe(presets.CurrentPreset)} (the default one {presets.CurrentPreset == presets.DefaultPreset}), " +
                              $"encoders {DescribeEncoders(inspection)}");
                    // First throws InvalidOperationException when no preset has this display name,
                    // which aborts the whole call; the using block still disposes the start.
                    IEncoderPreset preset = presets.Presets.First(p => p.DisplayName == presetName);
                    presets.CurrentPreset = preset;
                    lines.Add($"preset chosen {Describe(presets.CurrentPreset)}");

                    inspection.Type.Value = InspectionType.Raster;
                    // The host applies the preset chosen: its encoders on the axes, with their resolution and polarity.
                    Apply(preset.ScanInput, preset.ScanPolarity, preset.ScanResolution ?? preset.ScanResolutionPerStep, inspection, EncoderAxis.Scan);
                    // The ?? prefers the resolution per length over the per-step one; if both are
                    // null, Apply leaves the encoder's resolution as it is.
                    Apply(preset.IndexInput, preset.IndexPolarity, preset.IndexResolution ?? preset.IndexResolutionPerStep, inspection, EncoderAxis.Index);
                    lines.Add($"preset applied: axes {DescribeAxes(inspection)}, encoders {DescribeEncoders(inspection)}");
                    IPatch patch = inspection.Patch;
                    patch.ScanStart.Value = 0;
                    patch.ScanEnd.Value = scanLength;
                    patch.ScanResolution.Value = resolution;
                    patch.IndexStart.Value = 0;
                    patch.IndexEnd.Value = indexLength;
                    lines.Add($"inspection {Name(inspection.Type.Value)}, axes {DescribeAxes(inspection)}; patch {Describe(patch)}");
                    // Writes a negative value to show how the property treats it, for example -1
                    // for a resolution of 1. The log records the value actually kept and the
                    // resulting cell count, and the next line restores the requested resolution.
                    patch.ScanResolution.Value = -resolution;
                    lines.Add($"scan resolution {-resolution} mm: {patch.ScanResolution.Value} mm ({patch.ScanCellQuantity} cells)");
                    patch.ScanResolution.Value = resolution;

                    IEncoderSimulation simulation = inspection.EncoderSimulation;
                    simulation.EncoderSimulationType.Value = EncoderSimulationType.UserDefined;
                    // Fixes the second encoder at mid index, for example 50 mm for an index length
                    // of 100, for every acquisition below.
                    simulation.SecondEncoderPosition.Value = indexLength / 2;
                    // Acquisition is started inside this job, so it is running before the first
                    // cycle is published.
                    start.StateMachine.StartAcquisition();
                });
                foreach (double position in scanPositions)
                {
                    Acquire(start, () => inspection.EncoderSimulation.FirstEncoderPosition.Value = position);
                    // Read after both of Acquire's jobs have run, so the positions reflect the
                    // cycle just published.
                    lines.Add($"encoders simulated at {position} and {inspection.EncoderSimulation.SecondEncoderPosition.Value} mm: " + DescribePosition(inspection));
                }

                // The preset is applied here during acquisition, for example at 100 mm for a scan
                // length of 200, unlike the 10 mm attempt made in setup.
                Acquire(start, () =>
                {
                    inspection.EncoderSimulation.EncoderSimulationType.Value = EncoderSimulationType.None;
                    inspection.SetScanPositionPreset(scanLength / 2);
                });
                lines.Add($"simulation off, scan position preset at {scanLength / 2} mm: " + DescribePosition(inspection));
                // Returns to setup before the start is disposed at the end of the using block.
                start.Run(() => start.StateMachine.GoToSetup());
            }
            return lines;
        }

        private static void Apply(EncoderIdentifier input, Polarity polarity, BaseUtil.Net.Value.Presentation.INumericProperty<double> resolution,
                                  IInspection inspection, EncoderAxis axis)
        {
            // Binds the axis to the input first, then looks up that same encoder in Encoders to
            // set its polarity.
            inspection.ConfiguredEncoders[axis].Value = input;
            IEncoder encoder = inspection.Encoders[input];
            encoder.Polarity.Value = polarity;
            // A null resolution leaves the encoder unchanged. Otherwise the value goes to
            // whichever encoder property shares its unit: Resolution if the units match,
            // ResolutionPerStep if they do not.
            if (resolution != null)
            {
                (resolution.Unit == encoder.Resolution.Unit ? encoder.Resolution : encoder.ResolutionPerStep).Value = resolution.Value;
            }
        }

        // Publishes a cycle after the action; its encoder data reaches the inspection through the model's dispatcher, read by the next job.
        private static void Acquire(ModelStart start, Action action)
        {
            // The action and the published cycle share one job, so the cycle carries the values
            // the action just set.
            start.Run(() =>
            {
                action();
                ((DataPipeline)start.Engine.BusinessCore.DataPipeline).PublishCycle();
            });
            // This empty job is the next job, so when Acquire returns, the dispatched encoder data
            // has been applied.
            start.Run(() => { });
        }

        private static string DescribePosition(IInspection inspection)
        {
            // The 0.### format rounds to at most three decimals, for example 12.34567 shows as
            // 12.346.
            return $"scan position {inspection.ScanPosition.Value:0.###} mm (out of patch {inspection.IsScanEncoderOutOfPatch.Value}), " +
                   $"index position {inspection.IndexPosition.Value:0.###} mm (out of patch {inspection.IsIndexEncoderOutOfPatch.Value})";
        }

        private static string DescribeAxes(IInspection inspection)
        {
            // Sorting by key gives a stable axis order; any key other than Scan is labelled index.
            return string.Join(", ", inspection.ConfiguredEncoders.OrderBy(e => e.Key).Select(e => $"{(e.Key == EncoderAxis.Scan ? "scan" : "index")} {e.Value.Value}"));
        }

        private static string DescribeEncoders(IInspection inspection)
        {
            // The Time encoder is left out; each remaining encoder shows its Resolution, labelled
            // steps/mm.
            return string.Join(", ", inspection.Encoders.Where(e => e.Key != EncoderIdentifier.Time)
                                                         .Select(e => $"{e.Key} {e.Value.Type.Value} {e.Value.Polarity.Value} {e.Value.Resolution.Value} steps/mm"));
        }

        private static string Describe(IEncoderPreset preset)
        {
            // A null resolution prints as empty text through ?. instead of throwing.
            return $"'{preset.DisplayName}': scan {preset.ScanInput} {preset.ScanType} {preset.ScanResolution?.Value} steps/mm, " +
                   $"index {preset.IndexInput} {preset.IndexType} {preset.IndexResolution?.Value} steps/mm";
        }

        /// <summary>The name of an inspection type (the enumeration has synonyms).</summary>
        public static string Name(InspectionType type)
        {
            // Every type other than Linear is named raster.
            return type == InspectionType.Linear ? "one line" : "raster";
        }

        private static string Describe(IPatch patch)
        {
            // The cell counts are read from the patch itself, so they show the effect of the
            // current bounds and resolutions.
            return $"scan {patch.ScanStart.Value}..{patch.ScanEnd.Value} mm by {patch.ScanResolution.Value} ({patch.ScanCellQuantity} cells), " +
                   $"index {patch.IndexStart.Value}..{patch.IndexEnd.Value} mm by {patch.IndexResolution.Value} ({patch.IndexCellQuantity} cells)";
        }
    }
}
