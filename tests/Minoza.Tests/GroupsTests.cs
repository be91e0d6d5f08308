/*
 * Checks the group model through a fresh ModelStart per test. It covers creating, cloning and
 * removing groups against the engine's context groups, the beams each formation type yields, the
 * TFM computation zone, and how velocity, angle and correction type set the A-scan window. It also
 * covers gate programming with thickness and C-scan sources, and context tracking during
 * acquisition. Every change is made inside start.Run and read back from the model, the engine's
 * BusinessCore or the data pipeline. Many expectations rest on the default single sectorial group
 * of 36 beams. The asserted ids fit angles from 35° to 70° one degree apart, so angle 50 is
 * context 15.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Minoza.Example;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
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

        /// <summary>
        /// Kept in this order because Assert.Equal compares sequences element by element, and the
        /// TFM test reads the velocity reading at index 1.
        /// </summary>
        private static readonly Minoza.Model.Reading.ReadingType[] DefaultReadings =
        {
            Minoza.Model.Reading.ReadingType.BestDepthValue, Minoza.Model.Reading.ReadingType.BestVelocityValue, Minoza.Model.Reading.ReadingType.WedgeDelayValue,
            Minoza.Model.Reading.ReadingType.PaintDepthValue, Minoza.Model.Reading.ReadingType.MinAmplitudePosition
        };

        [Fact]
        public void M13_GroupsAreCreatedClonedAndRemovedWithTheirEngineGroupsUpToTheInstrumentsLimit()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    var controller = start.Controller;
                    var phasedArray = controller.PhasedArrayTechnology;
                    // The phased-array connector must hold exactly one probe assembly in the
                    // default setup, or Single throws.
                    var probe = phasedArray.MultiElementConnector.ProbeAssemblies.Single();
                    IGroup first = controller.Groups[0];
                    IGroup created = phasedArray.CreateGroup(Technology.PhasedArray, probe);
                    // The first group's step is changed before cloning, so the clone copies the 5°
                    // sweep and gets the eight angles 35 to 70. The newly created group keeps the
                    // default 36 beams.
                    first.FormationSettings.Sectorial.Value.BeamAngleStep.Value = 5;
                    IGroup clone = phasedArray.CloneGroup(first, probe);
                    // A conventional probe assembly is added and given a probe by name. Its group
                    // is only created after a phased-array group has been removed.
                    var conventional = controller.ConventionalTechnology.Connector.AddProbeAssembly();
                    ModelJobsGroups.UseProbe(conventional.Pulser, "C5-12.7,CW-45S");

                    Assert.Equal(new[] { 35.0, 40, 45, 50, 55, 60, 65, 70 }, Angles(clone.FormationSettings.Contexts.Value));
                    Assert.Equal(36, created.FormationSettings.Contexts.Value.Count);
                    Assert.NotEqual(first.AutoName.Value, clone.AutoName.Value);
                    // With three phased-array groups in place, no further one can be made:
                    // CanCreateGroup reports false and CreateGroup throws
                    // InvalidOperationException.
                    Assert.False(phasedArray.CanCreateGroup(Technology.PhasedArray, probe));
                    Assert.Throws<InvalidOperationException>(() => phasedArray.CreateGroup(Technology.PhasedArray, probe));

                    // The clone is selected before the created group is removed, so a later check
                    // can show that removing a different group leaves the selection alone.
                    controller.Groups.CurrentSelection.Value = clone;
                    controller.Groups.Remove(created);
                    // A removed group is no longer known, so cloning it throws
                    // KeyNotFoundException.
                    Assert.Throws<KeyNotFoundException>(() => phasedArray.CloneGroup(created, probe));
                    IGroup onConventional = controller.ConventionalTechnology.CreateGroup(conventional);

                    Assert.Same(clone, controller.Groups.CurrentSelection.Value);
                    Assert.Equal(Technology.Conventional, onConventional.GroupTechnology.Value);
                    // The conventional group has a single context, at 45°.
                    Assert.Equal(45, onConventional.FormationSettings.Contexts.Value.Single().BeamPositioning.RefractedAngle.Value);
                    // The model's groups and the engine's context groups must match id for id and
                    // in the same order.
                    Assert.Equal(controller.Groups.Select(g => g.ID), start.Engine.BusinessCore.ContextGroups.Select(g => g.ID));

                    controller.Groups.CurrentSelection.Value = onConventional;
                    // Starting acquisition with the conventional group selected still gives the
                    // default readings.
                    start.StateMachine.StartAcquisition();
                    Assert.Equal(DefaultReadings, ((Minoza.Model.IUltrasoundController)controller).ReadingsSettings.SelectedReadings.Value.Select(r => r.Type).ToArray());
                });
            }
        }

        [Fact]
        public void M14_EachFormationGivesTheBeamsOfItsFocalLawsAndTooManyLawsPutThePreviousSweepBack()
        {
            using (var start = Start())
            {
                // The first line is a comment. Each other line gives angle, first element and
                // aperture, so the file holds two laws, at 30° and 45.5°.
                string lawFile = Path.Combine(start.RootFolder, "Custom.law");
                File.WriteAllLines(lawFile, new[] { "# angle first-element aperture", "30 1 16", "45.5 17 16" });
                start.Run(() =>
                {
                    IGroup group = start.Controller.Groups[0];
                    IFormationSettings formation = group.FormationSettings;
                    Assert.Equal(36, formation.Contexts.Value.Count);
                    var sectorial = formation.Sectorial.Value;
                    // The step is set to 5 before the sweep is widened to -80..80, which gives 160
                    // / 5 + 1 = 33 beams. A step of 0.1 would need 160 / 0.1 + 1 = 1601 laws, so
                    // that change is refused and the step goes back to 5.
                    sectorial.BeamAngleStep.Value = 5;
                    sectorial.FirstBeamAngle.Value = -80;
                    sectorial.LastBeamAngle.Value = 80;
                    sectorial.BeamAngleStep.Value = 0.1;
                    Assert.Equal(5, sectorial.BeamAngleStep.Value);
                    Assert.Equal(Enumerable.Range(0, 33).Select(i => -80.0 + 5 * i), Angles(formation.Contexts.Value));

                    // Compound gives seven beams from 40° to 70°, each at its own index offset.
                    formation.Type.Value = FormationType.Compound;
                    Assert.Equal(new[] { 40.0, 45, 50, 55, 60, 65, 70 }, Angles(formation.Contexts.Value));
                    Assert.Equal(7, formation.Contexts.Value.Select(c => c.BeamPositioning.IndexOffset.Value).Distinct().Count());

                    formation.Type.Value = FormationType.Custom;
                    // Custom laws come from the file. A clean load gives the file's two angles and
                    // records the file name without its folder.
                    Assert.False(start.Controller.FileController.LoadLawFile(lawFile, group.ID).AnyValidation);
                    Assert.Equal(new[] { 30.0, 45.5 }, Angles(formation.Contexts.Value));
                    Assert.Equal("Custom.law", formation.Custom.Value.LawFilename.Value);
                    File.AppendAllText(lawFile, "60 33\n");
                    Assert.Contains("line 4", start.Controller.FileController.LoadLawFile(lawFile, group.ID).Validation.Single());
                    Assert.Equal(2, formation.Contexts.Value.Count);
                });
            }
        }

        [Fact]
        public void M15_TheTotalFocusingMethodMakesAFullMatrixCaptureGroupWithAColumnPerIndexPositionOfItsZone()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    IGroup group = start.Controller.Groups[0];
                    IFormationSettings formation = group.FormationSettings;
                    // Choosing TFM switches the group's technology to TotalFocusingMethod and the
                    // engine's group to FMCTFM.
                    formation.Type.Value = FormationType.TotalFocusingMethod;
                    Assert.Equal(Technology.TotalFocusingMethod, group.GroupTechnology.Value);
                    Assert.Equal(Minoza.BusinessCore.Technology.FMCTFM, start.Engine.BusinessCore.ContextGroups.Single().GroupTechnology);
                    var tfm = formation.TotalFocusingMethod.Value;
                    var zone = tfm.ComputationZone;
                    // An index range of -5..5 by 0.5 gives 10 / 0.5 + 1 = 21 positions, with one
                    // column per position at its index offset. Rounding to three places absorbs
                    // floating error.
                    zone.IndexMinimum.Value = -5;
                    zone.IndexMaximum.Value = 5;
                    zone.IndexStep.Value = 0.5;
                    Assert.Equal(21, zone.IndexCount.Value);
                    Assert.Equal(Enumerable.Range(0, 21).Select(i => -5 + 0.5 * i), tfm.Columns.Select(c => Math.Round(c.IndexOffset.Value, 3)));

                    // A finer zone step and a wider index range give a Warning. Adjust, called
                    // with the partial zone bounds the status reports, brings the zone back to Ok
                    // within the engine's maximum point quantity, and the columns follow the new
                    // index count.
                    zone.Step.Value = 0.05;
                    zone.IndexMinimum.Value = -50;
                    zone.IndexMaximum.Value = 50;
                    var status = zone.GetStatus();
                    Assert.Equal(Minoza.Model.UltrasoundTechnology.TotalFocusingMethod.ZoneStatusType.Warning, status.Type);
                    zone.Adjust(status.PartialZoneMinIndex, status.PartialZoneMaxIndex);
                    Assert.Equal(Minoza.Model.UltrasoundTechnology.TotalFocusingMethod.ZoneStatusType.Ok, zone.GetStatus().Type);
                    Assert.True(zone.IndexCount.Value * zone.DepthCount.Value <= Minoza.BusinessCore.FullMatrixCapture.TotalFocusingMethodComputationZone.MaximumPointQuantity);
                    Assert.Equal(zone.IndexCount.Value, tfm.Columns.Count);

                    // Switched back to sectorial, the group returns to phased array with its 36
                    // beams.
                    formation.Type.Value = FormationType.Sectorial;
                    Assert.Equal(Technology.PhasedArray, group.GroupTechnology.Value);
                    Assert.Equal(36, formation.Contexts.Value.Count);
                    start.StateMachine.StartAcquisition();
                    var readings = ((Minoza.Model.IUltrasoundController)start.Controller).ReadingsSettings.SelectedReadings.Value;
                    Assert.Equal(DefaultReadings, readings.Select(r => r.Type).ToArray());
                    // Index 1 of the selected readings is the best velocity, compared with the
                    // group's total velocity to three decimals.
                    Assert.Equal(group.Velocity.TotalVelocity.Value, readings[1].Value, 3);
                });
            }
        }

        [Fact]
        public void M16_TheAScanWindowIsProgrammedThroughTheVelocityAndTheAngleAndShownInEachCorrection()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    IGroup group = start.Controller.Groups[0];
                    var engine = (Minoza.BusinessCore.IPhasedArrayConventionalContextGroup)start.Engine.BusinessCore.ContextGroups.Single();
                    // The first beam's refracted angle in radians; the expected window values
                    // divide by its cosine.
                    double angle = group.FormationSettings.Contexts.Value[0].BeamPositioning.RefractedAngle.Value * Math.PI / 180;
                    group.Velocity.WaveType.Value = WaveType.Longitudinal;
                    group.Velocity.TotalVelocity.Value = 5900;
                    group.AScanStart.Value = 5;
                    group.AScanRange.Value = 60;

                    Assert.Equal(5900, engine.Velocity.TotalVelocity.Value);
                    // The expected engine range writes the range of 60 as 0.060, just as gate
                    // values reach the engine divided by 1000. That value is doubled, divided by
                    // cos(angle) and by 5900, then multiplied by 1e10, and the comparison is to
                    // whole numbers.
                    Assert.Equal(2 * 0.060 / Math.Cos(angle) / 5900 * 1e10, engine.AScanWindow.RangeInTime.Value, 0);
                    Assert.Equal(60, group.AScanRange.Value, 6);
                    // The range stays 60 in true depth. With half-path correction it reads 60 /
                    // cos(angle), for example about 84.85 for a 45° beam.
                    group.UltrasoundCorrectionType.Value = UltrasoundCorrectionType.HalfPath;
                    Assert.Equal(60 / Math.Cos(angle), group.AScanRange.Value, 2);
                    // Full path is twice half path, so the start of 5 reads 10 / cos(angle), and
                    // the unit type stays Ultrasound.
                    group.UltrasoundCorrectionType.Value = UltrasoundCorrectionType.FullPath;
                    Assert.Equal(UltrasoundUnitType.Ultrasound, group.UltrasoundUnitType.Value);
                    Assert.Equal(10 / Math.Cos(angle), group.AScanStart.Value, 2);
                });
            }
        }

        [Fact]
        public void M17_GatesAreProgrammedInTrueDepthAndGiveTheThicknessAndCScanSources()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    IGroup group = start.Controller.Groups[0];
                    var engine = (Minoza.BusinessCore.IPhasedArrayConventionalContextGroup)start.Engine.BusinessCore.ContextGroups.Single();
                    var gates = group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor;
                    var gateA = gates.GetGate((uint)GateID.GateA);
                    var gateB = gates.GetGate((uint)GateID.GateB);
                    // A true-depth gate set to start 10 and width 20 reaches the engine as 0.010
                    // and 0.020, a thousandth of the model values, while the model keeps 10.
                    gateA.ConfigurationType.Value = GateConfigurationType.TrueDepth;
                    gateA.Start.Value = 10;
                    gateA.Width.Value = 20;
                    // Gate B is enabled first because the two-measure thickness source and the
                    // gate B C-scan source are only offered while it is.
                    gateB.IsEnabled.Value = true;
                    Assert.Equal(0.010, engine.Gates[(uint)GateID.GateA].Start.Value, 6);
                    Assert.Equal(0.020, engine.Gates[(uint)GateID.GateA].Width.Value, 6);
                    Assert.Equal(10, gateA.Start.Value, 6);

                    group.ThicknessSource.Value = group.ThicknessSource.AvailableValues.Single(source => source.Measure2 != null);
                    // With the maximum at 30, setting the minimum to 40 leaves it below 30, so the
                    // minimum cannot cross the maximum.
                    group.ThicknessSettings.ThicknessMaximum.Value = 30;
                    group.ThicknessSettings.ThicknessMinimum.Value = 40;
                    Assert.True(group.ThicknessSettings.ThicknessMinimum.Value < 30);
                    group.CScanDataSources[0].Value = CScanDataSource.CreateAmplitudeDataSource(GateID.GateB);

                    // Disabling gate B removes the two-measure thickness sources and any C-scan
                    // source reading gate B amplitude.
                    gateB.IsEnabled.Value = false;
                    Assert.DoesNotContain(group.ThicknessSource.AvailableValues, source => source.Measure2 != null);
                    Assert.DoesNotContain(group.CScanDataSources, source => !source.Value.IsThickness && source.Value.Gate.Value == GateID.GateB);
                });
            }
        }

        [Fact]
        public void M18_TrackingOnGateAFollowsTheStrongestBeamInAcquisitionAndRefusesAnotherMeanwhile()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    IGroup group = start.Controller.Groups[0];
                    IContextSelector selector = group.FormationSettings.Contexts.Value.ContextSelector;
                    // Angle 50 selects context 15.
                    selector.CurrentContextAngle.Value = 50;
                    Assert.Equal(15, selector.SelectedContextID.Value);
                    group.DataSource.Value = Minoza.Model.Data.DataSourceType.Gate;
                    // With the data source on the gate and acquisition running, one published
                    // cycle raises TrackedContextChanged with the strongest beam. That beam is
                    // expected to differ from 15 and to become the selected context.
                    start.StateMachine.StartAcquisition();
                    var pipeline = (Minoza.BusinessCore.Pipeline.DataPipeline)start.Engine.BusinessCore.DataPipeline;
                    uint strongest = 0;
                    pipeline.TrackedContextChanged += id => strongest = id;
                    pipeline.PublishCycle();

                    Assert.NotEqual(15u, strongest);
                    Assert.Equal((int)strongest, selector.SelectedContextID.Value);
                    // During acquisition, choosing a context by angle is ignored, and tracking
                    // keeps the selection.
                    selector.CurrentContextAngle.Value = 40;
                    Assert.Equal((int)strongest, selector.SelectedContextID.Value);
                    // In analysis tracking no longer holds the selection, so angle 40 selects
                    // context 5.
                    start.StateMachine.GoToAnalysis();
                    selector.CurrentContextAngle.Value = 40;
                    Assert.Equal(5, selector.SelectedContextID.Value);
                });
            }
        }

        /// <summary>
        /// Rounds to one decimal so floating angles compare exactly with the literals.
        /// </summary>
        private static double[] Angles(IContextCollection contexts)
        {
            return contexts.Select(c => Math.Round(c.BeamPositioning.RefractedAngle.Value, 1)).ToArray();
        }
    }
}
