/*
 * Observable, disposable list of display axis elements. It can activate or deactivate all elements
 * at once and add, swap or remove indicators. Its palette is either bound to an observable
 * property or set directly.
 */
using System;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.Layout.Axes
{
	internal interface IInternalDisplayAxisElementCollection : IObservableReadOnlyList<IDisplayAxisElement>, IDisposable
	{
		void ActivateAll();
		void DeactivateAll();
		void RemoveIndicators();
		void BindModelPalette(IValueProperty<IPalette> observableModelPalette);
		void SetModelPalette(IPalette modelPalette);

		void AddIndicator(IInternalAxisIndicator indicator);
		void SwapIndicators(System.Collections.Generic.IEnumerable<IInternalAxisIndicator> indicators);
	}
}
