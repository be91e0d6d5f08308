using System;
using System.Collections.Generic;
using System.Linq;
using EncoderIdentifier = Minoza.BusinessCore.Mechanical.EncoderIdentifier;
using EncodingSystem = Minoza.BusinessCore.Mechanical.EncodingSystem;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model;
using Minoza.Model.Inspection.Encoder.Calibration;
using Minoza.Model.UltrasoundTechnology.Calibration;

namespace Minoza.Example
{
    /// <summary>
    /// The calibration jobs (M20 to M24), on the model's thread of a <see cref="ModelStart"/>.
    /// </summary>
    public static class ModelJobsCalibration
    {
        /// <summary>
        /// M20: calibrates the first encoder: the probe moved <paramref name="distance"/> mm while the encoder counted
        /// <paramref name="steps"/>; then a target too far for the count (refused: resolution under the minimum), the original settings
        /// restored, and back to acquisition.
        /// </summary>
        public static List<string> CalibrateEncoder(string rootFolder, double distance, int steps)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                IEncodersCalibration encoders = null;
                IEncoderCalibration first = null;
                start.Run(() =>
                {
                    ICalibrationModel calibration = EnterCalibration(start, lines);
                    encoders = calibration.StartEncodersCalibration();
                    first = encoders.EncoderCalibrations.First(e => e.Encoder.Identifier.ToUint() == 1);
                    lines.Add($"encoders calibration of {string.Join(", ", encoders.EncoderCalibrations.Select(e => e.Encoder.Identifier))}, " +
                              $"calibrating {calibration.IsCalibrating.Value}");
                    encoders.ResetAllEncoders();
                });
                // The probe moves: the engine counts the steps of the first encoder; the count reaches the calibration with the next cycle.
                var engineEncoders = (EncodingSystem)start.Engine.BusinessCore.Encoding;
                Acquire(start, () => engineEncoders.SetRawEncoderPosition(EncoderIdentifier.Create(0), steps));
                start.Run(() =>
                {
                    lines.Add($"{first.Encoder.Identifier}: {first.CurrentPosition.Value} steps counted, {first.Encoder.Resolution.Value} steps/mm, " +
                              $"polarity {first.Encoder.Polarity.Value}");
                    first.TargetPosition.Value = distance;
                    EncoderCalibrationResult result = first.Calibrate();
                    lines.Add($"moved {distance} mm (can calibrate {first.CanCalibrate.Value}): {result.Type}, now {first.Encoder.Resolution.Value} steps/mm, " +
                              $"polarity {first.Encoder.Polarity.Value}");
                    first.TargetPosition.Value = Math.Abs(steps) * 10000.0;
                    result = first.Calibrate();
                    lines.Add($"moved {first.TargetPosition.Value} mm: {result.Type}, allowed {result.MinimumResolution}..{result.MaximumResolution} steps/mm, " +
                              $"still {first.Encoder.Resolution.Value} steps/mm");
                    first.TargetPosition.Value = 0;
                    lines.Add($"moved 0 mm: can calibrate {first.CanCalibrate.Value}");
                    first.RestoreOriginalSettings();
                    lines.Add($"original settings restored: {first.Encoder.Resolution.Value} steps/mm");
                    first.TargetPosition.Value = distance;
                    first.Calibrate();
                    LeaveCalibration(start, lines);
                    lines.Add($"{first.Encoder.Identifier} after the calibration: {start.Controller.Inspection.Encoders[first.Encoder.Identifier].Resolution.Value} steps/mm");
                });
            }
            return lines;
        }

        /// <summary>
        /// M21: the velocity calibration on two reflectors of a block at <paramref name="firstEcho"/> and <paramref name="secondEcho"/> mm
        /// (sound path) whose velocity is <paramref name="blockVelocity"/> m/s.
        /// </summary>
        public static List<string> CalibrateVelocityAndWedgeDelay(string rootFolder, double firstEcho, double secondEcho, double blockVelocity)
        {
            var lines = new List<string>();
            try { 
            using (var start = ModelStart.Create(rootFolder))
            {
                IVelocityCalibration velocity = null;
                start.Run(() =>
                {
                    ICalibrationModel calibration = EnterCalibration(start, lines);
                    velocity = calibration.StartVelocity();
                    lines.Add($"velocity calibration: echo type {velocity.EchoType.Value}, echoes {velocity.FirstEcho.Value} and {velocity.SecondEcho.Value} {velocity.FirstEcho.Unit}, " +
                              $"velocity {velocity.CurrentVelocity.Value} {velocity.CurrentVelocity.Unit} (calibrated {velocity.IsCalibrated.Value})");
                    velocity.FirstEcho.Value = firstEcho;
                    velocity.SecondEcho.Value = secondEcho;
                    lines.Add($"  echoes {velocity.FirstEcho.Value} {velocity.SecondEcho.Value} gate A {velocity.GateA.Start.Value}+{velocity.GateA.Width.Value} {velocity.GateA.Start.Unit}, gate B {velocity.GateB.Start.Value}+{velocity.GateB.Width.Value} thr {velocity.GateA.Threshold.Value}");
                    var g = start.Controller.Groups.CurrentSelection.Value; lines.Add($"  group ascan {g.AScanStart.Value} {g.AScanRange.Value} {g.AScanRange.Unit} cal {velocity.CalibratedVelocity.Unit}");
                });
                Acquire(start, () => { });
                start.Run(() =>
                {
                    var a = velocity.GateA.GrabPosition();
                    var b = velocity.GateB.GrabPosition();
                    lines.Add($"  grabbed A {a.Type} {velocity.GateA.PositionGrabbed.Value}, B {b.Type} {velocity.GateB.PositionGrabbed.Value}");
                    lines.Add($"  calibrated {velocity.CalibratedVelocity.Value}, current {velocity.CurrentVelocity.Value}");
                    velocity.AcceptCalibration();
                    lines.Add($"  accepted: calibrated {velocity.IsCalibrated.Value}");
                    LeaveCalibration(start, lines);
                });
            }
            } catch { lines.ForEach(Console.WriteLine); throw; } //DEBUG
            return lines;
        }

        /// <summary>Goes to the calibration state (through acquisition) and returns the calibrations of the model.</summary>
        private static ICalibrationModel EnterCalibration(ModelStart start, List<string> lines)
        {
            start.StateMachine.StartAcquisition();
            start.StateMachine.GoToCalibration();
            ICalibrationModel calibration = start.Controller.CalibrationModel;
            lines.Add($"calibration: group {calibration.GroupSelection.Value?.UserName.Value}, available {string.Join(", ", calibration.AvailableCalibrations.Select(Name))}, " +
                      $"calibrating {calibration.IsCalibrating.Value}");
            return calibration;
        }

        /// <summary>Goes back to acquisition, which leaves the calibration under way.</summary>
        private static void LeaveCalibration(ModelStart start, List<string> lines)
        {
            start.StateMachine.StartAcquisition();
            lines.Add($"back to acquisition: calibrating {start.Controller.CalibrationModel.IsCalibrating.Value}");
        }

        // Publishes a cycle after the action; what the cycle brings reaches the model through its dispatcher, and is read by the next job.
        private static void Acquire(ModelStart start, Action action)
        {
            start.Run(() =>
            {
                action();
                ((DataPipeline)start.Engine.BusinessCore.DataPipeline).PublishCycle();
            });
        }

        /// <summary>The name of a calibration (the enumeration has synonyms).</summary>
        private static string Name(CalibrationType type)
        {
            switch (type)
            {
                case CalibrationType.Encoders: return "encoders";
                case CalibrationType.Velocity: return "velocity";
                case CalibrationType.WedgeDelay: return "wedge delay";
                case CalibrationType.Sensitivity: return "sensitivity";
                case CalibrationType.TimeCorrectedGain: return "TCG";
                case CalibrationType.DacGateA: return "DAC on gate A";
                default: return "none";
            }
        }
    }
}
