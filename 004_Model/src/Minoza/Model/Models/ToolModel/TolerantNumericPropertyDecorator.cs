using BaseUtil.Net.Lock;
using BaseUtil.Net.Value.Presentation;
using System;
using BaseUtil.Net.Unit;
using System.Linq;

namespace Minoza.Model.Tool.Property
{
	/// <summary>
	/// A decorator of a <see cref="INumericProperty{T}"/> that can be used to force a synchronization context when setting the value.
	/// </summary>
	/// <typeparam name="T">Type of value.</typeparam>
	internal class TolerantNumericPropertyDecorator<T> : NumericPropertyDecoratorBase<T> where T : System.IComparable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TolerantNumericPropertyDecorator&lt;T&gt;"/> class with the specified value.
		/// </summary>
		/// <param name="decoratedNumericProperty">The decorated numeric property.</param>
		public TolerantNumericPropertyDecorator(INumericProperty<T> decoratedNumericProperty)
			: base(decoratedNumericProperty)
		{
		}

		/// <summary>
		/// Implementation of the INumericProperty value.
		/// This code avoids "flipping" between two close values, A and B.
		/// </summary>
		public override T Value
		{
			get
			{
				return base.Value;
			}
			set
			{
				// Assignments that are too close to the current value are dropped silently, so the
				// value does not jump back and forth.
				if (ShouldSetValue(value, base.Value))
				{
					base.Value = value;
				}
			}
		}

		/// <summary>
		/// Determines whether to set the value to the new one, taking into account tolerance.
		/// This avoids continuous jumpings back and forth between nearby values.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		/// <param name="currentValue">The current value.</param>
		/// <returns>True if the difference exceeds the smallest available increment; otherwise false.</returns>
		private bool ShouldSetValue(dynamic newValue, dynamic currentValue)
		{
			// The dynamic arguments are resolved at run time, so T must support subtraction and
			// have matching Math.Abs and Math.Round overloads. The comparison is strict. With 2
			// digits and a smallest increment of 0.01, moving from 10.00 to 10.004 rounds to 0.00
			// and is ignored. A difference of exactly 0.01 is also ignored, while 0.02 is applied.
			// Min() throws on an empty list of value-type increments.
			return Math.Round(Math.Abs(newValue - currentValue), DecimalDigits) > IncrementsChoice.AvailableValues.Min();
		}
	}
}
