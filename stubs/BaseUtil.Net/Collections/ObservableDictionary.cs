// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Collections
{
    /// <summary>
    /// A dictionary that raises <see cref="CollectionChanged"/> (items are key/value pairs) through its notification
    /// lock. <see cref="Clear"/> raises a Reset; <see cref="Swap"/> raises a Reset, then an Add of the new pairs.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IObservableDictionary<TKey, TValue>, IObservableReadOnlyDictionary<TKey, TValue>, IDisposable
    {
        private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();
        private bool _disposed;

        /// <summary>
        /// Creates an empty dictionary whose notifications are raised at once.
        /// </summary>
        public ObservableDictionary()
            : this(null)
        {
        }

        /// <summary>
        /// Creates an empty dictionary whose notifications go through <paramref name="notificationLock"/>.
        /// </summary>
        public ObservableDictionary(INotificationLock notificationLock)
        {
            CollectionChangedLockable = new CollectionChangedLockable(this, notificationLock);
        }

        /// <inheritdoc />
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { CollectionChangedLockable.CollectionChanged += value; }
            remove { CollectionChangedLockable.CollectionChanged -= value; }
        }

        /// <summary>
        /// The number of pairs.
        /// </summary>
        public int Count => _items.Count;

        /// <summary>
        /// The keys.
        /// </summary>
        public ICollection<TKey> Keys => _items.Keys;

        /// <summary>
        /// The values.
        /// </summary>
        public ICollection<TValue> Values => _items.Values;

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => _items.Keys;

        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => _items.Values;

        /// <summary>
        /// Raises the collection changes through the notification lock.
        /// </summary>
        protected CollectionChangedLockable CollectionChangedLockable { get; }

        /// <summary>
        /// Gets the value of a key, or sets it (an Add for a new key, a Replace otherwise).
        /// </summary>
        public virtual TValue this[TKey key]
        {
            get => _items[key];
            set
            {
                if (_items.TryGetValue(key, out var old))
                {
                    _items[key] = value;
                    RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, old)));
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        /// <summary>
        /// Adds a pair; the key must be new.
        /// </summary>
        public virtual void Add(TKey key, TValue value)
        {
            _items.Add(key, value);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)));
        }

        /// <summary>
        /// Adds the pairs, with one notification; the keys must be new.
        /// </summary>
        public virtual void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            var added = items.ToList();
            foreach (var pair in added)
            {
                if (_items.ContainsKey(pair.Key))
                {
                    throw new ArgumentException("An item with the same key has already been added: " + pair.Key);
                }
            }

            foreach (var pair in added)
            {
                _items.Add(pair.Key, pair.Value);
            }

            if (added.Count > 0)
            {
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added));
            }
        }

        /// <summary>
        /// Removes the pair of a key; false when there is none.
        /// </summary>
        public virtual bool Remove(TKey key)
        {
            if (!_items.TryGetValue(key, out var old))
            {
                return false;
            }

            _items.Remove(key);
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, old)));
            return true;
        }

        /// <summary>
        /// Removes every pair.
        /// </summary>
        public virtual void Clear()
        {
            _items.Clear();
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Replaces the whole content by the pairs: a Reset, then an Add of the new pairs.
        /// </summary>
        public virtual void Swap(IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            var content = items.ToList();
            if (content.Select(pair => pair.Key).Distinct().Count() != content.Count)
            {
                throw new ArgumentException("The keys must be unique.", nameof(items));
            }

            _items.Clear();
            foreach (var pair in content)
            {
                _items.Add(pair.Key, pair.Value);
            }

            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            if (content.Count > 0)
            {
                RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, content));
            }
        }

        /// <summary>
        /// Whether the key has a pair.
        /// </summary>
        public bool ContainsKey(TKey key) => _items.ContainsKey(key);

        /// <summary>
        /// Gets the value of a key; false when there is none.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value) => _items.TryGetValue(key, out value);

        /// <summary>
        /// Enumerates the pairs.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)_items).Contains(item);

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)_items).CopyTo(array, arrayIndex);

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_items).Contains(item) && Remove(item.Key);
        }

        /// <summary>
        /// Stops the notifications; the values are not disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the notifications when <paramref name="disposing"/>.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposed = true;
            }
        }

        /// <summary>
        /// Raises <see cref="CollectionChanged"/> through the notification lock.
        /// </summary>
        protected void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (!_disposed)
            {
                CollectionChangedLockable.RaiseCollectionChanged(args);
            }
        }
    }
}
