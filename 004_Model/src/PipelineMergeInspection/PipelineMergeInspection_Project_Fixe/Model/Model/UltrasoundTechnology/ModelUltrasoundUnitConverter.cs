/*
 * Keeps the target side of an UltrasoundUnitConverter<double> in step with an observable
 * ultrasound correction type, the global unit system and a velocity. The constructor derives the
 * target unit, path correction and angle correction from the current correction type, then builds
 * the converter with fixed source settings and the current velocity and angle. After that it
 * subscribes to changes. A change of correction type or unit system recomputes all three targets
 * through ChangeTargetValues, and a velocity change pushes only the new value. The angle is read
 * once, at construction. Dispose must be called to detach from the global Units instance.
 */
using System;

using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value;
using BaseUtil.Net.Unit;

using Minoza.Model.Display;
using Minoza.Model.Tool;

using UltrasoundFoundation;
using UltrasoundFoundation.Unit;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Auto populates <see cref="UltrasoundUnitConverter{T}"/>.
    /// </summary>
    public sealed class ModelUltrasoundUnitConverter : IDisposable
    {
        /// <nodoc />
        public UltrasoundUnitConverter<double> UltrasoundUnitConverter { get; }

        /// <nodoc />
        private readonly IObservableValue<UltrasoundCorrectionType> _ultrasoundCorrectionTypeValue;

        /// <nodoc />
        private readonly IObservableValue<double> _velocity;

        /// <inheritdoc />
        public ModelUltrasoundUnitConverter(IObservableValue<UltrasoundCorrectionType> ultrasoundCorrectionTypeValue, IObservableValue<double> velocity, UnitType sourceUnit, PathCorrectionType sourcePathCorrection, AngleCorrectionType sourceAngleCorrection, IObservableValue<double> angle)
        {
            ultrasoundCorrectionTypeValue.ThrowIfNull(nameof(ultrasoundCorrectionTypeValue));
            velocity.ThrowIfNull(nameof(velocity));
            angle.ThrowIfNull(nameof(angle));

            _ultrasoundCorrectionTypeValue = ultrasoundCorrectionTypeValue;

            _velocity = velocity;

            var pathCorrection = GetPathCorrection();
            var angleCorrection = GetAngleCorrection();
            var unitType = GetUnitType();
            // The source unit and source corrections stay fixed for the converter's lifetime. The
            // velocity unit and angle unit are taken from the observables as they are at this
            // moment.
            UltrasoundUnitConverter = new UltrasoundUnitConverter<double>(sourceUnit, sourcePathCorrection, sourceAngleCorrection, unitType, pathCorrection, angleCorrection, velocity.Value, velocity.Unit, angle.Value, angle.Unit);

            RegisterToEvents();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Detaches from the global unit system as well. Without it, that singleton keeps
            // referencing this object and keeps calling its handler.
            UnregisterFromEvents();
        }

        /// <nodoc />
        private void RegisterToEvents()
        {
            _ultrasoundCorrectionTypeValue.ValueChanged += OnUltrasoundCorrectionTypeChanged;
            Units.Instance.CurrentUnitSystem.ChoiceValue.ValueChanged += OnUnitSystemChanged;
            _velocity.ValueChanged += OnTotalVelocityChanged;
        }

        /// <nodoc />
        private void UnregisterFromEvents()
        {
            _ultrasoundCorrectionTypeValue.ValueChanged -= OnUltrasoundCorrectionTypeChanged;
            Units.Instance.CurrentUnitSystem.ChoiceValue.ValueChanged -= OnUnitSystemChanged;
            _velocity.ValueChanged -= OnTotalVelocityChanged;
        }

        /// <nodoc />
        private PathCorrectionType GetPathCorrection()
        {
            // Only EquivalentSteel turns path correction on; every other correction type yields
            // No.
            switch (_ultrasoundCorrectionTypeValue.Value)
            {
                // Always metal mat.
                case UltrasoundCorrectionType.EquivalentSteel:
                    return PathCorrectionType.Yes;
                default:
                    return PathCorrectionType.No;
            }
        }

        /// <nodoc />
        private AngleCorrectionType GetAngleCorrection()
        {
            // Only RefractedAngle turns angle correction on.
            switch (_ultrasoundCorrectionTypeValue.Value)
            {
                // Always correct angle back to refracted angle.
                case UltrasoundCorrectionType.RefractedAngle:
                    return AngleCorrectionType.Yes;
                default:
                    return AngleCorrectionType.No;
            }
        }

        /// <nodoc />
        private UnitType GetUnitType()
        {
            // EquivalentSteel always targets MillimeterWater, whatever the unit system. Any other
            // type uses the global distance unit. For example, RefractedAngle gives the system
            // distance unit, path No and angle Yes.
            switch (_ultrasoundCorrectionTypeValue.Value)
            {
                // Always let ultrasound convert to distance.
                // Time of flight will transform back in time at the requested output.
                case UltrasoundCorrectionType.EquivalentSteel:
                    return UnitType.MillimeterWater;
                default:
                    var unitType = Units.Instance.DistanceUnitType.Value;
                    return unitType;
            }
        }

        /// <nodoc />
        private void UpdateUltrasoundUnitConversion()
        {
            // All three targets are recomputed together, because both the correction type and the
            // unit system handlers route through here.
            var pathCorrection = GetPathCorrection();
            var angleCorrection = GetAngleCorrection();
            var unitType = GetUnitType();

            UltrasoundUnitConverter.ChangeTargetValues(unitType, pathCorrection, angleCorrection);
        }

        /// <nodoc />
        private void OnTotalVelocityChanged(object sender, EventArgs eventArgs)
        {
            // Only the velocity's value is pushed. The velocity unit given at construction is not
            // updated.
            UltrasoundUnitConverter.Velocity = _velocity.Value;
        }

        /// <nodoc />
        private void OnUltrasoundCorrectionTypeChanged(object sender, EventArgs e)
        {
            UpdateUltrasoundUnitConversion();
        }

        /// <nodoc />
        private void OnUnitSystemChanged(object sender, EventArgs e)
        {
            // A unit system change affects the target only when the correction type is not
            // EquivalentSteel, since only then is the global distance unit read.
            UpdateUltrasoundUnitConversion();
        }
    }
}
