using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.Model;
using Minoza.Model.Probe;
using Minoza.Model.UltrasoundTechnology;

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
