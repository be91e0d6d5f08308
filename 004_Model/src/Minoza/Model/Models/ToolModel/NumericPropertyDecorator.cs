using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Unit;

namespace Minoza.Model.Tool.Property
{
	/// <summary>
	/// Decorator implementation of <see cref="INumericProperty{T}"/> whose source can be swapped at anytime.
	/// </summary>
	public sealed class NumericPropertyDecorator<T> : INumericProperty<T>
	{
		#region Fields

		/// <summary>
		/// Source property.
		/// </summary>
		private INumericProperty<T> _source;

		/// <summary>
		/// The bool value overriding the default availability.
		/// </summary>
		private bool? _availability;

		/// <summary>
		/// The bool value overriding the default read-only state.
		/// </summary>
		private bool? _isReadOnly;

		/// <summary>
		/// The int value overriding the default decimal digits.
		/// </summary>
		private int? _decimalDigits;

		/// <summary>
		/// Lockable to set synchronization context.
		/// </summary>
		private readonly PropertyChangedLockable _lockable;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NumericPropertyDecorator{T}"/> class.
		/// </summary>
		/// <param name="source">The source property.</param>
		public NumericPropertyDecorator(INumericProperty<T> source)
			: this(source, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NumericPropertyDecorator{T}"/> class.
		/// </summary>
		/// <param name="source">The source property.</param>
		/// <param name="notificationLock">The optional lock to use to synchronize the notifying.</param>
		public NumericPropertyDecorator(INumericProperty<T> source, INotificationLock notificationLock)
		{
			// The lockable must exist before SwapSource runs, because SwapSource raises its
			// notifications through it.
			_lockable = new PropertyChangedLockable(this, notificationLock);
			// Starting from a null source, this subscribes to the given source and raises every
			// property name once. A null source leaves the instance without one.
			SwapSource(source);
		}
		#endregion

		#region Event handlers

		/// <summary>
		/// Event called when a property value has been changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Subscribers are held by the lockable, so every notification, forwarded or local,
				// goes through the optional notification lock.
				_lockable.PropertyChanged += value;
			}

			remove
			{
				_lockable.PropertyChanged -= value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Decrements the value by the smallest sensible increment for this value.
		/// </summary>
		/// <param name="delta">How many times the decrements should be applied. Note that the actual number of times may be fewer if it would have caused the value to overshoot the limits.</param>
		public void DecrementValue(int delta = 1)
		{
			_source.DecrementValue(delta);
		}

		/// <summary>
		/// Increments the value by the smallest sensible increment for this value.
		/// </summary>
		/// <param name="delta">How many times the increments should be applied. Note that the actual number of times may be fewer if it would have caused the value to overshoot the limits.</param>
		public void IncrementValue(int delta = 1)
		{
			_source.IncrementValue(delta);
		}

		/// <summary>
		/// Overrides the availability of this presenter.
		/// </summary>
		/// <param name="availability">The new availability.</param>
		public void OverrideAvailability(bool availability)
		{
			// The field starts as null, so the first call always stores the value and notifies,
			// even if it matches the source.
			if (availability == _availability)
			{
				return;
			}

			_availability = availability;

			// Both names are raised because consumers may read availability and read-only state
			// together.
			RaisePropertyChanged("IsAvailable");
			RaisePropertyChanged("IsReadOnly");
		}

		/// <summary>
		/// Overrides the read only state of this presenter.
		/// </summary>
		/// <param name="readOnly">The new read only state.</param>
		/// <remarks>This should only be used if it's impossible for external code to change the value of this presenter.</remarks>
		public void OverrideReadOnly(bool readOnly)
		{
			// The field starts as null, so the first call always stores the value and notifies.
			if (readOnly == _isReadOnly)
			{
				return;
			}

			_isReadOnly = readOnly;

			RaisePropertyChanged("IsAvailable");
			RaisePropertyChanged("IsReadOnly");
		}

		/// <summary>
		/// Swaps the source property with the one specified.
		/// </summary>
		/// <param name="source">The new source property. Can be null.</param>
		public void SwapSource(INumericProperty<T> source)
		{
			// Swapping in the same instance is a no-op and raises nothing.
			if (source == _source)
			{
				return;
			}

			// Detach from the old source before replacing it, so its later changes are no longer
			// forwarded under this instance.
			UnregisterFromSourcEvents();

			_source = source;

			if (_source == null)
			{
				// A null source raises no notifications.
				return;
			}

			_source.PropertyChanged += OnSourcePropertyChanged;

			// Every exposed property except a set DecimalDigits override reads from the source, so
			// all of their names are raised for the new source.
			RaisePropertyChanged("Color");
			RaisePropertyChanged("IsAvailable");
			RaisePropertyChanged("IsReadOnly");
			RaisePropertyChanged("Value");
			RaisePropertyChanged("Minimum");
			RaisePropertyChanged("Maximum");
			RaisePropertyChanged("DecimalDigits");
			RaisePropertyChanged("Unit");
			RaisePropertyChanged("IncrementsChoice");
			RaisePropertyChanged("Increment");
			RaisePropertyChanged("Increments");
		}

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			// This only detaches from the current source. Calling SwapSource afterwards subscribes
			// again.
			UnregisterFromSourcEvents();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Unregisters from the source property.
		/// </summary>
		private void UnregisterFromSourcEvents()
		{
			if (_source != null)
			{
				_source.PropertyChanged -= OnSourcePropertyChanged;
			}
		}

		/// <summary>
		/// Called when [source property changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="propertyChangedEventArgs">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
		private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// Source notifications are forwarded unchanged, so listeners see the source's property
			// names.
			RaisePropertyChanged(propertyChangedEventArgs);
		}

