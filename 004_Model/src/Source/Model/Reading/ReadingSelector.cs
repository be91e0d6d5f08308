/*
 * Holds several lists of reading choices and a choice of which list is active, and keeps them in
 * step with a persisted ReadingSetup. The setup given to the constructor fixes how many lists
 * exist and how long each one is. Later input is checked against that shape (SetReadingSelection)
 * or trimmed and padded to fit it (ApplySetup). Every change to a reading slot or to the active
 * list calls the supplied notification action, and ExtractSetup turns the current state back into
 * a ReadingSetup. Only the first or last list can be picked by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.File;
using Minoza.Model.Setup;
using Minoza.Model.Setup.Enums;
using ReadingType = Minoza.Model.Reading.ReadingType;

namespace Minoza.Model.Reading
{
    internal class ReadingSelector : IReadingSelector
    {
        /// <summary>
        /// Fills slots that are padded in and stands in for readings that are not in the available
        /// set.
        /// </summary>
        private const Setup.Enums.ReadingType DefaultReading = Setup.Enums.ReadingType.NONE;

        /// <summary>
        /// Outer list is one entry per selectable reading list; each inner entry is one reading
        /// slot whose value is a ReadingType.
        /// </summary>
        private readonly LocalObservableList<LocalObservableList<ChoiceProperty<ReadingType>>> _readingLists;

        private readonly ChoiceProperty<IObservableReadOnlyList<IChoiceProperty<ReadingType>>> _readingSelection;
        public IChoiceProperty<IObservableReadOnlyList<IChoiceProperty<ReadingType>>> ReadingSelection => _readingSelection;

        private readonly Action _notifyModelSetupChanged;

        /// <summary>
        /// Five slots of the default reading, copied whenever a setup has fewer lists than this
        /// selector.
        /// </summary>
        private readonly List<Setup.Enums.ReadingType> _defaultReadingList = new List<Setup.Enums.ReadingType>
        {
            DefaultReading,
            DefaultReading,
            DefaultReading,
            DefaultReading,
            DefaultReading
        };

        public ReadingSelector(ReadingSetup setup, Action notifyModelSetupChanged, ICollection<ReadingType> availableReadings)
        {
            if (notifyModelSetupChanged == null)
            {
                throw new ArgumentNullException("notifyModelSetupChanged");
            }

            if (availableReadings == null)
            {
                throw new ArgumentNullException("availableReadings");
            }
            _notifyModelSetupChanged = notifyModelSetupChanged;

            // Lists must be built before the selection, because the selection takes them as its
            // available items and picks one by setup.ReadingListId.
            InitializeReadingLists(setup, out _readingLists, availableReadings);

            InitializeReadingSelection(setup, out _readingSelection);
        }

        public void SetReadingSelection(IReadOnlyList<IReadOnlyList<ReadingType>> readings, int selectedIndex)
        {
            // The shape is checked before anything is written, so a mismatched input throws and
            // leaves all slots untouched.
            if (!ListsSizeMatch(readings))
            {
                throw new ArgumentException("List size does not match", "readings");
            }

            SetReadingLists(readings);

            SetReadingListsIndex(selectedIndex);
        }

        public void SetReadingListsIndex(int readingListsIndex)
        {
            // Index 0 selects the first list and index 1 the last, so index 1 means the second
            // list only when there are exactly two lists; any other index throws.
            switch (readingListsIndex)
            {
                case 0:
                    _readingSelection.SelectFirst();
                    break;
                case 1:
                    _readingSelection.SelectLast();
                    break;
                default:
                    throw new NotSupportedException("We support only 2 list selection.");
            }
        }

        private bool ListsSizeMatch(IReadOnlyList<IReadOnlyList<ReadingType>> readings)
        {
            if (_readingLists.Count != readings.Count)
            {
                return false;
            }

            // Compares each list's slot count with the input list at the same position. For
            // example, lists sized [5,5] against input sized [5,4] fail here.
            if (_readingLists.Where((t, i) => t.Count != readings[i].Count).Any())
            {
                return false;
            }

            return true;
        }

        private void SetReadingLists(IReadOnlyList<IReadOnlyList<ReadingType>> readings)
        {
            for (var i = 0; i < readings.Count; i++)
            {
                var reading = readings[i];
                for (var j = 0; j < reading.Count; j++)
                {
                    var type = reading[j];
                    // Each assignment goes through the property, so its callback raises the
                    // setup-changed notification once per slot written.
                    _readingLists[i][j].Value = type;
                }
            }
        }

        public void Dispose()
        {
            // Each slot property is disposed, then the lists, and the selection property last.
            foreach (var readingList in _readingLists)
            {
                DisposeReadingList(readingList);
            }
            _readingLists.Clear();
            _readingLists.Dispose();

            _readingSelection.Dispose();
        }

        private static void DisposeReadingList(ObservableList<ChoiceProperty<ReadingType>> readingList)
        {
            foreach (var item in readingList)
            {
                item.Dispose();
            }
            readingList.Clear();
            readingList.Dispose();
        }

        internal void ApplySetup(ReadingSetup setup)
        {
            // Slot values are written before the active index, and ReadingListId must be 0 or 1 or
            // SetReadingListsIndex throws.
            ApplyReadingListSetup(setup);

            SetReadingListsIndex(setup.ReadingListId);
        }

        private void ApplyReadingListSetup(ReadingSetup setup)
        {
            // Changes the setup's own reading lists to match this selector's shape, so the loop
            // below stays within bounds.
            MatchSetupListsSize(ref setup.Readings);

            for (var i = 0; i < setup.Readings.Count; i++)
            {
                var setupReadingList = setup.Readings[i];
                for (var j = 0; j < setupReadingList.Count; j++)
                {
                    var readingType = setupReadingList[j];
                    // Setup enum values are converted to the model ReadingType. Unlike
                    // construction, they are not checked against the available readings here.
                    _readingLists[i][j].Value = SetupEnumsConverter.Convert(readingType);
                }
            }
        }

        private void MatchSetupListsSize(ref List<List<Setup.Enums.ReadingType>> setupReadings)
        {
            // First the number of lists is fixed by dropping extra lists from the end or appending
            // default lists. Then each list is trimmed or padded with DefaultReading. Example:
            // setup [[a,b,c]] against lists sized [4,4] gains a five-entry default list, and then
            // becomes [[a,b,c,NONE],[NONE,NONE,NONE,NONE]].
            while (setupReadings.Count > _readingLists.Count)
            {
                setupReadings.RemoveAt(setupReadings.Count - 1);
            }

            while (setupReadings.Count < _readingLists.Count)
            {
                setupReadings.Add(new List<Setup.Enums.ReadingType>(_defaultReadingList));
            }

            for (var i = 0; i < setupReadings.Count; i++)
            {
                while (setupReadings[i].Count > _readingLists[i].Count)
                {
                    setupReadings[i].RemoveAt(setupReadings[i].Count - 1);
                }

                while (setupReadings[i].Count < _readingLists[i].Count)
                {
                    setupReadings[i].Add(DefaultReading);
                }
            }
        }

        internal ReadingSetup ExtractSetup()
        {
            return new ReadingSetup
            {
                Readings = ExtractReadingListsSetup(),
                ReadingListId = ExtractReadingListIdSetup()
            };
        }

        private List<List<Setup.Enums.ReadingType>> ExtractReadingListsSetup()
        {
            var readings = new List<List<Setup.Enums.ReadingType>>();

            foreach (var readingList in _readingLists)
            {
                // Each slot value is converted back to the setup enum, keeping both list order and
                // slot order.
                var reading = readingList.Select(r => SetupEnumsConverter.Convert(r.Value)).ToList();
                readings.Add(reading);
            }

            return readings;
        }

        private int ExtractReadingListIdSetup()
        {
            for (var i = 0; i < _readingSelection.AvailableValues.Count; i++)
            {
                // The == here compares references of the list interface, so the active list is
                // found by identity, not by content.
                if (_readingSelection.AvailableValues[i] == _readingSelection.Value)
                {
                    return i;
                }
            }
            // Only reached if the selected value is not one of the lists offered as available
            // values.
            throw new InvalidOperationException("Selection must be part of available values");
        }

        private void InitializeReadingLists(ReadingSetup setup,
            out LocalObservableList<LocalObservableList<ChoiceProperty<ReadingType>>> readingLists,
            ICollection<ReadingType> availableReadings)
        {
            readingLists = new LocalObservableList<LocalObservableList<ChoiceProperty<ReadingType>>>();

            // The number of lists and the slot count of each list come from this setup and do not
            // change afterwards.
            foreach (var setupReadings in setup.Readings)
            {
                var readings = CreateReadingList(setupReadings, availableReadings);
                readingLists.Add(readings);
            }
        }

        private LocalObservableList<ChoiceProperty<ReadingType>> CreateReadingList(IEnumerable<Setup.Enums.ReadingType> setupReadingList, IEnumerable<ReadingType> availableReadingTypes)
        {
            var list = new LocalObservableList<ChoiceProperty<ReadingType>>();

            foreach (var setupReading in setupReadingList)
            {
                var property = CreateReadingProperty(availableReadingTypes, setupReading);
                list.Add(property);
            }
            return list;
        }

        private ChoiceProperty<ReadingType> CreateReadingProperty(IEnumerable<ReadingType> availableItems,
            Setup.Enums.ReadingType setupReading)
        {
            var readingType = SetupEnumsConverter.Convert(setupReading);

            // A reading that is not in the available set falls back to the converted default
            // reading.
            var selectedItem = availableItems.Contains(readingType) ? readingType : SetupEnumsConverter.Convert(DefaultReading);

            return PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<ReadingType>()
                .SetAvailableItems(availableItems)
                .SetValue(selectedItem)
                .SetCallback((type, previous) => _notifyModelSetupChanged())
                .BuildResult("ReadingSelection_Reading_Property");
        }

        private void InitializeReadingSelection(ReadingSetup setup,
            out ChoiceProperty<IObservableReadOnlyList<IChoiceProperty<ReadingType>>> readingSelection)
        {
            readingSelection = PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<IObservableReadOnlyList<IChoiceProperty<ReadingType>>>()
                .SetAvailableItems(_readingLists)
                .SetValue(_readingLists[setup.ReadingListId])
                .SetCallback((list, previous) => _notifyModelSetupChanged())
                .BuildResult("ReadingSelection_Property");
        }
    }
}
