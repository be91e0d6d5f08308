/*
 * Models a multi-selection drawn from a list of available values. Selection is kept in a nested
 * list that silently drops any item that is not available or already selected. That nested list
 * throws on any edit while read-only, and it prunes the selection when available values are
 * removed or reset. The outer property exposes that list, toggles its read-only flag, and offers
 * select-all and unselect-all shortcuts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using Prism.Mvvm;

namespace Minoza.Model.Tool.Property
{
    public partial class MultiChoiceProperty<T> : BindableBase, IMultiChoiceProperty<T>
    {
        /// <summary>
        /// The one selection store; SelectedValues exposes this same instance, so edits through it
        /// go through the coercion rules.
        /// </summary>
        private readonly CoercedObservableList _internalSelectedValues;

        public IObservableList<T> SelectedValues => _internalSelectedValues;
        public IObservableReadOnlyList<T> AvailableValues { get; }

        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get => _isReadOnly;
            // Sets the list's flag first, so edits are already rejected by the time
            // PropertyChanged reaches listeners.
            set
            {
                _internalSelectedValues.IsReadOnly = value;
                SetProperty(ref _isReadOnly, value);
            }
        }

        /// <summary>
        /// The field is assigned directly, so construction raises no property notification.
        /// </summary>
        public MultiChoiceProperty(IObservableReadOnlyList<T> availableValues, IEnumerable<T> selectedValues, bool isReadOnly)
        {
            AvailableValues = availableValues;
            _internalSelectedValues = new CoercedObservableList(availableValues, selectedValues, isReadOnly);

            _isReadOnly = isReadOnly;
        }

        public void SelectAll()
        {
            // Adds the not-yet-selected available values in available order. For example, with
            // available {A,B,C} and selected {B}, the result is B,A,C. This throws while
            // read-only.
            _internalSelectedValues.SelectAll();
        }

        public void UnselectAll()
        {
            // Clears through the wrapper, so it throws while read-only.
            _internalSelectedValues.Clear();
        }

        private partial class CoercedObservableList : IObservableList<T>
        {
            private readonly IObservableReadOnlyList<T> _availableValues;
            private readonly IObservableList<T> _internalList;

            public T this[int index]
            {
                get => _internalList[index];
                // A value that is unavailable or already in the list is ignored, including writing
                // an index's own current value back to it.
                set
                {
                    ValidateReadOnlyState();
                    if(!CanBeAdded(value)) return;
                    _internalList[index] = value;
                }
            }

            public int Count => _internalList.Count;
            public bool IsReadOnly { get; set; }

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public void Add(T item)
            {
                ValidateReadOnlyState();
                if(!CanBeAdded(item)) return;
                _internalList.Add(item);
            }

            /// <summary>
            /// The filter is lazy and runs as the inner list enumerates it.
            /// </summary>
            public void AddRange(IEnumerable<T> items)
            {
                ValidateReadOnlyState();
                _internalList.AddRange(items.Where(CanBeAdded));
            }

            public void Clear()
            {
                ValidateReadOnlyState();
                _internalList.Clear();
            }

            public bool Contains(T item)
            {
                return _internalList.Contains(item);
            }

            public void CopyTo(T[] array, int arrayIndex)
            {
                _internalList.CopyTo(array, arrayIndex);
            }

            public IEnumerator<T> GetEnumerator()
            {
                return _internalList.GetEnumerator();
            }

            public int IndexOf(T item)
            {
                return _internalList.IndexOf(item);
            }

            public void Insert(int index, T item)
            {
                ValidateReadOnlyState();
                if(!CanBeAdded(item)) return;
                _internalList.Insert(index, item);
            }

            public bool Remove(T item)
            {
                ValidateReadOnlyState();
                return _internalList.Remove(item);
            }

            public void RemoveAt(int index)
            {
                ValidateReadOnlyState();
                _internalList.RemoveAt(index);
            }

            /// <summary>
            /// Replaces the contents with the given items after each passes CanBeAdded, again
            /// evaluated lazily.
            /// </summary>
            public void Swap(IEnumerable<T> items)
            {
                ValidateReadOnlyState();
                _internalList.Swap(items.Where(CanBeAdded));
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _internalList.GetEnumerator();
            }

            internal void SelectAll()
            {
                AddRange(_availableValues.Where(CanBeAdded));
            }

            /// <summary>
            /// The coercion rule behind every add, insert, set and swap: the value must be
            /// available and not yet selected, which keeps the selection free of duplicates.
            /// </summary>
            private bool CanBeAdded(T value)
            {
                return _availableValues.Contains(value) && !_internalList.Contains(value);
            }

            private void OnInternalListChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Re-raises with this wrapper as sender, not the inner list.
                CollectionChanged?.Invoke(this, e);
            }

            private void OnAvailableValuesChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Because && binds tighter than ||, this reads as Remove, or Reset carrying
                // OldItems. Add, Move and Replace leave the selection alone.
                if(e.Action == NotifyCollectionChangedAction.Remove ||
                   e.Action == NotifyCollectionChangedAction.Reset && e.OldItems != null)
                {
                    foreach (T newItem in e.OldItems)
                    {
                        // Writes the inner list directly, bypassing ValidateReadOnlyState, so
                        // pruning also happens while the selection is read-only.
                        if(_internalList.Contains(newItem)) _internalList.Remove(newItem);
                    }
                }
                else if(e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // A Reset without OldItems cannot say what was removed, so the whole selection
                    // is dropped.
                    _internalList.Clear();
                }
            }

            private void ValidateReadOnlyState()
            {
                if(IsReadOnly) throw new InvalidOperationException("Cannot change list while read only.");
            }
        }
    }
}
