/*
 * Keeps two observable lists of active readings and a choice property over them in step with the
 * configurator's current list index. The constructor wraps the initial lists, builds Selection on
 * the list at the configurator's index, and subscribes to index changes and to selection-change
 * events; Dispose removes those handlers and disposes both wrappers. A selection change writes the
 * index, and an index change moves the selection. The shared _isChanging flag stops each direction
 * from re-entering the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.SingleElement;

namespace Minoza.Model.Reading
{
    internal class ActiveReadingsAccessor : IActiveReadingsAccessor, IDisposable
    {
        /// <summary>
        /// True while one side of the selection/index sync is writing to the other; both handlers
        /// return early when it is set, so SelectFirst triggering LocalSelectionChanged does not
        /// write the index back again.
        /// </summary>
        private bool _isChanging;
        public IChoiceProperty<IObservableReadOnlyList<IReading>> Selection { get { return _selection; } }
        public IObservableReadOnlyList<IObservableReadOnlyList<IInternalReading>> CurrentReadings { get { return _currentReadings; } }

        private readonly ChoiceProperty<IObservableReadOnlyList<IReading>> _selection;
        /// <summary>
        /// The outer list is never replaced after construction, and inner lists are updated through
        /// Swap, so the Selection's available items stay the same objects.
        /// </summary>
        private readonly ObservableList<ObservableList<IInternalReading>> _currentReadings;
        private readonly IReadingsConfigurator _readingConfigurator;

        public ActiveReadingsAccessor(IReadingsConfigurator readingConfigurator, IEnumerable<ObservableList<ActiveReading>> initialActiveReadings)
        {
            if (readingConfigurator == null)
            {
                throw new ArgumentNullException("readingConfigurator");
            }

            if (initialActiveReadings == null)
            {
                throw new ArgumentNullException("initialActiveReadings");
            }

            _readingConfigurator = readingConfigurator;

            // Must run before InitializeSelection, which reads _currentReadings through the field
            // for its available items and starting value; the configurator's index must be a valid
            // position in these lists.
            InitializeCurrentReadings(out _currentReadings, initialActiveReadings);
            InitializeSelection(out _selection, _readingConfigurator.CurrentReadingListIndex.Value);

            _readingConfigurator.CurrentReadingListIndex.PropertyChanged += OnReadingListIndexChanged;
            _readingConfigurator.CurrentReadingSelectionChanged += OnCurrentReadingSelectionChanged;
        }

        public void Dispose()
        {
            _readingConfigurator.CurrentReadingListIndex.PropertyChanged -= OnReadingListIndexChanged;
            _readingConfigurator.CurrentReadingSelectionChanged -= OnCurrentReadingSelectionChanged;

            _selection.Dispose();
            _currentReadings.Dispose();
        }

        private void InitializeCurrentReadings(out ObservableList<ObservableList<IInternalReading>> currentReadings, IEnumerable<ObservableList<ActiveReading>> sourceReadings)
        {
            // Each source list is wrapped in a new LocalObservableList, and the outer list holds
            // these wrappers, not the source lists themselves.
            currentReadings = new LocalObservableList<ObservableList<IInternalReading>>
                (
                    sourceReadings.Select(list => new LocalObservableList<IInternalReading>(list))
                );
        }

        private void InitializeSelection(out ChoiceProperty<IObservableReadOnlyList<IReading>> selection, int listIndex)
        {
            selection = PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<IObservableReadOnlyList<IReading>>().
                                             SetAvailableItems(_currentReadings).
                                             SetValue(_currentReadings[listIndex]).
                                             SetCallback(LocalSelectionChanged).
                                             BuildResult("Selection_Property");
        }

        private void LocalSelectionChanged(IObservableReadOnlyList<IReading> readings, IObservableReadOnlyList<IReading> previousValue)
        {
            if (_isChanging)
            {
                return;
            }

            _isChanging = true;

            // Reference equality with the first list maps to 0, and any other selection maps to 1,
            // so only two lists are expected.
            _readingConfigurator.CurrentReadingListIndex.Value = readings == _currentReadings.First() ? 0 : 1;

            _isChanging = false;
        }

        private void OnReadingListIndexChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property notifications from the index object are ignored; only a change of
            // Value moves the selection.
            if (_isChanging || e.PropertyName != "Value")
            {
                return;
            }

            _isChanging = true;

            // Index 0 selects the first list and 1 the last, matching the mapping in
            // LocalSelectionChanged; with two lists, index 1 selects _currentReadings[1], and any
            // other index throws.
            switch (_readingConfigurator.CurrentReadingListIndex.Value)
            {
                case 0:
                    _selection.SelectFirst();
                    break;
                case 1:
                    _selection.SelectLast();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Index", _readingConfigurator.CurrentReadingListIndex.Value,
                                                          "Only two lists are supported.");
            }

            _isChanging = false;
        }

        private void OnCurrentReadingSelectionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Lists are paired by position, so a count mismatch throws before any swap is done.
            if (_currentReadings.Count != _readingConfigurator.ActiveReadings.Count)
            {
                throw new InvalidOperationException("reading lists must match");
            }

            for (int i = 0; i < _currentReadings.Count; i++)
            {
                // Swapping in place leaves the outer list and the Selection's items as the same
                // objects.
                _currentReadings[i].Swap(_readingConfigurator.ActiveReadings[i]);
            }
        }
    }
}
