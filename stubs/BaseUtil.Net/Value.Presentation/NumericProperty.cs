// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// Presents a bounded value as a number in a chosen unit: the source value is converted through the unit
    /// converter (if any), then from its unit into the presented unit; the property offers per-unit increments and
    /// decimal digits (switching unit picks the default increment of that unit), steps the value within its limits
    /// and can hand the writes to a delegated setter.
    /// </summary>
    public class NumericProperty<T> : ValuePresenterProperty<T>, INumericProperty<T>, ISkinnyNumericProperty<T>
    {
        private readonly Dictionary<UnitType, UnitParameters> _unitParameters = new Dictionary<UnitType, UnitParameters>();
        private readonly LocalObservableList<T> _increments;
        private readonly ChoiceValue<T> _incrementValue;
        private readonly ChoiceProperty<T> _incrementsChoice;
        private IBoundedValue<T> _boundedValue;
        private IUnitConverter<T> _unitConverter;
        private IObservableValue<UnitType> _unitSource;
        private IObservableValue<bool> _delegatedReadOnly;
        private PredefinedStrategy<T> _predefinedStrategy;
        private Action<T> _delegatedSetter;
        private bool _notifyAfterDelegatedSet;
        private UnitType? _unit;
        private int? _decimalDigits;

        /// <summary>
        /// Creates the property on <paramref name="boundedValue"/>, presented in the unit of the value.
        /// </summary>
        public NumericProperty(IBoundedValue<T> boundedValue, INotificationLock notificationLock = null)
            : base(notificationLock)
        {
            _increments = new LocalObservableList<T>();
            _incrementValue = new ChoiceValue<T>(new LocalValueAccessor<T>(), _increments, null, UnitType.None, new DebugInformation(0, "Increment"), false, notificationLock);
            _incrementsChoice = new ChoiceProperty<T>(_incrementValue, notificationLock);
            _incrementsChoice.PropertyChanged += OnIncrementsChoicePropertyChanged;
            BoundedValue = boundedValue;
            UpdateIncrements();
        }

        /// <summary>
        /// The value presented; setting another one makes the property follow it.
        /// </summary>
        public IBoundedValue<T> BoundedValue
        {
            get
            {
                return _boundedValue;
            }
            set
            {
                if (ReferenceEquals(_boundedValue, value))
                {
                    return;
                }

                if (_boundedValue != null)
                {
                    _boundedValue.PropertyChanged -= OnSourcePropertyChanged;
                }

                _boundedValue = value;
                if (_boundedValue != null)
                {
                    _boundedValue.PropertyChanged += OnSourcePropertyChanged;
                }

                RaiseAll();
            }
        }

        /// <summary>
        /// The converter applied between the source value and the presented value (none when null); setting another
        /// one presents the value through it, in its target unit.
        /// </summary>
        public IUnitConverter<T> UnitConverter
        {
            get
            {
                return _unitConverter;
            }
            set
            {
                SetUnitConverter(value);
                if (value != null)
                {
                    _unit = value.TargetUnit;
                    UpdateIncrements();
                }

                RaiseAll();
            }
        }

        /// <summary>
        /// The unit the value is presented in; setting it converts the presented value and picks the increments and
        /// digits of that unit.
        /// </summary>
        public UnitType Unit
        {
            get
            {
                return _unit ?? ConvertedUnit;
            }
            set
            {
                if (_unit == value)
                {
                    return;
                }

                _unit = value;
                UpdateIncrements();
                RaiseAll();
            }
        }

        /// <inheritdoc />
        public T Minimum => LowerOf(FromSource(SourceMinimum), FromSource(SourceMaximum));

        /// <inheritdoc />
        public T Maximum => HigherOf(FromSource(SourceMinimum), FromSource(SourceMaximum));

        /// <summary>
        /// The decimal digits of the presented unit, else those set for the property, else 2 (0 for integers).
        /// </summary>
        public int DecimalDigits
        {
            get
            {
                if (_unitParameters.TryGetValue(Unit, out var parameters) && parameters.DecimalDigits >= 0)
                {
                    return parameters.DecimalDigits;
                }

                return _decimalDigits ?? (IsIntegral ? 0 : 2);
            }
        }

        /// <inheritdoc />
        public T Increment
        {
            get
            {
                return _incrementsChoice.Value;
            }
            set
            {
                _incrementsChoice.Value = value;
            }
        }

        /// <summary>
        /// The increments offered in the presented unit; setting them replaces them (the first is then chosen).
        /// </summary>
        public IReadOnlyList<T> Increments
        {
            get
            {
                return _increments;
            }
            set
            {
                var increments = (value ?? new T[0]).ToList();
                if (increments.Count == 0)
                {
                    throw new ArgumentException("A numeric property needs at least one increment.", nameof(value));
                }

                if (_unitParameters.TryGetValue(Unit, out var parameters))
                {
                    _unitParameters[Unit] = new UnitParameters(increments, increments[0], parameters.DecimalDigits);
                }
                else
                {
                    _predefinedStrategy = new PredefinedStrategy<T>(increments);
                }

                UpdateIncrements();
                _incrementValue.SetValue(increments[0]);
                RaisePropertyChanged(nameof(Increments));
            }
        }

        /// <inheritdoc />
        public IChoiceProperty<T> IncrementsChoice => _incrementsChoice;

        IReadOnlyChoiceProperty<T> IReadOnlyNumericProperty<T>.IncrementsChoice => _incrementsChoice;

        /// <inheritdoc />
        protected override bool IsSourceReadOnly
        {
            get
            {
                if (_delegatedReadOnly != null)
                {
                    return _delegatedReadOnly.Value;
                }

                return _boundedValue != null && _boundedValue.IsReadOnly;
            }
        }

        private UnitType ConvertedUnit => _unitConverter != null ? _unitConverter.TargetUnit : (_boundedValue?.Unit ?? UnitType.None);

        private T SourceMinimum => _boundedValue == null ? default(T) : _boundedValue.Minimum;

        private T SourceMaximum => _boundedValue == null ? default(T) : _boundedValue.Maximum;

        private static bool IsIntegral => NumericOperations<T>.IsNumeric && typeof(T) != typeof(double) && typeof(T) != typeof(float) && typeof(T) != typeof(decimal);

        /// <inheritdoc />
        public void IncrementValue(int delta = 1)
        {
            Step(delta);
        }

        /// <inheritdoc />
        public void DecrementValue(int delta = 1)
        {
            Step(-delta);
        }

        /// <summary>
        /// Replaces the increments, default increment and decimal digits offered in <paramref name="unit"/>.
        /// </summary>
        public void UpdateUnitParameters(UnitType unit, IEnumerable<T> increments, T defaultIncrement, int decimalDigits)
        {
            AddUnitParameters(unit, increments, defaultIncrement, decimalDigits);
            UpdateIncrements();
            RaisePropertyChanged(nameof(DecimalDigits));
        }

        /// <summary>
        /// Follows another bounded value through another converter (and other increments when given).
        /// </summary>
        public void Swap(IBoundedValue<T> boundedValue, IUnitConverter<T> unitConverter, PredefinedStrategy<T> predefinedStrategy = null)
        {
            SetUnitConverter(unitConverter);
            if (predefinedStrategy != null)
            {
                _predefinedStrategy = predefinedStrategy;
                UpdateIncrements();
            }

            BoundedValue = boundedValue;
            RaiseAll();
        }

        /// <summary>
        /// Adds the increments, default increment and decimal digits (none of its own when negative) offered in
        /// <paramref name="unit"/>.
        /// </summary>
        internal void AddUnitParameters(UnitType unit, IEnumerable<T> increments, T defaultIncrement, int decimalDigits)
        {
            var list = (increments ?? Enumerable.Empty<T>()).ToList();
            if (list.Count == 0)
            {
                list.Add(defaultIncrement);
            }

            if (!list.Contains(defaultIncrement))
            {
                defaultIncrement = list[0];
            }

            _unitParameters[unit] = new UnitParameters(list, defaultIncrement, decimalDigits);
            if (Unit == unit)
            {
                UpdateIncrements();
            }
        }

        /// <summary>
        /// Sets the increments offered in the units without increments of their own.
        /// </summary>
        internal void SetPredefinedStrategy(PredefinedStrategy<T> predefinedStrategy)
        {
            _predefinedStrategy = predefinedStrategy;
            UpdateIncrements();
        }

        /// <summary>
        /// Sets the decimal digits of the units without digits of their own.
        /// </summary>
        internal void SetDecimalDigits(int decimalDigits)
        {
            _decimalDigits = decimalDigits;
        }

        /// <summary>
        /// Sets the converter applied between the source value and the presented value.
        /// </summary>
        internal void SetUnitConverter(IUnitConverter<T> unitConverter)
        {
            if (ReferenceEquals(_unitConverter, unitConverter))
            {
                return;
            }

            if (_unitConverter != null)
            {
                _unitConverter.Changed -= OnUnitConverterChanged;
            }

            _unitConverter = unitConverter;
            if (_unitConverter != null)
            {
                _unitConverter.Changed += OnUnitConverterChanged;
            }
        }

        /// <summary>
        /// Makes the presented unit follow <paramref name="unitSource"/>.
        /// </summary>
        internal void SetUnitSource(IObservableValue<UnitType> unitSource)
        {
            if (_unitSource != null)
            {
                _unitSource.ValueChanged -= OnUnitSourceChanged;
            }

            _unitSource = unitSource;
            if (_unitSource != null)
            {
                _unitSource.ValueChanged += OnUnitSourceChanged;
                Unit = _unitSource.Value;
            }
        }

        /// <summary>
        /// Hands the writes (in the unit presented) to <paramref name="setter"/>; the property is read-only while
        /// <paramref name="readOnly"/> (when given) is true, and tells its value changed after each write when
        /// <paramref name="notifyAfterSet"/>.
        /// </summary>
        internal void SetDelegatedSetter(Action<T> setter, IObservableValue<bool> readOnly, bool notifyAfterSet)
        {
            if (_delegatedReadOnly != null)
            {
                _delegatedReadOnly.ValueChanged -= OnDelegatedReadOnlyChanged;
            }

            _delegatedSetter = setter;
            _delegatedReadOnly = readOnly;
            _notifyAfterDelegatedSet = notifyAfterSet;
            if (_delegatedReadOnly != null)
            {
                _delegatedReadOnly.ValueChanged += OnDelegatedReadOnlyChanged;
            }
        }

        /// <inheritdoc />
        protected override T ReadValue()
        {
            return _boundedValue == null ? default(T) : FromSource(_boundedValue.Value);
        }

        /// <inheritdoc />
        protected override void WriteValue(T value)
        {
            if (_boundedValue == null)
            {
                return;
            }

            if (_delegatedSetter != null)
            {
                // The setter gets the value as presented (its callers convert it themselves: Gate.SetCscanWindow,
                // AScanWindow.SetWindow, MechanicalSettings.InternalSetIndexOffset).
                _delegatedSetter(value);
                if (_notifyAfterDelegatedSet)
                {
                    NotifyValuePropertyChanged();
                }

                return;
            }

            var sourceValue = ToSource(value);
            if (_boundedValue is ObservableValue<T> observableValue)
            {
                observableValue.SetValue(sourceValue);
            }
            else
            {
                _boundedValue.Value = sourceValue;
            }
        }

        /// <inheritdoc />
        protected override void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Unit))
            {
                RaiseAll();
                return;
            }

            base.OnSourcePropertyChanged(sender, e);
        }

        /// <inheritdoc />
        protected override void RaiseAll()
        {
            base.RaiseAll();
            RaisePropertyChanged(nameof(Unit));
            RaisePropertyChanged(nameof(Minimum));
            RaisePropertyChanged(nameof(Maximum));
            RaisePropertyChanged(nameof(DecimalDigits));
            RaisePropertyChanged(nameof(Increments));
            RaisePropertyChanged(nameof(Increment));
            RaisePropertyChanged(nameof(IncrementsChoice));
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_boundedValue != null)
                {
                    _boundedValue.PropertyChanged -= OnSourcePropertyChanged;
                }

                SetUnitConverter(null);
                SetUnitSource(null);
                SetDelegatedSetter(null, null, false);
                _incrementsChoice.PropertyChanged -= OnIncrementsChoicePropertyChanged;
                _incrementsChoice.Dispose();
                _incrementValue.Dispose();
                _increments.Dispose();
            }

            base.Dispose(disposing);
        }

        private static T ChangeUnit(T value, UnitType sourceUnit, UnitType targetUnit)
        {
            if (sourceUnit == targetUnit || sourceUnit == UnitType.None || targetUnit == UnitType.None
                || !NumericOperations<T>.IsNumeric || !UnitUtils.IsConversionPossible(sourceUnit, targetUnit))
            {
                return value;
            }

            return NumericOperations<T>.FromDouble(UnitUtils.Convert(NumericOperations<T>.ToDouble(value), sourceUnit, targetUnit));
        }

        private static T LowerOf(T left, T right)
        {
            return NumericOperations<T>.Compare(left, right) <= 0 ? left : right;
        }

        private static T HigherOf(T left, T right)
        {
            return NumericOperations<T>.Compare(left, right) >= 0 ? left : right;
        }

        private T FromSource(T sourceValue)
        {
            var converted = _unitConverter != null ? _unitConverter.Convert(sourceValue) : sourceValue;
            return ChangeUnit(converted, ConvertedUnit, Unit);
        }

        private T ToSource(T presentedValue)
        {
            var converted = ChangeUnit(presentedValue, Unit, ConvertedUnit);
            return _unitConverter != null ? _unitConverter.ConvertBack(converted) : converted;
        }

        private void Step(int delta)
        {
            if (!NumericOperations<T>.IsNumeric || delta == 0)
            {
                return;
            }

            var next = NumericOperations<T>.ToDouble(Value) + (NumericOperations<T>.ToDouble(Increment) * delta);
            var minimum = NumericOperations<T>.ToDouble(Minimum);
            var maximum = NumericOperations<T>.ToDouble(Maximum);
            next = System.Math.Max(minimum, System.Math.Min(maximum, next));
            Value = NumericOperations<T>.FromDouble(next);
        }

        private void UpdateIncrements()
        {
            IReadOnlyList<T> increments;
            T defaultIncrement;
            if (_unitParameters.TryGetValue(Unit, out var parameters))
            {
                increments = parameters.Increments;
                defaultIncrement = parameters.DefaultIncrement;
            }
            else if (_predefinedStrategy != null)
            {
                increments = _predefinedStrategy.Increments;
                defaultIncrement = increments[0];
            }
            else
            {
                // By one, and by the resolution of the source when it has another (TfmFormation picks its pulse width's).
                defaultIncrement = NumericOperations<T>.FromDouble(1d);
                double resolution = _boundedValue == null ? 0d : NumericOperations<T>.ToDouble(_boundedValue.Resolution);
                increments = resolution > 0d && resolution != 1d ? new[] { defaultIncrement, _boundedValue.Resolution } : new[] { defaultIncrement };
            }

            var comparer = EqualityComparer<T>.Default;
            if (!increments.SequenceEqual(_increments, comparer))
            {
                _increments.Swap(increments);
            }

            _incrementValue.SetValue(increments.Contains(defaultIncrement, comparer) ? defaultIncrement : increments[0]);
        }

        private void OnIncrementsChoicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IChoiceProperty<T>.Value))
            {
                RaisePropertyChanged(nameof(Increment));
            }
        }

        private void OnUnitConverterChanged(object sender, EventArgs e)
        {
            if (_unitConverter != null && _unit != _unitConverter.TargetUnit)
            {
                _unit = _unitConverter.TargetUnit;
                UpdateIncrements();
            }

            RaiseAll();
        }

        private void OnUnitSourceChanged(object sender, EventArgs e)
        {
            if (_unitSource != null)
            {
                Unit = _unitSource.Value;
            }
        }

        private void OnDelegatedReadOnlyChanged(object sender, EventArgs e)
        {
            RaiseReadOnlyChanged();
        }

        private sealed class UnitParameters
        {
            public UnitParameters(IReadOnlyList<T> increments, T defaultIncrement, int decimalDigits)
            {
                Increments = increments;
                DefaultIncrement = defaultIncrement;
                DecimalDigits = decimalDigits;
            }

            public IReadOnlyList<T> Increments { get; }

            public T DefaultIncrement { get; }

            public int DecimalDigits { get; }
        }
    }
}
