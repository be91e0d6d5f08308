/*
 * Wraps a numeric property as a reading that refreshes itself whenever its accessor reports a
 * source change. Each refresh reads the accessor and writes value, background color and status
 * inside one scope of the shared notification lock. By default the refresh is queued on the
 * dispatcher of the thread that built the reading. If DispatchToMainThread is false, it runs on
 * the thread that raised the event. Dispose releases the accessor, numeric property, caption,
 * color, status and notification lock, so the reading owns all of them. A flag guarded by _lock
 * stops refreshes that are queued after disposal.
 */
namespace Minoza.Model.Reading
{
    using System;
    using System.Windows.Threading;

    using BaseUtil.Net.Extensions;
    using BaseUtil.Net.Lock;
    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Presentation;

    using Minoza.Model.Display.Colors;
    using Minoza.Model.Playback;
    using Minoza.Model.Reading.Accessor;
    using Minoza.Model.Tool;

    /// <summary>
    /// Decorated reading class
    /// </summary>
    internal class ActiveReading : NumericPropertyDecoratorBase<double>, IInternalReading
    {
        #region Fields
        /// <summary>
        /// Guards _disposed while a refresh is being queued, so Dispose cannot complete between the
        /// disposal check and BeginInvoke.
        /// </summary>
        private readonly object _lock = new object();

        private bool _disposed;

        private readonly NumericProperty<double> _decoratedNumericProperty;

        private readonly ValueProperty<string> _caption;

        private readonly ValueProperty<Color> _backgroundColor;

        private readonly ValueProperty<ReadingStatus> _status;

        private readonly NotificationLock _notificationLock;

        /// <summary>
        /// Captured at construction through Dispatcher.CurrentDispatcher, so the reading has to be
        /// built on the thread that should receive updates.
        /// </summary>
        private readonly Dispatcher _mainThreadDispatcher;
        #endregion

        #region Properties
        public ReadingType Type { get; }

        public IValueProperty<Color> BackgroundColor => _backgroundColor;

        public IValueProperty<string> Caption => _caption;

        public IValueProperty<ReadingStatus> Status => _status;

        public PlaybackType PlaybackType { get; }

        public ReadingAccessor Accessor { get; }

        public ReadingDescriptor ReadingDescriptor { get; }

        public bool IsReadingAvailable { get; }

        /// <summary>
        /// Reads the raw value and unit straight from the wrapped property's bounded value.
        /// </summary>
        public double SourceValue => ((IObservableValue<double>)_decoratedNumericProperty.BoundedValue).Value;

        public UnitType SourceUnit => ((IObservableValue<double>)_decoratedNumericProperty.BoundedValue).Unit;

        /// <summary>
        /// Read on every source-change event, so changing it affects the refreshes that follow.
        /// </summary>
        public bool DispatchToMainThread { get; set; } = true;
        #endregion

        public ActiveReading(ReadingAccessor accessor,
                             ReadingType type,
                             string caption,
                             ReadingDescriptor readingDescriptor,
                             bool isReadingAvailable,
                             NumericProperty<double> numericProperty,
                             NotificationLock readingLock,
                             PlaybackType playbacktype)
            : base(numericProperty)
        {
            if (accessor == null)
            {
                throw new ArgumentNullException(nameof(accessor));
            }

            if (caption == null)
            {
                throw new ArgumentNullException(nameof(caption));
            }

            if (readingLock == null)
            {
                throw new ArgumentNullException(nameof(readingLock));
            }

            readingDescriptor.ThrowIfNull(nameof(readingDescriptor));

            // CurrentDispatcher returns, or creates, the dispatcher of the constructing thread.
            _mainThreadDispatcher = Dispatcher.CurrentDispatcher;
            _notificationLock = readingLock;
            _decoratedNumericProperty = numericProperty;

            Accessor = accessor;

            Type = type;

            _caption = PropertiesUtils.CreateValueProperty(caption);
            ReadingDescriptor = readingDescriptor;
            IsReadingAvailable = isReadingAvailable;
            PlaybackType = playbacktype;

            using (BuilderUtils.CreateLocalValuePropertyBuilder<Color>(out var valuePropertyBuilderBackgroundColor, readingLock))
            {
                // Starts transparent, and only UpdateValue changes it afterwards, through
                // ObservableValue, because the property is read-only.
                _backgroundColor = valuePropertyBuilderBackgroundColor.SetValue(UltrasoundColors.Transparent).SetReadOnly(true).BuildResult();
            }

            using (BuilderUtils.CreateLocalValuePropertyBuilder<ReadingStatus>(out var valuePropertyBuilderStatus, readingLock))
            {
                // Status is seeded from the accessor at construction, but the numeric value and
                // the background color are not.
                var value = accessor.GetReadingValue().Status;
                _status = valuePropertyBuilderStatus.SetValue(value).SetReadOnly(true).BuildResult();
            }

            // Subscribed last, after all fields that UpdateValue touches have been assigned.
            Accessor.ReadingSourceChanged += OnReadingSourceChanged;
        }

        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first, and then the owned objects are released under
            // _lock, so no refresh can be queued at the same time.
            base.Dispose(disposing);
            if (disposing)
            {
                lock (_lock)
                {
                    _disposed = true;

                    // Unsubscribing comes before the accessor is disposed, so a dispose-time event
                    // cannot call back into a reading that is half disposed.
                    Accessor.ReadingSourceChanged -= OnReadingSourceChanged;

                    _caption?.Dispose();
                    Accessor.Dispose();
                    _backgroundColor?.Dispose();
                    _status?.Dispose();
                    _decoratedNumericProperty?.Dispose();

                    // The notification lock passed in is disposed here as well, so it must not be
                    // shared with objects that outlive this reading.
                    _notificationLock.Dispose();
                }
            }
        }

        private void OnReadingSourceChanged(object sender, EventArgs e)
        {
            if (DispatchToMainThread)
            {
                lock (_lock)
                {
                    if (_disposed)
                    {
                        return;
                    }

                    // The queued update can run after Dispose, which is why UpdateValue checks
                    // _disposed again.
                    _mainThreadDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => UpdateValue()));
                }
            }
            else
            {
                UpdateValue();
            }
        }

        /// <summary>
        /// The accessor is read outside the notification lock. Only the three writes are grouped
        /// inside a locked scope.
        /// </summary>
        private void UpdateValue()
        {
            if (_disposed)
            {
                return;
            }

            var valueToDisplay = Accessor.GetReadingValue();

            using (_notificationLock.GetLockedScope())
            {
                _decoratedNumericProperty.BoundedValue.Value = valueToDisplay.Value;
                _backgroundColor.ObservableValue.Value = valueToDisplay.BackgroundColor;
                _status.ObservableValue.Value = valueToDisplay.Status;
            }
        }
    }
}
