// Stand-in for UltrasoundFoundation, the maker's ultrasound library, which can't be had: a small working replacement.
using System;
using System.Globalization;
using BaseUtil.Net.Unit;

namespace UltrasoundFoundation.Unit
{
    /// <summary>
    /// Converts ultrasound times and distances from a source description (unit, path and angle correction) into a
    /// target description, with a sound velocity and a refracted angle, through <see cref="ConversionUtils"/>.
    /// </summary>
    public class UltrasoundUnitConverter<T> : IUnitConverter<T>
    {
        private readonly PathCorrectionType _sourcePathCorrection;
        private readonly AngleCorrectionType _sourceAngleCorrection;
        private UnitType _sourceUnit;
        private UnitType _targetUnit;
        private PathCorrectionType _targetPathCorrection;
        private AngleCorrectionType _targetAngleCorrection;
        private double _velocity;
        private UnitType _velocityUnit;
        private double _angle;

        /// <summary>Creates the converter.</summary>
        /// <param name="sourceUnit">The unit of the values given to <see cref="Convert"/>.</param>
        /// <param name="sourcePathCorrection">Whether those values are one-way paths or round trips.</param>
        /// <param name="sourceAngleCorrection">Whether those values are along the beam or projected.</param>
        /// <param name="targetUnit">The unit of the values <see cref="Convert"/> returns.</param>
        /// <param name="targetPathCorrection">Whether those values are one-way paths or round trips.</param>
        /// <param name="targetAngleCorrection">Whether those values are along the beam or projected.</param>
        /// <param name="velocity">The sound velocity, in <paramref name="velocityUnit"/>.</param>
        /// <param name="velocityUnit">The unit of <paramref name="velocity"/>.</param>
        /// <param name="angle">The refracted angle, in <paramref name="angleUnit"/>.</param>
        /// <param name="angleUnit">The unit of <paramref name="angle"/>.</param>
        public UltrasoundUnitConverter(UnitType sourceUnit, PathCorrectionType sourcePathCorrection, AngleCorrectionType sourceAngleCorrection,
            UnitType targetUnit, PathCorrectionType targetPathCorrection, AngleCorrectionType targetAngleCorrection,
            double velocity, UnitType velocityUnit, double angle, UnitType angleUnit)
        {
            _sourceUnit = sourceUnit;
            _sourcePathCorrection = sourcePathCorrection;
            _sourceAngleCorrection = sourceAngleCorrection;
            _targetUnit = targetUnit;
            _targetPathCorrection = targetPathCorrection;
            _targetAngleCorrection = targetAngleCorrection;
            _velocity = velocity;
            _velocityUnit = velocityUnit;
            _angle = angle;
            AngleUnit = angleUnit;
        }

        /// <inheritdoc/>
        public event EventHandler Changed;

        /// <inheritdoc/>
        public UnitType SourceUnit
        {
            get { return _sourceUnit; }
            set { Set(ref _sourceUnit, value); }
        }

        /// <inheritdoc/>
        public UnitType TargetUnit
        {
            get { return _targetUnit; }
            set { Set(ref _targetUnit, value); }
        }

        /// <summary>Whether the values <see cref="Convert"/> returns are one-way paths or round trips.</summary>
        public PathCorrectionType TargetPathCorrection
        {
            get { return _targetPathCorrection; }
            set { Set(ref _targetPathCorrection, value); }
        }

        /// <summary>Whether the values <see cref="Convert"/> returns are along the beam or projected.</summary>
        public AngleCorrectionType TargetAngleCorrection
        {
            get { return _targetAngleCorrection; }
            set { Set(ref _targetAngleCorrection, value); }
        }

        /// <summary>The sound velocity, in <see cref="VelocityUnit"/>.</summary>
        public double Velocity
        {
            get { return _velocity; }
            set { Set(ref _velocity, value); }
        }

        /// <summary>The unit of <see cref="Velocity"/>.</summary>
        public UnitType VelocityUnit
        {
            get { return _velocityUnit; }
            set { Set(ref _velocityUnit, value); }
        }

        /// <summary>The refracted angle, in <see cref="AngleUnit"/>.</summary>
        public double Angle
        {
            get { return _angle; }
            set { Set(ref _angle, value); }
        }

        /// <summary>The unit of <see cref="Angle"/>.</summary>
        public UnitType AngleUnit { get; }

        /// <summary>Changes the target description at once (one <see cref="Changed"/>).</summary>
        public void ChangeTargetValues(UnitType targetUnit, PathCorrectionType targetPathCorrection, AngleCorrectionType targetAngleCorrection)
        {
            if (_targetUnit == targetUnit && _targetPathCorrection == targetPathCorrection && _targetAngleCorrection == targetAngleCorrection)
            {
                return;
            }

            _targetUnit = targetUnit;
            _targetPathCorrection = targetPathCorrection;
            _targetAngleCorrection = targetAngleCorrection;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Converts <paramref name="value"/> from the source description into the target one.</summary>
        public T Convert(T value)
        {
            double converted = ConversionUtils.Convert(ToDouble(value), _sourceUnit, _sourcePathCorrection, _sourceAngleCorrection,
                _targetUnit, _targetPathCorrection, _targetAngleCorrection, _velocity, _velocityUnit, _angle, AngleUnit);
            return FromDouble(converted);
        }

        /// <summary>Converts <paramref name="value"/> from the target description back into the source one.</summary>
        public T ConvertBack(T value)
        {
            double converted = ConversionUtils.Convert(ToDouble(value), _targetUnit, _targetPathCorrection, _targetAngleCorrection,
                _sourceUnit, _sourcePathCorrection, _sourceAngleCorrection, _velocity, _velocityUnit, _angle, AngleUnit);
            return FromDouble(converted);
        }

        /// <inheritdoc/>
        public bool IsConvertible(UnitType unit1, UnitType unit2)
        {
            return ConversionUtils.IsConversionPossible(unit1, unit2);
        }

        /// <inheritdoc/>
        public IUnitConverter<T> Clone()
        {
            return new UltrasoundUnitConverter<T>(_sourceUnit, _sourcePathCorrection, _sourceAngleCorrection, _targetUnit, _targetPathCorrection,
                _targetAngleCorrection, _velocity, _velocityUnit, _angle, AngleUnit);
        }

        private void Set<TField>(ref TField field, TField value)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private static double ToDouble(T value)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static T FromDouble(double value)
        {
            return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