		/// <summary>
		/// Raises the property changed event.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		private void RaisePropertyChanged(string propertyName)
		{
			RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Raises the property changed event.
		/// </summary>
		/// <param name="propertyChangedEventArgs">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		private void RaisePropertyChanged(PropertyChangedEventArgs propertyChangedEventArgs)
		{
			_lockable.RaisePropertyChanged(propertyChangedEventArgs);
		}

		#endregion

		#region INumericProperty<T> Implementation

		/// <summary>
		/// Gets the color of the presenter.
		/// </summary>
		public Color Color
		{
			get
			{
				return _source.Color;
			}
		}

		/// <summary>
		/// Gets the number of decimal digits.
		/// </summary>
		public int DecimalDigits
		{
			get
			{
				// Once set, the override is always used and the source's digits are never read
				// again. Setting it raises no notification.
				return _decimalDigits ?? _source.DecimalDigits;
			}
			set
			{
				_decimalDigits = value;
			}
		}

		/// <summary>
		/// Gets or sets the smallest sensible increment for this value.
		/// </summary>
		/// <remarks>Linked to the <see cref="IValueProperty{T}"/> of the choice property.</remarks>
		public T Increment
		{
			get
			{
				return _source.IncrementsChoice.Value;
			}
			set
			{
				_source.IncrementsChoice.Value = value;
			}
		}

		/// <summary>
		/// Gets the set of available increments.
		/// </summary>
		public IReadOnlyList<T> Increments
		{
			get
			{
				return _source.IncrementsChoice.AvailableValues;
			}
		}

		/// <summary>
		/// Gets the choice property holding the increments.
		/// </summary>
		IReadOnlyChoiceProperty<T> IReadOnlyNumericProperty<T>.IncrementsChoice
		{
			get
			{
				return IncrementsChoice;
			}
		}

		/// <summary>
		/// Gets the choice property holding the increments.
		/// </summary>
		/// <remarks>Must not be null.</remarks>
		public IChoiceProperty<T> IncrementsChoice
		{
			get
			{
				return _source.IncrementsChoice;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is available.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				// A read-only source always makes this unavailable, whatever the override says.
				if (_source.IsReadOnly)
				{
					return false;
				}

				// Otherwise the override decides. Without an override the property is available.
				return _availability ?? (_source.IsReadOnly == false);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is readonly.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is readonly; otherwise, <c>false</c>.
		/// </value>
		public bool IsReadOnly
		{
			get
			{
				// A read-only source cannot be overridden to writable. The override can only mark
				// a writable source as read-only.
				if (_source.IsReadOnly)
				{
					return true;
				}

				return _isReadOnly ?? _source.IsReadOnly;
			}
		}

		/// <summary>
		/// Gets the maximum possible value for the actual value property.
		/// </summary>
		public T Maximum
		{
			get
			{
				return _source.Maximum;
			}
		}

		/// <summary>
		/// Gets the minimum possible value for the actual value property.
		/// </summary>
		public T Minimum
		{
			get
			{
				return _source.Minimum;
			}
		}

		/// <summary>
		/// Gets or sets the unit of the value.
		/// </summary>
		/// <remarks>Linked to the <see cref="IValueProperty{T}"/> of the unit property.</remarks>
		public UnitType Unit
		{
			get
			{
				return _source.Unit;
			}
			set
			{
				_source.Unit = value;
			}
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public T Value
		{
			get
			{
				return _source.Value;
			}
			set
			{
				_source.Value = value;
			}
		}

		#endregion
	}
}
