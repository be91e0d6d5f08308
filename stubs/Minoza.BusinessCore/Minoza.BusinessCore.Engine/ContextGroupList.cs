// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Collections;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;
using ConnectorType = Minoza.Model.UltrasoundTechnology.ConnectorType;
using ValidationType = Minoza.Model.Validation.ValidationType;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The groups of the engine, created on connectors and kept in the order of creation.
    /// </summary>
    internal sealed class ContextGroupList : IContextGroupList
    {
        // The groups the instrument takes: the model's layouts that show each group side by side take four at most
        // (LayoutDispositionDatabase.CreateMultiTFMEnd, the legacy four group A-scan layout).
        private const int MaximumGroupQuantity = 4;
        /// <summary>
        /// Keeps the groups in an observable list in creation order, capped at four, and passes
        /// that list's change notifications on to subscribers. Each creation first refuses when
        /// four groups exist, then builds a total focusing method group for FMCTFM, or else a
        /// phased array or conventional group that gets the specimen accessor, taking its connector
        /// technology from the connector type. A duplicate ID is refused before adding. The
        /// accessor is read when a group is created, so set it first. The Can checks only count
        /// groups against the cap (three groups plus two clones gives five, so false).
        /// </summary>
        private readonly ObservableList<IContextGroup> _groups = new ObservableList<IContextGroup>();
        private readonly IDataArea _dataArea;

        /// <summary>
        /// Creates the list; the groups share the data area.
        /// </summary>
        internal ContextGroupList(IDataArea dataArea)
        {
            _dataArea = dataArea;
        }

        /// <inheritdoc />
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { _groups.CollectionChanged += value; }
            remove { _groups.CollectionChanged -= value; }
        }

        /// <summary>
        /// Gets or sets what gives the specimen the engine inspects now, which the groups' beams go through.
        /// </summary>
        internal Func<Specimen.ISpecimen> CurrentSpecimen { get; set; }

        /// <inheritdoc />
        public int Count => _groups.Count;

        /// <inheritdoc />
        public IContextGroup this[int index] => _groups[index];

        /// <inheritdoc />
        public IContextGroup CreateContextGroup(uint id, ConnectorIdentifier connectorIdentifier, Technology groupTechnology)
        {
            RefuseWhenFull();
            ContextGroupBase group = Create(id, connectorIdentifier, groupTechnology);
            Add(group);
            return group;
        }

        /// <inheritdoc />
        public IContextGroup CreateContextGroup(uint id, ConnectorIdentifier connectorIdentifier, IContextGroup source)
        {
            RefuseWhenFull();
            ContextGroupBase group = Create(id, connectorIdentifier, source.GroupTechnology);
            group.CopyFrom(source);
            Add(group);
            return group;
        }

        /// <inheritdoc />
        public void RemoveGroup(uint id)
        {
            IContextGroup group = _groups.FirstOrDefault(g => g.ID == id);
            if (group == null)
            {
                throw new ArgumentException($"No group {id}.", nameof(id));
            }

            _groups.Remove(group);
        }

        /// <inheritdoc />
        public bool TryGetContextGroup<T>(uint id, out T contextGroup) where T : class, IContextGroup
        {
            contextGroup = _groups.FirstOrDefault(g => g.ID == id) as T;
            return contextGroup != null;
        }

        /// <inheritdoc />
        public IEnumerable<T> FilterByType<T>() where T : class, IContextGroup
        {
            return _groups.OfType<T>().ToList();
        }

        /// <inheritdoc />
        public ContextGroupCollection<IContextGroup> GetByGroupTechnology(Technology groupTechnology)
        {
            return new ContextGroupCollection<IContextGroup>(_groups.Where(g => g.GroupTechnology == groupTechnology));
        }

        /// <inheritdoc />
        public bool CanAddNGroupsOfType(int count, FormationType formationType)
        {
            return _groups.Count + count <= MaximumGroupQuantity;
        }

        /// <inheritdoc />
        public bool CanCreateDefaultGroup(Technology groupTechnology, out IList<ValidationType> validationTypes)
        {
            validationTypes = new List<ValidationType>();
            return _groups.Count < MaximumGroupQuantity;
        }

        /// <inheritdoc />
        public bool CanCloneGroup(IContextGroup contextGroup, out IList<ValidationType> validationTypes)
        {
            return CanCloneGroups(new[] { contextGroup }, out validationTypes);
        }

        /// <inheritdoc />
        public bool CanCloneGroups(IEnumerable<IContextGroup> contextGroups, out IList<ValidationType> validationTypes)
        {
            validationTypes = new List<ValidationType>();
            return _groups.Count + contextGroups.Count() <= MaximumGroupQuantity;
        }

        /// <inheritdoc />
        public IEnumerator<IContextGroup> GetEnumerator()
        {
            return _groups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void RefuseWhenFull()
        {
            if (_groups.Count >= MaximumGroupQuantity)
            {
                throw new InvalidOperationException($"The instrument takes {MaximumGroupQuantity} groups.");
            }
        }

        private void Add(IContextGroup group)
        {
            if (_groups.Any(g => g.ID == group.ID))
            {
                throw new ArgumentException($"A group {group.ID} already exists.", nameof(group));
            }

            _groups.Add(group);
        }

        private ContextGroupBase Create(uint id, ConnectorIdentifier connectorIdentifier, Technology groupTechnology)
        {
            Technology connectorTechnology = connectorIdentifier.ConnectorType == ConnectorType.Conventional ? Technology.Conventional : Technology.PhasedArray;
            if (groupTechnology == Technology.FMCTFM)
            {
                return new TotalFocusingMethodContextGroup(id, connectorIdentifier, connectorTechnology, _dataArea);
            }

            return new PhasedArrayConventionalContextGroup(id, connectorIdentifier, groupTechnology, connectorTechnology, _dataArea) { CurrentSpecimen = CurrentSpecimen };
        }
    }
}
