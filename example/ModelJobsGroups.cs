using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.Model;
using Minoza.Model.Probe;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Example
{
    /// <summary>
    /// The jobs of the groups, their formations and ultrasonic settings, gates and current beam (M13 to M18), driven as the
    /// UI drives the model: through the public interfaces of the controller of a <see cref="ModelStart"/>, on its thread.
    /// </summary>
    public static class ModelJobsGroups
    {
        /// <summary>
        /// M13: puts the transducer and wedge <paramref name="phasedArrayProbe"/> ('transducer,wedge') of the probe database
        /// on the phased array probe assembly, creates a phased array group on it and clones the first group, adds a probe
        /// assembly with <paramref name="conventionalProbe"/> on the conventional connector (it comes with a group), selects
        /// the clone, removes the created group and clones it (refused: the model has no such group any more), creates a
        /// second group on the conventional probe assembly, then one group more than the engine takes (refused). Returns
        /// the lines printed.
        /// </summary>
        public static List<string> CreateCloneSelectRemove(string rootFolder, string phasedArrayProbe, string conventionalProbe)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    var phasedArray = controller.PhasedArrayTechnology;
                    IProbeAssembly probe = phasedArray.MultiElementConnector.ProbeAssemblies.First();
                    lines.Add($"{probe.UserName.Value}: transducers {string.Join(", ", probe.Pulser.CompatibleTransducers.Select(t => t.LongName))}; " +
                              $"wedges {string.Join(", ", probe.Pulser.CompatibleWedges.Select(w => w.LongName))}");
                    UseProbe(probe.Pulser, phasedArrayProbe);
                    Describe(lines, "start", controller);

                    IGroup created = phasedArray.CreateGroup(Technology.PhasedArray, probe);
                    Describe(lines, $"create a phased array group on {probe.UserName.Value}", controller);
                    IGroup first = controller.Groups[0];
                    IGroup clone = phasedArray.CloneGroup(first, probe);
                    Describe(lines, $"clone group {first.ID}", controller);

                    IProbeAssembly conventional = controller.ConventionalTechnology.Connector.AddProbeAssembly();
                    UseProbe(conventional.Pulser, conventionalProbe);
                    Describe(lines, $"add the probe assembly {conventional.UserName.Value} on the conventional connector (it comes with a group)", controller);

                    controller.Groups.CurrentSelection.Value = clone;
                    controller.Groups.Remove(created);
                    Describe(lines, $"select group {clone.ID}, remove group {created.ID}", controller);
                    lines.Add(Refusal($"clone the removed group {created.ID}", () => phasedArray.CloneGroup(created, probe)));

                    controller.ConventionalTechnology.CreateGroup(conventional);
                    Describe(lines, $"create a second group on {conventional.UserName.Value}", controller);
                    lines.Add($"can create a phased array group: {phasedArray.CanCreateGroup(Technology.PhasedArray, probe)}, a conventional one: " +
                              $"{controller.ConventionalTechnology.CanCreateGroup()}");
                    lines.Add(Refusal($"create one more", () => phasedArray.CreateGroup(Technology.PhasedArray, probe)));
                });
            }

            return lines;
        }

        /// <summary>
        /// M14: the focal laws of the first group on the phased array probe of the factory database: a sectorial sweep of
        /// <paramref name="angles"/> ('first,last,step' degrees), then one of more laws than the instrument takes (refused:
        /// the model puts the sweep back), a linear formation (elements 1 to 32, 8 by 8 every 2 at 55 degrees), a compound one
        /// (40 to 70 degrees by 5), a custom one whose law file holds <paramref name="laws"/> ('angle first-element aperture'
        /// each), the sectorial one again; then the conventional formation of a group on the conventional connector, at 45
        /// degrees. Returns the lines printed: the formation types offered and the beams each formation gives.
        /// </summary>
        public static List<string> FocalLaws(string rootFolder, string angles, IEnumerable<string> laws)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                string lawFile = System.IO.Path.Combine(start.RootFolder, "Custom.law");
                System.IO.File.WriteAllLines(lawFile, laws);
                double[] sweep = Numbers(angles);
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    IGroup group = controller.Groups[0];
                    UseProbe(group.SourceProbeAssembly.Value.Pulser, "5L64-0.6,LW-N55S");
                    IFormationSettings formation = group.FormationSettings;
                    lines.Add($"group {group.ID}: {Name(formation.Type.Value)}, {Beams(formation.Contexts.Value)}; offered: {string.Join(", ", formation.Type.AvailableValues.Select(Name))}");

                    var sectorial = formation.Sectorial.Value;
                    sectorial.FirstBeamAngle.Value = sweep[0];
                    sectorial.LastBeamAngle.Value = sweep[1];
                    sectorial.BeamAngleStep.Value = sweep[2];
                    lines.Add($"sectorial {Sweep(sectorial.FirstBeamAngle, sectorial.LastBeamAngle, sectorial.BeamAngleStep)} on elements {sectorial.FirstElement.Value} +{sectorial.ElementAperture.Value}: {Beams(formation.Contexts.Value)}");
                    sectorial.FirstBeamAngle.Value = -80;
                    sectorial.LastBeamAngle.Value = 80;
                    sectorial.BeamAngleStep.Value = 0.1;
                    lines.Add($"sectorial -80..80 by 0.1 (1601 laws, the instrument takes 1024): refused, the model puts the previous step back: {Sweep(sectorial.FirstBeamAngle, sectorial.LastBeamAngle, sectorial.BeamAngleStep)}: {Beams(formation.Contexts.Value)}");

                    formation.Type.Value = FormationType.Linear;
                    var linear = formation.Linear.Value;
                    lines.Add($"linear, elements {linear.FirstElement.Value}..{linear.LastElement.Value} +{linear.ElementAperture.Value} every {linear.ElementStep.Value} at {linear.BeamRefractedAngle.Value}: {Beams(formation.Contexts.Value)}");
                    linear.LastElement.Value = 32;
                    linear.ElementAperture.Value = 8;
                    linear.ElementStep.Value = 2;
                    linear.BeamRefractedAngle.Value = 55;
                    lines.Add($"linear, elements 1..32 +8 every 2 at 55: {Beams(formation.Contexts.Value)}, laws aperture {linear.TotalLawsAperture.Value:0.#} mm");

                    formation.Type.Value = FormationType.Compound;
                    var compound = formation.Compound.Value;
                    compound.FirstBeamAngle.Value = 40;
                    compound.LastBeamAngle.Value = 70;
                    compound.BeamAngleStep.Value = 5;
                    lines.Add($"compound {Sweep(compound.FirstBeamAngle, compound.LastBeamAngle, compound.BeamAngleStep)} over elements {compound.FirstElement.Value}..{compound.LastElement.Value} +{compound.ElementAperture.Value}: {Beams(formation.Contexts.Value)}");

                    formation.Type.Value = FormationType.Custom;
                    var loaded = controller.FileController.LoadLawFile(lawFile, group.ID);
                    lines.Add($"custom, law file {System.IO.Path.GetFileName(lawFile)}: {(loaded.AnyValidation ? "refused (" + string.Join("; ", loaded.Validation) + ")" : "loaded")}, " +
                              $"law file '{formation.Custom.Value.LawFilename.Value}' (the setup keeps " +
                              $"'{controller.ExtractSetup().GroupSetups.GroupSetupList.First(g => g.ID == group.ID).FormationSetup?.CustomFormationLawFileName}'): {Beams(formation.Contexts.Value)}");

                    formation.Type.Value = FormationType.Sectorial;
                    lines.Add($"sectorial again: {Beams(formation.Contexts.Value)}");

                    IProbeAssembly probe = controller.ConventionalTechnology.Connector.AddProbeAssembly();
                    IGroup conventional = controller.Groups.Last();
                    conventional.FormationSettings.Conventional.Value.RefractedAngle.Value = 45;
                    lines.Add($"group {conventional.ID} on {probe.UserName.Value}: {Name(conventional.FormationSettings.Type.Value)} (offered: " +
                              $"{string.Join(", ", conventional.FormationSettings.Type.AvailableValues.Select(Name))}) at 45: {Beams(conventional.FormationSettings.Contexts.Value)}");
                });
            }

            return lines;
        }

        /// <summary>
        /// M15: turns the first group into a TFM group (the model replaces its engine group by a full matrix capture one),
        /// sets its computation zone to <paramref name="index"/> ('minimum,maximum,step' mm) and <paramref name="depth"/>
        /// ('minimum,maximum' mm), then to a zone larger than the instrument computes (its status says so, and the zone is
        /// brought to the part it computes), and turns it back into a sectorial group. Returns the lines printed: the zone,
        /// its columns and zone of influence after each step.
        /// </summary>
        public static List<string> TotalFocusingMethod(string rootFolder, string index, string depth)
        {
            var lines = new List<string>();
            double[] indexes = Numbers(index);
            double[] depths = Numbers(depth);
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IGroup group = start.Controller.Groups[0];
                    UseProbe(group.SourceProbeAssembly.Value.Pulser, "5L64-0.6,LW-N55S");
                    IFormationSettings formation = group.FormationSettings;
                    lines.Add($"group {group.ID}: {ModelJobs.Name(group.GroupTechnology.Value)}, {Name(formation.Type.Value)}; offered: {string.Join(", ", formation.Type.AvailableValues.Select(Name))}");
                    formation.Type.Value = FormationType.TotalFocusingMethod;
                    var tfm = formation.TotalFocusingMethod.Value;
                    lines.Add($"TFM: group {group.ID} {ModelJobs.Name(group.GroupTechnology.Value)} (engine group {start.Engine.BusinessCore.ContextGroups.Single().GroupTechnology}); " +
                              $"offered: {string.Join(", ", formation.Type.AvailableValues.Select(Name))}");
                    Zone(lines, "default zone", tfm);

                    var zone = tfm.ComputationZone;
                    zone.IndexMinimum.Value = indexes[0];
                    zone.IndexMaximum.Value = indexes[1];
                    zone.IndexStep.Value = indexes[2];
                    zone.DepthMinimum.Value = depths[0];
                    zone.DepthMaximum.Value = depths[1];
                    Zone(lines, $"index {index}, depth {depth}", tfm);

                    zone.Step.Value = 0.05;
                    zone.IndexMinimum.Value = -50;
                    zone.IndexMaximum.Value = 50;
                    zone.DepthMaximum.Value = 100;
                    Zone(lines, "index -50..50, depth to 100 by 0.05", tfm);
                    var status = zone.GetStatus();
                    zone.Adjust(status.PartialZoneMinIndex, status.PartialZoneMaxIndex);
                    Zone(lines, $"brought to the part computed", tfm);

                    formation.Type.Value = FormationType.Sectorial;
                    lines.Add($"sectorial again: group {group.ID} {ModelJobs.Name(group.GroupTechnology.Value)} (engine group {start.Engine.BusinessCore.ContextGroups.Single().GroupTechnology}), {Beams(formation.Contexts.Value)}");
                });
            }

            return lines;
        }

        /// <summary>
        /// M16: the ultrasonic parameters of the first group as the UI sets them: the total gain <paramref name="gain"/>
        /// (dB) with 2 dB of soft gain, the A-scan window <paramref name="window"/> ('start,range' mm of true depth), the
        /// pulser frequency <paramref name="frequency"/> (MHz), a band-pass filter around it, rejection, averaging (an
        /// averaging of 3, refused: not among the factors offered), video filter, the longitudinal wave at
        /// <paramref name="velocity"/> (m/s) and a wedge delay; then the A-scan window in each ultrasound correction and in
        /// the English unit system. Returns the lines printed: what the model shows and what the engine group took.
        /// </summary>
        public static List<string> UltrasonicParameters(string rootFolder, double gain, string window, double frequency, double velocity)
        {
            var lines = new List<string>();
            double[] startRange = Numbers(window);
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    IGroup group = controller.Groups[0];
                    var engine = (Minoza.BusinessCore.IPhasedArrayConventionalContextGroup)start.Engine.BusinessCore.ContextGroups.Single();
                    IAmplitudeSettings amplitude = group.AmplitudeSettings;
                    IDataFilteringConfiguration filtering = group.FormationSettings.UltrasoundFormation.Value.DataFiltering;

                    lines.Add($"gain: {Gains(amplitude, engine)}");
                    amplitude.SoftGain.Value = 2;
                    amplitude.TotalGain.Value = gain;
                    lines.Add($"gain {gain} dB, 2 dB soft: {Gains(amplitude, engine)}");

                    lines.Add($"A-scan: {Window(group, engine)}");
                    group.AScanStart.Value = startRange[0];
                    group.AScanRange.Value = startRange[1];
                    lines.Add($"A-scan {window} mm true depth: {Window(group, engine)}");

                    lines.Add($"pulser and filters: {Filtering(filtering, engine)}");
                    filtering.PulserFrequency.Value = frequency * 1e6;
                    filtering.Filters.Value = filtering.Filters.AvailableValues.Where(f => f.Name.Contains(" - "))
                                                       .First(f => double.Parse(f.Name.Split(' ')[2], System.Globalization.CultureInfo.InvariantCulture) > frequency);
                    filtering.RejectionLevel.Value = 10;
                    filtering.AveragingFactors.Value = 4;
                    filtering.IsVideoFilterEnabled.Value = true;
                    lines.Add($"pulser {frequency} MHz, rejection 10 %, averaging 4, video filter: {Filtering(filtering, engine)}");
                    lines.Add((filtering.AveragingFactors.AvailableValues.Contains(3u) ? "averaging 3: offered" : Refusal("averaging 3", () => filtering.AveragingFactors.Value = 3).Split('(')[0] +
                               $"(not among {string.Join(", ", filtering.AveragingFactors.AvailableValues)})") + $", averaging {filtering.AveragingFactors.Value}");

                    IVelocity groupVelocity = group.Velocity;
                    lines.Add($"{Name(groupVelocity.WaveType.Value)} wave at {groupVelocity.TotalVelocity.Value:0} m/s (engine {engine.WaveType.Value} at {engine.Velocity.TotalVelocity.Value:0})");
                    groupVelocity.WaveType.Value = WaveType.Longitudinal;
                    groupVelocity.TotalVelocity.Value = velocity;
                    lines.Add($"longitudinal wave at {velocity} m/s: {groupVelocity.TotalVelocity.Value:0} m/s (engine {engine.WaveType.Value} at {engine.Velocity.TotalVelocity.Value:0}); " +
                              $"A-scan {Window(group, engine)}");

                    group.WedgeDelay.Value = BaseUtil.Net.Unit.UnitUtils.Convert(5.0, BaseUtil.Net.Unit.UnitType.Microsecond, group.WedgeDelay.Unit);
                    lines.Add($"wedge delay 5 us: {BaseUtil.Net.Unit.UnitUtils.Convert(group.WedgeDelay.Value, group.WedgeDelay.Unit, BaseUtil.Net.Unit.UnitType.Microsecond):0.###} us " +
                              $"(engine {engine.WedgeDelay.Value * 1e6:0.###} us); A-scan {Window(group, engine)}");

                    foreach (UltrasoundCorrectionType correction in group.UltrasoundCorrectionType.AvailableValues.ToList())
                    {
                        group.UltrasoundCorrectionType.Value = correction;
                        lines.Add($"A-scan in {Name(correction)} ({group.UltrasoundUnitType.Value}): {group.AScanStart.Value:0.##} + {group.AScanRange.Value:0.##} {Unit(group.AScanRange.Unit)}");
                    }

                    group.UltrasoundCorrectionType.Value = UltrasoundCorrectionType.TrueDepth;
                    controller.DisplaySettings.ApplicationDisplaySettings.CurrentUnitSystem.Value = Minoza.Model.Display.UnitSystem.English;
                    lines.Add($"A-scan in true depth, English units: {group.AScanStart.Value:0.###} + {group.AScanRange.Value:0.###} {Unit(group.AScanRange.Unit)}");
                });
            }

            return lines;
        }

        /// <summary>
        /// M17: the gates of the first group (I, A, B): gate A in true depth at <paramref name="gateA"/> ('start,width,threshold'
        /// mm and %), gate B enabled at <paramref name="gateB"/> ('start,width' mm), with what the engine gates took; the
        /// thickness sources the gates give (B - A chosen) and the thickness range <paramref name="thickness"/> ('minimum,maximum'
        /// mm), then a minimum above the maximum (the model keeps it below); the C-scan sources offered and chosen; gate B
        /// disabled. Returns the lines printed.
        /// </summary>
        public static List<string> GatesThicknessCScanSources(string rootFolder, string gateA, string gateB, string thickness)
        {
            var lines = new List<string>();
            double[] a = Numbers(gateA);
            double[] b = Numbers(gateB);
            double[] range = Numbers(thickness);
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IGroup group = start.Controller.Groups[0];
                    var engine = (Minoza.BusinessCore.IPhasedArrayConventionalContextGroup)start.Engine.BusinessCore.ContextGroups.Single();
                    ICScanGateAccessor gates = group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor;
                    Gates(lines, "gates", gates, engine);

                    IGate first = gates.GetGate((uint)GateID.GateA);
                    first.ConfigurationType.Value = GateConfigurationType.TrueDepth;
                    first.Start.Value = a[0];
                    first.Width.Value = a[1];
                    first.Threshold.Value = a[2];
                    IGate second = gates.GetGate((uint)GateID.GateB);
                    second.IsEnabled.Value = true;
                    second.ConfigurationType.Value = GateConfigurationType.TrueDepth;
                    second.Start.Value = b[0];
                    second.Width.Value = b[1];
                    Gates(lines, $"gate A at {gateA}, gate B enabled at {gateB}", gates, engine);

                    lines.Add($"thickness sources: {string.Join(", ", group.ThicknessSource.AvailableValues.Select(Thickness))} (chosen {Thickness(group.ThicknessSource.Value)})");
                    group.ThicknessSource.Value = group.ThicknessSource.AvailableValues.First(source => source.Measure2 != null);
                    IThicknessSettings settings = group.ThicknessSettings;
                    settings.ThicknessMaximum.Value = range[1];
                    settings.ThicknessMinimum.Value = range[0];
                    lines.Add($"thickness source {Thickness(group.ThicknessSource.Value)}, thickness {thickness}: {settings.ThicknessMinimum.Value:0.##}..{settings.ThicknessMaximum.Value:0.##}");
                    settings.ThicknessMinimum.Value = range[1] + 10;
                    lines.Add($"thickness minimum {range[1] + 10} above the maximum: refused, kept below it: {settings.ThicknessMinimum.Value:0.##}..{settings.ThicknessMaximum.Value:0.##}");

                    for (int i = 0; i < group.CScanDataSources.Count; i++)
                    {
                        lines.Add($"C-scan source {i + 1}: {Source(group.CScanDataSources[i].Value)}, offered: {string.Join(", ", group.CScanDataSources[i].AvailableValues.Select(Source))}");
                    }

                    group.CScanDataSources[0].Value = CScanDataSource.CreateAmplitudeDataSource(GateID.GateB);
                    group.CScanDataSources[1].Value = CScanDataSource.CreateThicknessDataSource();
                    lines.Add($"C-scan sources chosen: {string.Join(", ", group.CScanDataSources.Select(source => Source(source.Value)))}");

                    second.IsEnabled.Value = false;
                    lines.Add($"gate B disabled: thickness sources {string.Join(", ", group.ThicknessSource.AvailableValues.Select(Thickness))} (chosen {Thickness(group.ThicknessSource.Value)}); " +
                              $"C-scan sources {string.Join(", ", group.CScanDataSources.Select(source => Source(source.Value)))}");
                });
            }

            return lines;
        }

        /// <summary>
        /// M18: the current beam of the first group: selected by index (<paramref name="index"/>) and by angle
        /// (<paramref name="angle"/> degrees, the nearest beam); then its A-scan follows gate A (tracking): in acquisition the
        /// engine takes, in each of <paramref name="cycles"/> cycles, the beam of the highest amplitude in the gate and the
        /// model selects it; a beam chosen by angle meanwhile is refused (the selector is read-only while tracking); in
        /// analysis the beams are free again. Returns the lines printed.
        /// </summary>
        public static List<string> CurrentBeamAndTracking(string rootFolder, int index, double angle, int cycles)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IGroup group = start.Controller.Groups[0];
                    IContextSelector selector = group.FormationSettings.Contexts.Value.ContextSelector;
                    lines.Add($"group {group.ID}, {Beams(group.FormationSettings.Contexts.Value)}: {Beam(selector)}");
                    selector.SelectedContextID.Value = index;
                    lines.Add($"beam {index}: {Beam(selector)}");
                    selector.CurrentContextAngle.Value = angle;
                    lines.Add($"angle {angle}: {Beam(selector)}");

                    lines.Add($"A-scan data sources: {string.Join(", ", group.DataSource.AvailableValues)}");
                    group.DataSource.Value = Minoza.Model.Data.DataSourceType.Gate;
                    start.StateMachine.StartAcquisition();
                    lines.Add($"tracking gate A, acquisition: {Beam(selector)}");
                    var pipeline = (Minoza.BusinessCore.Pipeline.DataPipeline)start.Engine.BusinessCore.DataPipeline;
                    for (int cycle = 0; cycle < cycles; cycle++)
                    {
                        pipeline.PublishCycle();
                        lines.Add($"  cycle {cycle + 1}: {Beam(selector)}");
                    }

                    int tracked = selector.SelectedContextID.Value;
                    selector.CurrentContextAngle.Value = angle;
                    lines.Add($"angle {angle} while tracking: {(selector.SelectedContextID.Value == tracked ? "refused, the beam selector is read-only" : "taken")}: {Beam(selector)}");

                    start.StateMachine.GoToAnalysis();
                    selector.CurrentContextAngle.Value = angle;
                    lines.Add($"analysis, angle {angle}: {Beam(selector)}; A-scan data source {group.DataSource.Value} (read-only {group.DataSource.IsReadOnly})");
                });
            }

            return lines;
        }

        /// <summary>The name of a formation type (the enumeration has synonyms: its own name is not the one printed).</summary>
        public static string Name(FormationType type)
        {
            switch (type)
            {
                case FormationType.Conventional: return "conventional";
                case FormationType.Linear: return "linear";
                case FormationType.Sectorial: return "sectorial";
                case FormationType.Compound: return "compound";
                case FormationType.Custom: return "custom";
                case FormationType.TotalFocusingMethod: return "TFM";
                case FormationType.CouplingCheck: return "coupling check";
                case FormationType.LinearScan: return "linear at 0 degree";
                default: return ((int)type).ToString();
            }
        }

        /// <summary>The beams of a context collection: their count, then refracted angle / index offset of the first ones.</summary>
        public static string Beams(IContextCollection contexts)
        {
            if (contexts == null)
            {
                return "no beams";
            }

            IEnumerable<string> beams = contexts.Take(8).Select(c => $"{c.BeamPositioning.RefractedAngle.Value:0.#}/{c.BeamPositioning.IndexOffset.Value:0.##}");
            return $"{contexts.Count} beam(s) [{string.Join(" ", beams)}{(contexts.Count > 8 ? " ..." : string.Empty)}]";
        }

        private static string Gains(IAmplitudeSettings amplitude, Minoza.BusinessCore.IPhasedArrayConventionalContextGroup engine)
        {
            return $"total {amplitude.TotalGain.Value:0.#} dB, adjustment {amplitude.AdjustmentGain.Value:0.#}, soft {amplitude.SoftGain.Value:0.#} " +
                   $"(engine: acquisition {engine.GroupGain.AcquisitionGain.Value:0.#}, total {engine.GroupGain.TotalGain.Value:0.#})";
        }

        private static string Window(IGroup group, Minoza.BusinessCore.IPhasedArrayConventionalContextGroup engine)
        {
            return $"{group.AScanStart.Value:0.##} + {group.AScanRange.Value:0.##} {Unit(group.AScanRange.Unit)} (engine: {engine.AScanWindow.StartInTime.Value / 1e4:0.###} + " +
                   $"{engine.AScanWindow.RangeInTime.Value / 1e4:0.###} us round trip, {engine.AScanWindow.PointsQuantity.Value} points)";
        }

        private static string Filtering(IDataFilteringConfiguration filtering, Minoza.BusinessCore.IPhasedArrayConventionalContextGroup engine)
        {
            return $"{filtering.PulserFrequency.Value / 1e6:0.##} MHz, pulse width {filtering.PulseWidth.Value:0.#} ns, filter {filtering.Filters.Value}, rejection " +
                   $"{filtering.RejectionLevel.Value:0.#} %, averaging {filtering.AveragingFactors.Value}, video filter {filtering.IsVideoFilterEnabled.Value} (engine: " +
                   $"{engine.PulserFrequency.Value / 1e6:0.##} MHz, {engine.PulseWidth.Value:0.#} ns, {engine.Filter.Value}, {engine.RejectionLevel.Value:0.#} %, " +
                   $"{engine.AveragingFactor.Value}, video filter {engine.IsVideoFilterEnabled.Value})";
        }

        private static void Gates(List<string> lines, string step, ICScanGateAccessor gates, Minoza.BusinessCore.IPhasedArrayConventionalContextGroup engine)
        {
            lines.Add(step + ":");
            foreach (IGate gate in gates.GetCurrentGateSelector().AvailableValues)
            {
                var engineGate = engine.Gates[gate.ID];
                lines.Add($"  gate {Gate((GateID)gate.ID)}: enabled {gate.IsEnabled.Value}, {(gate.ConfigurationType.Value == GateConfigurationType.TrueDepth ? "true depth" : "sound path")}, " +
                          $"{gate.Start.Value:0.##} + {gate.Width.Value:0.##} {Unit(gate.Start.Unit)}, threshold {gate.Threshold.Value:0.#} % (engine: enabled {engineGate.IsEnabled.Value}, " +
                          $"{engineGate.Start.Value * 1e3:0.##} + {engineGate.Width.Value * 1e3:0.##} mm, threshold {engineGate.Threshold.Value:0.#} %)");
            }
        }

        private static string Gate(GateID gate)
        {
            return "IAB"[(int)gate].ToString();
        }

        private static string Thickness(IThicknessSource source)
        {
            return source == null ? "none" : source.Measure2 == null ? Gate(source.Measure1.Gate) : $"{Gate(source.Measure1.Gate)} to {Gate(source.Measure2.Gate)}";
        }

        private static string Source(CScanDataSource source)
        {
            return source.IsThickness ? "thickness" : $"{Gate(source.Gate.Value)} {(source.IsAmplitude ? "amplitude" : "position")}";
        }

        private static string Beam(IContextSelector selector)
        {
            return $"current beam {selector.SelectedContextID.Value} at {selector.CurrentContextAngle.Value:0.#} degrees, virtual probe aperture {selector.CurrentContextVPA.Value:0}";
        }

        private static string Name(WaveType waveType)
        {
            return waveType == WaveType.Longitudinal ? "longitudinal" : "shear";
        }

        private static string Unit(BaseUtil.Net.Unit.UnitType unit)
        {
            switch (unit)
            {
                case BaseUtil.Net.Unit.UnitType.Millimeter: return "mm";
                case BaseUtil.Net.Unit.UnitType.Inch: return "in";
                case BaseUtil.Net.Unit.UnitType.Microsecond: return "us";
                default: return unit.ToString();
            }
        }

        private static string Name(UltrasoundCorrectionType correction)
        {
            switch (correction)
            {
                case UltrasoundCorrectionType.TrueDepth: return "true depth";
                case UltrasoundCorrectionType.HalfPath: return "half path";
                default: return "full path";
            }
        }

        private static double[] Numbers(string text)
        {
            return text.Split(',').Select(n => double.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        }

        private static void Zone(List<string> lines, string step, Minoza.Model.UltrasoundTechnology.TotalFocusingMethod.ITotalFocusingMethodFormation tfm)
        {
            var zone = tfm.ComputationZone;
            var status = zone.GetStatus();
            var influence = tfm.ZoneOfInfluence;
            int row = influence.RowCount / 2;
            int column = influence.ColumnCount / 2;
            lines.Add($"{step}: index {zone.IndexMinimum.Value:0.##}..{zone.IndexMaximum.Value:0.##} by {zone.IndexStep.Value:0.##} ({zone.IndexCount.Value}), " +
                      $"depth {zone.DepthMinimum.Value:0.##}..{zone.DepthMaximum.Value:0.##} by {zone.DepthStep.Value:0.##} ({zone.DepthCount.Value}); status {status.Type}" +
                      $"{(string.IsNullOrEmpty(status.ErrorMessage) ? string.Empty : ": " + status.ErrorMessage)}");
            lines.Add($"  {tfm.Columns.Count} columns at index {tfm.Columns.First().IndexOffset.Value:0.##}..{tfm.Columns.Last().IndexOffset.Value:0.##}; zone of influence " +
                      $"{influence.RowCount} x {influence.ColumnCount}, sensitivity index {influence.SensitivityIndex:0.###}, amplitude {influence.GetAmplitude(row, column):0.###} " +
                      $"at index {influence.GetPositionX(row, column):0.##}, depth {-influence.GetPositionY(row, column):0.##}");
        }

        private static string Sweep(BaseUtil.Net.Value.Presentation.INumericProperty<double> first, BaseUtil.Net.Value.Presentation.INumericProperty<double> last,
                                    BaseUtil.Net.Value.Presentation.INumericProperty<double> step)
        {
            return $"{first.Value:0.#}..{last.Value:0.#} by {step.Value:0.#}";
        }

        /// <summary>Runs a step the model refuses and tells what it said.</summary>
        public static string Refusal(string step, Action action)
        {
            try
            {
                action();
                return $"{step}: done";
            }
            catch (Exception e) when (e is InvalidOperationException || e is KeyNotFoundException || e is ArgumentException || e is NotSupportedException)
            {
                return $"{step}: refused ({e.Message})";
            }
        }

        /// <summary>Puts a transducer and a wedge of the probe databases ('transducer,wedge' models) on a probe.</summary>
        public static void UseProbe(IProbe probe, string models)
        {
            string[] names = models.Split(',');
            probe.ConfiguredTransducer.Value = probe.CompatibleTransducers.First(t => t.LongName == names[0]);
            probe.ConfiguredWedge.Value = probe.CompatibleWedges.First(w => w.LongName == names[1]);
        }

        private static void Describe(List<string> lines, string step, IUltrasoundController controller)
        {
            lines.Add(step + ":");
            IGroup current = controller.Groups.CurrentSelection.Value;
            foreach (IGroup group in controller.Groups)
            {
                IProbe pulser = group.SourceProbeAssembly.Value.Pulser;
                lines.Add($"  group {group.ID} '{group.UserName.Value}' ({group.AutoName.Value}) {ModelJobs.Name(group.GroupTechnology.Value)} on " +
                          $"{group.SourceProbeAssembly.Value.UserName.Value} ({pulser.ConfiguredTransducer.Value.LongName} on {pulser.ConfiguredWedge.Value.LongName}), " +
                          $"{Name(group.FormationSettings.Type.Value)}: {Beams(group.FormationSettings.Contexts.Value)}{(group == current ? ", current" : string.Empty)}");
            }
        }
    }
}
