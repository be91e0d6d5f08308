using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Dictionary class that copy a source in a ReadOnly mode and respond to it's change
    /// </summary>
    /// <typeparam name="TKey1">The base type of the key</typeparam>
    /// <typeparam name="TValue1">The base type of the value</typeparam>
    /// <typeparam name="TKey2">The source type of the key</typeparam>
    /// <typeparam name="TValue2">The source type of the value</typeparam>
    public class SynchronizedObservableReadOnlyDictionary<TKey1, TValue1, TKey2, TValue2> : ObservableDictionary<TKey1, TValue1>
    {
        /// <summary>
        /// Both converters map from this dictionary's types to the source's types. That is why
        /// every copy from the source goes through ConvertBack.
        /// </summary>
        private readonly IConverter<TKey1, TKey2> _keyConverter;
        private readonly IConverter<TValue1, TValue2> _valueConverter;
        private readonly bool _disposeItems;
        private IObservableReadOnlyDictionary<TKey2, TValue2> _sourceDictionary;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="sourceDictionary">The read only observable dictionary that will be synchronized</param>
        /// <param name="keyConverter">The key converter</param>
        /// <param name="valueConverter">The value converter</param>
        /// <param name="disposeItems">False to only remove reference the value when item is cleared, but not dispose. This action would be to the new source value</param>
        /// <param name="notificationLock">The notification lock</param>
        public SynchronizedObservableReadOnlyDictionary(IObservableReadOnlyDictionary<TKey2, TValue2> sourceDictionary, IConverter<TKey1, TKey2> keyConverter, IConverter<TValue1, TValue2> valueConverter, bool disposeItems, INotificationLock notificationLock = null)
            : base(notificationLock)
        {
            if (keyConverter == null)
                throw new ArgumentNullException("keyConverter");

            if (valueConverter == null)
                throw new ArgumentNullException("valueConverter");

            // A null source is allowed and leaves the dictionary empty until
            // SetObservableDictionary supplies one.
            _sourceDictionary = sourceDictionary;
            _keyConverter = keyConverter;
            _valueConverter = valueConverter;
            _disposeItems = disposeItems;

            FillBaseDictionary();
            RegisterToSourceEvents();
        }

        /// <summary>
        /// Method to update the source (observable) dictionary
        /// </summary>
        /// <param name="observableDictionary">The new dictionary</param>
        public void SetObservableDictionary(IObservableReadOnlyDictionary<TKey2, TValue2> observableDictionary)
        {
            // Unsubscribe first so that events from the old source cannot change the contents
            // while they are rebuilt. Then clear, which disposes items when enabled, before
            // filling from the new source.
            UnregisterFromSourceEvents();
            _sourceDictionary = observableDictionary;
            InternalClear();
            FillBaseDictionary();
            RegisterToSourceEvents();
        }

        /// <summary>
        /// Register to the events of the souce
        /// </summary>
        private void RegisterToSourceEvents()
        {
            if (_sourceDictionary != null)
            {
                _sourceDictionary.CollectionChanged += SynchronizedCollectionChanged;
            }
        }

        /// <summary>
        /// Unregister to the events of the souce
        /// </summary>
        private void UnregisterFromSourceEvents()
        {
            if (_sourceDictionary != null)
            {
                _sourceDictionary.CollectionChanged -= SynchronizedCollectionChanged;
            }
        }

        /// <summary>
        /// Fill the base dictionary
        /// </summary>
        private void FillBaseDictionary()
        {
            if (_sourceDictionary == null)
                return;

            foreach (var item in _sourceDictionary)
            {
                // Goes through base.Add because the public Add is overridden to throw.
                base.Add(_keyConverter.ConvertBack(item.Key), _valueConverter.ConvertBack(item.Value));
            }
        }

        /// <summary>
        /// Respond to the collection change of the source
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The argument</param>
        private void SynchronizedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    InternalAdd(e.NewItems.Cast<KeyValuePair<TKey2, TValue2>>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    InternalRemove(e.OldItems.Cast<KeyValuePair<TKey2, TValue2>>());
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // The old entry is removed before the new one is added, so the key is free
                    // when it is added again.
                    InternalRemove(e.OldItems.Cast<KeyValuePair<TKey2, TValue2>>());
                    InternalAdd(e.NewItems.Cast<KeyValuePair<TKey2, TValue2>>());
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Move is rejected. A dictionary source is not expected to reorder.
                    throw new NotImplementedException();
                case NotifyCollectionChangedAction.Reset:
                    InternalClear();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void InternalRemove(IEnumerable<KeyValuePair<TKey2, TValue2>> items)
        {
            foreach (var item in items)
            {
                // ConvertBack must map the same source key to a key equal to the stored one, or
                // the removal misses.
                var key = _keyConverter.ConvertBack(item.Key);
                // This must run before the removal, because DisposeItem reads the value through
                // base[key].
                DisposeItem(key);
                base.Remove(key);
            }
        }

        private void InternalAdd(IEnumerable<KeyValuePair<TKey2, TValue2>> items)
        {
            foreach (var item in items)
            {
                base.Add(_keyConverter.ConvertBack(item.Key), _valueConverter.ConvertBack(item.Value));
            }
        }

        private void InternalClear()
        {
            // Items are disposed while they are still reachable, and only then dropped.
            DisposeAllItems();
            base.Clear();
        }

        private void DisposeAllItems()
        {
            if (!_disposeItems)
                return;

            // The loop only disposes values and does not change the key set, so enumerating Keys
            // here does not invalidate the enumeration.
            foreach (var key in Keys)
            {
                DisposeItem(key);
            }
        }

        private void DisposeItem(TKey1 key)
        {
            if (!_disposeItems)
                return;

            (base[key] as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Stop listening to the source before disposing items, so that no late event touches
        /// disposed values.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnregisterFromSourceEvents();
                DisposeAllItems();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All public mutators throw. The contents change only through the source's events or
        /// SetObservableDictionary.
        /// </summary>
        public override void Add(TKey1 key, TValue1 value)
        {
            throw new NotSupportedException("Collection is read only.");
        }

        public override void AddRange(IEnumerable<KeyValuePair<TKey1, TValue1>> items)
        {
            throw new NotSupportedException("Collection is read only.");
        }

        public override void Clear()
        {
            throw new NotSupportedException("Collection is read only.");
        }

        public override bool Remove(TKey1 key)
        {
            throw new NotSupportedException("Collection is read only.");
        }

        public override void Swap(IEnumerable<KeyValuePair<TKey1, TValue1>> items)
        {
            throw new NotSupportedException("Collection is read only.");
        }

        public override TValue1 this[TKey1 key]
        {
            get { return base[key]; }
            set { throw new NotSupportedException("Collection is read only."); }

        }
    }
}
