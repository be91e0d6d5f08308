using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Diagnostic;
using Minoza.Model.Layout.Data;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// LayoutGateCollection maintains a collection of gates which target layout elements
    /// and provided property access to the major operations required
    /// on such the value of these gates.
    /// </summary>
    /// <typeparam name="TKey">The collection key type used to index and locate any element
    /// of this collection.</typeparam>
    internal class LayoutGateCollection<TKey> : ILayoutGateCollection<TKey>
    {
        private readonly ObservableDictionary<TKey, IValueProperty<IGate>> _gates;
        private readonly LocalObservableList<TKey> _localKeys;
        private readonly ChoiceValue<TKey> _selected;

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutGateCollection{TKey}"/> class.
        /// </summary>
        public LayoutGateCollection()
        {
            _gates = new ObservableDictionary<TKey, IValueProperty<IGate>>();
            _localKeys = new LocalObservableList<TKey>();
            // This must run after _localKeys is assigned, because the choice value built here
            // takes _localKeys as its list of available keys.
            Selected = CreateSelectedChoiceProperty(out _selected);
        }

        /// <inheritdoc />
        public IChoiceProperty<TKey> Selected { get; }

        /// <inheritdoc />
        public IObservableDictionary<TKey, IValueProperty<IGate>> Gates => _gates;

        /// <summary>
        /// Replaces the element contained in this collection with the one provided
        /// by <paramref name="items"/>.
        /// </summary>
        /// <param name="items">The new set of items that should replace the ones actually
        /// contained in this object.</param>
        public void Swap(IDictionary<TKey, IValueProperty<IGate>> items)
        {
            _gates.Swap(items);
            // Keys are mirrored into _localKeys after the dictionary swap because _localKeys is
            // the choice list behind Selected. Skipping this would leave Selected choosing among
            // keys from the previous set.
            _localKeys.Swap(items.Keys);
        }

        /// <inheritdoc />
        public void SetSelected(TKey selected)
        {
            // When the choice list is empty the request is dropped, so the selection is not set to
            // a key that is not among the choices.
            if (_selected.AvailableValues.Count > 0)
            {
                _selected.SetValue(selected);
            }
        }

        private ChoiceProperty<TKey> CreateSelectedChoiceProperty(
            out ChoiceValue<TKey> selectedChoiceValue)
        {
            // The selection starts at default(TKey), and its choices are _localKeys, so they
            // follow every Swap.
            selectedChoiceValue = new ChoiceValue<TKey>(
                new LocalValueAccessor<TKey>(default(TKey)),
                _localKeys);

            return PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<TKey>(
                    DiagnosticSingleton.HandlePropertyLogging,
                    nameof(CreateSelectedChoiceProperty))
                .SetSourceValue(selectedChoiceValue)
                .BuildResult(nameof(Selected));
        }
    }
}
