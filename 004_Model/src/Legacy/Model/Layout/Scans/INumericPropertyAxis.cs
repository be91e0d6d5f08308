/*
 * An axis given as numeric start, end and range properties, with a Changed event, alongside
 * IBoundedValueAxis.
 */
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Generic
{
	internal interface INumericPropertyAxis
	{
		event System.Action<object> Changed;

		INumericProperty<double> Start { get; }
		INumericProperty<double> End { get; }
		INumericProperty<double> Range { get; }
	}
}
