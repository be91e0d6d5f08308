/*
 * Binds an observable list of envelope overlays to a reference axis and an envelope scan
 * configuration; UnbindFromConfiguration releases that binding.
 */
using BaseUtil.Net.Collections;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Scans;

namespace Minoza.Model.Layout
{
	internal interface IEnvelopeOverlaysUpdater
	{
		void BindToConfiguration(IObservableList<EnvelopeOverlay> envelopeOverlays, IAxis referenceAxis, IEnvelopeScanConfiguration modelConfiguration);
		void UnbindFromConfiguration();
	}
}
