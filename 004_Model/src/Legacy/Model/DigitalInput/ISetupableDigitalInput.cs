/*
 * A digital input whose state can be applied from a DigitalInputSetup and extracted into one.
 */
using Minoza.Model.Setup;

namespace Minoza.Model.DigitalInput
{
	internal interface ISetupableDigitalInput : IDigitalInput
	{
		void ApplySetup(DigitalInputSetup digitalInputSetup);

		DigitalInputSetup ExtractSetup();
	}
}
