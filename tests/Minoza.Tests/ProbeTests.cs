using System;
using System.IO;
using System.Linq;
using Minoza.Example;
using Minoza.Model;
using Minoza.Model.Probe;
using Minoza.Model.UltrasoundTechnology;
using Xunit;

namespace Minoza.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so the model tests here do not
    /// share the start at once.
    /// </summary>
    [Collection("Model")]
    public class ProbeTests
    {
        private static string NewFolder()
        {
            // Each test gets its own folder under the temp path, so written probes and exports
            // never meet another test's files.
            return Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void M9_UserProbeIsKeptInTheUserFolderUpdatedExportedAndImportedBackAndRefusedWhereItMustBe()
        {
            string root = NewFolder();
            ModelJobsProbe.WriteFactoryProbe(Directory.CreateDirectory(root).FullName, "T9", "T9-16", 5, 16, 0.5);
            using (var start = ModelStart.Create(root))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    IProbeDataSources sources = controller.ProbeSources;
                    IProbeData factory = sources.FactorySource[sources.FactorySource.Keys.Single(k => k.Model == "T9-16")];
                    IProbeData probe = sources.ProbeFactory.CreateEditable(factory);
                    // A copy of a factory probe is refused by the user source until it has a user
                    // identifier, and the factory source refuses adds even once it has one.
                    Assert.Throws<ArgumentException>(() => sources.UserSource.Add(probe));
                    probe.UserDefinedIdentifier.Value = "SN-1";
                    Assert.ThrowsAny<NotSupportedException>(() => sources.FactorySource.Add(probe));

                    sources.UserSource.Add(probe);
                    // The expected name joins "T9", "T9-16" and "SN-1" with semicolons, leaving
                    // two fields empty, under the PA folder of the "T9" series.
                    Assert.True(File.Exists(Path.Combine(root, "Probes", "User", "Probe", "PA", "T9", "T9;T9-16;;;SN-1.paprobe")));
                    // The stored probe is edited through a fresh editable copy and written back
                    // under the same key, which replaces it.
                    IProbeData changed = sources.ProbeFactory.CreateEditable(sources.UserSource[probe.ProbeKey]);
                    changed.MultiElementTransducer.Frequency.Value = 2.25;
                    sources.UserSource[changed.ProbeKey] = changed;

                    string exported = start.UserDataBase.Export(Directory.CreateDirectory(Path.Combine(root, "Export")).FullName);
                    Assert.Equal(Path.Combine(root, "Export"), Path.GetDirectoryName(exported));
                    // Removing the probe after the export means only the import can bring it back,
                    // with the 2.25 frequency set before exporting.
                    Assert.True(sources.UserSource.Remove(probe.ProbeKey));
                    Assert.Equal(0, sources.UserSource.Count);
                    start.UserDataBase.Import(exported, true);
                    // The import restores the user database, and the probe only reaches the
                    // sources once it is loaded into the model.
                    controller.FileController.ProbeFileServices.ImportProbesToModel();
                    Assert.Equal(2.25, sources.UserSource[probe.ProbeKey].MultiElementTransducer.Frequency.Value);

                    // Acquisition is passed through on the way to calibration and again on the way
                    // back to setup; in calibration the user source refuses removal.
                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToCalibration();
                    Assert.Throws<InvalidOperationException>(() => sources.UserSource.Remove(probe.ProbeKey));
                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToSetup();
                    Assert.False(sources.UserSource.IsReadOnly);
                });
            }
        }

        [Fact]
        public void M10_SecondAssemblyIsAddedThenRemovedWithItsGroupsAndTheFirstClonedWithItsProbe()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    IConnector connector = controller.PhasedArrayTechnology.MultiElementConnector;
                    IProbeAssembly first = connector.ProbeAssemblies.Single();
                    // A transducer is configured first so the clone has a probe model to carry
                    // over.
                    first.Pulser.ConfiguredTransducer.Value = first.Pulser.CompatibleTransducers.First(p => p.Model.Value == "5L64-0.6");

                    IProbeAssembly second = connector.AddProbeAssembly();
                    Assert.Equal(2, controller.Groups.Count);
                    // The connector holds only two assemblies: a third is refused, and the first
                    // cannot be cloned while the second is there.
                    Assert.Throws<NotSupportedException>(() => connector.AddProbeAssembly());
                    Assert.False(connector.CanCloneProbeAssembly(first));

                    // Passing true removes the second assembly's group too, leaving the first
                    // assembly as the source of the only group.
                    connector.RemoveProbeAssembly(second, true);
                    Assert.Same(first, Assert.Single(connector.ProbeAssemblies));
                    Assert.Same(first, Assert.Single(controller.Groups).SourceProbeAssembly.Value);

                    IProbeAssembly clone = connector.CloneProbeAssembly(first);
                    Assert.Equal("5L64-0.6", clone.Pulser.ConfiguredTransducer.Value.Model.Value);
                    Assert.True(controller.AreGroupAttachedToProbe(clone));
                    // Every phased array connector of the engine's adapter must carry the cloned
                    // transducer model.
                    var engineConnectors = start.Engine.BusinessCore.PhasedArrayTechnology.Connectors.Values.First().ConfiguredAdapter.Value.PhasedArrayConnectors.Values;
                    Assert.All(engineConnectors, c => Assert.Equal("5L64-0.6", c.ConfiguredProbe.Value.Pulser.Model));
                });
            }
        }

        [Fact]
        public void M10_ConventionalAssemblyWithAReceiverHasItsLegCountAndSeparation()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                start.Run(() =>
                {
                    var conventional = start.Controller.ConventionalTechnology;
                    IProbeAssembly assembly = conventional.Connector.AddProbeAssembly(conventional.AvailableSingleElementConnectors[0]);
                    // Without a receiver the assembly has no leg count at all.
                    Assert.Null(assembly.LegCount);

                    assembly.HasReceiver.Value = true;
                    assembly.IsCentered.Value = false;
                    // Leg count and probe separation exclude each other: off centre only the leg
                    // count is editable, and centred only the separation is.
                    assembly.LegCount.Value = 3;
                    Assert.Equal(3, assembly.LegCount.Value);
                    Assert.True(assembly.ProbeSeparation.IsReadOnly);
                    assembly.IsCentered.Value = true;
                    assembly.ProbeSeparation.Value = 40;
                    Assert.Equal(40, assembly.ProbeSeparation.Value);
                    Assert.True(assembly.LegCount.IsReadOnly);
                });
            }
        }
    }
}
