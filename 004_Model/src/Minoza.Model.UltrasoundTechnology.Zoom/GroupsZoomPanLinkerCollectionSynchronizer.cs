using System;
using System.Collections.Specialized;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// Keeps the zoom and pan linkers in step with the groups: the zooms of a group are linked when the group is
    /// added and unlinked when it is removed.
    /// </summary>
    internal sealed class GroupsZoomPanLinkerCollectionSynchronizer : IDisposable
    {
        private readonly GroupCollection _groups;
        private readonly IZoomAndPanLinkerCollection _linkers;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupsZoomPanLinkerCollectionSynchronizer"/> class and links
        /// the groups already there.
        /// </summary>
        public GroupsZoomPanLinkerCollectionSynchronizer(GroupCollection groups, IZoomAndPanLinkerCollection linkers)
        {
            _groups = groups ?? throw new ArgumentNullException(nameof(groups));
            _linkers = linkers ?? throw new ArgumentNullException(nameof(linkers));

            LinkAll();
            _groups.CollectionChanged += OnGroupsChanged;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _groups.CollectionChanged -= OnGroupsChanged;
        }

        private void OnGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _linkers.Clear();
                LinkAll();
                return;
            }

            if (e.OldItems != null)
            {
                foreach (IInternalGroup group in e.OldItems)
                {
                    _linkers.Remove(group.Zooms);
                }
            }

            if (e.NewItems != null)
            {
                foreach (IInternalGroup group in e.NewItems)
                {
                    _linkers.Add(group.Zooms);
                }
            }
        }

        private void LinkAll()
        {
            foreach (IInternalGroup group in _groups)
            {
                _linkers.Add(group.Zooms);
            }
        }
    }
}
