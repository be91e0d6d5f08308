/*
 * Drives the model through ModelStart and checks what reaches the engine: playback of recorded
 * A-scan cycles by scan position and by play-all, alarm settings that land on the engine alarm of
 * their group, and digital inputs that land on the engine's inputs. Each test builds a fresh start
 * in its own temporary folder and does its model work inside start.Run. EngineAlarm and
 * EngineInput look up the engine-side object by ID, so the assertions can compare model and
 * engine. The Model collection keeps these tests from running in parallel with the other tests in
 * that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Alarm;
using Minoza.BusinessCore.DigitalInput;
using Minoza.Example;
using Minoza.Model;
using Minoza.Model.Alarm;
using Minoza.Model.DigitalInput;
using Minoza.Model.Display;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Playback;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Xunit;
using IAlarm = Minoza.Model.Alarm.IAlarm;

namespace Minoza.Tests
{
    [Collection("Model")]
    public class AlarmsTests
    {
        /// <summary>
        /// Each call names a new folder from a fresh GUID under the temp path, so no test sees
        /// another test's files.
        /// </summary>
        private static ModelStart Start()
        {
            return ModelStart.Create(Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Finds the engine context group whose ID matches the model group and casts it to the
        /// phased-array/conventional kind. It returns that group's alarm with the given ID, and
        /// First throws if either lookup finds nothing.
        /// </summary>
        private static Minoza.BusinessCore.Alarm.IAlarm EngineAlarm(ModelStart start, IGroup group, uint id)
        {
            return ((IPhasedArrayConventionalContextGroup)start.Engine.BusinessCore.ContextGroups.First(g => g.ID == group.ID)).Alarms.First(a => a.ID == id);
        }

        /// <summary>
        /// Casts the engine's digital input with this ID to DigitalInputConfig. First throws when
        /// no input has the ID.
        /// </summary>
        private static DigitalInputConfig EngineInput(ModelStart start, uint id)
        {
            return (DigitalInputConfig)start.Engine.BusinessCore.Mechanical.DigitalInputs.First(i => i.ID == id);
        }

        [Fact]
        public void M33_TheDataCursorPlaysTheCycleRecordedThereAndPlayAllReplaysThemAllFromTheFileRecordedOrLoaded()
        {
            using (var start = Start())
            {
                IUltrasoundController controller = start.Controller;
                // Holds one value per A-scan cycle handed to keepPeak, in arrival order.
                var peaks = new List<float>();
                var played = new List<PlaybackType>();
                // For each cycle, takes the maximum of the first PointCount absolute Y values of
                // each data set and keeps only the first set's value. A set with no points, or a
                // cycle with no sets, gives NaN instead of an exception, and the playAt(3) check
                // relies on that.
                AscanCycleHandler keepPeak = cycle => peaks.Add(cycle.DataSets.Values.Select(set => set.AbsoluteYValues.Take(set.PointCount).DefaultIfEmpty(float.NaN).Max()).DefaultIfEmpty(float.NaN).First());
                start.Run(() =>
                {
                    // Handlers are attached before recording, so the three recorded cycles reach
                    // peaks.
                    controller.Events.PlayBackTracker += e => played.Add(e.PlaybackType);
                    controller.DisplaySettings.Layout.Selected.Value.Show();
                    controller.DisplaySettings.Layout.Selected.Value.GetScansOfType<IAscan>().Single().SubscribeCycleHandler(keepPeak);
                });
                // Records three cycles, and the check that follows needs their three peaks to be
                // distinct.
                ModelFileJobs.Record(start, 3);
                start.Run(() =>
                {
                    var recorded = peaks.Take(3).ToList();
                    Assert.Equal(3, recorded.Distinct().Count());
                    // Moves the scan position and returns the peak only when exactly one cycle was
                    // played for it, otherwise null. A position that plays nothing or several
                    // cycles therefore fails the equality checks.
                    Func<double, float?> playAt = position =>
                    {
                        peaks.Clear();
                        controller.Inspection.ScanPosition.Value = position;
                        return peaks.Count == 1 ? peaks[0] : (float?)null;
                    };
                    // Position 1 replays the second recorded cycle and position 0 the first, so
                    // positions index cycles in recording order.
                    Assert.Equal(recorded[1], playAt(1));
                    Assert.Equal(recorded[0], playAt(0));
                    // Position 3 is past the three recorded cycles, yet one cycle still plays and
                    // its peak is NaN. If nothing played, .Value on the null would throw.
                    Assert.True(float.IsNaN(playAt(3).Value));

                    peaks.Clear();
                    // Resetting the Gpu first means the line count below covers only this replay:
                    // three lines, one per recorded cycle.
                    start.Gpu.Reset();
                    controller.DebugMenuPlaybackCommand.ForcePlayAll();
                    Assert.Equal(recorded, peaks);
                    Assert.Equal(3, start.Gpu.CScanLines(0).Count);

                    // With layout A selected, play-all raises no playback tracker event.
                    played.Clear();
                    controller.DisplaySettings.LayoutId.Value = LayoutType.A;
                    controller.DebugMenuPlaybackCommand.ForcePlayAll();
                    Assert.Empty(played);

                    // The data is saved and loaded back without validation messages. The layout is
                    // then shown again and keepPeak subscribed on its A-scan before playAt(2)
                    // expects the third recorded peak.
                    var data = ModelFileJobs.Location(Path.Combine(start.RootFolder, "Data"));
                    controller.FileController.SaveData(data, "M33.odat");
                    Assert.False(controller.FileController.LoadData(data, "M33.odat", true).AnyValidation);
                    controller.DisplaySettings.Layout.Selected.Value.Show();
                    controller.DisplaySettings.Layout.Selected.Value.GetScansOfType<IAscan>().Single().SubscribeCycleHandler(keepPeak);
                    Assert.Equal(recorded[2], playAt(2));
                });
            }
        }

        [Fact]
        public void M34_AnAlarmNeedsAGroupAndEnabledSetsTheEngineAlarmOfItsGroupAsTheModelSetIt()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    // Alarm 2 starts with no group, so enabling it is refused: the value stays
                    // false and IsEnabled reports read-only.
                    IAlarm alarm = controller.Alarms.AvailableValues.First(a => a.ID.ToUint() == 2);
                    alarm.IsEnabled.Value = true;
                    Assert.False(alarm.IsEnabled.Value);
                    Assert.True(alarm.IsEnabled.IsReadOnly);

                    IGroup group = controller.Groups.CurrentSelection.Value;
                    alarm.Groups.SelectedValues.Add(group);
                    // The first condition is the first signaled gate condition on offer. The
                    // second is the lower thickness limit, joined with Or, and the alarm raises
                    // after 4 counts.
                    alarm.FirstCondition.Value = alarm.FirstCondition.AvailableValues.First(c => c.GateCondition != null && c.GateCondition.IsSignaled);
                    alarm.HasSecondCondition.Value = true;
                    alarm.SecondCondition.Value = alarm.SecondCondition.AvailableValues.First(c => c.ThicknessCondition == ThicknessLimitType.Lower);
                    alarm.Operator.Value = BooleanOperator.Or;
                    alarm.CountToRaise.Value = 4;
                    alarm.IsEnabled.Value = true;

                    // The engine alarm receives the signaled gate condition as
                    // GateAmplitudeOnAlarmLevel on the same gate. The lower thickness condition
                    // arrives as GatePosition with LimitType.Lower and the group's
                    // ThicknessMinimum as its limit value.
                    var engine = EngineAlarm(start, group, 2);
                    Assert.True(engine.Enabled.Value);
                    Assert.Equal(AlarmConditionKind.GateAmplitudeOnAlarmLevel, engine.FirstCondition.Value.Kind);
                    Assert.Equal(alarm.FirstCondition.Value.GateCondition.GateId, engine.FirstCondition.Value.GateId);
                    Assert.True(engine.SecondConditionEnabled.Value);
                    Assert.Equal(AlarmOperator.Or, engine.SecondOperator.Value);
                    Assert.Equal(AlarmConditionKind.GatePosition, engine.SecondCondition.Value.Kind);
                    Assert.Equal(LimitType.Lower, engine.SecondCondition.Value.LimitType);
                    Assert.Equal(group.ThicknessSettings.ThicknessMinimum.Value, engine.SecondCondition.Value.LimitValue);
                    Assert.Equal(4, engine.CountToRaise.Value);
                    // Clearing the groups of an enabled alarm throws InvalidOperationException, so
                    // an enabled alarm keeps at least one group.
                    Assert.Throws<InvalidOperationException>(() => alarm.Groups.SelectedValues.Clear());

                    // Disabling in the model disables the engine alarm as well.
                    alarm.IsEnabled.Value = false;
                    Assert.False(engine.Enabled.Value);
                });
            }
        }

        [Fact]
        public void M34_ConditionsFollowTheGatesEnabledAndTheOtherCondition()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    IAlarm alarm = start.Controller.Alarms.Value;
                    IGroup group = start.Controller.Groups.CurrentSelection.Value;
                    alarm.Groups.SelectedValues.Add(group);
                    var gates = group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues;
                    // Gives the distinct gate IDs behind the gate conditions that the first
                    // condition currently offers.
                    Func<IEnumerable<uint>> gatesOfFirstConditions = () => alarm.FirstCondition.AvailableValues.Where(c => c.GateCondition != null).Select(c => c.GateCondition.GateId).Distinct();
                    // The offered gates equal the enabled gates of the group's C-scan gate
                    // selector, in the same order.
                    Assert.Equal(gates.Where(g => g.IsEnabled.Value).Select(g => g.ID), gatesOfFirstConditions());

                    // Enabling gate 2 adds it to the first condition's choices. Once the first
                    // condition uses gate 2, the second condition no longer offers it, so the two
                    // conditions cannot share a gate.
                    gates.First(g => g.ID == 2).IsEnabled.Value = true;
                    Assert.Contains(2u, gatesOfFirstConditions());
                    alarm.FirstCondition.Value = alarm.FirstCondition.AvailableValues.First(c => c.GateCondition?.GateId == 2);
                    Assert.DoesNotContain(alarm.SecondCondition.AvailableValues, c => c.GateCondition?.GateId == 2);
                });
            }
        }

        [Fact]
        public void M35_AnEnabledDigitalInputRunsTheEnginesCommandOrTheHostsActionAndIsSetInAcquisitionOnly()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    // Acquisition comes first because inputs are set only in acquisition. Input 3,
                    // given SynchroBeamform and enabled, gets an engine command even before the
                    // host has supplied any actions.
                    start.StateMachine.StartAcquisition();
                    IDigitalInput beforeTheHost = controller.DigitalInputs.AvailableValues.First(i => i.ID.ToUint() == 3);
                    beforeTheHost.InputCommand.Value = DigitalInputCommand.SynchroBeamform;
                    beforeTheHost.IsEnabled.Value = true;
                    Assert.NotNull(EngineInput(start, 3).Command.Value);
                    // The input is disabled before going back to setup, so the later steps start
                    // from a disabled input.
                    beforeTheHost.IsEnabled.Value = false;
                    start.StateMachine.GoToSetup();
                    int runs = 0;
                    // The host's action for SynchroBeamform counts its runs in runs.
                    controller.UpdateDigitalInputActions(new Dictionary<DigitalInputCommand, Action> { { DigitalInputCommand.SynchroBeamform, () => runs++ } });
                    IDigitalInput synchro = controller.DigitalInputs.AvailableValues.First(i => i.ID.ToUint() == 3);
                    IDigitalInput freeze = controller.DigitalInputs.AvailableValues.First(i => i.ID.ToUint() == 1);
                    // In setup, enabling is refused and the value stays false.
                    synchro.IsEnabled.Value = true;
                    Assert.False(synchro.IsEnabled.Value);

                    start.StateMachine.StartAcquisition();
                    // In acquisition, input 3 takes SynchroBeamform and input 1 takes
                    // FreezeGateValues. An enabled input's command then becomes read-only.
                    synchro.InputCommand.Value = DigitalInputCommand.SynchroBeamform;
                    synchro.IsEnabled.Value = true;
                    freeze.InputCommand.Value = DigitalInputCommand.FreezeGateValues;
                    freeze.IsEnabled.Value = true;
                    Assert.True(synchro.InputCommand.IsReadOnly);
                    // Triggering both engine inputs runs the host action once, through input 3.
                    // Input 1 keeps the engine's built-in FreezeGateValueOutputs command, which
                    // counts one execution.
                    EngineInput(start, 3).Trigger();
                    EngineInput(start, 1).Trigger();
                    Assert.Equal(1, runs);
                    var builtin = Assert.IsType<BuiltinDigitalInputCommand>(EngineInput(start, 1).Command.Value);
                    Assert.Equal(BuiltinActionType.FreezeGateValueOutputs, builtin.ActionType);
                    Assert.Equal(1, builtin.ExecutionCount);

                    // Disabling an input clears the command on its engine input.
                    synchro.IsEnabled.Value = false;
                    Assert.Null(EngineInput(start, 3).Command.Value);

                    // Without an action from the host, the input still takes its command.
                    controller.UpdateDigitalInputActions(null);
                    synchro.IsEnabled.Value = true;
                    Assert.NotNull(EngineInput(start, 3).Command.Value);
                });
            }
        }
    }
}
