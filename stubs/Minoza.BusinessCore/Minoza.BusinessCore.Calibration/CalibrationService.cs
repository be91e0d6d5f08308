// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Calibration.Dgs;
using Minoza.BusinessCore.Data;
using IReadOnlySizingCurve = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingCurve;
using IReadOnlySizingPoint = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingPoint;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Computes the calibrations from the inputs it is given and keeps those inputs: gains from the amplitudes
    /// measured against the reference amplitude, delays and velocities from the echo times against the known sound
    /// paths. Applying a result sets the group values and calibration states; cancelling it brings them back.
    /// </summary>
    public sealed class CalibrationService : ICalibrationService
    {
        private const double MillimetersPerMeter = 1000.0;

        private readonly Func<IEnumerable<IContextGroup>> _groups;
        private readonly List<object> _recordedInputs = new List<object>();

        /// <summary>
        /// Creates the service calibrating the groups <paramref name="groups"/> gives.
        /// </summary>
        public CalibrationService(Func<IEnumerable<IContextGroup>> groups)
        {
            _groups = groups ?? throw new ArgumentNullException(nameof(groups));
        }

        /// <inheritdoc/>
        public IReadOnlyList<IContextGroup> CalibratableGroups =>
            (_groups() ?? Enumerable.Empty<IContextGroup>()).Where(group => group is IPhasedArrayConventionalContextGroup).ToList();

        /// <summary>
        /// The inputs given to the service, oldest first.
        /// </summary>
        public IReadOnlyList<object> RecordedInputs => _recordedInputs;

        /// <inheritdoc/>
        public ICompensationGainInputs CreateCompensationGainInputs(IPhasedArrayConventionalContextGroup group)
        {
            return new CompensationGainInputs(group);
        }

        /// <inheritdoc/>
        public ISensitivityCalibrationInputs CreateSensitivityCalibrationInputs(IPhasedArrayConventionalContextGroup group)
        {
            return new SensitivityCalibrationInputs(group);
        }

        /// <inheritdoc/>
        public ICalibrationResult CreateResetCalibrationResult(IPhasedArrayConventionalContextGroup group, CalibrationType calibrationType)
        {
            _recordedInputs.Add(calibrationType);
            var resetsGains = calibrationType == CalibrationType.SENSITIVITY_CALIBRATION || calibrationType == CalibrationType.SensitivityVelocity;
            var originalGains = new Dictionary<IContext, double>();
            return new ComputedCalibrationResult(calibrationType, group != null,
                (contextIds, applyToEverything) =>
                {
                    if (resetsGains)
                    {
                        foreach (var context in group.Contexts)
                        {
                            if (!originalGains.ContainsKey(context))
                            {
                                originalGains.Add(context, context.GainOffset.Value);
                            }

                            SetValue(context.GainOffset, 0.0);
                        }
                    }

                    GetState(group)?.SetCalibrated(calibrationType, false);
                },
                () =>
                {
                    foreach (var contextAndGain in originalGains)
                    {
                        SetValue(contextAndGain.Key.GainOffset, contextAndGain.Value);
                    }

                    originalGains.Clear();
                });
        }

        /// <inheritdoc/>
        public ICalibrationResult ComputeCalibration(ICompensationGainInputs inputs)
        {
            _recordedInputs.Add(inputs);
            var group = (inputs as CompensationGainInputs)?.TargetGroup;
            var gain = inputs?.CompensationGain.Value ?? 0.0;
            double? originalGain = null;
            return new ComputedCalibrationResult(inputs, group != null,
                (contextIds, applyToEverything) =>
                {
                    var adjustmentGain = group.GroupGain.AdjustmentGain;
                    originalGain = originalGain ?? adjustmentGain.Value;
                    SetValue(adjustmentGain, gain);
                },
                () =>
                {
                    SetValue(group.GroupGain.AdjustmentGain, originalGain ?? 0.0);
                    originalGain = null;
                });
        }

        /// <inheritdoc/>
        public IWedgeDelayCalibrationResult ComputeCalibration(WedgeDelayCalibrationInputs inputs)
        {
            _recordedInputs.Add(inputs);
            var group = inputs?.TargetContextGroup;
            var velocity = group == null ? 0.0 : InMetersPerSecond(group.Velocity.TotalVelocity);
            var timeError = inputs?.MeasuredEchoTime.HasValue == true
                ? inputs.MeasuredEchoTime.Value - 2.0 * inputs.TargetHalfPathInMillimeters / MillimetersPerMeter / velocity
                : AverageTimeError(inputs, group, velocity);
            var isValid = group != null && timeError.HasValue && velocity > 0.0 && inputs.TargetHalfPathInMillimeters > 0.0;
            var correction = isValid ? timeError.Value : 0.0;
            double? originalDelay = null;
            return new ComputedWedgeDelayResult(inputs, isValid, correction,
                (contextIds, applyToEverything) =>
                {
                    var wedgeDelay = group.WedgeDelay;
                    originalDelay = originalDelay ?? wedgeDelay.Value;
                    SetValue(wedgeDelay, originalDelay.Value + UnitUtils.Convert(correction, UnitType.Second, wedgeDelay.Unit));
                    SetCalibratedWhenAccepted(group, CalibrationType.Wedge, applyToEverything);
                },
                () =>
                {
                    SetValue(group.WedgeDelay, originalDelay ?? group.WedgeDelay.Value);
                    originalDelay = null;
                    GetState(group)?.SetCalibrated(CalibrationType.Wedge, false);
                });
        }

        /// <inheritdoc/>
        public IVelocityCalibrationResult ComputeCalibration(VelocityCalibrationInputs inputs)
        {
            _recordedInputs.Add(inputs);
            var group = inputs?.TargetContextGroup;
            var velocity = inputs == null
                ? double.NaN
                : (inputs.SecondTargetEchoFullpathDistance - inputs.FirstTargetEchoFullpathDistance) / (inputs.SecondMeasuredEchoTime - inputs.FirstMeasuredEchoTime);
            var isValid = group != null && !double.IsNaN(velocity) && !double.IsInfinity(velocity) && velocity > 0.0;
            double? originalVelocity = null;
            return new ComputedVelocityResult(inputs, isValid, isValid ? velocity / MillimetersPerMeter : 0.0,
                (contextIds, applyToEverything) =>
                {
                    var totalVelocity = group.Velocity.TotalVelocity;
                    originalVelocity = originalVelocity ?? totalVelocity.Value;
                    SetValue(totalVelocity, UnitUtils.Convert(velocity, UnitType.MeterPerSecond, totalVelocity.Unit));
                    SetCalibratedWhenAccepted(group, CalibrationType.VelocityCalibration, applyToEverything);
                },
                () =>
                {
                    SetValue(group.Velocity.TotalVelocity, originalVelocity ?? group.Velocity.TotalVelocity.Value);
                    originalVelocity = null;
                    GetState(group)?.SetCalibrated(CalibrationType.VelocityCalibration, false);
                });
        }

        /// <inheritdoc/>
        public ISensitivityCalibrationResult ComputeCalibration(ISensitivityCalibrationInputs inputs)
        {
            _recordedInputs.Add(inputs);
            var group = (inputs as SensitivityCalibrationInputs)?.TargetGroup;
            var contextIds = (inputs?.ContextIds ?? group?.Contexts.Select(context => context.ID) ?? Enumerable.Empty<uint>()).ToList();
            var referenceAmplitude = inputs?.ReferenceAmplitude.Value ?? 0.0;
            var amplitudes = GetAmplitudes(inputs, contextIds.Count);
            var corrections = new Dictionary<uint, double>();
            for (var index = 0; index < contextIds.Count; index++)
            {
                if (amplitudes[index] > 0.0 && referenceAmplitude > 0.0)
                {
                    corrections[contextIds[index]] = 20.0 * Math.Log10(referenceAmplitude / amplitudes[index]);
                }
            }

            var isValid = group != null && contextIds.Count > 0 && corrections.Count == contextIds.Count;
            return CreateSensitivityResult(inputs, group, corrections, isValid);
        }

        /// <inheritdoc/>
        public ISensitivityCalibrationResult Interpolate(IReadOnlyList<ISensitivityCalibrationResult> results, IReadOnlyList<uint> contextIds)
        {
            _recordedInputs.Add(contextIds);
            var computed = (results ?? new ISensitivityCalibrationResult[0]).OfType<ComputedSensitivityResult>().ToList();
            var known = new Dictionary<uint, double>();
            foreach (var result in computed)
            {
                foreach (var contextAndCorrection in result.GainCorrections)
                {
                    known[contextAndCorrection.Key] = contextAndCorrection.Value;
                }
            }

            var group = computed.Select(result => (result.Inputs as SensitivityCalibrationInputs)?.TargetGroup).FirstOrDefault(target => target != null);
            var corrections = (contextIds ?? new uint[0]).Distinct().ToDictionary(id => id, id => GetCorrection(known, id));
            var isValid = group != null && known.Count > 0 && computed.All(result => result.IsValid);
            return CreateSensitivityResult(results, group, corrections, isValid);
        }

        /// <inheritdoc/>
        public IDistanceGainSizingOutput CalculateDistanceGainSizingCurve(DistanceGainSizingInput input)
        {
            return CreateDistanceGainSizingOutput(input, false);
        }

        /// <inheritdoc/>
        public ITimeCorrectedGainCalibrationSubprocess BeginTimeCorrectedGainCalibration(ITimeCorrectedGainCapabilities capabilities, IPhasedArrayConventionalContextGroup group,
            IEnumerable<uint> contextIds, bool isPositionGateSynchroOnGateI, Dictionary<uint, IReadOnlySizingCurve> curves, double specimenAttenuationFactor)
        {
            _recordedInputs.Add(curves);
            return new TcgCalibrationSubprocess(capabilities, group, contextIds, isPositionGateSynchroOnGateI, curves, specimenAttenuationFactor);
        }

        /// <inheritdoc/>
        public IDistanceGainSizingOutput ModifyDistanceGainSizing(DistanceGainSizingInput input, bool gainUpdate)
        {
            return CreateDistanceGainSizingOutput(input, gainUpdate);
        }

        private IDistanceGainSizingOutput CreateDistanceGainSizingOutput(DistanceGainSizingInput input, bool gainUpdate)
        {
            _recordedInputs.Add(input);
            var group = input?.TargetGroup;
            if (group == null || input.EchoAmplitudeInPercent <= 0.0 || group.ReferenceAmplitude.Value <= 0.0)
            {
                return new DistanceGainSizingOutput(input, DistanceGainSizingStatus.InvalidInput, 0.0, gainUpdate, null);
            }

            // The echo's amplitude is given as the model shows it: against the reference amplitude as the model shows it.
            var referenceGain = (20.0 * Math.Log10(ShownReferenceAmplitude(group) / input.EchoAmplitudeInPercent)) + input.DeltaVIndB;
            var totalGain = group.GroupGain.TotalGain;
            var status = totalGain.Value + referenceGain > totalGain.Maximum
                ? DistanceGainSizingStatus.GainMaximumExceeded
                : DistanceGainSizingStatus.Success;
            return new DistanceGainSizingOutput(input, status, referenceGain, gainUpdate, () =>
            {
                SetValue(group.GroupGain.ReferenceGain, referenceGain);
                List<IReadOnlySizingPoint> curve = CreateDistanceGainSizingCurve(input, group);
                foreach (var context in group.Contexts)
                {
                    (context.DgsInfo as DgsContextInfo)?.Record(input);
                    (context.DistanceGainSizing as SizingCurve)?.SetPoints(curve);
                }

                GetState(group)?.SetDistanceGainSizingCalibrated(true);
            });
        }

        // The curve of the registration level: the echo (percent) a reflector of its diameter gives at each sound path, from the
        // reference echo brought to the reference amplitude at its sound path z0: far field laws, a disc (flat bottom hole) as
        // (d/d0)^2 (z0/z)^2, a cylinder (side drilled hole) as (d/d0)^0.5 (z0/z)^1.5, a plane (back wall, notch) as z0/z; the specimen
        // attenuates both ways. Positions in milliseconds of full path, from half z0 to three times z0; amplitudes as the model shows
        // them.
        private static List<IReadOnlySizingPoint> CreateDistanceGainSizingCurve(DistanceGainSizingInput input, IPhasedArrayConventionalContextGroup group)
        {
            double velocity = UnitUtils.Convert(group.Velocity.TotalVelocity.Value, group.Velocity.TotalVelocity.Unit, UnitType.MeterPerSecond);
            double referencePath = input.EchoFullPathPositionInSecond * velocity / 2.0;
            var curve = new List<IReadOnlySizingPoint>();
            if (referencePath <= 0.0 || input.ReflectorDiameterInMeter <= 0.0)
            {
                return curve;
            }

            double sizeRatio = input.RegistrationLevelInMeter / input.ReflectorDiameterInMeter;
            for (int step = 1; step <= 6; step++)
            {
                double path = referencePath * step / 2.0;
                double law;
                switch (input.ReflectorType)
                {
                    case DistanceGainSizingReflectorType.FlatBottomHole:
                        law = sizeRatio * sizeRatio * Math.Pow(referencePath / path, 2.0);
                        break;
                    case DistanceGainSizingReflectorType.SideDrilledHole:
                        law = Math.Sqrt(sizeRatio) * Math.Pow(referencePath / path, 1.5);
                        break;
                    default:
                        law = referencePath / path;
                        break;
                }

                double attenuation = Math.Pow(10.0, -2.0 * input.SpecimenAttenuationIndBPerMeter * (path - referencePath) / 20.0);
                curve.Add(new TcgPoint(2.0 * path / velocity * 1e3, ShownReferenceAmplitude(group) * law * attenuation));
            }

            return curve;
        }

        private static double ShownReferenceAmplitude(IPhasedArrayConventionalContextGroup group)
        {
            return group.ReferenceAmplitude.Value * ((group as Engine.PhasedArrayConventionalContextGroup)?.ReferenceAmplitudeFactor ?? 1.0);
        }

        private static ComputedSensitivityResult CreateSensitivityResult(object inputs, IPhasedArrayConventionalContextGroup group,
            IReadOnlyDictionary<uint, double> corrections, bool isValid)
        {
            var originalGains = new Dictionary<IContext, double>();
            return new ComputedSensitivityResult(inputs, isValid, corrections,
                (contextIds, applyToEverything) =>
                {
                    var targets = applyToEverything ? group.Contexts.Select(context => context.ID) : contextIds ?? corrections.Keys;
                    foreach (var id in targets.ToList())
                    {
                        var context = group.Contexts.FirstOrDefault(candidate => candidate.ID == id);
                        if (context == null)
                        {
                            continue;
                        }

                        if (!originalGains.ContainsKey(context))
                        {
                            originalGains.Add(context, context.GainOffset.Value);
                        }

                        SetValue(context.GainOffset, originalGains[context] + GetCorrection(corrections, id));
                    }

                    SetCalibratedWhenAccepted(group, CalibrationType.SENSITIVITY_CALIBRATION, applyToEverything);
                },
                () =>
                {
                    foreach (var contextAndGain in originalGains)
                    {
                        SetValue(contextAndGain.Key.GainOffset, contextAndGain.Value);
                    }

                    originalGains.Clear();
                    GetState(group)?.SetCalibrated(CalibrationType.SENSITIVITY_CALIBRATION, false);
                });
        }

        /// <summary>
        /// The correction of <paramref name="contextId"/>: the known one, else interpolated between the nearest known
        /// contexts, else the nearest one.
        /// </summary>
        private static double GetCorrection(IReadOnlyDictionary<uint, double> known, uint contextId)
        {
            if (known.Count == 0)
            {
                return 0.0;
            }

            if (known.TryGetValue(contextId, out var correction))
            {
                return correction;
            }

            var below = known.Keys.Where(id => id < contextId).DefaultIfEmpty(uint.MaxValue).Max();
            var above = known.Keys.Where(id => id > contextId).DefaultIfEmpty(uint.MaxValue).Min();
            if (below == uint.MaxValue)
            {
                return known[above];
            }

            if (above == uint.MaxValue)
            {
                return known[below];
            }

            var ratio = (double)(contextId - below) / (above - below);
            return known[below] + (ratio * (known[above] - known[below]));
        }

        private static IReadOnlyList<double> GetAmplitudes(ISensitivityCalibrationInputs inputs, int count)
        {
            var fallback = inputs?.CScanAmplitudeValue.Value ?? 0.0;
            var envelope = inputs?.AmplitudeEnvelope?.Values.ToList();
            return Enumerable.Range(0, count)
                .Select(index => envelope != null && index < envelope.Count ? (envelope[index].IsDetected ? envelope[index].Value : 0.0) : fallback)
                .ToList();
        }

        // The time by which the echoes of the envelope come later than the target on the beams of the contexts, on average: the
        // envelope holds the distances of the target's kind (metres; true depths for a target depth, sound paths otherwise), their
        // difference to the target taken along the beam of its context, there and back at the velocity.
        private static double? AverageTimeError(WedgeDelayCalibrationInputs inputs, IPhasedArrayConventionalContextGroup group, double velocity)
        {
            var envelope = inputs?.PositionEnvelope;
            if (envelope == null || group == null || velocity <= 0.0)
            {
                return null;
            }

            var errors = new List<double>();
            foreach (var key in envelope.Keys.Where(key => envelope[key].IsDetected))
            {
                var context = group.Contexts.FirstOrDefault(candidate => candidate.ID == key.ToUint());
                var cosine = Math.Max(0.05, Math.Cos((context?.BeamPositioning.RefractedAngle.Value ?? 0.0) * Math.PI / 180.0));
                var error = envelope[key].Value - inputs.TargetHalfPathInMillimeters / MillimetersPerMeter;
                errors.Add(2.0 * error / (inputs.IsTargetTrueDepth ? cosine : 1.0) / velocity);
            }

            return errors.Count == 0 ? (double?)null : errors.Average();
        }

        private static double InMetersPerSecond(IObservableValue<double> velocity)
        {
            return UnitUtils.Convert(velocity.Value, velocity.Unit, UnitType.MeterPerSecond);
        }

        // A result applied to its contexts is tried out; applied to everything, it is accepted: the group is calibrated then.
        private static void SetCalibratedWhenAccepted(IPhasedArrayConventionalContextGroup group, CalibrationType calibrationType, bool applyToEverything)
        {
            if (applyToEverything)
            {
                GetState(group)?.SetCalibrated(calibrationType, true);
            }
        }

        private static CalibrationState GetState(IPhasedArrayConventionalContextGroup group)
        {
            return group?.CalibrationState as CalibrationState;
        }

        private static void SetValue(IObservableValue<double> value, double newValue)
        {
            if (value != null && !value.IsReadOnly)
            {
                value.Value = newValue;
            }
        }
    }
}
