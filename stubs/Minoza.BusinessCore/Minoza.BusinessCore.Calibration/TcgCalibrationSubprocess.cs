// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using Minoza.BusinessCore.Data;
using UltrasoundFoundation;
using IReadOnlySizingCurve = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingCurve;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A time corrected gain calibration of a group: keeps the curves of its contexts and adds, from the envelopes
    /// it is given, the points that bring each echo to the reference amplitude of the group.
    /// </summary>
    public sealed class TcgCalibrationSubprocess : ITimeCorrectedGainCalibrationSubprocess, IDisposable
    {
        private readonly IPhasedArrayConventionalContextGroup _group;
        private readonly Dictionary<uint, TcgPointCurve> _curves;
        private readonly BoundedValue<double> _tcgGain;
        private readonly BoundedValue<double> _baseGain;
        private readonly ObservableValue<ITimeCorrectedGainCalibrationResult> _currentResult;

        /// <summary>
        /// Starts the calibration of <paramref name="group"/> from <paramref name="curves"/>.
        /// </summary>
        public TcgCalibrationSubprocess(ITimeCorrectedGainCapabilities capabilities, IPhasedArrayConventionalContextGroup group, IEnumerable<uint> contextIds,
            bool isPositionGateSynchroOnGateI, IReadOnlyDictionary<uint, IReadOnlySizingCurve> curves, double specimenAttenuationFactor)
        {
            Capabilities = capabilities;
            _group = group;
            ContextIds = (contextIds ?? Enumerable.Empty<uint>()).ToList();
            IsPositionGateSynchroOnGateI = isPositionGateSynchroOnGateI;
            SpecimenAttenuationFactor = specimenAttenuationFactor;
            _curves = ContextIds.ToDictionary(
                id => id,
                id => curves != null && curves.TryGetValue(id, out var curve)
                    ? new TcgPointCurve(curve.Points)
                    : new TcgPointCurve(new[] { new TcgPoint(0.0, 0.0) }));
            _tcgGain = CreateGain(0.0, nameof(TCGGain));
            _baseGain = CreateGain(group?.GroupGain.TotalGain.Value ?? 0.0, nameof(BaseGain));
            _currentResult = new ObservableValueBuilder<ITimeCorrectedGainCalibrationResult>(nameof(TcgCalibrationSubprocess))
                .SetValue(CreateResult())
                .SetReadOnly(true)
                .BuildResult(nameof(CurrentResult));
        }

        /// <summary>
        /// The capabilities the curves follow.
        /// </summary>
        public ITimeCorrectedGainCapabilities Capabilities { get; }

        /// <summary>
        /// The contexts calibrated.
        /// </summary>
        public IReadOnlyList<uint> ContextIds { get; }

        /// <summary>
        /// Whether positions are synchronized on the I gate crossing.
        /// </summary>
        public bool IsPositionGateSynchroOnGateI { get; }

        /// <summary>
        /// The attenuation factor of the part applied to the curves.
        /// </summary>
        public double SpecimenAttenuationFactor { get; }

        /// <inheritdoc/>
        public IBoundedValue<double> TCGGain => _tcgGain;

        /// <inheritdoc/>
        public IBoundedValue<double> BaseGain => _baseGain;

        /// <inheritdoc/>
        public IObservableValue<ITimeCorrectedGainCalibrationResult> CurrentResult => _currentResult;

        /// <inheritdoc/>
        public TimeCorrectedGainAddPointStatus AddPoint(ICScanDataCollectionByContext firstEnvelope, ICScanDataCollectionByContext secondEnvelope,
            out int closestPointIndex, IReadOnlyList<uint> contextIds, double synchronizedPositionOffset)
        {
            // The first envelope holds where the echo of each context is (its sound path, metres), the second how high it is: a point at the
            // time of the echo, of the gain that brings it to the reference amplitude over the gain the curve already gives there.
            closestPointIndex = -1;
            var positions = firstEnvelope?.Values.ToList();
            var amplitudes = secondEnvelope?.Values.ToList();
            var referenceAmplitude = _group?.ReferenceAmplitude.Value ?? 0.0;
            var velocity = _group == null ? 0.0 : UnitUtils.Convert(_group.Velocity.TotalVelocity.Value, _group.Velocity.TotalVelocity.Unit, UnitType.MeterPerSecond);
            if (positions == null || amplitudes == null || referenceAmplitude <= 0.0 || velocity <= 0.0)
            {
                return TimeCorrectedGainAddPointStatus.EchoNotDetected;
            }

            var targets = (contextIds ?? ContextIds).ToList();
            var added = false;
            for (var index = 0; index < targets.Count && index < positions.Count && index < amplitudes.Count; index++)
            {
                var position = positions[index];
                var amplitude = amplitudes[index];
                if (!position.IsDetected || !amplitude.IsDetected || amplitude.Value <= 0.0f || !_curves.TryGetValue(targets[index], out var curve))
                {
                    continue;
                }

                var time = 2.0 * position.Value / velocity - synchronizedPositionOffset;
                var gain = GetGain(curve, time) + 20.0 * Math.Log10(referenceAmplitude / amplitude.Value);
                var pointIndex = curve.AddPoint(time, gain);
                closestPointIndex = closestPointIndex < 0 ? pointIndex : closestPointIndex;
                added = true;
            }

            if (!added)
            {
                return TimeCorrectedGainAddPointStatus.EchoNotDetected;
            }

            _currentResult.SetValue(CreateResult());
            return TimeCorrectedGainAddPointStatus.Success;
        }

        /// <summary>
        /// Gets the gain of a curve at a time: interpolated between its points, the gain of its nearest end beyond them.
        /// </summary>
        public static double GetGain(IReadOnlySizingCurve curve, double time)
        {
            if (curve == null || curve.Points.Count == 0)
            {
                return 0.0;
            }

            if (curve.Interpolate(time, default(CurveType), out var gain) == SizingCurveInterpolationResult.Success)
            {
                return gain;
            }

            return time < curve.Points[0].Position ? curve.Points[0].Value : curve.Points[curve.Points.Count - 1].Value;
        }

        public void SetCurves(Dictionary<uint, IReadOnlySizingCurve> curves)
        {
            foreach (var contextAndCurve in curves ?? new Dictionary<uint, IReadOnlySizingCurve>())
            {
                _curves[contextAndCurve.Key] = new TcgPointCurve(contextAndCurve.Value.Points);
            }

            _currentResult.SetValue(CreateResult());
        }

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            _tcgGain.Dispose();
            _baseGain.Dispose();
            _currentResult.Dispose();
        }

        private TcgCalibrationResult CreateResult()
        {
            var curves = _curves.ToDictionary(pair => pair.Key, pair => (ITimeCorrectedGainCurve)pair.Value.Clone());
            var state = _group?.CalibrationState as CalibrationState;
            return new TcgCalibrationResult(curves, _group != null,
                (contextIds, applyToEverything) =>
                {
                    // The contexts take the curves: the engine applies their gains from then on.
                    foreach (var contextAndCurve in curves.Where(pair => contextIds == null || contextIds.Contains(pair.Key)))
                    {
                        var context = _group.Contexts.FirstOrDefault(candidate => candidate.ID == contextAndCurve.Key);
                        (context?.TimeCorrectedGainCurve.Value as SizingCurve)?.SetPoints(contextAndCurve.Value.Points);
                    }

                    state?.SetCalibrated(CalibrationType.TimeCorrectedGain, true);
                },
                () => state?.SetCalibrated(CalibrationType.TimeCorrectedGain, false));
        }

        private static BoundedValue<double> CreateGain(double value, string name)
        {
            return new BoundedValueBuilder<double>(nameof(TcgCalibrationSubprocess))
                .SetValue(value)
                .SetFullBoundary(-80.0, 120.0)
                .SetFixedResolution(0.1)
                .SetUnitType(UnitType.Decibel)
                .BuildResult(name);
        }
    }
}
