// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Globalization;

namespace BaseUtil.Net.Unit
{
    /// <summary>
    /// Converts values between two units of one quantity with <see cref="UnitUtils"/>.
    /// </summary>
    public class UnitConverter<T> : IUnitConverter<T>
    {
        private UnitType _targetUnit;
        private UnitType _sourceUnit;

        /// <summary>Creates a converter from <paramref name="sourceUnit"/> into <paramref name="targetUnit"/>.</summary>
        public UnitConverter(UnitType targetUnit, UnitType sourceUnit)
        {
            _targetUnit = targetUnit;
            _sourceUnit = sourceUnit;
        }

        /// <inheritdoc/>
        public event EventHandler Changed;

        /// <inheritdoc/>
        public UnitType TargetUnit
        {
            get { return _targetUnit; }
            set
            {
                if (_targetUnit == value)
                {
                    return;
                }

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
                if (_sourceUnit == value)
                {
                    return;
                }

                _sourceUnit = value;
                RaiseChanged();
            }
        }

        /// <summary>Converts <paramref name="value"/> from <see cref="SourceUnit"/> into <see cref="TargetUnit"/>.</summary>
        public virtual T Convert(T value)
        {
            return ConvertUnit(value, _sourceUnit, _targetUnit);
        }

        /// <summary>Converts <paramref name="value"/> from <see cref="TargetUnit"/> back into <see cref="SourceUnit"/>.</summary>
        public virtual T ConvertBack(T value)
        {
            return ConvertUnit(value, _targetUnit, _sourceUnit);
        }

        /// <inheritdoc/>
        public virtual bool IsConvertible(UnitType unit1, UnitType unit2)
        {
            return UnitUtils.IsConversionPossible(unit1, unit2);
        }

        /// <inheritdoc/>
        public virtual IUnitConverter<T> Clone()
        {
            return new UnitConverter<T>(_targetUnit, _sourceUnit);
        }

        /// <summary>Converts <paramref name="value"/> between two units, through <see cref="double"/>.</summary>
        protected static T ConvertUnit(T value, UnitType sourceUnit, UnitType targetUnit)
        {
            if (sourceUnit == targetUnit)
            {
                return value;
            }

            double converted = UnitUtils.Convert(System.Convert.ToDouble(value, CultureInfo.InvariantCulture), sourceUnit, targetUnit);
            return (T)System.Convert.ChangeType(converted, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>Raises <see cref="Changed"/>.</summary>
        protected void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
