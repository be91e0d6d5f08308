/*
 * An axis given as bounded start, end and range values, with a Changed event.
 */
using BaseUtil.Net.Value;

namespace Minoza.Model.Generic
{
	internal interface IBoundedValueAxis
	{
		event System.Action<object> Changed;

		IBoundedValue<double> Start { get; }
		IBoundedValue<double> End { get; }
		IBoundedValue<double> Range { get; }
	}
}
