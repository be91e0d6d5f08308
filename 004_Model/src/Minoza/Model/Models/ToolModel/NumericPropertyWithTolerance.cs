using System;
using BaseUtil.Net;
using BaseUtil.Net.Value.Presentation;
using System.Collections.Generic;
using System.ComponentModel;
using BaseUtil.Net.Unit;

namespace Minoza.Model.Tool.Property
{
	/// <summary>
	/// Exposes a <see cref="INumericProperty{T}"/> of type double whose value is composed of a source value plus a factor of another value (tolerance).
	/// </summary>
	internal sealed class NumericPropertyWithTolerance : INumericProperty<double>
	{
		#region Fields

		/// <summary>
		/// Source value used as base for the final value.
		/// </summary>
		private readonly INumericProperty<double> _sourceProperty;

		/// <summary>
		/// Tolerance value.
		/// </summary>
		private readonly INumericProperty<double> _toleranceProperty;

		/// <summary>
		/// Factor applied on the <see cref="_toleranceProperty"/>.
		/// </summary>
		private readonly double _factor;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NumericPropertyWithTolerance"/> class.
		/// </summary>
		/// <param name="sourceProperty">Source value used as base for the final value. Must not be null.</param>
		/// <param name="toleranceProperty">Tolerance value. Must not be null.</param>
		/// <param name="factor">Factor applied on the tolerance value.</param>
		public NumericPropertyWithTolerance(INumericProperty<double> sourceProperty, INumericProperty<double> toleranceProperty, double factor)
		{
			// Both sources are required because the constructor subscribes to them and Value reads
			// both.
			if (sourceProperty == null)
			{
				throw new ArgumentNullException("sourceProperty");
			}
			if (toleranceProperty == null)
			{
				throw new ArgumentNullException("toleranceProperty");
			}
			_sourceProperty = sourceProperty;
			_toleranceProperty = toleranceProperty;
			_factor = factor;

			// These subscriptions keep this instance reachable from both sources until Dispose
			// detaches them.
			_sourceProperty.PropertyChanged += OnSourceOrTolerancePropertyChanged;
			_toleranceProperty.PropertyChanged += OnSourceOrTolerancePropertyChanged;
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Event called when a property value has been changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Methods

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			// This detaches the same handler from both sources. Without it, the sources keep
			// forwarding changes to this instance.
			_sourceProperty.PropertyChanged -= OnSourceOrTolerancePropertyChanged;
			_toleranceProperty.PropertyChanged -= OnSourceOrTolerancePropertyChanged;
		}

		/// <summary>
		/// Decrements the value by the smallest sensible increment for this value.
		/// </summary>
		/// <param name="delta">How many times the decrements should be applied. Note that the actual number of times may be fewer if it would have caused the value to overshoot the limits.</param>
		public void DecrementValue(int delta = 1)
		{
			// Steps apply to the source value only. The tolerance offset stays as it is.
			_sourceProperty.DecrementValue(delta);
		}

		/// <summary>
		/// Increments the value by the smallest sensible increment for this value.
		/// </summary>
		/// <param name="delta">How many times the increments should be applied. Note that the actual number of times may be fewer if it would have caused the value to overshoot the limits.</param>
		public void IncrementValue(int delta = 1)
		{
			_sourceProperty.IncrementValue(delta);
		}

		#endregion

		#region INumericProperty<double> Implementation

		/// <summary>
		/// Gets the color of the presenter.
		/// </summary>
		public Color Color
		{
			get
			{
				return _sourceProperty.Color;
			}
		}

		/// <summary>
		/// Gets the number of decimal digits.
		/// </summary>
		public int DecimalDigits
		{
			get
			{
				return _sourceProperty.DecimalDigits;
			}
		}

		/// <summary>
		/// Gets or sets the smallest sensible increment for this value.
		/// </summary>
		/// <remarks>Linked to the <see cref="IValueProperty{T}"/> of the choice property.</remarks>
		public double Increment
		{
			get
			{
				return _sourceProperty.IncrementsChoice.Value;
			}
			set
			{
				_sourceProperty.IncrementsChoice.Value = value;
			}
		}

		/// <summary>
		/// Gets the set of available increments.
		/// </summary>
		public IReadOnlyList<double> Increments
		{
			get
			{
				return _sourceProperty.IncrementsChoice.AvailableValues;
			}
		}

		/// <summary>
		/// Gets the choice property holding the increments.
		/// </summary>
		/// <remarks>Must not be null.</remarks>
		public IChoiceProperty<double> IncrementsChoice
		{
			get
			{
				return _sourceProperty.IncrementsChoice;
			}
		}

		/// <summary>
		/// Gets the choice property holding the increments.
		/// </summary>
		IReadOnlyChoiceProperty<double> IReadOnlyNumericProperty<double>.IncrementsChoice
		{
			get
			{
				return IncrementsChoice;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the source property is available.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				// Availability is derived solely from the source's read-only state.
				return _sourceProperty.IsReadOnly == false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the source property is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return _sourceProperty.IsReadOnly;
			}
		}

		/// <summary>
		/// Gets the maximum value for the source property.
		/// </summary>
		public double Maximum
		{
			get
			{
				return _sourceProperty.Maximum;
			}
		}

		/// <summary>
		/// Gets the minimum value for the source property.
		/// </summary>
		public double Minimum
		{
			get
			{
				return _sourceProperty.Minimum;
			}
		}

		/// <summary>
		/// Gets or sets the unit of the value.
		/// </summary>
		/// <remarks>Source property's unit is linked to this unit</remarks>
		public UnitType Unit
		{
			get
			{
				return _sourceProperty.Unit;
			}
			set
			{
				_sourceProperty.Unit = value;
			}
		}

		/// <summary>
		/// Gets or sets the value resulting from applying the tolerance value on the source value.
		/// </summary>
		/// <remarks>Setting the value only applies value to the source value, not on the tolerance value.</remarks>
		public double Value
		{
			get
			{
				// The value is derived. For example, source 10, tolerance 0.5 and factor -1 give
				// 10 + 0.5 × -1 = 9.5.
				return _sourceProperty.Value + (_toleranceProperty.Value * _factor);
			}
			set
			{
				// The assigned value goes to the source as is, without removing the offset. With
				// tolerance 0.5 and factor -1, assigning 9.5 reads back as 9.0.
				_sourceProperty.Value = value;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Called when a property of the source or tolerance property has been changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		private void OnSourceOrTolerancePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Notifications from either source are re-raised with this as sender under the
			// original name. A tolerance change to "Value" therefore reports this derived Value as
			// changed.
			PropertyChanged?.Invoke(this, e);
		}

		#endregion
	}
}
