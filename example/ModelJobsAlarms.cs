/*
 * Runs three console scenarios, each inside its own ModelStart that is disposed at the end:
 * alarms, playback of recorded cycles, and digital inputs. The model is only touched inside
 * start.Run callbacks; each scenario prints what the model reports and returns 0. Alarms and
 * DigitalInputs set values through the model and then read the engine's side back, using
 * EngineAlarm and EngineInput, which cast engine objects to concrete types. Playback keeps two
 * string lists that event handlers fill. It records cycles between Run calls, and the lists are
 * cleared before each step so each printed line shows only what that step added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Minoza.BusinessCore;
using Minoza.BusinessCore.DigitalInput;
using Minoza.Model;
using Minoza.Model.Alarm;
using Minoza.Model.DigitalInput;
using Minoza.Model.Display;
using Minoza.Foundation.Storage;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Playback;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using AlarmConditionKind = Minoza.BusinessCore.Alarm.AlarmConditionKind;
using BusinessAlarm = Minoza.BusinessCore.Alarm.IAlarm;
using BusinessCondition = Minoza.BusinessCore.Alarm.AlarmCondition;

namespace Minoza.Example
{
    /// <summary>
    /// The jobs of the playback of recorded data, the alarms and the digital inputs (M33, M34, M35), through the model's public surface.
    /// </summary>
    public static class ModelJobsAlarms
    {
        /// <summary>
        /// M34: alarm <paramref name="alarmId"/> enabled with no group (refused); then it watches the current group, on gate A
        /// and a thickness below the minimum combined by <paramref name="combination"/>, raising after
        /// <paramref name="countToRaise"/> times; enabled (the engine's alarm of the group set as the model set it), disabled.
        /// </summary>
        public static int Alarms(string rootFolder, uint alarmId, BooleanOperator combination, int countToRaise)
        {
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    // Lists every alarm's ID with its on/off state before anything is changed.
                    Console.WriteLine($"alarms: {string.Join(", ", controller.Alarms.AvailableValues.Select(a => $"{a.ID} {OnOff(a.IsEnabled.Value)}"))}");
                    // First throws InvalidOperationException when no alarm has the ID alarmId.
                    IAlarm alarm = controller.Alarms.AvailableValues.First(a => a.ID.ToUint() == alarmId);
                    controller.Alarms.Value = alarm;
                    // The alarm has no group yet; IsEnabled is read back on the next line, so the
                    // line prints "refused" when the setter left it false.
                    alarm.IsEnabled.Value = true;
                    Console.WriteLine($"enable alarm {alarm.ID} watching no group: {(alarm.IsEnabled.Value ? "enabled" : "refused")} (read only {alarm.IsEnabled.IsReadOnly})");

                    IGroup group = controller.Groups.CurrentSelection.Value;
                    alarm.Groups.SelectedValues.Add(group);
                    // The gates are read from the group's current C-scan gate selector; they are
                    // only printed.
                    var gates = group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues;
                    Console.WriteLine($"alarm {alarm.ID} watches {string.Join(", ", alarm.Groups.SelectedValues.Select(g => g.UserName.Value))} " +
                                      $"(gates {string.Join(", ", gates.Select(g => $"{GateName(g.ID)} {OnOff(g.IsEnabled.Value)}"))}): " +
                                      $"read only {alarm.IsEnabled.IsReadOnly}, first conditions {string.Join(", ", alarm.FirstCondition.AvailableValues.Select(Describe))}");

                    // Takes the first offered condition on a signaled gate; First throws if none
                    // is offered.
                    alarm.FirstCondition.Value = alarm.FirstCondition.AvailableValues.First(c => c.GateCondition != null && c.GateCondition.IsSignaled);
                    // With HasSecondCondition true, Describe(alarm) prints the operator and the
                    // second condition as well.
                    alarm.HasSecondCondition.Value = true;
                    Console.WriteLine($"  second conditions (first {Describe(alarm.FirstCondition.Value)}): {string.Join(", ", alarm.SecondCondition.AvailableValues.Select(Describe))}");
                    // Picks the thickness condition below the minimum.
                    alarm.SecondCondition.Value = alarm.SecondCondition.AvailableValues.First(c => c.ThicknessCondition == ThicknessLimitType.Lower);
                    alarm.Operator.Value = combination;
                    alarm.CountToRaise.Value = countToRaise;
                    // Prints the asked count beside the stored count and its Minimum..Maximum, so
                    // any difference between what was asked and what was stored shows up.
                    Console.WriteLine($"  {Describe(alarm)} (asked {countToRaise}, {alarm.CountToRaise.Minimum}..{alarm.CountToRaise.Maximum}); " +
                                      $"thickness minimum {group.ThicknessSettings.ThicknessMinimum.Value} mm");

                    // Enabling a second time, now that a group is attached; the read-only flags
                    // printed next show what this state locks.
                    alarm.IsEnabled.Value = true;
                    Console.WriteLine($"enabled: {Describe(alarm)}; read only: groups {alarm.Groups.IsReadOnly}, conditions {alarm.FirstCondition.IsReadOnly}, count {alarm.CountToRaise.IsReadOnly}");
                    // Reads the same alarm ID from the engine's context group that matches the
                    // model group's ID.
                    Console.WriteLine($"  engine: {Describe(EngineAlarm(start, group, alarmId))}");
                    alarm.IsEnabled.Value = false;
                    // EngineAlarm is looked up again after disabling, so the printed state comes
                    // from the engine as it is now.
                    Console.WriteLine($"disabled: engine alarm {OnOff(EngineAlarm(start, group, alarmId).Enabled.Value)}");
                });
            }
            return 0;
        }

        /// <summary>
        /// M33: <paramref name="cycleCount"/> cycles recorded (what the A-scan of the layout shown got live); in analysis the data cursor
        /// moved cell by cell plays the cycle recorded there into the A-scan (past the last one: no data); a play all (debug menu)
        /// replays every cycle into the A-scan and the C-scan; on the A-scan only layout a play all replays nothing (no C-scan nor
        /// B-scan to fill); the data saved and loaded back, the data cursor plays the cycles of the loaded file.
        /// </summary>
        public static int Playback(string rootFolder, int cycleCount)
        {
            using (var start = ModelStart.Create(rootFolder))
            {
                IUltrasoundController controller = start.Controller;
                // played and peaks are shared by the handlers subscribed below, by MoveDataCursor
                // and by the printing code; each step clears them before it runs.
                var played = new List<string>();
                var peaks = new List<string>();
                start.Run(() =>
                {
                    // Each playback event adds one entry, "play all" for PlayAll and "play at" for
                    // any other type.
                    controller.Events.PlayBackTracker += e => played.Add(e.PlaybackType == PlaybackType.PlayAll ? "play all" : "play at");
                    SubscribeAscan(controller, peaks);
                });

                // Recording runs between two Run calls, after the handlers are in place, so peaks
                // first gets the live cycles.
                ModelFileJobs.Record(start, cycleCount);
                start.Run(() =>
                {
                    // With cycleCount 3 and five peaks, Take gives the three live cycles and Skip
                    // gives the two that arrived when the job went to analysis.
                    Console.WriteLine($"recorded {cycleCount} cycles, the A-scan of '{controller.DisplaySettings.Layout.Selected.Value.Name}' got [{string.Join(", ", peaks.Take(cycleCount))}]; " +
                                      $"going to analysis: {string.Join(", ", played)}, it got [{string.Join(", ", peaks.Skip(cycleCount))}]");
                    INumericProperty<double> cursor = controller.Inspection.ScanPosition;
                    Console.WriteLine($"analysis: data cursor at {cursor.Value} mm (the last cycle)");
                    // The bound is inclusive, so the cursor visits one cell past the last recorded
                    // cycle; with cycleCount 3 it moves to 0, 1, 2 and 3.
                    for (int cell = 0; cell <= cycleCount; cell++)
                    {
                        MoveDataCursor(controller, cell, played, peaks);
                    }

                    played.Clear();
                    peaks.Clear();
                    // The GPU is reset so that CScanLines(0) counts only the lines written by the
                    // play all below.
                    start.Gpu.Reset();
                    controller.DebugMenuPlaybackCommand.ForcePlayAll();
                    Console.WriteLine($"{string.Join(", ", played)}: the A-scan got [{string.Join(", ", peaks)}], the C-scan {start.Gpu.CScanLines(0).Count} line(s) on the GPU");

                    played.Clear();
                    // Switches to the A-scan-only layout before the second play all.
                    controller.DisplaySettings.LayoutId.Value = LayoutType.A;
                    controller.DebugMenuPlaybackCommand.ForcePlayAll();
                    Console.WriteLine($"play all on layout '{controller.DisplaySettings.Layout.Selected.Value.Name}': " +
                                      $"{(played.Count == 0 ? "nothing replayed (no C-scan nor B-scan to fill)" : string.Join(", ", played))}");

                    var data = ModelFileJobs.Location(Path.Combine(start.RootFolder, "Data"));
                    controller.FileController.SaveData(data, "M33.odat");
                    // AnyValidation set on the result is printed as "refused".
                    OpenResult loaded = controller.FileController.LoadData(data, "M33.odat", true);
                    Console.WriteLine($"saved and loaded M33.odat ({(loaded.AnyValidation ? "refused" : "applied")}), layout '{controller.DisplaySettings.Layout.Selected.Value.Name}'");
                    // Subscribes the A-scan of the layout selected after loading, adding to the
                    // same peaks list.
                    SubscribeAscan(controller, peaks);
                    // Last recorded cell, then the first.
                    MoveDataCursor(controller, cycleCount - 1, played, peaks);
                    MoveDataCursor(controller, 0, played, peaks);
                });
            }
            return 0;
        }

        private static void SubscribeAscan(IUltrasoundController controller, List<string> peaks)
        {
            // The layout is shown before its A-scan is subscribed.
            ILayout layout = controller.DisplaySettings.Layout.Selected.Value;
            layout.Show();
            // Single throws unless the layout holds exactly one A-scan.
            layout.GetScansOfType<IAscan>().Single().SubscribeCycleHandler(cycle => peaks.Add(Peak(cycle)));
        }

        private static void MoveDataCursor(IUltrasoundController controller, double position, List<string> played, List<string> peaks)
        {
            // Both lists are cleared, so the printed line holds only what was added after the
            // cursor was set.
            played.Clear();
            peaks.Clear();
            controller.Inspection.ScanPosition.Value = position;
            // The position printed is read back from the property, so it can differ from the one
            // asked.
            Console.WriteLine($"  data cursor at {controller.Inspection.ScanPosition.Value} mm: {string.Join(", ", played)}, the A-scan got [{string.Join(", ", peaks)}]");
        }

        // The peak of an A-scan cycle, or that it holds no data.
        private static string Peak(IAscanCycle cycle)
        {
            // Only the first data set of the cycle is looked at.
            var set = cycle.DataSets.Values.FirstOrDefault();
            // Takes the largest of the first PointCount absolute values. With values 10, 55.5, 30
            // and PointCount 2, the result is "55.50 %".
            return set == null || set.PointCount == 0 ? "no data" : $"{set.AbsoluteYValues.Take(set.PointCount).Max():0.00} %";
        }

        /// <summary>
        /// M35: the host gives its actions (one for <see cref="DigitalInputCommand.SynchroBeamform"/>); a digital input enabled in
        /// setup (refused: inputs are set in acquisition); in acquisition each input of <paramref name="commands"/> gets its command
        /// and is enabled (the engine's input gets the engine's built-in command or the host's action), then triggered on the engine;
        /// the inputs disabled (the engine's inputs run nothing).
        /// </summary>
        public static int DigitalInputs(string rootFolder, IDictionary<uint, DigitalInputCommand> commands)
        {
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    int hostActions = 0;
                    // hostActions counts each run of the host's SynchroBeamform action; the prints
                    // below compare it with the engine's view.
                    controller.UpdateDigitalInputActions(new Dictionary<DigitalInputCommand, Action> { { DigitalInputCommand.SynchroBeamform, () => hostActions++ } });
                    foreach (IDigitalInput each in controller.DigitalInputs.AvailableValues)
                    {
                        Console.WriteLine($"input {each.ID} {OnOff(each.IsEnabled.Value)}, command {each.InputCommand.Value} of {string.Join(", ", each.InputCommand.AvailableValues)}");
                    }

                    // Uses the input of the first key the dictionary enumerates; First throws if
                    // no input has that ID.
                    IDigitalInput first = controller.DigitalInputs.AvailableValues.First(i => i.ID.ToUint() == commands.Keys.First());
                    // The job is still in setup here; reading IsEnabled back shows whether the
                    // setter kept the value.
                    first.IsEnabled.Value = true;
                    Console.WriteLine($"enable input {first.ID} in setup: {(first.IsEnabled.Value ? "enabled" : "refused")} (read only {first.IsEnabled.IsReadOnly})");

                    // Every later assignment of a command and enabling happens in acquisition.
                    start.StateMachine.StartAcquisition();
                    foreach (var pair in commands)
                    {
                        IDigitalInput input = controller.DigitalInputs.AvailableValues.First(i => i.ID.ToUint() == pair.Key);
                        // The command is set before the input is enabled.
                        input.InputCommand.Value = pair.Value;
                        input.IsEnabled.Value = true;
                        Console.WriteLine($"input {input.ID} {OnOff(input.IsEnabled.Value)}, command {input.InputCommand.Value} (read only {input.InputCommand.IsReadOnly}): " +
                                          $"engine input {Describe(EngineInput(start, pair.Key).Command.Value)}");
                    }
                    foreach (uint id in commands.Keys)
                    {
                        // Triggers on the engine side; the line printed after it shows the engine
                        // command's state and the host counter.
                        EngineInput(start, id).Trigger();
                        Console.WriteLine($"input {id} triggered: engine input {Describe(EngineInput(start, id).Command.Value)}, host's action ran {hostActions} time(s)");
                    }

                    foreach (uint id in commands.Keys)
                    {
                        // Each input is disabled in the model before its engine input is triggered
                        // again.
                        controller.DigitalInputs.AvailableValues.First(i => i.ID.ToUint() == id).IsEnabled.Value = false;
                        EngineInput(start, id).Trigger();
                        Console.WriteLine($"input {id} disabled and triggered: engine input {Describe(EngineInput(start, id).Command.Value)}, host's action ran {hostActions} time(s)");
                    }
                });
            }
            return 0;
        }

        // A digital input of the instrument: the device's side, the engine stand-in's input.
        private static DigitalInputConfig EngineInput(ModelStart start, uint id)
        {
            // The cast throws InvalidCastException if the engine input is not a
            // DigitalInputConfig.
            return (DigitalInputConfig)start.Engine.BusinessCore.Mechanical.DigitalInputs.First(i => i.ID == id);
        }

        private static string Describe(IDigitalInputCommand command)
        {
            switch (command)
            {
                // null is matched first, so the type cases below never see a null command.
                case null: return "no command";
                case BuiltinDigitalInputCommand builtin: return $"built-in {builtin.ActionType} (run {builtin.ExecutionCount} time(s))";
                case CustomDigitalInputCommand custom: return $"the host's command {custom.Identifier} on {custom.TriggerEventType}";
                // Any other command type prints only its class name.
                default: return command.GetType().Name;
            }
        }

        private static string OnOff(bool on)
        {
            return on ? "on" : "off";
        }

        // The engine's alarm of a group: the instrument's side, read from the engine stand-in.
        private static BusinessAlarm EngineAlarm(ModelStart start, IGroup group, uint alarmId)
        {
            // Finds the engine context group with the model group's ID; the cast throws if it is
            // not a phased array conventional context group.
            var businessGroup = (IPhasedArrayConventionalContextGroup)start.Engine.BusinessCore.ContextGroups.First(g => g.ID == group.ID);
            return businessGroup.Alarms.First(a => a.ID == alarmId);
        }

        private static string Describe(IAlarm alarm)
        {
            // The operator and the second condition are added only when HasSecondCondition is
            // true.
            return $"alarm {alarm.ID} {OnOff(alarm.IsEnabled.Value)}: {Describe(alarm.FirstCondition.Value)}" +
                   (alarm.HasSecondCondition.Value ? $" {alarm.Operator.Value} {Describe(alarm.SecondCondition.Value)}" : "") +
                   $", count {alarm.CountToRaise.Value}";
        }

        private static string Describe(BusinessAlarm alarm)
        {
            return $"alarm {alarm.ID} {OnOff(alarm.Enabled.Value)}: {Describe(alarm.FirstCondition.Value)}" +
                   (alarm.SecondConditionEnabled.Value ? $" {alarm.SecondOperator.Value} {Describe(alarm.SecondCondition.Value)}" : "") +
                   $", count {alarm.CountToRaise.Value}";
        }

        private static string Describe(BusinessCondition condition)
        {
            // A second gate is named only when SecondGateId has a value. The "than" limit is left
            // out for GateAmplitudeOnAlarmLevel conditions.
            return $"{condition.Kind} of gate {GateName(condition.GateId)}{(condition.SecondGateId.HasValue ? " to gate " + GateName(condition.SecondGateId.Value) : "")} " +
                   $"{condition.LimitType}{(condition.Kind == AlarmConditionKind.GateAmplitudeOnAlarmLevel ? "" : " than " + condition.LimitValue)}";
        }

        private static string Describe(IAlarmCondition condition)
        {
            // Conditions without a gate are read as thickness; any limit type other than Lower
            // prints as above the maximum.
            return condition.GateCondition != null
                ? $"{(condition.GateCondition.IsSignaled ? "" : "not ")}gate {GateName(condition.GateCondition.GateId)}"
                : $"thickness {(condition.ThicknessCondition == ThicknessLimitType.Lower ? "below the minimum" : "above the maximum")}";
        }

        // The gates by identifier: I (the interface gate), A, B.
        private static string GateName(uint gateId)
        {
            // IDs 0 to 2 index into the three letters, so 1 gives "A". Larger IDs print as
            // numbers, so 3 gives "3".
            return gateId < 3 ? "IAB"[(int)gateId].ToString() : gateId.ToString();
        }
    }
}
