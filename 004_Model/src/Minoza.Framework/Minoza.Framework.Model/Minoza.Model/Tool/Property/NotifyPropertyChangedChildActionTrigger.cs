/*
 * Forwards PropertyChanged events raised by a set of child items to this object's own
 * PropertyChanged subscribers. It listens to the children only while at least one client handler
 * is attached. ChangeSource supplies the items and an optional property-name filter. The custom
 * add and remove accessors subscribe to the children on the first client and unsubscribe after the
 * last one, and ChangeSource resubscribes when clients already exist. Every child subscription is
 * paired with a disposer in one shared composite, so clearing that composite detaches all children
 * at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;

namespace Minoza.Model.Tool.Property
{
    /// <summary>
    /// Subject: <see cref="Tool.Property.NotifyPropertyChangedChildActionTrigger"/>
    /// Role of subject implementor: NotifyCollectionChangedActionTrigger
    /// </summary>
    internal class NotifyPropertyChangedChildActionTrigger : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Holds one disposer per child subscription; Clear detaches every child, while Dispose is
        /// used only when the whole trigger is disposed.
        /// </summary>
        private readonly DisposableComposite _unsubscribers;
        /// <summary>
        /// A set, so adding the same handler twice stores it once, and a single remove drops it.
        /// </summary>
        private readonly HashSet<PropertyChangedEventHandler> _clients;
        private IEnumerable<INotifyPropertyChanged> _items;
        private string[] _propertyNameFilter;

        public bool GotClient => _clients.Count > 0;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // ClientCountChanged below still fires when a duplicate add leaves the count
                // unchanged.
                _clients.Add(value);

                // Subscribes only on the transition from zero to one client, so the children are
                // never subscribed twice. If no items have been given yet, ChangeSource does the
                // subscribing later.
                if(_clients.Count == 1 && _items != null)
                {
                    // subscribe if this is the very first client and we already have been given some items
                    SubscribeItems();
                }

                ClientCountChanged?.Invoke();
            }
            remove
            {
                _clients.Remove(value);

                if (_clients.Count == 0)
                {
                    // unsubscribe if this is the very last client
                    UnsubscribeItems();
                }

                ClientCountChanged?.Invoke();
            }
        }

        public event Action ClientCountChanged;

        public NotifyPropertyChangedChildActionTrigger()
        {
            _unsubscribers = new DisposableComposite();
            _clients = new HashSet<PropertyChangedEventHandler>();
        }

        public void Dispose()
        {
            // If no source was ever given, there are no subscriptions to dispose, and the call
            // returns without touching anything.
            if(_items == null) return;

            _unsubscribers.Dispose();
            _items = null;
            _propertyNameFilter = null;
            _clients.Clear();
        }

        public void ChangeSource(IEnumerable<INotifyPropertyChanged> items, string[] propertyNameFilter = null)
        {
            items.ThrowIfNull(nameof(items));

            // Replacing _items before unsubscribing is harmless, because each disposer captured
            // its own item and still detaches the old children.
            _items = items;
            _propertyNameFilter = propertyNameFilter;

            UnsubscribeItems();
            if(_clients.Count > 0)
            {
                // subscribe to new items if this an existing client subscribed before we were given new items
                SubscribeItems();
            }
        }

        private void UnsubscribeItems()
        {
            _unsubscribers.Clear();
        }

        private void SubscribeItems()
        {
            // The filter is checked once here to pick which handler is attached. Passing a null
            // filter to ChangeSource forwards every property change.
            if(_propertyNameFilter == null)
            {
                // subscribe to all valid items without filter
                foreach(INotifyPropertyChanged item in _items)
                {
                    item.PropertyChanged += OnItemPropertyChangedNoFilter;
                    // The lambda captures this iteration's item, so disposing it removes the
                    // handler from exactly that item.
                    _unsubscribers.Add(new DelegatedDisposer(() => item.PropertyChanged -= OnItemPropertyChangedNoFilter));
                }
            }
            else
            {
                // subscribe to all valid items with filter
                foreach(INotifyPropertyChanged item in _items)
                {
                    item.PropertyChanged += OnItemPropertyChangedFiltered;
                    _unsubscribers.Add(new DelegatedDisposer(() => item.PropertyChanged -= OnItemPropertyChangedFiltered));
                }
            }
        }

        private void OnItemPropertyChangedNoFilter(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(sender, e);
        }

        private void OnItemPropertyChangedFiltered(object sender, PropertyChangedEventArgs e)
        {
            if(_propertyNameFilter == null) return;
            // Forwards only on an exact name match. For example, with the filter {"Name"}, a
            // change to "Name" passes and a change to "Size" is dropped.
            if(!_propertyNameFilter.Contains(e.PropertyName)) return;

            RaisePropertyChanged(sender, e);
        }

        private void RaisePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Iterates over a snapshot, so a client may add or remove handlers while being
            // notified without invalidating the loop.
            foreach(var subscriber in _clients.ToArray())
            {
                subscriber(sender, e);
            }
        }
    }
}
