/*
 * Converts values between a source unit and a target unit through a velocity, read at each call,
 * so a time can be turned into a distance and back. The constructor takes the distance unit as
 * target and the time unit as source. Each unit setter checks the new pair with the shared
 * conversion test before storing it, and raises Changed only when a unit actually changes.
 */
using System;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using UltrasoundFoundation;
using static BaseUtil.Net.Extensions.Extensions;
using IUnitConverter = BaseUtil.Net.Unit.IUnitConverter<double>;

namespace Minoza.Model.Tool.Converter
{
    /// <seealso cref="VelocityToSlownessConverter"/>
    /// <seealso cref="ThicknessToTimeConverter"/>
    public sealed class TimeToDistanceConverter : IUnitConverter
    {
        private UnitType _targetUnit;
        private UnitType _sourceUnit;
        /// <summary>
        /// Its current value and unit are read on every conversion, so later changes to the
        /// velocity alter results without raising Changed.
        /// </summary>
        private readonly IBoundedValue<double> _velocity;

        /// <inheritdoc/>
        public event EventHandler Changed;

        /// <inheritdoc/>
        public UnitType TargetUnit
        {
            get { return _targetUnit; }
            set
            {
                // Setting the same unit again skips validation and raises no Changed event.
                if (_targetUnit == value) { return; }

                // Validation runs before assignment, so if it throws, the old unit stays in place.
                ValidateUnitConversion(_sourceUnit, value);

                _targetUnit = value;
                RaiseChanged();
            }
        }

        /// <inheritdoc/>
        public UnitType SourceUnit
        {
            get { return _sourceUnit; }
            set
            {
                if (_sourceUnit == value) { return; }

                ValidateUnitConversion(value, _targetUnit);

                _sourceUnit = value;
                RaiseChanged();
            }
        }

        /// <exception cref="NotSupportedException">unit conversion not supported.</exception>
        /// <exception cref="ArgumentNullException">velocity is null.</exception>
        public TimeToDistanceConverter(UnitType distanceUnit, UnitType timeUnit, IBoundedValue<double> velocity)
        {
            velocity.ThrowIfNull(nameof(velocity));
            ValidateUnitConversion(distanceUnit, timeUnit);

            _targetUnit = distanceUnit;
            _sourceUnit = timeUnit;
            _velocity = velocity;
        }

        /// <inheritdoc/>
        public IUnitConverter Clone()
        {
            // The clone gets the same velocity object, so it follows the same velocity changes as
            // this converter.
            return new TimeToDistanceConverter(TargetUnit, SourceUnit, _velocity);
        }

        /// <inheritdoc/>
        public double Convert(double value)
        {
            return value.Convert(_sourceUnit, _targetUnit, _velocity.Value, _velocity.Unit);
        }

        /// <inheritdoc/>
        public double ConvertBack(double value)
        {
            // Swapping the unit order maps a target-unit value back to the source unit.
            return value.Convert(_targetUnit, _sourceUnit, _velocity.Value, _velocity.Unit);
        }

        /// <inheritdoc/>
        public bool IsConvertible(UnitType distanceUnit, UnitType timeUnit)
        {
            return ConversionUtils.IsConversionPossible(distanceUnit, timeUnit);
        }

        private void RaiseChanged()
        {
            // Listeners receive null instead of event arguments.
            Changed?.Invoke(this, null);
        }

        private void ValidateUnitConversion(UnitType distanceUnit, UnitType timeUnit)
        {
            if (!IsConvertible(distanceUnit, timeUnit))
            {
                throw new NotSupportedException($"Cannot converter from/to {distanceUnit} to/from {timeUnit}.");
            }
        }
    }
}
