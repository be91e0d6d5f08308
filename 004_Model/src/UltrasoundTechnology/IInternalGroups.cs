/*
 * Internal group collection. It inherits observable, read-only list and collection-change
 * notification interfaces over IGroup, and adds lookups that return IInternalGroup. It also
 * exposes the internal formation notifier, the current group and a view of the collection typed as
 * internal groups. Percentage-mode changes reach it through OnPercentageModeChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using BaseUtil.Net.Collections;

namespace Minoza.Model.UltrasoundTechnology
{
    internal interface IInternalGroups : IGroups,
                                         IObservableReadOnlyList<IGroup>,
                                         IReadOnlyList<IGroup>,
                                         IReadOnlyCollection<IGroup>,
                                         IEnumerable<IGroup>,
                                         IEnumerable,
                                         INotifyCollectionChanged
    {
        IInternalFormationNotifier InternalFormationNotifier { get; }

        /// <summary>
        /// Group ids are uint here, matching IGroupCollectionQueries.
        /// </summary>
        bool TryGetById(uint groupIdentifier, out IInternalGroup group);

        IInternalGroup GetCurrentGroup();

        IInternalGroup GetGroup(uint groupIdentifier);

        /// <summary>
        /// needToUpdate is a separate flag passed with the new percentage value.
        /// </summary>
        void OnPercentageModeChanged(double value, bool needToUpdate);

        IObservableReadOnlyList<IInternalGroup> GetAsInternalGroupCollection();
    }
}
