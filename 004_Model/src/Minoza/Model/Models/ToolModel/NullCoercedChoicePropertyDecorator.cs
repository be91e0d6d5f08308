using BaseUtil.Net;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Tool.Property
{
	/// <summary>
	/// Decorates a string choice property to ensure when possible the selected value is a non-null value.
	/// </summary>
	/// <typeparam name="T">Choice type</typeparam>
	public class NullCoercedChoicePropertyDecorator<T> : ChoicePropertyDecoratorBase<T>
	{
		#region IValueProperty<T> Inherited Implementation

		/// <summary>
		/// Gets or sets the value of this property.
		/// </summary>
		/// <value>
		/// The value of this item.
		/// </value>
		public override T Value
		{
			// With no available values this returns default(T) without consulting the decorated
			// property.
			get
			{
				//if this choice property is empty, we can't do anything but return null...
				if (AvailableValues.Count == 0)
				{
					return default(T);
				}
				return base.Value;
			}
			set
			{
				//if the input is null, instead of doing the same as the base class, which would be to automatically pick the first available item,
				//we simply ignore the null value completely
				if (value == null)
				{
					return;
				}
				base.Value = value;
			}
		}

		#endregion

		#region (de)Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NullCoercedChoicePropertyDecorator&lt;T&gt;" /> class.
		/// </summary>
		/// <param name="decoratedChoiceProperty">The decorated choice property.</param>
		public NullCoercedChoicePropertyDecorator(IChoiceProperty<T> decoratedChoiceProperty) : base(decoratedChoiceProperty)
		{
		}

		#endregion
	}
}
