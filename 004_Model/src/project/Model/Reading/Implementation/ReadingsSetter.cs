/*
 * Keeps a local, editable copy of reading-type lists, seeded from the current group's reading
 * selection, and pushes edits to every group of the same category. SetCurrentReading changes one
 * slot and SetCurrentReadings replaces all lists; both then push to groups and ask the
 * configurator to reconfigure active readings. SynchronizeLocalListWithGroup reloads the copy from
 * the current group without pushing anything. Groups are matched by a category derived from their
 * technology and, for conventional groups, their inspection technique.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Reading
{
    internal class ReadingsSetter : IReadingsSetter
    {
        private readonly IInternalGroups _groups;
        /// <summary>
        /// Outer index is the list index, inner index the reading slot; edited in place by
        /// SetCurrentReading and replaced wholesale by SetLocalReadings.
        /// </summary>
        private readonly List<List<ReadingType>> _readingTypeList;
        private readonly IReadingsConfigurator _readingsConfigurator;

        internal ReadingsSetter(IReadingsConfigurator readingConfigurator, IInternalGroups groups)
        {
            // Created first because the seeding below fills this list.
            _readingTypeList = new List<List<ReadingType>>();

            _groups = groups;
            _readingsConfigurator = readingConfigurator;

            IReadOnlyList<IReadOnlyList<ReadingType>> readings = GetReadingListsFromGroup(_groups.CurrentSelection.Value);
            ValidateListOfList(readings);
            SetLocalReadings(readings, _readingTypeList);
        }

        /// <summary>
        /// Only overwrites an existing slot; with lists [[A, B], [C]], listIndex 1 and readingIndex
        /// 1 throws, since list 1 has one entry.
        /// </summary>
        public void SetCurrentReading(ReadingType readingType, int listIndex, int readingIndex)
        {
            ValidateReadingIndex(listIndex, readingIndex);
            _readingTypeList[listIndex][readingIndex] = readingType;

            UpdateGroupReadingsAndConfigureActiveReadings();
        }

        public void SetCurrentReadings(IReadOnlyList<IReadOnlyList<ReadingType>> readings)
        {
            UpdateInternalList(readings);

            UpdateGroupReadingsAndConfigureActiveReadings();
        }

        internal void SynchronizeLocalListWithGroup()
        {
            IReadOnlyList<IReadOnlyList<ReadingType>> readings = GetReadingListsFromGroup(_groups.CurrentSelection.Value);
            UpdateInternalList(readings);
        }

        /// <summary>
        /// Groups receive the new lists before ConfigureCurrentReadings runs, so the configurator
        /// is called after every matching group has been updated.
        /// </summary>
        private void UpdateGroupReadingsAndConfigureActiveReadings()
        {
            SynchronizeReadingSelection();
            _readingsConfigurator.ConfigureCurrentReadings();
        }

        private IReadOnlyList<IReadOnlyList<ReadingType>> GetReadingListsFromGroup(IGroup group)
        {
            // Turns each available reading list of the group into a list of its reading types, in
            // order.
            return
                group.Readings.ReadingSelection.AvailableValues.Select(readingList => readingList.
                    Select(reading => reading.Value).
                    ToList()).ToList();
        }

        /// <summary>
        /// Negative indexes throw ArgumentOutOfRangeException, while indexes past the end throw
        /// IndexOutOfRangeException.
        /// </summary>
        private void ValidateReadingIndex(int listIndex, int readingIndex)
        {
            if (listIndex < 0)
            {
                throw new ArgumentOutOfRangeException("listIndex");
            }
            if (readingIndex < 0)
            {
                throw new ArgumentOutOfRangeException("readingIndex");
            }
            if (listIndex >= _readingTypeList.Count)
            {
                throw new IndexOutOfRangeException("List index is out of range.");
            }
            if (readingIndex >= _readingTypeList[listIndex].Count)
            {
                throw new IndexOutOfRangeException("Reading index is out of range.");
            }
        }

        private void UpdateInternalList(IReadOnlyList<IReadOnlyList<ReadingType>> readings)
        {
            // Validation runs before SetLocalReadings clears anything, so bad input leaves the
            // local lists unchanged.
            ValidateListOfList(readings);
            SetLocalReadings(readings, _readingTypeList);
        }

        private void SetLocalReadings(IEnumerable<IReadOnlyList<ReadingType>> newReadings, List<List<ReadingType>> localReadings)
        {
            localReadings.Clear();

            // ToList copies each inner list, so later slot edits do not alter the caller's lists.
            localReadings.AddRange(newReadings.Select(list => list.ToList()));
        }

        private void ValidateListOfList(IReadOnlyList<IReadOnlyList<ReadingType>> readingLists)
        {
            if (readingLists == null)
            {
                throw new ArgumentNullException("readingLists");
            }
            if (readingLists.Any(list => list == null))
            {
                throw new ArgumentException("List of readings cannot be null.");
            }
        }

        private void SynchronizeReadingSelection()
        {
            // Every group of the current group's category, including the current one, gets the
            // same lists and the configurator's current list index; groups of other categories
            // keep theirs.
            GroupCategory currentCategory = GetGroupCategory(_groups.CurrentSelection.Value);

            foreach (IGroup group in _groups.CurrentSelection.AvailableValues)
            {
                if (GetGroupCategory(group) == currentCategory)
                {
                    group.Readings.SetReadingSelection(_readingTypeList, _readingsConfigurator.CurrentReadingListIndex.Value);
                }
            }
        }

        private static GroupCategory GetGroupCategory(IGroup group)
        {
            switch (group.GroupTechnology.Value)
            {
                case Technology.Conventional:
                    // Conventional groups split by inspection technique: Contact is UT and any
                    // other technique is TOFD. An unknown technology throws.
                    return group.FormationSettings.Conventional.Value.InspectionTechnique.Value != UltrasoundTechnology.SingleElement.InspectionTechnique.Contact ? GroupCategory.TOFD : GroupCategory.UT;
                case Technology.Tfm:
                    return GroupCategory.TFM;
                case Technology.Phasedarray:
                    return GroupCategory.PA;
                default:
                    throw new Exception("Current group technology is not known.");
            }
        }

        private enum GroupCategory
        {
            TFM,
            PA,
            UT,
            TOFD
        }
    }
}
