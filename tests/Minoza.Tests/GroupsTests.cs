using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Minoza.Example;
using Minoza.Model.UltrasoundTechnology;
using Xunit;

namespace Minoza.Tests
{
    [Collection("Model")]
    public class GroupsTests
    {
        private static ModelStart Start()
        {
            return ModelStart.Create(Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void M13_GroupsAreCreatedClonedAndRemovedWithTheirEngineGroupsUpToTheInstrumentsLimit()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    var controller = start.Controller;
                    var phasedArray = controller.PhasedArrayTechnology;
                    var probe = phasedArray.MultiElementConnector.ProbeAssemblies.Single();
                    IGroup first = controller.Groups[0];
                    IGroup created = phasedArray.CreateGroup(Technology.PhasedArray, probe);
                    first.FormationSettings.Sectorial.Value.BeamAngleStep.Value = 5;
                    IGroup clone = phasedArray.CloneGroup(first, probe);
                    var conventional = controller.ConventionalTechnology.Connector.AddProbeAssembly();
                    ModelJobsGroups.UseProbe(conventional.Pulser, "C5-12.7,CW-45S");

                    Assert.Equal(new[] { 35.0, 40, 45, 50, 55, 60, 65, 70 }, clone.FormationSettings.Contexts.Value.Select(c => c.BeamPositioning.RefractedAngle.Value));
                    Assert.Equal(36, created.FormationSettings.Contexts.Value.Count);
                    Assert.NotEqual(first.AutoName.Value, clone.AutoName.Value);
                    Assert.False(phasedArray.CanCreateGroup(Technology.PhasedArray, probe));
                    Assert.Throws<InvalidOperationException>(() => phasedArray.CreateGroup(Technology.PhasedArray, probe));

                    controller.Groups.CurrentSelection.Value = clone;
                    controller.Groups.Remove(created);
                    Assert.Throws<KeyNotFoundException>(() => phasedArray.CloneGroup(created, probe));
                    IGroup onConventional = controller.ConventionalTechnology.CreateGroup(conventional);

                    Assert.Same(clone, controller.Groups.CurrentSelection.Value);
                    Assert.Equal(Technology.Conventional, onConventional.GroupTechnology.Value);
                    Assert.Equal(45, onConventional.FormationSettings.Contexts.Value.Single().BeamPositioning.RefractedAngle.Value);
                    Assert.Equal(controller.Groups.Select(g => g.ID), start.Engine.BusinessCore.ContextGroups.Select(g => g.ID));
                });
            }
        }
    }
}
