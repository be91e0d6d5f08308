/*
 * Exposes the available digital inputs as a choice property to select from.
 */
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.DigitalInput
{
	internal interface IDigitalInputSelection
	{
		IChoiceProperty<IDigitalInput> DigitalInputs { get; }
	}
}
