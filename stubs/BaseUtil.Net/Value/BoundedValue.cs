// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// An observable value kept within a boundary and on a resolution: a value set outside is brought back in.
    /// </summary>
    public class BoundedValue<T> : ObservableValue<T>, IBoundedValue<T>
    {
        private Boundary<T> _boundary;
        private Resolution<T> _resolution;

        /// <summary>
        /// Creates the value.
        /// </summary>
        public BoundedValue(Boundary<T> boundary, Resolution<T> resolution, IValueAccessor<T> valueAccessor, IValueAccessor<bool> readOnlyAccessor,
            UnitType unit, DebugInformation debugInformation, INotificationLock notificationLock = null, bool forceNotifyChanges = false)
            : base(valueAccessor, readOnlyAccessor, unit, debugInformation, notificationLock, forceNotifyChanges)
        {
            SetBoundary(boundary ?? new UnlimitedBoundary<T>());
            SetResolution(resolution ?? new UnlimitedResolution<T>());
        }

        /// <summary>
        /// The smallest allowed value; setting it fixes the lower limit and brings the value back within.
        /// </summary>
        public T Minimum
        {
            get
            {
                return _boundary.Minimum;
            }
            set
            {
                SetLimits(value, _boundary.Maximum);
                ForceAdjust();
            }
        }

        /// <summary>
        /// The largest allowed value; setting it fixes the upper limit and brings the value back within.
        /// </summary>
        public T Maximum
        {
            get
            {
                return _boundary.Maximum;
            }
            set
            {
                SetLimits(_boundary.Minimum, value);
                ForceAdjust();
            }
        }

        /// <inheritdoc />
        public T Resolution => _resolution.Value;

        /// <summary>
        /// Sets new fixed limits and a new value.
        /// </summary>
        public void SetValues(T minimum, T maximum, T value)
        {
            SetLimits(minimum, maximum);
            SetValue(value);
        }

        /// <summary>
        /// Sets new fixed limits, a new fixed resolution and a new value.
        /// </summary>
        public void SetValues(T minimum, T maximum, T resolution, T value)
        {
            if (_resolution is FixedResolution<T> fixedResolution)
            {
                fixedResolution.Value = resolution;
            }
            else
            {
                SetResolution(new FixedResolution<T>(resolution));
                RaisePropertyChanged(nameof(Resolution));
            }

            SetValues(minimum, maximum, value);
        }

        /// <summary>
        /// Tells the listeners that the minimum changed (for limits read from elsewhere).
        /// </summary>
        public void NotifyMinimumPropertyChanged()
        {
            RaisePropertyChanged(nameof(Minimum));
        }

        /// <summary>
        /// Tells the listeners that the maximum changed (for limits read from elsewhere).
        /// </summary>
        public void NotifyMaximumPropertyChanged()
        {
            RaisePropertyChanged(nameof(Maximum));
        }

        /// <summary>
        /// Brings the current value back within the limits and on the resolution (after they changed).
        /// </summary>
        public void ForceAdjust()
        {
            var current = Value;
            var adjusted = Adjust(current);
            if (!EqualityComparer<T>.Default.Equals(current, adjusted))
            {
                SetValue(adjusted);
            }
        }

        /// <summary>
        /// The value put on the resolution, then within the limits.
        /// </summary>
        protected override T Adjust(T value)
        {
            return _boundary.Adjust(_resolution.Adjust(value));
        }

        /// <summary>
        /// Stops following the boundary and resolution.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _boundary.Changed -= OnBoundaryChanged;
                _resolution.Changed -= OnResolutionChanged;
            }

            base.Dispose(disposing);
        }

        private void SetLimits(T minimum, T maximum)
        {
            if (_boundary is FullBoundary<T> fullBoundary)
            {
                fullBoundary.SetBoundaries(minimum, maximum);
                return;
            }

            SetBoundary(new FullBoundary<T>(minimum, maximum));
            OnBoundaryChanged(this, EventArgs.Empty);
        }

        private void SetBoundary(Boundary<T> boundary)
        {
            if (_boundary != null)
            {
                _boundary.Changed -= OnBoundaryChanged;
            }

            _boundary = boundary;
            _boundary.Changed += OnBoundaryChanged;
        }

        private void SetResolution(Resolution<T> resolution)
        {
            if (_resolution != null)
            {
                _resolution.Changed -= OnResolutionChanged;
            }

            _resolution = resolution;
            _resolution.Changed += OnResolutionChanged;
        }

        private void OnBoundaryChanged(object sender, EventArgs e)
        {
            NotifyMinimumPropertyChanged();
            NotifyMaximumPropertyChanged();
        }

        private void OnResolutionChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(Resolution));
        }
    }
}
