/*
 * Maps the absolute positions of an A-scan to ratios within a formation window measured in meters.
 * The constructor subscribes to formation start, formation range and velocity changes and keeps
 * their latest values under a lock. Each change only sets a dirty flag. The next UpdateSource call
 * sees the flag, or a changed refracted angle, and recomputes the ratio converter's range.
 * RelativeValues passes the absolute values through ConvertToRatio, so it reflects whatever range
 * the converter holds at the time it is read. Dispose releases the change subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology;
using UltrasoundFoundation;

namespace Minoza.Model.Layout.Data
{
    internal sealed class AScanPositionAccessorProjected : IUpdatableAScanPositionAccessor
    {
        /// <summary>
        /// Wraps AbsoluteValues with ConvertToRatio as its conversion; no converted copy is stored
        /// here.
        /// </summary>
        private readonly ConvertibleReadonlyList<float, float> _relativeValues;
        /// <summary>
        /// Holds the current start and range window; it is reset by UpdateProjectedRatioConverter
        /// and read by ConvertToRatio.
        /// </summary>
        private readonly RatioConverter _ratioConverter;
        private readonly UnitType _velocityUnit;
        /// <summary>
        /// The two correction flags and both units are fixed at construction; later changes to the
        /// correction type property are not tracked.
        /// </summary>
        private readonly PathCorrectionType _pathCorrectionType;
        private readonly AngleCorrectionType _angleCorrectionType;
        private readonly UnitType _formationUnitType;

        /// <summary>
        /// Guards the three numeric fields so a refresh never mixes an old start with a new range
        /// or velocity.
        /// </summary>
        private readonly object _lock;
        private DisposableComposite _disposables;

        private double _lastRefractedAngle;
        /// <summary>
        /// Acts as a flag: 1 means a tracked property changed since the last refresh, 0 means no
        /// change. It is swapped atomically so a set and a clear cannot both be lost.
        /// </summary>
        private int _formationDirty;
        private double _velocity;
        private double _formationStart;
        private double _formationRange;

        public IReadOnlyList<float> AbsoluteValues { get; }
        public IReadOnlyList<float> RelativeValues => _relativeValues;

        public AScanPositionAccessorProjected(
            IReadOnlyList<float> absoluteValues,
            IAScan businessAscan,
            INumericProperty<double> formationStart,
            INumericProperty<double> formationRange,
            IChoiceProperty<UltrasoundCorrectionType> correctionType,
            INumericProperty<double> velocity)
        {
            absoluteValues.ThrowIfNull(nameof(absoluteValues));
            businessAscan.ThrowIfNull(nameof(businessAscan));
            formationStart.ThrowIfNull(nameof(formationStart));
            formationRange.ThrowIfNull(nameof(formationRange));
            velocity.ThrowIfNull(nameof(velocity));
            correctionType.ThrowIfNull(nameof(correctionType));

            // Start and range are scaled by one factor computed from the start's unit, so both
            // must share a unit for the window to be consistent.
            if(formationStart.Unit != formationRange.Unit)
            {
                throw new ArgumentException("Formation start and end unit must be the same.");
            }

            AbsoluteValues = absoluteValues;

            // prepare numeric properties tracker
            var formationStartEventToken = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(formationStart, OnFormationStartChanged);
            // Each trigger calls its handler when the property value changes; the tokens are kept
            // so Dispose can release them.
            var formationRangeEventToken = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(formationRange, OnFormationRangeChanged);
            var velocityEventToken = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(velocity, OnVelocityChanged);

            _disposables = new DisposableComposite
                           {
                               formationStartEventToken,
                               formationRangeEventToken,
                               velocityEventToken
                           };

            // Seeds the fields from the current values, since the triggers only report later
            // changes.
            _formationStart = formationStart.Value;
            _formationRange = formationRange.Value;
            _velocity = velocity.Value;

            _formationUnitType = formationStart.Unit;
            _velocityUnit = velocity.Unit;

            var correctionTypeValue = correctionType.Value;
            // Only one correction can be on. PathCorrection gives path On and angle Off,
            // AngleCorrection gives path Off and angle On, and any other value turns both off.
            _pathCorrectionType = correctionTypeValue == UltrasoundCorrectionType.PathCorrection ? PathCorrectionType.On : PathCorrectionType.Off;
            _angleCorrectionType = correctionTypeValue == UltrasoundCorrectionType.AngleCorrection ? AngleCorrectionType.On : AngleCorrectionType.Off;

            // Remembered so UpdateSource can skip the refresh while the angle stays approximately
            // the same.
            _lastRefractedAngle = businessAscan.RefractedAngle;

            _relativeValues = new ConvertibleReadonlyList<float, float>(AbsoluteValues, ConvertToRatio);
            _ratioConverter = new RatioConverter();

            _lock = new object();

            // Computes the first window so ConvertToRatio works before any UpdateSource call.
            UpdateProjectedRatioConverter(_lastRefractedAngle);
        }

        /// <summary>
        /// Refreshes only when needed. The dirty flag is read and reset to 0 in a single exchange,
        /// so a property change that arrives during the refresh sets it again and is picked up on
        /// the next call. Example: with no change pending and the angle the same, the call returns
        /// at once. A pending change, or a new angle, both trigger a refresh.
        /// </summary>
        public void UpdateSource(IAScan businessAScan)
        {
            var refractedAngle = businessAScan.RefractedAngle;

            // If formation is dirty we refresh conversion anyway
            // else we need to check for refracted angle
            if(Interlocked.Exchange(ref _formationDirty, 0) <= 0 && Comparison.AreApproximatelyEqual(refractedAngle, _lastRefractedAngle))
            {
                return;
            }

            _lastRefractedAngle = refractedAngle;
            UpdateProjectedRatioConverter(refractedAngle);
        }

        /// <summary>
        /// Delegates to the converter, so the result depends on the window set by the most recent
        /// refresh.
        /// </summary>
        public float ConvertToRatio(float value)
        {
            return _ratioConverter.Convert(value);
        }

        /// <summary>
        /// Nulling the composite makes a repeated Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            _disposables?.Dispose();
            _disposables = null;
        }

        /// <summary>
        /// Copies the three values under the lock and then works outside it, so property-change
        /// handlers are never blocked by the conversion.
        /// </summary>
        private void UpdateProjectedRatioConverter(double refractedAngle)
        {
            double capturedFormationStart;
            double capturedFormationRange;
            double capturedVelocity;

            lock(_lock)
            {
                capturedFormationStart = _formationStart;
                capturedFormationRange = _formationRange;
                capturedVelocity = _velocity;
            }

            // Asks for the factor from the formation unit and its correction setting to meters
            // with path correction off and angle correction on. The velocity and the refracted
            // angle, in radians, are supplied for this conversion.
            var multiplier = ConversionUtils.GetConversionFactor(_formationUnitType,
                                                                 _pathCorrectionType,
                                                                 _angleCorrectionType,
                                                                 UnitType.Meter,
                                                                 PathCorrectionType.Off,
                                                                 AngleCorrectionType.On,
                                                                 capturedVelocity,
                                                                 _velocityUnit,
                                                                 refractedAngle,
                                                                 UnitType.Radian);

            // Both the start and the range are scaled by the same factor before being narrowed to
            // float for the converter.
            _ratioConverter.SetConversionRange((float)(capturedFormationStart * multiplier), (float)(capturedFormationRange * multiplier));
        }

        /// <summary>
        /// Called by the value trigger; it stores the new value and marks the window dirty, leaving
        /// the recomputation to UpdateSource.
        /// </summary>
        private void OnFormationStartChanged(double newValue)
        {
            lock(_lock)
            {
                _formationStart = newValue;
                // The flag is set inside the lock, after the value is written, so a refresh that
                // sees the flag also reads the new value.
                Interlocked.Exchange(ref _formationDirty, 1);
            }
        }

        private void OnFormationRangeChanged(double newValue)
        {
            lock(_lock)
            {
                _formationRange = newValue;
                Interlocked.Exchange(ref _formationDirty, 1);
            }
        }

        private void OnVelocityChanged(double newValue)
        {
            lock(_lock)
            {
                _velocity = newValue;
                Interlocked.Exchange(ref _formationDirty, 1);
            }
        }
    }
}
