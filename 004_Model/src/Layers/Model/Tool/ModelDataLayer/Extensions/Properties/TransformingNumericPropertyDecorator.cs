/*
 * Wraps a numeric property so that its value and bounds are read through a get transform and its
 * value is written through a set transform. Every other member passes straight through to the
 * wrapped property. Change notifications from the wrapped property are re-raised through a
 * PropertyChangedLockable, which is built with this instance and an optional notification lock.
 * The subscription made in the constructor holds until Dispose removes it.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Tool
{
    internal class TransformingNumericPropertyDecorator<T> : INumericProperty<T>
    {
        private readonly INumericProperty<T> _internalNumericProperty;
        private readonly Func<T, T> _getTransform;
        private readonly Func<T, T> _setTransform;

        /// <summary>
        /// Holds the subscribers of this decorator and raises every notification it sends.
        /// </summary>
        private readonly PropertyChangedLockable _lockable;

        public TransformingNumericPropertyDecorator(INumericProperty<T> internalNumericProperty, Func<T, T> getTransform)
            : this(internalNumericProperty, getTransform, null, null)
        {
        }

        public TransformingNumericPropertyDecorator(INumericProperty<T> internalNumericProperty, Func<T, T> getTransform, INotificationLock notificationLock)
            : this(internalNumericProperty, getTransform, null, notificationLock)
        {
        }

        public TransformingNumericPropertyDecorator(INumericProperty<T> internalNumericProperty, Func<T, T> getTransform, Func<T, T> setTransform)
            : this(internalNumericProperty, getTransform, setTransform, null)
        {
        }

        /// <summary>
        /// The shorter constructors all land here, passing null for the set transform, the lock or
        /// both.
        /// </summary>
        public TransformingNumericPropertyDecorator(INumericProperty<T> internalNumericProperty, Func<T, T> getTransform, Func<T, T> setTransform, INotificationLock notificationLock)
        {
            _lockable = new PropertyChangedLockable(this, notificationLock);
            _internalNumericProperty = internalNumericProperty;
            _getTransform = getTransform;
            // Without a set transform, writes reuse the get transform. This fits self-inverse
            // transforms such as negation: a stored 5 reads as -5, and writing -5 stores 5.
            _setTransform = setTransform ?? getTransform;

            // From here on, the wrapped property keeps a reference to this decorator until Dispose
            // removes the handler.
            _internalNumericProperty.PropertyChanged += OnSourceValuePropertyChanged;
        }

        #region INumericProperty support
        /// <summary>
        /// Handlers are stored on the lockable instead of in a backing field, so every notification
        /// goes out through it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _lockable.PropertyChanged += value; }
            remove { _lockable.PropertyChanged -= value; }
        }

        public Color Color => _internalNumericProperty.Color;

        public bool IsAvailable => _internalNumericProperty.IsAvailable;

        public bool IsReadOnly => _internalNumericProperty.IsReadOnly;

        public T Value
        {
            // Reads apply the get transform. For example, with x => x * 2 a stored 3 reads as 6.
            get => _getTransform(_internalNumericProperty.Value);

            set
            {
                // Writes apply the set transform before storing. With get x => -x and no set
                // transform, writing 4 stores -4.
                _internalNumericProperty.Value = _setTransform(value);
            }
        }

        /// <summary>
        /// Bounds go through the get transform as well. With x =&gt; x * 2, stored bounds of 0 and
        /// 10 are reported as 0 and 20.
        /// </summary>
        public T Minimum => _getTransform(_internalNumericProperty.Minimum);

        public T Maximum => _getTransform(_internalNumericProperty.Maximum);

        public int DecimalDigits => _internalNumericProperty.DecimalDigits;

        public UnitType Unit
        {
            get => _internalNumericProperty.Unit;
            set { _internalNumericProperty.Unit = value; }
        }

        /// <summary>
        /// Increment, Increments and IncrementsChoice are not transformed; they are the wrapped
        /// property's own values.
        /// </summary>
        public T Increment
        {
            get => _internalNumericProperty.Increment;

            set
            {
                _internalNumericProperty.Increment = value;
            }
        }

        public IReadOnlyList<T> Increments => _internalNumericProperty.Increments;

        public IChoiceProperty<T> IncrementsChoice => _internalNumericProperty.IncrementsChoice;

        IReadOnlyChoiceProperty<T> IReadOnlyNumericProperty<T>.IncrementsChoice => IncrementsChoice;

        /// <summary>
        /// Only the subscription is removed here; the wrapped property itself is not disposed.
        /// </summary>
        public void Dispose()
        {
            _internalNumericProperty.PropertyChanged -= OnSourceValuePropertyChanged;
        }

        #endregion

        /// <summary>
        /// Delta passes through unchanged, so the step is taken by the wrapped property in its
        /// untransformed units.
        /// </summary>
        public void IncrementValue(int delta = 1)
        {
            _internalNumericProperty.IncrementValue(delta);
        }

        public void DecrementValue(int delta = 1)
        {
            _internalNumericProperty.DecrementValue(delta
            );
        }

        /// <summary>
        /// Raises a Value change without any change in the wrapped property, for cases where the
        /// transform's output changes on its own, since no forwarded event would come then.
        /// </summary>
        public void NotifyValueChanged()
        {
            RaisePropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Forwards the wrapped property's event args unchanged, so a change to its Value is
        /// reported under this decorator's Value name.
        /// </summary>
        private void OnSourceValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private void RaisePropertyChanged(PropertyChangedEventArgs propertyChangedEventArgs)
        {
            _lockable.RaisePropertyChanged(propertyChangedEventArgs);
        }
    }
}
