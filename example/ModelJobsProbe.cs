using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Minoza.Model;
using Minoza.Model.Probe;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Example
{
    /// <summary>
    /// The jobs of the probe and wedge database and of the probe assemblies (M9, M10), through the model a
    /// <see cref="ModelStart"/> runs.
    /// </summary>
    public static class ModelJobsProbe
    {
        /// <summary>
        /// Writes a phased array probe file (the maker's XML file) into the factory database under
        /// <paramref name="rootFolder"/>, as the product ships it: serie, model, frequency (MHz), element count and pitch (mm).
        /// </summary>
        public static string WriteFactoryProbe(string rootFolder, string serie, string model, double frequencyMHz, int elements, double pitchMm)
        {
            var folder = Directory.CreateDirectory(Path.Combine(rootFolder, "Probes", "Factory", "Probe", "PA", serie)).FullName;
            var path = Path.Combine(folder, $"{serie};{model};;;" + ProbeWedge.IO.PhasedArrayProbe.Extension);
            var file = new ProbeWedge.IO.PhasedArrayProbe
            {
                Type = ProbeWedge.IO.PhasedArrayProbeType.Contact,
                Transducer = new ProbeWedge.IO.PhasedArrayLinearTransducer
                {
                    Serie = serie, Model = model, SerialNumber = string.Empty, Housing = model, Frequency = frequencyMHz * 1000, Elevation = 10,
                    ElementQuantity = elements, ElementGap = 0.1, ElementLength = pitchMm - 0.1, ReferencePoint = 0, CasingLength = elements * pitchMm + 4,
                    Elements = Enumerable.Range(1, elements).Select(n => new ProbeWedge.IO.Element { Number = n, PrimaryIndex = n - 1, Enabled = true }).ToArray()
                }
            };
            JunkyParser.Xml.Parser.Save(path, file);
            return path;
        }

        /// <summary>
        /// Writes a phased array wedge file into the factory database under <paramref name="rootFolder"/>: serie, model,
        /// angle (degrees) and sound velocity (m/s).
        /// </summary>
        public static string WriteFactoryWedge(string rootFolder, string serie, string model, double angle, double velocity)
        {
            var folder = Directory.CreateDirectory(Path.Combine(rootFolder, "Probes", "Factory", "Wedge", "PA", serie)).FullName;
            var path = Path.Combine(folder, $";;{serie};{model};" + ProbeWedge.IO.PhasedArrayWedge.Extension);
            var file = new ProbeWedge.IO.PhasedArrayWedge
            {
                Serie = serie, Model = model, SerialNumber = string.Empty, Angle = angle, Velocity = velocity, Width = 30, Height = 20, Length = 40,
                PrimaryOffset = -30, SecondaryOffset = 0, TertiaryOffset = 15, Orientation = ProbeWedge.IO.WedgeOrientationType.Near
            };
            JunkyParser.Xml.Parser.Save(path, file);
            return path;
        }

        /// <summary>
        /// M10: the probe assemblies on the connectors. Writes a factory phased array probe of the given model and element
        /// count and a wedge of the given angle, starts the model, configures them on the assembly the model starts with
        /// (chosen among the compatible ones), adds a second assembly (with its group), refuses a third (the connectors are
        /// all taken), removes the second with its groups, clones the first with its groups, then puts an assembly on a
        /// conventional connector with a receiver: leg count, centered, probe separation. Returns the lines printed.
        /// </summary>
        public static List<string> Assemblies(string rootFolder, string probeModel, int elements, double wedgeAngle)
        {
            var lines = new List<string>();
            var root = Path.GetFullPath(rootFolder);
            WriteFactoryProbe(root, "M10", probeModel, 5, elements, 0.6);
            WriteFactoryWedge(root, "M10", $"M10-{wedgeAngle}", wedgeAngle, 2330);
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    IConnector connector = controller.PhasedArrayTechnology.MultiElementConnector;
                    lines.Add(Describe(controller));
                    IProbeAssembly first = connector.ProbeAssemblies[0];
                    IProbe pulser = first.Pulser;
                    lines.Add($"{first.UserName.Value}: compatible transducers [{string.Join(", ", pulser.CompatibleTransducers.Select(p => p.LongName))}], " +
                              $"wedges [{string.Join(", ", pulser.CompatibleWedges.Select(p => p.LongName))}]");
                    pulser.ConfiguredTransducer.Value = pulser.CompatibleTransducers.First(p => p.Model.Value == probeModel);
                    pulser.ConfiguredWedge.Value = pulser.CompatibleWedges.First(p => p.Model.Value == $"M10-{wedgeAngle}");
                    lines.Add($"{first.UserName.Value}: transducer {pulser.ConfiguredTransducer.Value.LongName} ({pulser.ConfiguredTransducer.Value.MultiElementTransducer.ElementQuantity.Value} elements), " +
                              $"wedge {pulser.ConfiguredWedge.Value.LongName}; {EngineConnectors(start)}");

                    lines.Add($"can add an assembly: {connector.CanAddProbeAssembly.Value}");
                    IProbeAssembly second = connector.AddProbeAssembly();
                    lines.Add($"added {second.UserName.Value}: {Describe(controller)}");
                    lines.Add($"add a third: refused, {Refused(() => connector.AddProbeAssembly())}; clone {first.UserName.Value}: can {connector.CanCloneProbeAssembly(first)}");

                    lines.Add($"{second.UserName.Value} has groups {controller.AreGroupAttachedToProbe(second)}: removed with them");
                    connector.RemoveProbeAssembly(second, true);
                    lines.Add($"{Describe(controller)}; {EngineConnectors(start)}");

                    IProbeAssembly clone = connector.CloneProbeAssembly(first);
                    lines.Add($"cloned {first.UserName.Value} into {clone.UserName.Value}: transducer {clone.Pulser.ConfiguredTransducer.Value.LongName}, wedge {clone.Pulser.ConfiguredWedge.Value.LongName}; " +
                              $"{Describe(controller)}; {EngineConnectors(start)}");

                    IConnector conventional = controller.ConventionalTechnology.Connector;
                    ConnectorIdentifier utConnector = controller.ConventionalTechnology.AvailableSingleElementConnectors[0];
                    lines.Add($"can add on conventional connector {utConnector}: {conventional.CanAddProbeAssemblyOnConnector(utConnector)}");
                    IProbeAssembly ut = conventional.AddProbeAssembly(utConnector);
                    lines.Add($"added {ut.UserName.Value}: {Describe(controller)}; can add on {utConnector} again: {conventional.CanAddProbeAssemblyOnConnector(utConnector)}");
                    ut.HasReceiver.Value = true;
                    lines.Add($"{ut.UserName.Value} with a receiver: legs {ut.LegCount.Value} (read-only {ut.LegCount.IsReadOnly}), centered {ut.IsCentered.Value}, " +
                              $"separation {ut.ProbeSeparation.Value} (read-only {ut.ProbeSeparation.IsReadOnly})");
                    ut.IsCentered.Value = false;
                    ut.LegCount.Value = 3;
                    lines.Add($"{ut.UserName.Value} not centered: legs {ut.LegCount.Value}, separation read-only {ut.ProbeSeparation.IsReadOnly}");
                    ut.IsCentered.Value = true;
                    ut.ProbeSeparation.Value = 40;
                    lines.Add($"{ut.UserName.Value} centered: separation {ut.ProbeSeparation.Value}, legs read-only {ut.LegCount.IsReadOnly}");
                });
            }
            return lines;
        }

        /// <summary>
        /// M9: the probe and wedge databases. Writes a factory phased array probe and wedge of the given model, starts the
        /// model, browses the factory and user probes, adds a user probe and a user wedge made from the factory ones under
        /// the given serial number, updates the probe's frequency, removes the wedge, exports the user database to an .xdb
        /// file, removes the probe, imports the .xdb back (the model rereads its user probes), and refuses a probe with no
        /// serial number and one added to the factory database; in calibration the user probes are read-only.
        /// Returns the lines printed.
        /// </summary>
        public static List<string> Database(string rootFolder, string probeModel, string serialNumber, double frequencyMHz)
        {
            var lines = new List<string>();
            var root = Path.GetFullPath(rootFolder);
            WriteFactoryProbe(root, "M9", probeModel, 5, 16, 0.5);
            WriteFactoryWedge(root, "M9", probeModel + "-W", 45, 2330);
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    IProbeDataSources sources = controller.ProbeSources;
                    lines.Add(Browse(sources));
                    IProbeData factoryProbe = sources.FactorySource[sources.FactorySource.Keys.First(k => k.ProbeKeyType == ProbeKeyType.Transducer && k.Model == probeModel)];
                    IProbeData factoryWedge = sources.FactorySource[sources.FactorySource.Keys.First(k => k.ProbeKeyType == ProbeKeyType.Wedge && k.Model == probeModel + "-W")];
                    lines.Add($"factory {Describe(factoryProbe)}; wedge {factoryWedge.LongName}: {factoryWedge.MultiElementWedge.Angle.Value} deg");

                    IProbeData probe = sources.ProbeFactory.CreateEditable(factoryProbe);
                    lines.Add($"user probe from it: key valid {probe.IsProbeKeyValid.Value} (no serial number); adding it: refused, {Refused(() => sources.UserSource.Add(probe))}");
                    probe.UserDefinedIdentifier.Value = serialNumber;
                    IProbeData wedge = sources.ProbeFactory.CreateEditable(factoryWedge);
                    wedge.UserDefinedIdentifier.Value = serialNumber;
                    lines.Add($"serial number {serialNumber}: probe key valid {probe.IsProbeKeyValid.Value}, wedge key valid {wedge.IsProbeKeyValid.Value}; " +
                              $"into the factory database: refused, {Refused(() => sources.FactorySource.Add(probe))}");
                    sources.UserSource.Add(probe);
                    sources.UserSource.Add(wedge);
                    lines.Add($"added {probe.LongName} and {wedge.LongName}: {Browse(sources)}; files {Files(root, "User")}");

                    IProbeData changed = sources.ProbeFactory.CreateEditable(sources.UserSource[probe.ProbeKey]);
                    changed.MultiElementTransducer.Frequency.Value = frequencyMHz;
                    sources.UserSource[changed.ProbeKey] = changed;
                    lines.Add($"updated {Describe(sources.UserSource[probe.ProbeKey])}");
                    lines.Add($"removed {wedge.LongName}: {sources.UserSource.Remove(wedge.ProbeKey)}; {Browse(sources)}");

                    string exported = start.UserDataBase.Export(Directory.CreateDirectory(Path.Combine(root, "Export")).FullName);
                    lines.Add($"exported the user database: {Path.GetFileName(Path.GetDirectoryName(exported))}{Path.DirectorySeparatorChar}{Path.GetFileName(exported).Substring(0, 9)}....xdb, " +
                              $"{new FileInfo(exported).Length} bytes");
                    lines.Add($"removed {probe.LongName}: {sources.UserSource.Remove(probe.ProbeKey)}; {Browse(sources)}");
                    start.UserDataBase.Import(exported, true);
                    controller.FileController.ProbeFileServices.ImportProbesToModel();
                    lines.Add($"imported it back: {Browse(sources)}; {Describe(sources.UserSource[probe.ProbeKey])}");

                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToCalibration();
                    lines.Add($"in calibration: user probes read-only {sources.UserSource.IsReadOnly}, removing {probe.LongName}: refused, {Refused(() => sources.UserSource.Remove(probe.ProbeKey))}");
                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToSetup();
                    lines.Add($"back in setup: user probes read-only {sources.UserSource.IsReadOnly}");
                });
            }
            return lines;
        }

        private static string Browse(IProbeDataSources sources)
        {
            return $"probes: all {sources.AllProbes.Count}, factory {sources.FactorySource.Count} [{string.Join(", ", sources.FactorySource.Keys.Select(k => k.Model).OrderBy(m => m))}], " +
                   $"user {sources.UserSource.Count} [{string.Join(", ", sources.UserSource.Keys.Select(k => $"{k.Model} {k.UserDefinedIdentifier}").OrderBy(m => m))}], special {sources.SpecialProbes.Keys.Count}";
        }

        private static string Describe(IProbeData probe)
        {
            var transducer = probe.MultiElementTransducer;
            return $"{probe.LongName}: {transducer.ElementQuantity.Value} elements, {transducer.Frequency.Value} MHz";
        }

        // The files of a probe database under the root folder, relative to it.
        private static string Files(string root, string database)
        {
            var folder = Path.Combine(root, "Probes", database);
            return "[" + string.Join(", ", Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => f.Substring(folder.Length + 1)).OrderBy(f => f)) + "]";
        }

        private static string Describe(IUltrasoundController controller)
        {
            var assemblies = controller.ProbeAssemblySelector.AvailableValues;
            return $"{assemblies.Count} probe assembl{(assemblies.Count == 1 ? "y" : "ies")} " +
                   $"[{string.Join(", ", assemblies.Select(a => $"{a.UserName.Value} on connector {a.ConnectorIdentifier.Id}"))}], " +
                   $"groups [{string.Join(", ", controller.Groups.Select(g => $"{g.UserName.Value} on {g.SourceProbeAssembly.Value?.UserName.Value}"))}]";
        }

        // What the engine's phased array connectors hold.
        private static string EngineConnectors(ModelStart start)
        {
            var main = start.Engine.BusinessCore.PhasedArrayTechnology.Connectors.Values.First();
            return "engine: " + string.Join(", ", main.ConfiguredAdapter.Value.PhasedArrayConnectors.Values.Select(c =>
                $"{c.Identifier} {(c.ConfiguredProbe.Value == null ? "no probe" : $"{c.ConfiguredProbe.Value.Pulser.Model} on {c.ConfiguredProbe.Value.Wedge?.Model}")}"));
        }

        private static string Refused(Action action)
        {
            try
            {
                action();
                return "not refused";
            }
            catch (Exception e) when (e is InvalidOperationException || e is NotSupportedException || e is ArgumentException)
            {
                return e.Message;
            }
        }
    }
}
