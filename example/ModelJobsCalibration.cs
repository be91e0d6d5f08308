using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;
using EncoderIdentifier = Minoza.BusinessCore.Mechanical.EncoderIdentifier;
using EncodingSystem = Minoza.BusinessCore.Mechanical.EncodingSystem;
using IDacCalibration = Minoza.BusinessCore.Calibration.IDacCalibration;
using Minoza.BusinessCore.Engine;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model;
using Minoza.Model.Inspection.Encoder.Calibration;
using Minoza.Model.Probe;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration;
using Minoza.Model.UltrasoundTechnology.Calibration.DGS;
using Minoza.Model.Layout.Scans;
using Minoza.Model.UltrasoundTechnology.Sizing;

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
        /// M21: on a block of <paramref name="blockVelocity"/> m/s seen through a wedge of <paramref name="wedgeDelay"/> µs, with radius
        /// reflectors at <paramref name="firstEcho"/> and <paramref name="secondEcho"/> mm: the combined calibration (velocity and wedge
        /// delay from the echoes grabbed in the gates A and I, accepted, accepted again: refused), then the velocity calibration alone
        /// (gates A and B) and the wedge delay calibration alone (over the beams), each after a reset.
        /// </summary>
        public static List<string> CalibrateVelocityAndWedgeDelay(string rootFolder, double blockVelocity, double wedgeDelay, double firstEcho, double secondEcho)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                ICalibrationModel calibration = start.Controller.CalibrationModel;
                IVelocityCalibration velocity = null;
                IWedgeDelayCalibration wedge = null;
                IWedgeDelayCalibrationSection section = null;
                ICombinableCalibration combined = null;
                double middle = (firstEcho + secondEcho) / 2;
                start.Run(() =>
                {
                    // The probe sits on the block: the engine's A-scans show the echoes of its reflectors.
                    Engine(start).Block = new CalibrationBlock(blockVelocity, wedgeDelay * 1e-6,
                        new[] { new Reflector(firstEcho * 1e-3, false, 8.0), new Reflector(secondEcho * 1e-3, false, 6.0) });
                    EnterCalibration(start, lines);
                    lines.Add("group: " + DescribeVelocityAndDelay(start));
                    combined = calibration.StartCombinable();
                    combined.FirstEcho.Value = firstEcho;
                    combined.SecondEcho.Value = secondEcho;
                    // The echoes show later than the reflectors (wedge delay not taken off yet): the gates cover them, each up to the middle.
                    combined.GateA.Start.Value = firstEcho / 2;
                    combined.GateA.Width.Value = middle - firstEcho / 2;
                    combined.GateB.Start.Value = middle;
                    combined.GateB.Width.Value = secondEcho;
                    lines.Add($"combined calibration: echoes at {combined.FirstEcho.Value} and {combined.SecondEcho.Value} mm, gate A {Describe(combined.GateA)}, " +
                              $"gate I {Describe(combined.GateB)}");
                });
                Acquire(start, () => { });
                start.Run(() =>
                {
                    lines.Add($"  grabbed: gate A {combined.GateA.GrabPosition().Type}, gate I {combined.GateB.GrabPosition().Type}; " +
                              $"velocity found {combined.CalibratedVelocity.Value:0.#} m/s; " + DescribeVelocityAndDelay(start));
                    combined.AcceptCalibration();
                    lines.Add($"  accepted: velocity calibrated {combined.IsVelocityCalibrated.Value}, wedge delay calibrated {combined.IsWedgeDelayCalibrated.Value}");
                    try
                    {
                        combined.AcceptCalibration();
                    }
                    catch (InvalidOperationException e)
                    {
                        lines.Add("  accepted again: refused, " + e.Message);
                    }

                    LeaveCalibration(start, lines);
                    EnterCalibration(start, lines);
                    velocity = calibration.StartVelocity();
                    velocity.Reset();
                    velocity.FirstEcho.Value = firstEcho;
                    velocity.SecondEcho.Value = secondEcho;
                    lines.Add($"velocity calibration ({Name(velocity.EchoType.Value)}, reset: calibrated {velocity.IsCalibrated.Value}): " +
                              $"echoes at {velocity.FirstEcho.Value} and {velocity.SecondEcho.Value} mm, gate A {Describe(velocity.GateA)}, gate B {Describe(velocity.GateB)}");
                });
                Acquire(start, () => { });
                start.Run(() =>
                {
                    lines.Add($"  grabbed: gate A {velocity.GateA.GrabPosition().Type}, gate B {velocity.GateB.GrabPosition().Type}; " +
                              $"velocity found {velocity.CalibratedVelocity.Value:0.#} m/s");
                    velocity.AcceptCalibration();
                    lines.Add($"  accepted: calibrated {velocity.IsCalibrated.Value}; " + DescribeVelocityAndDelay(start));
                    LeaveCalibration(start, lines);
                    EnterCalibration(start, lines);
                    wedge = calibration.StartWedgeDelay();
                    wedge.Reset();
                    wedge.EchoType.Value = EchoType.SoundPath;
                    wedge.RadiusEcho.Value = firstEcho;
                    section = wedge.GetFirstSection();
                    section.GateAStart.Value = firstEcho / 2;
                    section.GateAWidth.Value = middle - firstEcho / 2;
                    lines.Add($"wedge delay calibration ({Name(wedge.EchoType.Value)}, reset: calibrated {wedge.IsCalibrated.Value}): reflector at " +
                              $"{wedge.RadiusEcho.Value} mm, gate A {section.GateAStart.Value:0.##} mm + {section.GateAWidth.Value:0.##} mm");
                });
                Acquire(start, () => { });
                start.Run(() =>
                {
                    lines.Add($"  calibrated over the beams: {section.Calibrate().Type}; " + DescribeVelocityAndDelay(start));
                    wedge.AcceptCalibration();
                    lines.Add($"  accepted: calibrated {wedge.IsCalibrated.Value}");
                    LeaveCalibration(start, lines);
                    lines.Add("group: " + DescribeVelocityAndDelay(start));
                });
            }
            return lines;
        }

        /// <summary>
        /// M22: on a block of the group's velocity with radius reflectors at the <paramref name="reflectors"/> (sound path mm, amplitude %
        /// at 0 dB): the sensitivity calibration on the first reflector over all the beams (finished, accepted), then the TCG calibration,
        /// a point on each reflector (one refused out of the gate), accepted; with sizing type TCG, in acquisition, the A-scan's TCG curve.
        /// </summary>
        public static List<string> CalibrateSensitivityAndTcg(string rootFolder, IReadOnlyList<Tuple<double, double>> reflectors)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                ICalibrationModel calibration = start.Controller.CalibrationModel;
                ISensitivityCalibration sensitivity = null;
                ISensitivityCalibrationSection section = null;
                ISignalCorrectionByPositionCurveEditor tcg = null;
                double firstEcho = reflectors[0].Item1;
                start.Run(() =>
                {
                    IGroup group = start.Controller.Groups.CurrentSelection.Value;
                    Engine(start).Block = new CalibrationBlock(group.Velocity.TotalVelocity.Value, 0.0,
                        reflectors.Select(reflector => new Reflector(reflector.Item1 * 1e-3, false, reflector.Item2)));
                    EnterCalibration(start, lines);
                    lines.Add($"group: gain {group.AmplitudeSettings.TotalGain.Value:0.#} dB, reference amplitude {group.AmplitudeSettings.ReferenceAmplitude.Value} %");
                    sensitivity = calibration.StartSensitivity();
                    section = sensitivity.Section.Value;
                    section.GateAStart.Value = firstEcho - 10;
                    section.GateAWidth.Value = 20;
                    lines.Add($"sensitivity calibration: reference amplitude {sensitivity.ReferenceAmplitude.Value} %, section {section.SectionIndex} up to beam " +
                              $"{section.LastContext.SelectedContextID.Value}, gate A {section.GateAStart.Value:0.##} mm + {section.GateAWidth.Value:0.##} mm, " +
                              $"can calibrate {section.CanCalibrate.Value}");
                });
                Acquire(start, () => { });
                start.Run(() =>
                {
                    lines.Add($"  section calibrated: {section.Calibrate().Type} ({section.IsCalibrated.Value}); finished: {sensitivity.FinishCalibration().Type}");
                    sensitivity.AcceptCalibration();
                    lines.Add($"  accepted: calibrated {sensitivity.IsCalibrated.Value}; " + DescribeGains(start));
                    LeaveCalibration(start, lines);
                    EnterCalibration(start, lines);
                    tcg = calibration.StartTimeCorrectedGainCalibration();
                    lines.Add($"TCG calibration: calibrated {tcg.IsCalibrated.Value}, curve of the beam selected {DescribeCurve(tcg.CurveData)}");
                });
                // A point on each reflector: the gate A on its echo, a cycle, the point from the envelope; once the gate where no echo is.
                foreach (double echo in reflectors.Select(reflector => reflector.Item1).Concat(new[] { reflectors.Max(reflector => reflector.Item1) * 2 }))
                {
                    Acquire(start, () =>
                    {
                        tcg.GateAStart.Value = echo - 5;
                        tcg.GateAWidth.Value = 10;
                        tcg.ClearEnvelope();
                    });
                    start.Run(() =>
                    {
                        SignalCorrectionByPositionAddPointResult result = tcg.TryAddPointUsingEnvelope(out bool added);
                        lines.Add($"  gate A {tcg.GateAStart.Value:0.##} mm + {tcg.GateAWidth.Value:0.##} mm: {result.Type}, point added {added}, curve {DescribeCurve(tcg.CurveData)}");
                    });
                }

                start.Run(() =>
                {
                    tcg.AcceptCalibration();
                    lines.Add($"  accepted: calibrated {tcg.IsCalibrated.Value}");
                    LeaveCalibration(start, lines);
                    start.StateMachine.GoToSetup();
                    start.Controller.Groups.CurrentSelection.Value.Sizing.SizingType.Value = SizingType.Tcg;
                    start.StateMachine.StartAcquisition();
                    var layout = start.Controller.DisplaySettings.Layout.Selected.Value;
                    lines.Add($"sizing Tcg, acquisition, layout '{layout.Name}': {ModelJobsReadings.Describe(layout.GetScansOfType<IAscan>().Single().SizingCurve)}");
                });
            }
            return lines;
        }

        /// <summary>
        /// M23: a conventional probe assembly (<paramref name="conventionalProbe"/>: transducer,wedge of the factory database) and its
        /// group, on a block of the group's velocity and wedge delay with flat bottom holes at the <paramref name="reflectors"/> (sound
        /// path mm, amplitude % at 0 dB): the DAC calibration, a point on each reflector's echo in gate A (one refused beyond the last
        /// reflector: no echo), accepted into the group's DAC curve; the DGS calibration on the first reflector (<paramref name="diameter"/>
        /// mm, the curve of <paramref name="registrationLevel"/> mm): refused before the gain brings the echo to the reference amplitude,
        /// then computed and accepted; back in acquisition, the A-scan's DAC and DGS curves.
        /// </summary>
        public static List<string> CalibrateDacAndDgs(string rootFolder, string conventionalProbe, double diameter, double registrationLevel,
            IReadOnlyList<Tuple<double, double>> reflectors)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                ICalibrationModel calibration = start.Controller.CalibrationModel;
                IDacCalibration dac = null;
                IDgsCalibration dgs = null;
                IGroup group = null;
                IGate gateA = null;
                start.Run(() =>
                {
                    group = AddConventionalGroupOnBlock(start, conventionalProbe, reflectors);
                    lines.Add($"group {group.UserName.Value} ({ModelJobs.Name(group.GroupTechnology.Value)}) on {conventionalProbe}: velocity " +
                              $"{group.Velocity.TotalVelocity.Value:0} m/s, gain {group.AmplitudeSettings.TotalGain.Value:0.#} dB, reference amplitude " +
                              $"{group.AmplitudeSettings.ReferenceAmplitude.Value:0.#} %");
                    EnterCalibration(start, lines);
                    lines.Add($"sizing calibrations: {string.Join(", ", calibration.AvailableSizingCalibrations)}");
                    dac = calibration.StartDacCalibration();
                    gateA = group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues.First(gate => gate.ID == 1);
                    lines.Add("DAC calibration: points " + DescribePoints(dac.Points));
                });
                foreach (double echo in reflectors.Select(reflector => reflector.Item1).Concat(new[] { reflectors.Max(reflector => reflector.Item1) * 2 }))
                {
                    Acquire(start, () =>
                    {
                        gateA.Start.Value = echo - 5;
                        gateA.Width.Value = 10;
                        calibration.ClearEnvelope();
                    });
                    start.Run(() => lines.Add($"  gate A {gateA.Start.Value:0.##} mm + {gateA.Width.Value:0.##} mm: point added {dac.AddPoint()}, points " + DescribePoints(dac.Points)));
                }

                start.Run(() =>
                {
                    dac.Accept();
                    lines.Add($"  accepted: DAC calibrated {group.CalibrationStates.DistanceAttenuationCorrectionCalibrated.Value}");
                    group.Sizing.SizingType.Value = SizingType.Dac;
                    LeaveCalibration(start, lines);
                    lines.Add(DescribeSizingCurve(start));
                    EnterCalibration(start, lines);
                    dgs = calibration.StartDistanceGainSizingCalibration();
                    dgs.InvalidSignalTolerance += () => lines.Add($"  refused: the echo is not within {dgs.AmplitudeTolerance.Value:0.#} % of the reference amplitude");
                    dgs.ReflectorType.Value = Minoza.BusinessCore.Calibration.DistanceGainSizingReflectorType.FlatBottomHole;
                    dgs.ReflectorDiameter.Value = diameter;
                    dgs.RegistrationLevel.Value = registrationLevel;
                    dgs.GateAStart.Value = reflectors[0].Item1 - 5;
                    dgs.GateAWidth.Value = 10;
                    lines.Add($"DGS calibration: {dgs.ReflectorType.Value} of {dgs.ReflectorDiameter.Value:0.##} mm, registration level {dgs.RegistrationLevel.Value:0.##} mm, " +
                              $"gate A {dgs.GateAStart.Value:0.##} mm + {dgs.GateAWidth.Value:0.##} mm, reference amplitude {dgs.ReferenceAmplitude.Value:0.#} %");
                });
                Acquire(start, () => { });
                start.Run(() =>
                {
                    dgs.CalculateDgs();
                    lines.Add($"  computed at {group.AmplitudeSettings.TotalGain.Value:0.#} dB: can accept {dgs.IsAcceptCalibrationAvailable.Value}");
                    dgs.AutoSetToReference();
                });
                Acquire(start, () => { });
                start.Run(() =>
                {
                    dgs.CalculateDgs();
                    lines.Add($"  set to reference, {group.AmplitudeSettings.TotalGain.Value:0.#} dB: can accept {dgs.IsAcceptCalibrationAvailable.Value}");
                    dgs.AcceptCalibration();
                    lines.Add($"  accepted: DGS calibrated {dgs.IsCalibrated.Value}, reference gain {group.AmplitudeSettings.ReferenceGain.Value:0.#} dB");
                    group.Sizing.SizingType.Value = SizingType.Dgs;
                    LeaveCalibration(start, lines);
                    lines.Add(DescribeSizingCurve(start));
                });
            }
            return lines;
        }

        // A conventional probe assembly added and its group selected, at 0 dB, on the engine's block of the given reflectors
        // (sound path mm, amplitude % at 0 dB) at the group's velocity and wedge delay.
        private static IGroup AddConventionalGroupOnBlock(ModelStart start, string conventionalProbe, IEnumerable<Tuple<double, double>> reflectors)
        {
            IProbeAssembly assembly = start.Controller.ConventionalTechnology.Connector.AddProbeAssembly();
            ModelJobsGroups.UseProbe(assembly.Pulser, conventionalProbe);
            IGroup group = start.Controller.Groups.Last();
            start.Controller.Groups.CurrentSelection.Value = group;
            group.AmplitudeSettings.TotalGain.Value = 0;
            double wedgeDelay = UnitUtils.Convert(group.WedgeDelay.Value, group.WedgeDelay.Unit, UnitType.Second);
            Engine(start).Block = new CalibrationBlock(group.Velocity.TotalVelocity.Value, wedgeDelay,
                reflectors.Select(reflector => new Reflector(reflector.Item1 * 1e-3, false, reflector.Item2)));
            return group;
        }

        // The sizing curve of the A-scan of another layout offered (built for the group's sizing type as it is chosen), its points
        // as ratios of the ultrasound and amplitude axes.
        private static string DescribeSizingCurve(ModelStart start)
        {
            var layoutId = start.Controller.DisplaySettings.LayoutId;
            layoutId.Value = layoutId.AvailableValues.First(type => !Equals(type, layoutId.Value));
            var layout = start.Controller.DisplaySettings.Layout.Selected.Value;
            ISizingCurve curve = layout.GetScansOfType<IAscan>().First().SizingCurve;
            return curve.RatioOfXAxisValues == null
                ? $"  the A-scan of layout {layout.Name} shows no sizing curve"
                : $"  the A-scan of layout {layout.Name} shows the {curve.SizingType} curve, {curve.RatioOfXAxisValues.Count} points (ultrasound, amplitude axis ratios) " +
                  string.Join(" ", curve.RatioOfXAxisValues.Zip(curve.RatioOfYAxisValues, (x, y) => $"({x:0.###}, {y:0.###})"));
        }

        /// <summary>
        /// M24: a conventional probe assembly (<paramref name="conventionalProbe"/>) and its group on a block of two reflectors
        /// (<paramref name="first"/>, <paramref name="second"/>: sound path mm, amplitude % at 0 dB): what a calibration changes and
        /// puts back (the group's state before, during a DAC calibration, after it); a second calibration started meanwhile
        /// (refused); set to reference on the first echo; the second echo's point taken with the envelope of the first kept, then
        /// cleared. Then the group in TOFD, a receiver of the same probe <paramref name="separation"/> mm from the pulser, its targets
        /// the entry point and the back wall of a <paramref name="thickness"/> mm part: the ultrasound cursors on the lateral wave and
        /// the back wall (<paramref name="lateralWave"/>, <paramref name="backWall"/>, in the cursors' unit): the wedge delay
        /// calibration, the wedge delay and velocity calibration, and one with both cursors on the lateral wave (refused).
        /// </summary>
        public static List<string> CalibrationStateAndTofd(string rootFolder, string conventionalProbe, Tuple<double, double> first, Tuple<double, double> second,
            double separation, double thickness, double lateralWave, double backWall)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                ICalibrationModel calibration = start.Controller.CalibrationModel;
                IDacCalibration dac = null;
                IGroup group = null;
                IGate gateA = null;
                start.Run(() =>
                {
                    group = AddConventionalGroupOnBlock(start, conventionalProbe, new[] { first, second });
                    gateA = group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues.First(gate => gate.ID == 1);
                    start.StateMachine.StartAcquisition();
                    lines.Add($"group {group.UserName.Value} ({ModelJobs.Name(group.GroupTechnology.Value)}), before: " + DescribeState(group));
                    EnterCalibration(start, lines);
                    dac = calibration.StartDacCalibration();
                    lines.Add("DAC calibration started, during: " + DescribeState(group));
                    try
                    {
                        calibration.StartDistanceGainSizingCalibration();
                        lines.Add("DGS calibration started meanwhile");
                    }
                    catch (InvalidOperationException e)
                    {
                        lines.Add($"DGS calibration started meanwhile: refused, {e.Message}");
                    }
                });
                Acquire(start, () =>
                {
                    gateA.Start.Value = first.Item1 - 5;
                    gateA.Width.Value = 10;
                });
                start.Run(() =>
                {
                    calibration.AutoSetToReference();
                    lines.Add($"set to reference on the echo at {first.Item1} mm: gain {group.AmplitudeSettings.TotalGain.Value:0.#} dB");
                });
                Acquire(start, () => calibration.ClearEnvelope());
                start.Run(() => lines.Add($"  point added {dac.AddPoint()}: " + DescribePoints(dac.Points)));
                Acquire(start, () =>
                {
                    gateA.Start.Value = second.Item1 - 5;
                    gateA.Width.Value = 10;
                });
                start.Run(() => lines.Add($"gate A on the echo at {second.Item1} mm, envelope kept: point added {dac.AddPoint()}: " + DescribePoints(dac.Points)));
                Acquire(start, () => calibration.ClearEnvelope());
                start.Run(() =>
                {
                    lines.Add($"  envelope cleared: point added {dac.AddPoint()}: " + DescribePoints(dac.Points));
                    LeaveCalibration(start, lines);
                    lines.Add("after: " + DescribeState(group));
                });

                var reporter = new TofdReporter(lines);
                start.Run(() =>
                {
                    IProbeAssembly assembly = group.SourceProbeAssembly.Value;
                    assembly.HasReceiver.Value = true;
                    ModelJobsGroups.UseProbe(assembly.Receiver.Value, conventionalProbe);
                    assembly.IsCentered.Value = true;
                    assembly.ProbeSeparation.Value = separation;
                    var conventional = group.FormationSettings.Conventional.Value;
                    conventional.InspectionTechnique.Value = InspectionTechnique.Tofd;
                    conventional.TofdTargetEntryPointDistance.Value = 0;
                    conventional.TofdTargetBackwallDistance.Value = thickness;
                    lines.Add($"group {group.UserName.Value} in {conventional.InspectionTechnique.Value} ({ModelJobs.Name(group.GroupTechnology.Value)}), probe separation " +
                              $"{assembly.ProbeSeparation.Value:0.##} mm, targets {conventional.TofdTargetEntryPointDistance.Value:0.##} and {conventional.TofdTargetBackwallDistance.Value:0.##} mm: " + DescribeTofd(start, group));
                    ITofdCalibrations tofd = calibration.CreateTofdCalibrations(group, reporter);
                    SetUltrasoundCursors(start, lateralWave, backWall);
                    lines.Add($"cursors on the lateral wave and the back wall: " + DescribeTofd(start, group));
                    tofd.CalibrateWedgeDelay();
                    lines.Add("  " + DescribeTofd(start, group));
                    SetUltrasoundCursors(start, lateralWave, backWall);
                    tofd.CalibrateWedgeDelayAndCalculateVelocity();
                    lines.Add("  " + DescribeTofd(start, group));
                    SetUltrasoundCursors(start, lateralWave, lateralWave);
                    lines.Add($"both cursors on the lateral wave:");
                    tofd.CalibrateWedgeDelayAndCalculateVelocity();
                });
            }
            return lines;
        }

        private static void SetUltrasoundCursors(ModelStart start, double reference, double measure)
        {
            var cursors = ((IUltrasoundController)start.Controller).CursorPositions.GetAccessorPairForCurrentGroup(Minoza.Model.Data.AxisType.Ultrasound);
            cursors.Reference.Value = reference;
            cursors.Measure.Value = measure;
        }

        private static string DescribeTofd(ModelStart start, IGroup group)
        {
            var cursors = ((IUltrasoundController)start.Controller).CursorPositions.GetAccessorPairForCurrentGroup(Minoza.Model.Data.AxisType.Ultrasound);
            return $"wedge delay {UnitUtils.Convert(group.WedgeDelay.Value, group.WedgeDelay.Unit, UnitType.Microsecond):0.###} us, velocity " +
                   $"{group.Velocity.TotalVelocity.Value:0} m/s, ultrasound cursors {UnitUtils.Convert(cursors.Reference.Value, cursors.Reference.Unit, UnitType.Millimeter):0.##} and " +
                   $"{UnitUtils.Convert(cursors.Measure.Value, cursors.Measure.Unit, UnitType.Millimeter):0.##} mm";
        }

        // What the calibrations change: the group's gain, correction, gates.
        private static string DescribeState(IGroup group)
        {
            var gates = group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues;
            string correction = group.UltrasoundCorrectionType.Value == UltrasoundCorrectionType.TrueDepth ? "true depth"
                : group.UltrasoundCorrectionType.Value == UltrasoundCorrectionType.HalfPath ? "half path" : "full path";
            return $"gain {group.AmplitudeSettings.TotalGain.Value:0.#} dB, correction {correction}, gates " +
                   string.Join(", ", gates.Select(gate => $"{gate.ID} {(gate.IsEnabled.Value ? "on" : "off")} {gate.Start.Value:0.##}+{gate.Width.Value:0.##} mm"));
        }

        /// <summary>Writes what the TOFD calibrations report.</summary>
        private sealed class TofdReporter : ITofdCalibrationReporter
        {
            private readonly List<string> _lines;

            public TofdReporter(List<string> lines)
            {
                _lines = lines;
            }

            public void ReportWedgeDelayCalibrationSuccess(double delayDifference) => _lines.Add($"  wedge delay calibrated: delay moved by {delayDifference:G4} (the model's time unit)");

            public void ReportWedgeDelayCalibrationFailure() => _lines.Add("  wedge delay calibration failed");

            public void ReportWedgeDelayAndPcsCalibrationSuccess(double delayDifference) => _lines.Add($"  wedge delay and PCS calibrated: delay moved by {delayDifference:G4} (the model's time unit)");

            public void ReportWedgeDelayAndPcsCalibrationFailure() => _lines.Add("  wedge delay and PCS calibration failed");

            public void ReportWedgeDelayAndVelocityCalibrationSuccess(double delayDifference, double calculatedVelocity) =>
                _lines.Add($"  wedge delay and velocity calibrated: delay moved by {delayDifference:G4} (the model's time unit), velocity {calculatedVelocity:0.#}");

            public void ReportWedgeDelayAndVelocityCalibrationFailure() => _lines.Add("  wedge delay and velocity calibration failed");

            public void ReportLateralWaveProcessingSuccess() => _lines.Add("  lateral wave processed");

            public void ReportLateralWaveProcessingFailure(LateralWaveProcessingFailureType failureType, Exception exception = null) =>
                _lines.Add($"  lateral wave processing failed: {failureType}");
        }

        private static string DescribePoints(IEnumerable<IReadOnlySizingPoint> points)
        {
            return points.Any() ? string.Join(" ", points.Select(point => $"{point.Position * 1e3:0.##} us:{point.Value:0.###}")) : "none";
        }

        private static string DescribeCurve(ISignalCorrectionByPositionCurve curve)
        {
            return string.Join(" ", curve.Select(point => $"{point.Position.Value:0.##}:{point.Value.Value:0.#}"));
        }

        private static string DescribeGains(ModelStart start)
        {
            var contexts = start.Controller.Groups.CurrentSelection.Value.FormationSettings.Contexts.Value;
            return "beam gains " + string.Join(" ", contexts.Select(context => context.GainOffset.Value.ToString("0.0")).Take(8)) + " ... dB";
        }

        private static string Describe(ICalibrationGate gate)
        {
            return $"{gate.Start.Value:0.##} mm + {gate.Width.Value:0.##} mm";
        }

        private static string DescribeVelocityAndDelay(ModelStart start)
        {
            IGroup group = start.Controller.Groups.CurrentSelection.Value;
            var delay = group.FormationSettings.Sectorial.Value.AScanWindow.Delay;
            return $"velocity {group.Velocity.TotalVelocity.Value:0.#} m/s, wedge delay {UnitUtils.Convert(delay.Value, delay.Unit, UnitType.Microsecond):0.###} us";
        }

        private static BusinessCoreEngine Engine(ModelStart start)
        {
            return (BusinessCoreEngine)start.Engine.BusinessCore;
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

        /// <summary>The name of an echo type (the enumeration has synonyms).</summary>
        private static string Name(EchoType type)
        {
            return type == EchoType.Depth ? "depth" : "sound path";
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
