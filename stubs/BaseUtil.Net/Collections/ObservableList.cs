// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Collections
{
    /// <summary>
    /// A list that raises <see cref="CollectionChanged"/> through its notification lock (deferred while the lock is
    /// locked). <see cref="Swap(IEnumerable{T})"/> and <see cref="Collection{T}.Clear"/> raise a Reset.
    /// </summary>
    public class ObservableList<T> : Collection<T>, IObservableList<T>, IObservableReadOnlyList<T>, IDisposable
    {
        private readonly INotificationLock _notificationLock;
        private NotifyCollectionChangedEventHandler _collectionChanged;

        /// <summary>
        /// Creates an empty list whose notifications are raised at once.
        /// </summary>
        public ObservableList()
            : this((INotificationLock)null)
        {
        }

        /// <summary>
        /// Creates an empty list whose notifications go through <paramref name="notificationLock"/>.
        /// </summary>
        public ObservableList(INotificationLock notificationLock)
        {
            _notificationLock = notificationLock;
        }

        /// <summary>
        /// Creates a list holding <paramref name="items"/>, whose notifications go through
        /// <paramref name="notificationLock"/>.
        /// </summary>
        public ObservableList(IEnumerable<T> items, INotificationLock notificationLock = null)
            : this(notificationLock)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
        }

        /// <inheritdoc />
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { _collectionChanged += value; }
            remove { _collectionChanged -= value; }
        }

        /// <inheritdoc />
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            var added = items.ToList();
            if (added.Count == 0)
            {
                return;
            }

            int start = Count;
            foreach (var item in added)
            {
                Items.Add(item);
            }

            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, start));
        }

        /// <inheritdoc />
        public void Swap(IEnumerable<T> items)
        {
            var content = items == null ? new List<T>() : items.ToList();
            Items.Clear();
            foreach (var item in content)
            {
                Items.Add(item);
            }

            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Replaces the whole content by the items, with one notification.
        /// </summary>
        public void Swap(params T[] items)
        {
            Swap((IEnumerable<T>)items);
        }

        /// <summary>
        /// Drops the subscribers; the items are not disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Drops the subscribers when <paramref name="disposing"/>.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _collectionChanged = null;
            }
        }

        /// <summary>
        /// Raises <see cref="CollectionChanged"/> through the notification lock.
        /// </summary>
        protected void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (_notificationLock == null)
            {
                _collectionChanged?.Invoke(this, args);
                return;
            }

            _notificationLock.Notify(null, () => _collectionChanged?.Invoke(this, args));
        }

        /// <inheritdoc />
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        /// <inheritdoc />
        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        /// <inheritdoc />
        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            base.SetItem(index, item);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, old, index));
        }

        /// <inheritdoc />
        protected override void ClearItems()
        {
            base.ClearItems();
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
