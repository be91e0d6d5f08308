using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Example
{
    /// <summary>
    /// The jobs of the model's start and state machine (M1, M2), on the model's thread of a <see cref="ModelStart"/>.
    /// </summary>
    public static class ModelJobs
    {
        /// <summary>
        /// M1: starts the model, reports its groups and layout, detaches it from the engine and attaches it again, disposes it.
        /// Returns the lines printed.
        /// </summary>
        public static List<string> StartAttachDispose(string rootFolder)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    var controller = start.Controller;
                    lines.Add($"model started: state {Name(start.StateMachine.CurrentState)}");
                    lines.AddRange(DescribeGroups(controller));
                    var layout = controller.DisplaySettings.Layout.Selected.Value;
                    lines.Add($"layout {controller.DisplaySettings.LayoutId.Value}: '{layout.Name}'");
                    lines.Add($"attached to the engine: scan data seekable {ScanDataSeekable(controller)}");
                    using (controller.GetDetachAttachBusinessScope())
                    {
                        lines.Add($"detached from the engine: {controller.Groups.Count} group(s), scan data seekable {ScanDataSeekable(controller)}");
                    }
                    lines.Add($"attached again: scan data seekable {ScanDataSeekable(controller)}");
                    lines.AddRange(DescribeGroups(controller));
                });
            }
            lines.Add("model disposed");
            return lines;
        }

        /// <summary>
        /// M2: setup, acquisition, pause and resume, analysis, acquisition, calibration, then setup (refused: not reachable
        /// from calibration), acquisition and setup. Returns the lines printed: each StateChanged and each refusal.
        /// </summary>
        public static List<string> SwitchStates(string rootFolder)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    ModelStateMachine machine = start.StateMachine;
                    lines.Add($"start: {Name(machine.CurrentState)}");
                    machine.StateChanged += () => lines.Add($"  StateChanged: {Name(machine.CurrentState)} (engine {Name(start.Engine.CurrentState)}, " +
                                                            $"layout {start.Controller.DisplaySettings.LayoutId.Value})");
                    Step(lines, machine, "start acquisition", State.Acquisition, machine.StartAcquisition);
                    Step(lines, machine, "pause", State.Analysis, machine.PauseOrResume);
                    Step(lines, machine, "resume", State.Acquisition, machine.PauseOrResume);
                    Step(lines, machine, "go to analysis", State.Analysis, machine.GoToAnalysis);
                    Step(lines, machine, "start acquisition", State.Acquisition, machine.StartAcquisition);
                    Step(lines, machine, "go to calibration", State.Calibration, machine.GoToCalibration);
                    Step(lines, machine, "go to setup", State.Setup, machine.GoToSetup);
                    Step(lines, machine, "start acquisition", State.Acquisition, machine.StartAcquisition);
                    Step(lines, machine, "go to setup", State.Setup, machine.GoToSetup);
                    lines.Add($"end: {Name(machine.CurrentState)}, engine: {Name(start.Engine.CurrentState)}");
                });
            }
            return lines;
        }

        /// <summary>The name of a state (the enumeration has synonyms: its own name is not the one printed).</summary>
        public static string Name(State state)
        {
            switch (state)
            {
                case State.Setup: return "setup";
                case State.Acquisition: return "acquisition";
                case State.Analysis: return "analysis";
                case State.Calibration: return "calibration";
                default: return ((int)state).ToString();
            }
        }

        /// <summary>The name of a group technology (the enumeration has synonyms too).</summary>
        public static string Name(Technology technology)
        {
            switch (technology)
            {
                case Technology.Conventional: return "conventional";
                case Technology.PhasedArray: return "phased array";
                case Technology.TotalFocusingMethod: return "total focusing method";
                case Technology.Tofd: return "TOFD";
                default: return ((int)technology).ToString();
            }
        }

        private static void Step(List<string> lines, ModelStateMachine machine, string request, State target, Action transition)
        {
            if (!machine.IsReachable(target))
            {
                lines.Add($"{request}: refused, {Name(target)} is not reachable from {Name(machine.CurrentState)}");
                transition();
                lines.Add($"  still {Name(machine.CurrentState)}");
                return;
            }
            lines.Add($"{request}: {Name(machine.CurrentState)} -> {Name(target)}");
            transition();
        }

        // Whether the engine's data area can be played back, as the model's cursors see it (no source while detached).
        private static string ScanDataSeekable(UltrasoundController controller)
        {
            var seekable = (ValueProperty<bool>)((IUltrasoundController)controller).CursorPositions.IsScanDataSeekable;
            return seekable.ObservableValue == null ? "(no source)" : seekable.Value.ToString();
        }

        private static IEnumerable<string> DescribeGroups(UltrasoundController controller)
        {
            IGroup current = controller.Groups.CurrentSelection.Value;
            return controller.Groups.Select(group => $"group {group.ID} '{group.UserName.Value}' (auto name {group.AutoName.Value}): " +
                                                     $"{Name(group.GroupTechnology.Value)}{(group == current ? ", current" : string.Empty)}");
        }
    }
}
