// ReSharper disable once CheckNamespace
namespace Minoza.Model.UltrasoundTechnology
{
    using System.Collections.Generic;
    using System.Linq;

    using BaseUtil.Net.Collections;
    using BaseUtil.Net.Lock;

    using UltrasoundFoundation;

    /// <summary>
    /// Used for navigation and querying.
    /// </summary>
    internal class GroupCollection : LocalObservableList<Group>, IGroupCollectionQueries
    {
        /// <nodoc />
        public GroupCollection()
            : base((INotificationLock)null)
        {
        }

        /// <nodoc /> 
        public IEnumerable<IInternalGroup> GetAll()
        {
            // Returns the collection itself rather than a copy. Callers therefore see a live view
            // of later additions and removals.
            return this;
        }

        /// <nodoc />
        public bool TryGetById(uint id, out IGroup group)
        {
            // The first group with a matching ID wins. Unique IDs are not enforced here, so a
            // duplicate ID resolves to the earliest group in list order.
            group = this.FirstOrDefault(g => g.ID.Equals(id));
            return group != null;
        }

        /// <nodoc />
        public bool TryGetById(uint id, out Group group)
        {
            // The three TryGetById overloads differ only in their out type, so the declared type
            // of the caller's variable selects which one runs.
            group = this.FirstOrDefault(g => g.ID.Equals(id));
            return group != null;
        }

        /// <nodoc />
        public bool TryGetById(uint id, out IInternalGroup group)
        {
            group = this.FirstOrDefault(g => g.ID.Equals(id));
            return group != null;
        }

        /// <nodoc />
        public IInternalGroup GetById(uint id)
        {
            // The out Group declaration picks the Group overload. A missing ID throws
            // ArgumentException instead of returning null.
            if (!this.TryGetById(id, out Group group))
            {
                throw new System.ArgumentException("No group with specified ID exists.");
            }

            return group;
        }

        /// <nodoc />
        public bool TryGetByName(string name, out IGroup group)
        {
            // Uses string.Equals on the stored user name, an ordinal and case-sensitive match. For
            // example, "Group1" does not match "group1".
            group = this.FirstOrDefault(g => g.UserName.Value.Equals(name));
            return group != null;
        }

        /// <nodoc />
        public IEnumerable<IGroup> FindAll(Technology connectorTechno, Technology groupTechno)
        {
            // Both the connector technology and the group technology must match. The cast through
            // IGroups chooses the IGroup view before filtering.
            return ((IEnumerable<IGroup>)(IGroups)this).Where(group => group.ConnectorTechnology == connectorTechno && group.GroupTechnology.Value == groupTechno);
        }

        /// <nodoc />
        public IEnumerable<IGroup> FindAll(Technology groupTechno)
        {
            return ((IEnumerable<IGroup>)(IGroups)this).Where(group => group.GroupTechnology.Value == groupTechno);
        }

        /// <nodoc />
        public int GetGroupIndex(IGroup group)
        {
            // Matching is by reference, not by equality. The result is -1 when the instance is not
            // in the list.
            for (var i = 0; i < Count; i++)
            {
                if (ReferenceEquals(this[i], group))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <nodoc />
        public bool AreGroupAttachedToProbeAssembly(Model.Probe.IProbeAssembly probeAssembly)
        {
            // True if any group's source probe assembly is that very instance.
            return this.Any(group => ReferenceEquals(probeAssembly, group.SourceProbeAssembly.Value));
        }

        /// <nodoc />
        public uint GetNextGroupId()
        {
            // Returns the smallest ID from 0 up to Count-1 that no group uses, otherwise Count.
            // For example, IDs {0,1,3} give 2, IDs {0,1,2} give 3, and an empty collection gives
            // 0.
            var count = this.Select(q => q.ID).ToList();
            count.Sort();
            for (var i = 0U; i < count.Count; i++)
            {
                if (!count.Contains(i))
                {
                    return i;
                }
            }

            return (uint)count.Count;
        }

        /// <nodoc />
        /// <param name="groupTechnology"></param>
        /// <param name="connectorTechnology"></param>
        public static bool IsGroupPhasedArray(Technology groupTechnology, Technology connectorTechnology)
        {
            // These static predicates classify a group technology and connector technology pair.
            // For example, a Ut group on a Pa connector satisfies IsGroupUtOnPa only.
            return groupTechnology == Technology.Pa && connectorTechnology == Technology.Pa;
        }

        /// <nodoc />
        /// <param name="groupTechnology"></param>
        /// <param name="connectorTechnology"></param>
        public static bool IsGroupUtOnPa(Technology groupTechnology, Technology connectorTechnology)
        {
            return groupTechnology == Technology.Ut && connectorTechnology == Technology.Pa;
        }

        /// <nodoc />
        public static bool IsGroupUtOnUt(Technology groupTechnology, Technology connectorTechnology)
        {
            return groupTechnology == Technology.Ut && connectorTechnology == Technology.Ut;
        }

        /// <nodoc />
        public static bool IsGroupTotalFocusingMethod(Technology groupTechnology, Technology connectorTechnology)
        {
            return groupTechnology == Technology.Tfm && connectorTechnology == Technology.Pa;
        }

        /// <nodoc />
        public List<string> GetGroupUsedAutoNames(Technology groupTechnoloy, Technology connectorTechnology)
        {
            // Collects the auto name of every group in the collection, then sorts the list with
            // the default string comparer.
            var names = new List<string>(Count);

            foreach (var value in this)
            {
                names.Add(value.AutoName.Value);
            }

            names.Sort();

            return names;
        }
    }
}
