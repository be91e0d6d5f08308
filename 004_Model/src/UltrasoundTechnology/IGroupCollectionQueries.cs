/*
 * Read-only queries over the group collection: all groups, lookup by id or name, filtering by
 * technology, and the index of a group.
 */
using System.Collections.Generic;

namespace Minoza.Model.UltrasoundTechnology
{
    internal interface IGroupCollectionQueries
    {
        IEnumerable<IInternalGroup> GetAll();

        /// <summary>
        /// These overloads differ only in the out type, so callers must declare the out variable
        /// with an explicit type; out var is ambiguous here.
        /// </summary>
        bool TryGetById(uint id, out IGroup group);

        bool TryGetById(uint id, out Group group);

        bool TryGetById(uint id, out IInternalGroup group);

        IInternalGroup GetById(uint id);

        bool TryGetByName(string name, out IGroup group);

        /// <summary>
        /// One overload filters on both connector and group technology, the other on group
        /// technology alone.
        /// </summary>
        IEnumerable<IGroup> FindAll(Technology connectorTechno, Technology groupTechno);

        IEnumerable<IGroup> FindAll(Technology groupTechno);

        int GetGroupIndex(IGroup group);
    }
}
