using System;
using BaseUtil.Net.Unit;

// ReSharper disable once CheckNamespace
namespace Minoza.Model.Tool.Converter
{
    /// <summary>
    /// Custom unit converter which use completely custom conversion functions.
    /// </summary>
    /// <typeparam name="T">value type of the measurement.</typeparam>
    /// <seealso cref="Minoza.Model.Tool.Converter.FormulaUnitConverter{T}"/>
    internal class TrulyCustomUnitConverter<T> : IUnitConverter<T>
    {
        private readonly Func<T, T> _convert;
        private readonly Func<T, T> _convertBack;

        /// <inheritdoc/>
        public event EventHandler Changed
        {
            // Handlers are discarded, so subscribers are never notified, even when TargetUnit or
            // SourceUnit is reassigned.
            add
            {
                // Do nothing, it's supposed to be read-only converter.
            }

            remove
            {
                // Do nothing, it's supposed to be read-only converter.
            }
        }

        /// <inheritdoc/>
        public UnitType TargetUnit { get; set; }

        /// <inheritdoc/>
        public UnitType SourceUnit { get; set; }

        /// <exception cref="ArgumentNullException">
        /// <paramref name="convertFunction"/> or <paramref name="convertBackFunction"/> is null.
        /// </exception>
        public TrulyCustomUnitConverter(UnitType targetUnit, UnitType sourceUnit, Func<T, T> convertFunction, Func<T, T> convertBackFunction)
        {
            // Rejecting null here guarantees that Convert and ConvertBack never invoke a null
            // delegate.
            if (convertFunction == null) { throw new ArgumentNullException(nameof(convertFunction)); }
            if (convertBackFunction == null) { throw new ArgumentNullException(nameof(convertBackFunction)); }

            TargetUnit = targetUnit;
            SourceUnit = sourceUnit;

            _convert = convertFunction;
            _convertBack = convertBackFunction;
        }

        /// <inheritdoc/>
        public T Convert(T value)
        {
            return _convert(value);
        }

        /// <inheritdoc/>
        public T ConvertBack(T value)
        {
            return _convertBack(value);
        }

        /// <inheritdoc/>
        public bool IsConvertible(UnitType unit1, UnitType unit2)
        {
            // This is true for the configured pair in either order, and false for any other
            // combination.
            return (unit1 == SourceUnit && unit2 == TargetUnit) || (unit1 == TargetUnit && unit2 == SourceUnit);
        }

        /// <inheritdoc/>
        public IUnitConverter<T> Clone()
        {
            // The clone reuses the same delegates, so any state they capture is shared with the
            // original.
            return new TrulyCustomUnitConverter<T>(TargetUnit, SourceUnit, _convert, _convertBack);
        }
    }
}
