using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Calibration;
using Minoza.Model.Diagnostic;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
	/// <summary>
	/// Holds the context choice for the first wedge delay step: either all contexts, or a partial
	/// set of 2 or 3 context selectors kept in _contextSelectors.
	/// </summary>
	internal class CalibrationContextSelection : ICalibrationContextSelection, IDisposable
	{
		private readonly IContextCollection _sourceContexts;

		private readonly ValueProperty<bool> _allContextsProperty;
		private readonly ChoiceProperty<int> _partialContextQuantityProperty;
		private readonly LocalObservableList<CalibrationContextSelector> _contextSelectors;
		private readonly Layout.Configuration.IBusinessPipelineConfigurator _businessPipelineConfigurator;
		private readonly uint _groupId;
		private bool _allContexts;
		private int _partialContextQuantity;
		private readonly ObservableValue<bool> _allContextValue;

		/// <summary>
		/// Initializes a new instance of the <see cref = "CalibrationContextSelection" /> class.
		/// </summary>
		/// <param name = "contexts">
		/// The contexts.
		/// </param>
		/// <param name="businessPipelineConfigurator"></param>
		/// <param name="groupId"></param>
		public CalibrationContextSelection(IContextCollection contexts, Layout.Configuration.IBusinessPipelineConfigurator businessPipelineConfigurator, uint groupId)
		{
			if (contexts == null)
			{
				throw new ArgumentNullException("contexts");
			}
			if (businessPipelineConfigurator == null)
			{
				throw new ArgumentNullException("businessPipelineConfigurator");
			}
			this._sourceContexts = contexts;
			this._groupId = groupId;
			this._businessPipelineConfigurator = businessPipelineConfigurator;

			var valueBuilderFactory = ValueBuilderPool.Instance;
			var propertyBuilderFactory = PropertyBuilderPool.Instance;

			var allContextBuilder = valueBuilderFactory.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);
			var allContextPropertyBuilder = propertyBuilderFactory.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);

			var partialContextQuantityBuilder = valueBuilderFactory.GetChoiceValueBuilderInstance<int>(DiagnosticSingleton.HandlePropertyLogging);
			var partialContextQuantityPropertyBuilder = propertyBuilderFactory.GetChoicePropertyBuilderInstance<int>(DiagnosticSingleton.HandlePropertyLogging);

			// Starts in all-contexts mode, so the constructor's UpdateContextSelectors call leaves
			// the selector list empty.
			this._allContexts = true;
			// Built read-only when the collection holds fewer than two contexts, since the
			// smallest partial quantity offered is 2.
			this._allContextValue = allContextBuilder
				.SetValue(() => this._allContexts, this.SetAllContexts)
				.SetReadOnly(this._sourceContexts.Count < 2)
				.BuildResult("AllContexts_Value");


			this._allContextsProperty = allContextPropertyBuilder
				.SetSourceValue(this._allContextValue)
				.SetReadOnly(false)
				.BuildResult("AllContexts_Property");

			// The choice of 2 is always offered; 3 only with at least three source contexts. For
			// example, 2 contexts give {2} and 5 contexts give {2, 3}.
			var availableContextQuantity = new LocalObservableList<int> { 2 };
			if (this._sourceContexts.Count >= 3)
			{
				availableContextQuantity.Add(3);
			}

			// Defaults to 2, which is the one choice that always exists.
			this._partialContextQuantity = 2;
			var tmpPartialContextQuantityProp = partialContextQuantityBuilder
				.SetAvailableItemsLocal(availableContextQuantity)
				.SetValue(() => this._partialContextQuantity, this.SetPartialContextQuantity)
				.BuildResult("PartialContextQuantity_Value");

			// Locked while all contexts are selected; SetAllContexts keeps this flag in step with
			// the all-contexts value afterwards.
			this._partialContextQuantityProperty = partialContextQuantityPropertyBuilder
				.SetSourceValue(tmpPartialContextQuantityProp)
				.SetReadOnly(this._allContextsProperty.Value)
				.BuildResult("PartialContextQuantity_Property");

			// The list must exist before UpdateContextSelectors runs, which clears it here because
			// _allContexts is still true.
			this._contextSelectors = new LocalObservableList<CalibrationContextSelector>();
			this.UpdateContextSelectors();
		}

		/// <summary>
		/// Gets a property indicating whether all contexts should be selected in the first step of the wedge delay calibration.
		/// The property depends on the selected probes and number of apertures.
		/// </summary>
		public IValueProperty<bool> AllContexts
		{
			get { return this._allContextsProperty; }
		}

		/// <summary>
		/// Gets a selection indicating the quantity of contexts. 2 choice, start and end context. 3 chice start, center and end context.
		/// </summary>
		public IChoiceProperty<int> PartialContextQuantity
		{
			get { return this._partialContextQuantityProperty; }
		}

		/// <summary>
		/// Gets the contexts to start and end from in reception.
		/// </summary>
		public IObservableReadOnlyList<IContextSelector> PartialContextSelector
		{
			get { return this._contextSelectors; }
		}

		/// <summary>
		/// Indicates whether the section is read only.
		/// </summary>
		/// <param name="value">
		/// The value of read only.
		/// </param>
		public void SetReadOnly(bool value)
		{
			// Only the all-contexts property is touched here; the quantity property's read-only
			// state follows the all-contexts value in SetAllContexts.
			this._allContextsProperty.IsReadOnly = value;
		}

		/// <summary>
		/// Sets the active context selector if the calibration process started.
		/// </summary>
		/// <param name="contextSelectorIndex">
		/// The index of the context selector which should be active.
		/// </param>
		/// <remarks>
		/// This is a workaround to fix the problem that if a listener is attached to a property changed it is called but its validity is set to false as the 
		/// other context selector did a change update before.
		/// </remarks>
		public void SetActiveContextSelector(int contextSelectorIndex)
		{
			// Only the selector at contextSelectorIndex may update its source. An index outside
			// the list turns updating off for every selector.
			for (var i = 0; i < this._contextSelectors.Count; i++)
			{
				this._contextSelectors[i].CanUpdateSource = i == contextSelectorIndex;
			}
		}

		/// <summary>
		/// Releases the resources used.
		/// </summary>
		/// <remarks>
		/// Call this method if the steps are finish to release the resouces.
		/// </remarks>
		public void Dispose()
		{
			this.ClearContextSelectors();
			this._allContextValue.Dispose();
		}

		/// <summary>
		/// Releases the resources used and clears the context selector list.
		/// </summary>
		/// <remarks>
		/// Call this method if the steps are finish to release the resouces and the list of context selectors.
		/// </remarks>
		private void ClearContextSelectors()
		{
			// Each selector is disposed before the list is cleared, so no disposed selector stays
			// listed.
			foreach (var contextSelector in this._contextSelectors)
			{
				contextSelector.Dispose();
			}
			this._contextSelectors.Clear();
		}

		/// <summary>
		/// Sets the value if all context must be selected, which impact the context selectors.
		/// </summary>
		/// <param name="value">
		/// The value has all context selected.
		/// </param>
		/// <remarks>
		/// This method is a binding from the view to the context selection. The user select in the UI to select all context or not.
		/// </remarks>
		private void SetAllContexts(bool value)
		{
			this._allContexts = value;
			// The quantity only matters in partial mode, so it is locked exactly when all contexts
			// are used.
			this._partialContextQuantityProperty.IsReadOnly = value;

			this.UpdateContextSelectors();
		}

		/// <summary>
		/// Sets the quantity of context selectors.
		/// </summary>
		/// <param name="quantity">
		/// The quantity of context selectors which should exits.
		/// </param>
		private void SetPartialContextQuantity(int quantity)
		{
			this._partialContextQuantity = quantity;
			this.UpdateContextSelectors();
		}

		/// <summary>
		/// Updates the context selectors based on the quantity and allContext.
		/// </summary>
		private void UpdateContextSelectors()
		{
			// In all-contexts mode no partial selectors exist.
			if (this._allContexts)
			{
				// Dispose all to free resources and stop property notifications.
				this.ClearContextSelectors();

				return;
			}

			// Grows the list up to the quantity. With quantity 3 it adds from the current count,
			// so 2 becomes 3 and 0 becomes 3. An empty list, as when leaving all-contexts mode, is
			// filled up to the current quantity.
			if (this._partialContextQuantity == 3 || this._contextSelectors.Count == 0)
			{
				var newData = new List<CalibrationContextSelector>();
				// Starting at the current count keeps existing selectors and their selections.
				for (var index = this._contextSelectors.Count; index < this._partialContextQuantity; index++)
				{
					var newSelector = new CalibrationContextSelector(this._sourceContexts.ContextSelector, this._businessPipelineConfigurator, this._groupId, false);
					newData.Add(newSelector);
				}

				// Batch add.
				this._contextSelectors.AddRange(newData);
			}
			else if (this._partialContextQuantity == 2)
			{
				// Reached only with quantity 2 and a non-empty list; drops the last selector, so a
				// list of three becomes two. It is disposed before removal.
				var selectorToDelete = this._contextSelectors[this._contextSelectors.Count - 1];
				selectorToDelete.Dispose();
				this._contextSelectors.Remove(selectorToDelete);
			}
		}

		/// <summary>
		/// Local setter for All Contexts. Mainly to simplify tests
		/// </summary>
		/// <param name="all"></param>
		internal void LocalSetAllContexts(bool all)
		{
			// Sets through _allContextValue rather than the field, so the value's own change
			// handling applies.
			this._allContextValue.SetValue(all);
		}
	}
}
