/*
 * Binds an observable list of legs to a reference axis, leg orientation, specimen and the two leg
 * display flags; UnbindFromConfiguration releases that binding.
 */
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Collections;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Specimen;

namespace Minoza.Model.Layout
{
	internal interface ILegsUpdater
	{
		void BindToConfiguration(IObservableList<Leg> legs, IAxis referenceAxis, Orientation legOrientation, ISpecimen specimen, IValueProperty<bool> showLegs, IValueProperty<bool> showMultipleLegs);
		void UnbindFromConfiguration();
	}
}
