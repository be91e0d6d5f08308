/*
 * Checks probe and wedge sources and probe assemblies through the model. A user probe copied from
 * a factory probe is saved under the user folder, updated, exported, removed and imported back,
 * and is refused where it must be. Folder-backed sources skip unreadable and repeated files and
 * keep their files when removal is refused. Assemblies are added, removed, cloned and configured
 * on the phased-array and conventional connectors. Where a factory probe is needed, it is written
 * into the root folder before ModelStart.Create, and all model work runs inside start.Run.
 */
using System;
using System.IO;
using System.Linq;
using Minoza.Example;
using Minoza.Model;
using Minoza.Model.Probe;
using Minoza.Model.Probe.Persistence;
using Minoza.Model.UltrasoundTechnology;
using Xunit;

namespace Minoza.Tests
{
    [Collection("Model")]
    public class ProbeTests
    {
        /// <summary>
        /// Names a fresh GUID folder under the temp path for each call, without creating it.
        /// </summary>
        private static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void M9_UserProbeIsKeptInTheUserFolderUpdatedExportedAndImportedBackAndRefusedWhereItMustBe()
        {
            string root = NewFolder();
            // The factory probe T9 / T9-16 is written before ModelStart.Create, so the factory
            // source lists it.
            ModelJobsProbe.WriteFactoryProbe(Directory.CreateDirectory(root).FullName, "T9", "T9-16", 5, 16, 0.5);
            using (var start = ModelStart.Create(root))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    IProbeDataSources sources = controller.ProbeSources;
                    IProbeData factory = sources.FactorySource[sources.FactorySource.Keys.Single(k => k.Model == "T9-16")];
                    // CreateEditable gives an editable copy. Without a user-defined identifier,
                    // adding it to the user source throws ArgumentException. The factory source
                    // refuses any addition with NotSupportedException or a subtype of it.
                    IProbeData probe = sources.ProbeFactory.CreateEditable(factory);
                    Assert.Throws<ArgumentException>(() => sources.UserSource.Add(probe));
                    probe.UserDefinedIdentifier.Value = "SN-1";
                    Assert.ThrowsAny<NotSupportedException>(() => sources.FactorySource.Add(probe));

                    // The file name joins serie, model, two empty fields and the identifier with
                    // semicolons, and the file sits under Probes/User/Probe/PA/T9.
                    sources.UserSource.Add(probe);
                    Assert.True(File.Exists(Path.Combine(root, "Probes", "User", "Probe", "PA", "T9", "T9;T9-16;;;SN-1.paprobe")));
                    // An edited copy replaces the stored probe through the indexer under the same
                    // key.
                    IProbeData changed = sources.ProbeFactory.CreateEditable(sources.UserSource[probe.ProbeKey]);
                    changed.MultiElementTransducer.Frequency.Value = 2.25;
                    sources.UserSource[changed.ProbeKey] = changed;

                    // Export writes into the given folder and returns the file's path. The probe
                    // is then removed, and Import followed by ImportProbesToModel brings it back
                    // with frequency 2.25, so the export held the updated copy.
                    string exported = start.UserDataBase.Export(Directory.CreateDirectory(Path.Combine(root, "Export")).FullName);
                    Assert.Equal(Path.Combine(root, "Export"), Path.GetDirectoryName(exported));
                    Assert.True(sources.UserSource.Remove(probe.ProbeKey));
                    Assert.Equal(0, sources.UserSource.Count);
                    start.UserDataBase.Import(exported, true);
                    controller.FileController.ProbeFileServices.ImportProbesToModel();
                    Assert.Equal(2.25, sources.UserSource[probe.ProbeKey].MultiElementTransducer.Frequency.Value);

                    // Calibration is reached through acquisition. There, removing a user probe
                    // throws InvalidOperationException, and back in setup the source is writable
                    // again.
                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToCalibration();
                    Assert.Throws<InvalidOperationException>(() => sources.UserSource.Remove(probe.ProbeKey));
                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToSetup();
                    Assert.False(sources.UserSource.IsReadOnly);

                    // A contact wedge copied for editing keeps what was set on it.
                    IProbeData contact = sources.ProbeFactory.CreateEditable(sources.ProbeFactory.CreateContactWedge(ProbeElementType.MultiElement));
                    // The multi-element and the single-element contact wedge are each checked with
                    // the same velocity.
                    contact.MultiElementWedge.Velocity.Value = 2330;
                    Assert.Equal(2330, sources.ProbeFactory.CreateEditable(contact).MultiElementWedge.Velocity.Value);
                    IProbeData singleContact = sources.ProbeFactory.CreateEditable(sources.ProbeFactory.CreateContactWedge(ProbeElementType.SingleElement));
                    singleContact.SingleElementWedge.Velocity.Value = 2330;
                    Assert.Equal(2330, sources.ProbeFactory.CreateEditable(singleContact).SingleElementWedge.Velocity.Value);
                });
            }
        }

        [Fact]
        public void M9_DatabaseFolderSkipsUnreadableAndRepeatedFilesKeepsItsFilesWhenReadOnlyAndReadsIntegratedWedges()
        {
            string root = Directory.CreateDirectory(NewFolder()).FullName;
            string serie = Directory.CreateDirectory(Path.Combine(root, "S")).FullName;
            // The probe file name is S;UT;;; followed by the probe extension.
            string probeFile = Path.Combine(serie, "S;UT;;;" + ProbeWedge.IO.ConventionalProbe.Extension);
            // Saves a round-element conventional probe with diameter 10 and an integrated shear
            // wedge with Angle 45 and Velocity 2330.
            JunkyParser.Xml.Parser.Save(probeFile, new ProbeWedge.IO.ConventionalProbe
            {
                Serie = "S", Model = "UT", SerialNumber = string.Empty, ElementGeometry = ProbeWedge.IO.ElementGeometry.Round, ElementDiameter = 10,
                IntegratedWedge = new ProbeWedge.IO.ConventionalIntegratedWedge { Model = "W", Angle = 45, Velocity = 2330, WaveType = ProbeWedge.IO.WaveType.Shear }
            });
            // A second probe file with unreadable content sits beside the valid one.
            File.WriteAllText(Path.Combine(serie, "S;BAD;;;" + ProbeWedge.IO.ConventionalProbe.Extension), "not a probe");

            // Only the readable probe is listed. With true, Remove throws NotSupportedException
            // and the file stays on disk.
            var probes = ProbeSourceFactory.CreateConventionalTransducerSource(root, true);
            ProbeIdentifier id = Assert.Single(probes.GetIdentifiers());
            Assert.True(probes.TryGet(id, out var probe, out _));
            // The wedge read from the file has angle 30.6 and width 0.03 to six digits, which is
            // not the Angle of 45 stored in it.
            Assert.Equal(30.6, probe.Wedge.WedgeAngle, 6);
            Assert.Equal(0.03, probe.Wedge.Width, 6);
            Assert.Throws<NotSupportedException>(() => probes.Remove(id));
            Assert.True(File.Exists(probeFile));

            // Two copies of a dual wedge file name the same wedge: it is listed once, and an unreadable one not at all.
            File.WriteAllText(Path.Combine(serie, ";;S;BAD;" + ProbeWedge.IO.PhasedArrayDualWedge.Extension), "not a wedge");
            var dualWedge = new ProbeWedge.IO.PhasedArrayDualWedge { Serie = "S", Model = "DW", SerialNumber = string.Empty };
            JunkyParser.Xml.Parser.Save(Path.Combine(serie, ";;S;DW;A" + ProbeWedge.IO.PhasedArrayDualWedge.Extension), dualWedge);
            JunkyParser.Xml.Parser.Save(Path.Combine(serie, ";;S;DW;B" + ProbeWedge.IO.PhasedArrayDualWedge.Extension), dualWedge);
            // Files A and B hold the same serie and model DW, so one identifier is listed, and the
            // BAD file is skipped.
            Assert.Single(ProbeSourceFactory.CreatePhasedArrayWedgeSource(root, true).GetIdentifiers());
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
                    // Selects the 5L64-0.6 transducer on the first assembly so that the clone can
                    // be checked to carry it.
                    first.Pulser.ConfiguredTransducer.Value = first.Pulser.CompatibleTransducers.First(p => p.Model.Value == "5L64-0.6");

                    // A second assembly brings a second group. A third assembly is refused, and
                    // cloning is refused while two assemblies exist.
                    IProbeAssembly second = connector.AddProbeAssembly();
                    Assert.Equal(2, controller.Groups.Count);
                    Assert.Throws<NotSupportedException>(() => connector.AddProbeAssembly());
                    Assert.False(connector.CanCloneProbeAssembly(first));

                    // Removing the second assembly with true leaves the first assembly and one
                    // group, whose source assembly is the first.
                    connector.RemoveProbeAssembly(second, true);
                    Assert.Same(first, Assert.Single(connector.ProbeAssemblies));
                    Assert.Same(first, Assert.Single(controller.Groups).SourceProbeAssembly.Value);

                    // The clone keeps the transducer model and has groups attached. Every
                    // phased-array connector of the engine's first configured adapter then carries
                    // the 5L64-0.6 pulser model.
                    IProbeAssembly clone = connector.CloneProbeAssembly(first);
                    Assert.Equal("5L64-0.6", clone.Pulser.ConfiguredTransducer.Value.Model.Value);
                    Assert.True(controller.AreGroupAttachedToProbe(clone));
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
                    // A new single-element assembly has a null LegCount.
                    IProbeAssembly assembly = conventional.Connector.AddProbeAssembly(conventional.AvailableSingleElementConnectors[0]);
                    Assert.Null(assembly.LegCount);

                    // With a receiver and not centred, LegCount is writable and ProbeSeparation is
                    // read-only. Once centred, ProbeSeparation is writable and LegCount is
                    // read-only.
                    assembly.HasReceiver.Value = true;
                    assembly.IsCentered.Value = false;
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
