using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;

namespace Minoza.Model.Tool.Property
{
    /// <summary>
    /// The construction part of <see cref="MultiChoiceProperty{T}"/>'s selected values list.
    /// </summary>
    public partial class MultiChoiceProperty<T>
    {
        private partial class CoercedObservableList
        {
            /// <summary>
            /// Creates the list of the <paramref name="selectedValues"/> that are among <paramref name="availableValues"/>
            /// (each once), following the changes of both lists.
            /// </summary>
            /// <param name="availableValues">The values that can be selected.</param>
            /// <param name="selectedValues">The values selected at first.</param>
            /// <param name="isReadOnly">Whether the selection can be changed.</param>
            public CoercedObservableList(IObservableReadOnlyList<T> availableValues, IEnumerable<T> selectedValues, bool isReadOnly)
            {
                _availableValues = availableValues;
                _internalList = new ObservableList<T>((selectedValues ?? Enumerable.Empty<T>()).Where(availableValues.Contains).Distinct());
                IsReadOnly = isReadOnly;
                _internalList.CollectionChanged += OnInternalListChanged;
                _availableValues.CollectionChanged += OnAvailableValuesChanged;
            }
        }
    }
}
