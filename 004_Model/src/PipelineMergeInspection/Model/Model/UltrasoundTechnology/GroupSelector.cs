// ReSharper disable once CheckNamespace
namespace Minoza.Model.UltrasoundTechnology
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Collections.Generic;

    using BaseUtil.Net;
    using BaseUtil.Net.Collections;
    using BaseUtil.Net.Lock;
    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Value;
    using Minoza.Model.Tool;

    using UltrasoundFoundation;

    using static BaseUtil.Net.Extensions.Extensions;

    /// <summary>
    /// \note A group selector is always yielding a value (i.e. a group). This is a choice value and there is at least one available value in the list.
    /// </summary>
    /// <seealso cref="BaseUtil.Net.Value.IChoiceValue{T}" />
    /// <seealso cref="System.IDisposable" />
    internal class GroupSelector : IChoiceValue<IGroup>, IDisposable
    {
        private static readonly PropertyChangedEventArgs ValueEventArgs = new PropertyChangedEventArgs(nameof(Value));

        //--------------------------------------------------------------------------------
        #region Members

        private readonly IObservableReadOnlyList<IInternalGroup> _modelGroupCollection;
        /// <summary>
        /// Copy of the model collection exposed as AvailableValues. Its content is replaced only by
        /// Swap in ChangeGroup, inside a locked scope of the lock below.
        /// </summary>
        private readonly LocalObservableList<IInternalGroup> _proxyObservableList;
        private readonly NotificationLock _proxyObservableListNotificationLock = new NotificationLock();
        private readonly Func<IDisposable> _scopeStopStarterGetter;

        private readonly PropertyChangedLockable _propertyChangedLockable;
        private readonly LockableEventHandler _valueLockableChangeHandler;

        private bool _autoAdjustOnCollectionChange;
        /// <summary>
        /// Counts ValueChanged add and remove calls; HasSubscribers only reads it.
        /// </summary>
        private int _numberOfSubscribers;

        /// <summary>
        /// Index of Current in the proxy list, -1 when nothing is selected.
        /// </summary>
        private int _selectedIndex;

        #endregion Members
        //--------------------------------------------------------------------------------
        #region Properties

        /// <summary>
        /// Gets the current.
        /// </summary>
        /// <value>The current.</value>
        internal IInternalGroup Current { get; private set; }

        /// <nodoc />
        public IObservableReadOnlyList<IGroup> AvailableValues => _proxyObservableList;

        /// <nodoc />
        public bool IsEmpty => _proxyObservableList.Count == 0;

        /// <nodoc />
        public bool IsReadOnly => false;

        /// <nodoc />
        public UnitType Unit => UnitType.No;

        /// <nodoc />
        public IGroup Value
        {
            get
            {
                return Current;
            }

            set
            {
                ChangeGroup(value);
            }
        }

        #endregion Properties

        //--------------------------------------------------------------------------------
        #region Events

        /// <nodoc />
        public event EventHandler ValueChanged
        {
            add
            {
                _valueLockableChangeHandler.LockableEvent += value;
                _numberOfSubscribers++;
            }

            remove
            {
                _valueLockableChangeHandler.LockableEvent -= value;
                _numberOfSubscribers--;
            }
        }

        /// <nodoc />
         public event PropertyChangedEventHandler PropertyChanged
        {
            add => _propertyChangedLockable.PropertyChanged += value;
            remove => _propertyChangedLockable.PropertyChanged -= value;
        }

        /// <summary>
        /// There are never any value adjustments. Values are always valid.
        /// </summary>
        /// <remarks>
        /// A group selector is always yielding a value (i.e. a group). This is a choice value and there is at least one available value in the list.
        /// </remarks>
        public event ValueAdjustedEventHandler<IGroup> ValueAdjusted
        {
            // Always valid. Nothing to adjust.
            add
            {
            }

            // Always valid. Nothing to adjust.
            remove
            {
            }
        }

        /// <summary>
        /// There are never any read-only changes, since we are filtering the groups available not changing read-only.
        /// </summary>
        /// <remarks>
        /// A group selector is always yielding a value (i.e. a group). This is a choice value and there is at least one available value in the list.
        /// </remarks>
        public event EventHandler ReadOnlyChanged
        {
            // Never change in read-only property.
            // Available become null when empty.
            add
            {
            }

            remove
            {
            }
        }

        /// <summary>
        /// There is never any unit change, since value is always null or an element in <see cref="AvailableValues"/>. There is no convertible types.
        /// </summary>
        /// <remarks>
        /// A group selector is always yielding a value (i.e. a group). This is a choice value and there is at least one available value in the list.
        /// </remarks>
        public event EventHandler UnitChanged
        {
            add
            {
            }

            remove
            {
            }
        }

        #endregion Events

        //--------------------------------------------------------------------------------
        #region Public

        /// <summary>
        /// Gets or sets a value indicating whether to listen to <see cref="IGroupCollection"/> source collection changes.
        /// </summary>
        /// <value><c>true</c> if [automatic adjust on collection change]; otherwise, <c>false</c>.</value>
        public bool AutoAdjustOnCollectionChange
        {
            get => _autoAdjustOnCollectionChange;
            set
            {
                if (_autoAdjustOnCollectionChange == value)
                {
                    return;
                }

                _autoAdjustOnCollectionChange = value;
                if (_autoAdjustOnCollectionChange)
                {
                    // Subscribing also resynchronizes at once, because collection changes made
                    // while detached were not observed.
                    _modelGroupCollection.CollectionChanged += OnSourceCollectionChanged;
                    UpdateProxyGroups();
                }
                else
                {
                    _modelGroupCollection.CollectionChanged -= OnSourceCollectionChanged;
                }
            }
        }

        /// <inheritdoc />
        public GroupSelector(IObservableReadOnlyList<IInternalGroup> modelGroupCollection, Func<IDisposable> scopeStopStarterGetter, INotificationLock notificationLock)
        {
            modelGroupCollection.ThrowIfNull(nameof(modelGroupCollection));
            scopeStopStarterGetter.ThrowIfNull(nameof(scopeStopStarterGetter));

            _modelGroupCollection = modelGroupCollection;
            _proxyObservableList = new LocalObservableList<IInternalGroup>(_proxyObservableListNotificationLock);
            _scopeStopStarterGetter = scopeStopStarterGetter;

            _propertyChangedLockable = new PropertyChangedLockable(this, notificationLock);
            _valueLockableChangeHandler = new LockableEventHandler(this, notificationLock);

            // Fills the proxy list and selects the first group, or null when the model collection
            // is empty.
            UpdateProxyGroups();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _proxyObservableList?.Dispose();

            _valueLockableChangeHandler?.Dispose();
        }

        /// <nodoc />
        public bool HasSubscribers()
        {
            return _numberOfSubscribers > 0;
        }

        /// <summary>
        /// Changes the selected group to the first.
        /// </summary>
        public void SelectFirst()
        {
            // Returns when index 0 is already selected.
            if (_selectedIndex == 0 || IsEmpty)
            {
                return;
            }

            _selectedIndex = 0;
            ChangeGroup(_modelGroupCollection[_selectedIndex], _selectedIndex);
        }

        /// <summary>
        /// Changes the selected group to the last.
        /// </summary>
        public void SelectLast()
        {
            if (IsEmpty)
            {
                return;
            }

            var index = _modelGroupCollection.Count - 1;
            if (_selectedIndex == index)
            {
                return;
            }

            _selectedIndex = index;
            ChangeGroup(_modelGroupCollection[_selectedIndex], _selectedIndex);
        }

        /// <summary>
        /// Changes the selected group to the next.
        /// </summary>
        public void SelectNext()
        {
            // Also covers an empty collection: with Count 0 the bound is -1, and any index, -1
            // included, returns here.
            if (_selectedIndex >= _modelGroupCollection.Count - 1)
            {
                return; // No next.
            }

            _selectedIndex += 1;
            ChangeGroup(_modelGroupCollection[_selectedIndex], _selectedIndex);
        }

        /// <summary>
        /// Changes the selected group to the previous.
        /// </summary>
        public void SelectPrevious()
        {
            // An index of -1, meaning no selection, also returns here.
            if (_selectedIndex <= 0)
            {
                return; // No previous.
            }

            _selectedIndex -= 1;
            ChangeGroup(_modelGroupCollection[_selectedIndex], _selectedIndex);
        }

        /// <summary>
        /// To be used when an inner value changed and it must be notified to the user interface.
        /// </summary>
        public void ForceRaiseChanged()
        {
            // Raises even though Current did not change. Nothing is raised when Current is null.
            using (_scopeStopStarterGetter())
            {
                RaiseSelectionChanged();
            }
        }

        #endregion Public
        //--------------------------------------------------------------------------------
        #region Private

        private void ChangeGroup(IGroup group)
        {
            // Throws when the group is not in the proxy list by reference. Null is accepted only
            // while the list is empty.
            var groupValid = GetGroupIfValid(group);

            var selectedIndex = _proxyObservableList.IndexOf(groupValid);
            ChangeGroup(groupValid, selectedIndex);
        }

        private void ChangeGroup(IInternalGroup group, int selectedIndex)
        {
            // Interface comparison, so this is reference identity. An unchanged selection opens no
            // stop/start scope.
            if (Current == group)
            {
                return;
            }

            ChangeGroup(group, selectedIndex, null);
        }

        private void ChangeGroup(IInternalGroup group, int selectedIndex, List<IInternalGroup> newGroups)
        {
            // False when UpdateProxyGroups keeps the same selection. The list is still swapped,
            // but without the stop/start scope and without a Value notification.
            var mustRaiseValueChanged = Current != group;

            using (GetChangeGroupScopeWrapper(mustRaiseValueChanged))
            {
                Current = group;
                // Current and the index are both updated before any notification, so handlers see
                // a consistent pair.
                _selectedIndex = selectedIndex;

                using (_proxyObservableListNotificationLock.GetLockedScope())
                {
                    if (newGroups != null)
                    {
                        _proxyObservableList.Swap(newGroups);
                    }

                    if (mustRaiseValueChanged)
                    {
                        RaiseSelectionChanged();
                    }
                }
            }
        }

        /// <summary>
        /// The scope from the getter wraps the change only when the selection actually changes.
        /// </summary>
        private IDisposable GetChangeGroupScopeWrapper(bool mustStopStart)
        {
            if (mustStopStart)
            {
                return _scopeStopStarterGetter();
            }

            return NullDisposable.Instance;
        }

        private IInternalGroup GetGroupIfValid(IGroup group)
        {
            if (_proxyObservableList.Count == 0)
            {
                if (group != null)
                {
                    throw new InvalidOperationException("With empty list, can only select null.");
                }

                return null;
            }

            var groupValid = _proxyObservableList.FirstOrDefault(g => ReferenceEquals(g, group));
            if (groupValid == null)
            {
                throw new System.ComponentModel.InvalidEnumArgumentException("Requested selection is not part of the available items.");
            }

            return groupValid;
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateProxyGroups();
        }

        private void RaiseSelectionChanged()
        {
            // A change to null, for example after the last group is removed, raises nothing.
            if (Current != null)
            {
                _propertyChangedLockable.RaisePropertyChanged(ValueEventArgs);
                _valueLockableChangeHandler.RaiseEvent();
            }
        }

        private void UpdateProxyGroups()
        {
            // Snapshot of the model collection, which becomes the new proxy content through Swap.
            var availableGroups = new List<IInternalGroup>(_modelGroupCollection);

            IInternalGroup groupForSelection;
            int index;
            // Keeps the current group if it is still present. Otherwise falls back to the first
            // group, or to null with index -1 when empty. Example: if the selected group is
            // removed from three groups, index 0 is selected.
            if (!availableGroups.Contains(Current))
            {
                if (availableGroups.Count == 0)
                {
                    groupForSelection = null;
                    index = -1;
                }
                else
                {
                    groupForSelection = availableGroups[0];
                    index = 0;
                }
            }
            else
            {
                groupForSelection = Current;
                index = availableGroups.IndexOf(Current);
            }

            ChangeGroup(groupForSelection, index, availableGroups);
        }

        #endregion Private

    }
}
