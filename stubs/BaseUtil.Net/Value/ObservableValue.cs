// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// A value read and written through an accessor, which raises its notifications through a notification lock.
    /// </summary>
    public class ObservableValue<T> : IObservableValue<T>, IDisposable
    {
        private static readonly PropertyChangedEventArgs ValueArgs = new PropertyChangedEventArgs(nameof(Value));
        private static readonly PropertyChangedEventArgs ReadOnlyArgs = new PropertyChangedEventArgs(nameof(IsReadOnly));
        private static readonly PropertyChangedEventArgs UnitArgs = new PropertyChangedEventArgs(nameof(Unit));

        private readonly PropertyChangedLockable _propertyChanged;
        private readonly LockableEventHandler _valueChanged;
        private readonly LockableEventHandler _readOnlyChanged;
        private readonly LockableEventHandler _unitChanged;
        private readonly bool _forceNotifyChanges;
        private readonly IValueAccessor<T> _valueAccessor;
        private readonly IValueAccessor<bool> _readOnlyAccessor;
        private UnitType _unit;
        private bool _disposed;

        /// <summary>
        /// Creates a value that keeps <paramref name="value"/> itself, with no unit and no notification lock.
        /// </summary>
        public ObservableValue(T value)
            : this(new LocalValueAccessor<T>(value))
        {
        }

        /// <summary>
        /// Creates the value.
        /// </summary>
        /// <param name="valueAccessor">Where the value is kept.</param>
        /// <param name="readOnlyAccessor">Where the read-only state is kept (never read-only when null).</param>
        /// <param name="unit">The unit of the value.</param>
        /// <param name="debugInformation">What the value is, for diagnostics.</param>
        /// <param name="notificationLock">The lock the notifications go through (raised at once when null).</param>
        /// <param name="forceNotifyChanges">Whether setting the value notifies even when it did not change.</param>
        public ObservableValue(IValueAccessor<T> valueAccessor, IValueAccessor<bool> readOnlyAccessor = null, UnitType unit = UnitType.None,
            DebugInformation debugInformation = null, INotificationLock notificationLock = null, bool forceNotifyChanges = false)
        {
            _valueAccessor = valueAccessor ?? throw new ArgumentNullException(nameof(valueAccessor));
            _readOnlyAccessor = readOnlyAccessor ?? new LocalValueAccessor<bool>(false);
            _unit = unit;
            _forceNotifyChanges = forceNotifyChanges;
            DebugInformation = debugInformation ?? new DebugInformation();
            _propertyChanged = new PropertyChangedLockable(this, notificationLock);
            _valueChanged = new LockableEventHandler(this, notificationLock);
            _readOnlyChanged = new LockableEventHandler(this, notificationLock);
            _unitChanged = new LockableEventHandler(this, notificationLock);
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged.PropertyChanged += value; }
            remove { _propertyChanged.PropertyChanged -= value; }
        }

        /// <inheritdoc />
        public event EventHandler ValueChanged
        {
            add { _valueChanged.LockableEvent += value; }
            remove { _valueChanged.LockableEvent -= value; }
        }

        /// <inheritdoc />
        public event EventHandler ReadOnlyChanged
        {
            add { _readOnlyChanged.LockableEvent += value; }
            remove { _readOnlyChanged.LockableEvent -= value; }
        }

        /// <inheritdoc />
        public event EventHandler UnitChanged
        {
            add { _unitChanged.LockableEvent += value; }
            remove { _unitChanged.LockableEvent -= value; }
        }

        /// <inheritdoc />
        public event ValueAdjustedEventHandler<T> ValueAdjusted;

        /// <summary>
        /// What the value is, for diagnostics.
        /// </summary>
        public DebugInformation DebugInformation { get; set; }

        /// <summary>
        /// Where the sets through <see cref="Value"/> are logged (nowhere when null).
        /// </summary>
        internal Action<string> Logger { get; set; }

        /// <summary>
        /// Whether <see cref="Dispose()"/> releases the value accessor too (it was made for this value).
        /// </summary>
        internal bool ReleaseValueAccessor { get; set; } = true;

        /// <summary>
        /// The value; a set while read-only is ignored, as the callers expect (they check IsReadOnly where the set must
        /// happen; use <see cref="SetValue"/> to set it anyway).
        /// </summary>
        public virtual T Value
        {
            get
            {
                return _valueAccessor.Value;
            }
            set
            {
                if (IsReadOnly)
                {
                    Logger?.Invoke($"{DebugInformation?.NameSpace} {DebugInformation?.DebugName}: read-only, '{value}' ignored.");
                    return;
                }

                Logger?.Invoke($"{DebugInformation?.NameSpace} {DebugInformation?.DebugName}: value set to '{value}'.");
                ApplyValue(value);
            }
        }

        /// <summary>
        /// Whether the value may be set through <see cref="Value"/>.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _readOnlyAccessor.Value;
            }
            set
            {
                if (_readOnlyAccessor.Value == value)
                {
                    return;
                }

                _readOnlyAccessor.Value = value;
                NotifyReadOnlyPropertyChanged();
            }
        }

        /// <inheritdoc />
        public UnitType Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                if (_unit == value)
                {
                    return;
                }

                _unit = value;
                _propertyChanged.RaisePropertyChanged(UnitArgs);
                _unitChanged.RaiseEvent();
            }
        }

        /// <summary>
        /// Sets the value even when read-only; it is still adjusted to fit.
        /// </summary>
        public void SetValue(T value)
        {
            ApplyValue(value);
        }

        /// <summary>
        /// Tells the listeners that the value changed (for values read from elsewhere).
        /// </summary>
        public void NotifyValuePropertyChanged()
        {
            if (_disposed)
            {
                return;
            }

            _propertyChanged.RaisePropertyChanged(ValueArgs);
            _valueChanged.RaiseEvent();
        }

        /// <summary>
        /// Tells the listeners that the read-only state changed (for states read from elsewhere).
        /// </summary>
        public void NotifyReadOnlyPropertyChanged()
        {
            if (_disposed)
            {
                return;
            }

            _propertyChanged.RaisePropertyChanged(ReadOnlyArgs);
            _readOnlyChanged.RaiseEvent();
        }

        /// <summary>
        /// Stops the notifications and releases the accessors.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the notifications and releases the accessors.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed || !disposing)
            {
                return;
            }

            _disposed = true;
            _valueChanged.Dispose();
            _readOnlyChanged.Dispose();
            _unitChanged.Dispose();
            ValueAdjusted = null;
            if (ReleaseValueAccessor)
            {
                _valueAccessor.Dispose();
            }

            _readOnlyAccessor.Dispose();
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for <paramref name="propertyName"/>.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (!_disposed)
            {
                _propertyChanged.RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The value brought to what may be kept; the base keeps any value.
        /// </summary>
        protected virtual T Adjust(T value)
        {
            return value;
        }

        private void ApplyValue(T value)
        {
            var comparer = EqualityComparer<T>.Default;
            var previous = _valueAccessor.Value;
            var adjusted = Adjust(value);
            if (!comparer.Equals(adjusted, value))
            {
                ValueAdjusted?.Invoke(this, new ValueAdjustedEventArgs<T>(value, adjusted));
            }

            // A value that stays the same is not written again (UltrasoundUnitTypeSettings' correction and unit type setters
            // set each other).
            if (!_forceNotifyChanges && comparer.Equals(previous, adjusted))
            {
                return;
            }

            _valueAccessor.Value = adjusted;
            if (_forceNotifyChanges || !comparer.Equals(previous, _valueAccessor.Value))
            {
                NotifyValuePropertyChanged();
            }
        }
    }
}
