// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    /// <summary>
    /// What the numeric property builders share: the presented unit (fixed or followed), the per-unit increments and
    /// digits, the increments of the other units and the default digits.
    /// </summary>
    public abstract class NumericPropertyBuilderBase<T, TBuilder> : PropertyBuilderBase<T, TBuilder>
        where TBuilder : NumericPropertyBuilderBase<T, TBuilder>
    {
        private readonly List<Tuple<UnitType, IEnumerable<T>, T, int>> _unitParameters = new List<Tuple<UnitType, IEnumerable<T>, T, int>>();
        private PredefinedStrategy<T> _predefinedStrategy;
        private int? _decimalDigits;

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the properties built.
        /// </summary>
        protected NumericPropertyBuilderBase(Action<string> logger, string callerName)
            : base(logger, callerName)
        {
        }

        /// <summary>
        /// The presented unit set, if any.
        /// </summary>
        protected UnitType? PresentedUnit { get; set; }

        /// <summary>
        /// The value the presented unit follows, if any.
        /// </summary>
        protected IObservableValue<UnitType> PresentedUnitSource { get; set; }

        /// <summary>
        /// Presents the value in <paramref name="unit"/>.
        /// </summary>
        public TBuilder SetUnit(UnitType unit)
        {
            PresentedUnit = unit;
            PresentedUnitSource = null;
            return (TBuilder)this;
        }

        /// <summary>
        /// Presents the value in the unit held by <paramref name="unitSource"/>, following its changes.
        /// </summary>
        public TBuilder SetUnit(IObservableValue<UnitType> unitSource)
        {
            PresentedUnitSource = unitSource;
            PresentedUnit = null;
            return (TBuilder)this;
        }

        /// <summary>
        /// Offers <paramref name="increments"/> (default <paramref name="ValueInMillimeter"/>, else the first one) and
        /// shows <paramref name="DecimalDigits"/> digits (when not negative) when the value is presented in
        /// <paramref name="unit"/>.
        /// </summary>
        public TBuilder AddUnitParameters(UnitType unit, IEnumerable<T> increments, T ValueInMillimeter = default(T), int DecimalDigits = -1)
        {
            _unitParameters.Add(Tuple.Create(unit, (IEnumerable<T>)(increments ?? Enumerable.Empty<T>()).ToList(), ValueInMillimeter, DecimalDigits));
            return (TBuilder)this;
        }

        /// <summary>
        /// Offers the increments of <paramref name="predefinedStrategy"/> in the units without increments of their own.
        /// </summary>
        public TBuilder SetIncrementPreDefined(PredefinedStrategy<T> predefinedStrategy)
        {
            _predefinedStrategy = predefinedStrategy;
            return (TBuilder)this;
        }

        /// <summary>
        /// Offers <paramref name="increments"/> in the units without increments of their own.
        /// </summary>
        public TBuilder SetIncrementPreDefined(IEnumerable<T> increments)
        {
            _predefinedStrategy = new PredefinedStrategy<T>(increments, NotificationLock);
            return (TBuilder)this;
        }

        /// <summary>
        /// Shows <paramref name="decimalDigits"/> digits in the units without digits of their own.
        /// </summary>
        public TBuilder SetDecimalDigits(int decimalDigits)
        {
            _decimalDigits = decimalDigits;
            return (TBuilder)this;
        }

        /// <inheritdoc />
        /// <remarks>
        /// The units the builder presents in and their parameters stay: the model sets them once and builds several
        /// properties after a reset each (the TFM columns); the properties that need others set their own.
        /// </remarks>
        protected override void ResetSettings()
        {
            _predefinedStrategy = null;
            _decimalDigits = null;
        }

        /// <summary>
        /// Applies the numeric settings to <paramref name="property"/>, then the shared ones.
        /// </summary>
        protected NumericProperty<T> FinishNumeric(NumericProperty<T> property, string debugName)
        {
            foreach (var parameters in _unitParameters)
            {
                property.AddUnitParameters(parameters.Item1, parameters.Item2, parameters.Item3, parameters.Item4);
            }

            if (_predefinedStrategy != null)
            {
                property.SetPredefinedStrategy(_predefinedStrategy);
            }

            if (_decimalDigits.HasValue)
            {
                property.SetDecimalDigits(_decimalDigits.Value);
            }

            if (PresentedUnitSource != null)
            {
                property.SetUnitSource(PresentedUnitSource);
            }
            else if (PresentedUnit.HasValue)
            {
                property.Unit = PresentedUnit.Value;
            }

            return Finish(property, debugName);
        }
    }
}
