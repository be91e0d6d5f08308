// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Builder
{
    /// <summary>
    /// What the value builders share: where the value is kept, its read-only state, its unit and the notification
    /// lock of the values built. <see cref="Reset"/> forgets all but the lock.
    /// </summary>
    public abstract class ValueBuilderBase<T, TBuilder>
        where TBuilder : ValueBuilderBase<T, TBuilder>
    {
        private readonly Action<string> _logger;
        private readonly string _callerName;
        private IValueAccessor<T> _valueAccessor;
        private bool _releaseValueAccessor = true;
        private T _value;
        private bool _isReadOnly;
        private Func<bool> _isReadOnlyGetter;

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the values built.
        /// </summary>
        protected ValueBuilderBase(Action<string> logger, string callerName)
        {
            _logger = logger;
            _callerName = callerName;
        }

        /// <summary>
        /// The lock the notifications of the values built go through (raised at once when null).
        /// </summary>
        public INotificationLock NotificationLock { get; set; }

        /// <summary>
        /// The unit given to the values built.
        /// </summary>
        protected UnitType Unit { get; private set; }

        /// <summary>
        /// Whether the values built notify a set even when it did not change the value.
        /// </summary>
        protected bool ForceNotifyChanges { get; private set; }

        /// <summary>
        /// Forgets the settings (not the notification lock) to build another value.
        /// </summary>
        public TBuilder Reset()
        {
            _valueAccessor = null;
            _releaseValueAccessor = true;
            _value = default(T);
            _isReadOnly = false;
            _isReadOnlyGetter = null;
            Unit = UnitType.None;
            ForceNotifyChanges = false;
            ResetSettings();
            return (TBuilder)this;
        }

        /// <summary>
        /// The value built keeps <paramref name="value"/> itself.
        /// </summary>
        public TBuilder SetValue(T value)
        {
            _valueAccessor = null;
            _value = value;
            return (TBuilder)this;
        }

        /// <summary>
        /// The value built reads and writes through <paramref name="getterMethod"/> and <paramref name="setterMethod"/>.
        /// </summary>
        public TBuilder SetValue(Func<T> getterMethod, Action<T> setterMethod)
        {
            _valueAccessor = new DelegatedValueAccessor<T>(getterMethod, setterMethod);
            return (TBuilder)this;
        }

        /// <summary>
        /// The value built is read through <paramref name="getterMethod"/> and cannot be written; with
        /// <paramref name="forceNotifyChanges"/> each set notifies.
        /// </summary>
        public TBuilder SetValue(Func<T> getterMethod, bool forceNotifyChanges = false)
        {
            _valueAccessor = new DelegatedValueAccessor<T>(getterMethod);
            ForceNotifyChanges = forceNotifyChanges;
            return (TBuilder)this;
        }

        /// <summary>
        /// The value built reads and writes through <paramref name="valueAccessor"/>, and releases it when disposed if
        /// <paramref name="releaseWithValue"/>.
        /// </summary>
        public TBuilder SetValue(IValueAccessor<T> valueAccessor, bool releaseWithValue = true)
        {
            if (valueAccessor == null)
            {
                throw new ArgumentNullException(nameof(valueAccessor));
            }

            _valueAccessor = valueAccessor;
            _releaseValueAccessor = releaseWithValue;
            return (TBuilder)this;
        }

        /// <summary>
        /// Makes the value built read-only (or not).
        /// </summary>
        public TBuilder SetReadOnly(bool isReadOnly = true)
        {
            _isReadOnly = isReadOnly;
            _isReadOnlyGetter = null;
            return (TBuilder)this;
        }

        /// <summary>
        /// The value built is read-only whenever <paramref name="isReadOnlyGetter"/> says so; its read-only state is
        /// then read, not set.
        /// </summary>
        public TBuilder SetReadOnly(Func<bool> isReadOnlyGetter)
        {
            _isReadOnlyGetter = isReadOnlyGetter ?? throw new ArgumentNullException(nameof(isReadOnlyGetter));
            return (TBuilder)this;
        }

        /// <summary>
        /// Gives the unit of the value built.
        /// </summary>
        public TBuilder SetUnitType(UnitType unit)
        {
            Unit = unit;
            return (TBuilder)this;
        }

        /// <summary>
        /// Forgets the settings of the derived builder.
        /// </summary>
        protected virtual void ResetSettings()
        {
        }

        /// <summary>
        /// The accessor of the next value built.
        /// </summary>
        protected IValueAccessor<T> CreateValueAccessor()
        {
            return _valueAccessor ?? new LocalValueAccessor<T>(_value);
        }

        /// <summary>
        /// The read-only accessor of the next value built.
        /// </summary>
        protected IValueAccessor<bool> CreateReadOnlyAccessor()
        {
            return _isReadOnlyGetter != null
                ? (IValueAccessor<bool>)new DelegatedValueAccessor<bool>(_isReadOnlyGetter)
                : new LocalValueAccessor<bool>(_isReadOnly);
        }

        /// <summary>
        /// The diagnostics of the next value built.
        /// </summary>
        protected DebugInformation CreateDebugInformation(string debugName)
        {
            return new DebugInformation { DebugName = debugName, MethodName = _callerName };
        }

        /// <summary>
        /// Hands the logger to <paramref name="value"/> and returns it.
        /// </summary>
        protected TValue Finish<TValue>(TValue value)
            where TValue : ObservableValue<T>
        {
            value.Logger = _logger;
            value.ReleaseValueAccessor = _valueAccessor == null || _releaseValueAccessor;
            _valueAccessor = null;
            _releaseValueAccessor = true;
            return value;
        }
    }
}
