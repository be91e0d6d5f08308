// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Unit
{
    /// <summary>
    /// A unit converter that also applies a function of the caller: <c>Convert</c> applies the function to the
    /// value in <see cref="UnitConverter{T}.SourceUnit"/>, then converts the result into the target unit;
    /// <c>ConvertBack</c> converts back into the source unit, then applies the inverse function.
    /// </summary>
    public class CustomUnitConverter<T> : UnitConverter<T>
    {
        private readonly Func<T, T> _convert;
        private readonly Func<T, T> _convertBack;

        /// <summary>Creates the converter from its units and its function and inverse function.</summary>
        /// <exception cref="ArgumentNullException">A function is null.</exception>
        public CustomUnitConverter(UnitType targetUnit, UnitType sourceUnit, Func<T, T> convertFunction, Func<T, T> convertBackFunction)
            : base(targetUnit, sourceUnit)
        {
            _convert = convertFunction ?? throw new ArgumentNullException(nameof(convertFunction));
            _convertBack = convertBackFunction ?? throw new ArgumentNullException(nameof(convertBackFunction));
        }

        /// <inheritdoc/>
        public override T Convert(T value)
        {
            return ConvertUnit(_convert(value), SourceUnit, TargetUnit);
        }

        /// <inheritdoc/>
        public override T ConvertBack(T value)
        {
            return _convertBack(ConvertUnit(value, TargetUnit, SourceUnit));
        }

        /// <summary>Raises <c>Changed</c>, for when what the functions compute changed.</summary>
        public void ForceRaiseChanged()
        {
            RaiseChanged();
        }

        /// <inheritdoc/>
        public override IUnitConverter<T> Clone()
        {
            return new CustomUnitConverter<T>(TargetUnit, SourceUnit, _convert, _convertBack);
        }
    }
}
