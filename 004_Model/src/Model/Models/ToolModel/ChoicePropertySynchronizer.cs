using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Tool.Property
{
  /// <summary>
  /// Converts the items in a source choice property to an observable collection of item in the designated converter.
  /// </summary>
  /// <typeparam name="TItem">The type of item.</typeparam>
  /// <typeparam name="TSource">The type of source.</typeparam>
  internal class ChoicePropertySynchronizer<TItem, TSource> : IDisposable
  {
    #region Fields

    /// <summary>
    /// The source property.
    /// </summary>
    private readonly IChoiceProperty<TSource> _sourceProperty;

    /// <summary>
    /// The converter of source item to target area.
    /// </summary>
    private readonly IConverter<TSource, TItem> _converter;

    /// <summary>
    /// The list of items of this property.
    /// </summary>
    private ObservableList<TItem> _items;

    /// <summary>
    /// The dictionary of source items as keys and the image of these source items after going through the <see cref="_converter"/> as values.
    /// </summary>
    private IDictionary<TSource, TItem> _itemsMap;

    /// <summary>
    /// The target property.
    /// </summary>
    private IChoiceProperty<TItem> _targetProperty;

    /// <summary>
    /// The object to detect and notify changes in the input's selected item.
    /// </summary>
    private PropertyChangeActionTrigger _selectedItemListener;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the available items.
    /// </summary>
    public IObservableReadOnlyList<TItem> AvailableItems
    {
      get
      {
        return _items;
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ChoicePropertySynchronizer&lt;TItem,TSource&gt;"/> class.
    /// </summary>
    /// <param name="sourceProperty">The source property.</param>
    /// <param name="converter">The converter.</param>
    public ChoicePropertySynchronizer(IChoiceProperty<TSource> sourceProperty, IConverter<TSource, TItem> converter)
    {
      _sourceProperty = sourceProperty;

      _items = new LocalObservableList<TItem>();
      _itemsMap = new Dictionary<TSource, TItem>();

      _converter = converter;

      // Items are converted once here, before any binding. Bind later reuses these targets by
      // source key instead of converting again.
      AddItems(_sourceProperty.AvailableValues);
    }

    #endregion

    #region (De)Constructors

    /// <summary>
    /// Releases all resources used by this instance.
    /// </summary>
    public void Dispose()
    {
      // The check is needed because Unbind throws when nothing is bound.
      if (_targetProperty != null)
      {
        Unbind();
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Binds the target property.
    /// </summary>
    /// <param name="targetProperty">The target property.</param>
    /// <exception cref="System.InvalidOperationException">Already listening for changes</exception>
    public virtual void Bind(IChoiceProperty<TItem> targetProperty)
    {
      if (_targetProperty != null)
      {
        throw new InvalidOperationException("Already listening for changes");
      }

      _targetProperty = targetProperty;

      // Reset, then copy the selection, then subscribe. Subscribing first could apply a collection
      // change to a list that is about to be rebuilt.
      ResetItems();
      HandleSelectedItemChange(_sourceProperty.Value);

      _sourceProperty.AvailableValues.CollectionChanged += HandleCollectionChange;
      _selectedItemListener = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_sourceProperty, HandleSelectedItemChange);
    }

    /// <summary>
    /// Unbinds the target property.
    /// </summary>
    /// <exception cref="System.InvalidOperationException">Not currently listening for changes</exception>
    public virtual void Unbind()
    {
      if (_targetProperty == null)
      {
        throw new InvalidOperationException("Not currently listening for changes");
      }
      
      _targetProperty = null;

      // Unbinding leaves the old list with whoever holds it and starts a new empty one. _itemsMap
      // is kept, so a later Bind reuses those converted targets.
      _items = new LocalObservableList<TItem>();
      _sourceProperty.AvailableValues.CollectionChanged -= HandleCollectionChange;
      _selectedItemListener.Dispose();

      _selectedItemListener = null;
    }

    /// <summary>
    /// Tries to get an item.
    /// </summary>
    /// <param name="sourceItem">A source item.</param>
    /// <param name="item">The target item that will be an image of the source item after going through the <see cref="_converter"/>.</param>
    /// <returns>True if <paramref name="sourceItem"/> exists in the collection, false otherwise.</returns>
    protected bool TryGetItem(TSource sourceItem, out TItem item)
    {
      return _itemsMap.TryGetValue(sourceItem, out item);
    }

    /// <summary>
    /// Sets the selected <paramref name="item"/>.
    /// </summary>
    /// <param name="item">The item to set as the selected value of this property.</param>
    protected void SetSelectedItem(TItem item)
    {
      _targetProperty.Value = item;
    }

    /// <summary>
    /// Handles the collection change.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
    private void HandleCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          AddItems(e.NewItems.Cast<TSource>(), e.NewStartingIndex);
          break;
        case NotifyCollectionChangedAction.Remove:
          RemoveItems(e.OldItems.Cast<TSource>(), e.OldStartingIndex);
          break;
        case NotifyCollectionChangedAction.Replace:
          ReplaceItems(e.OldItems.Cast<TSource>(), e.NewItems.Cast<TSource>(), e.NewStartingIndex);

          // A replacement can remove or swap the target of the currently selected source item, so
          // the selection is copied again.
          TrySelectItem(_sourceProperty.Value);
          break;
        case NotifyCollectionChangedAction.Move:
          MoveItems(e.OldStartingIndex, e.NewStartingIndex, e.OldItems.Count);
          break;
        case NotifyCollectionChangedAction.Reset:
          ResetItems();
          break;
      }
    }

    /// <summary>
    /// Handles the selected item change.
    /// </summary>
    /// <param name="sourceItem">The source item of the items.</param>
    private void HandleSelectedItemChange(TSource sourceItem)
    {
      TrySelectItem(sourceItem);
    }

    /// <summary>
    /// Tries to select an item in <see cref="_items"/> and sets <see cref="_targetProperty"/> value as this object if so.
    /// </summary>
    /// <param name="sourceItem">A source item.</param>
    private void TrySelectItem(TSource sourceItem)
    {
      // Null is handled first because dictionary lookups throw on a null key. A null source
      // selection clears the target.
      if (sourceItem == null)
      {
        _targetProperty.Value = default(TItem);
        return;
      }

      TItem targetItem;
      // A source item without a mapped target leaves the target's selection unchanged.
      if (TryGetItem(sourceItem, out targetItem))
      {
        _targetProperty.Value = targetItem;
      }
    }

    /// <summary>
    /// Adds source items to the itemsMap as well as the <see cref="_items"/> at <paramref name="index" />.
    /// </summary>
    /// <param name="sourceItems">The source items.</param>
    /// <param name="index">The index where to insert this source items.</param>
    private void AddItems(IEnumerable<TSource> sourceItems, int index = -1)
    {
      // A negative index means the items are appended at the end.
      if (index < 0)
      {
        index = _items.Count;
      }

      foreach (var sourceItem in sourceItems)
      {
        var targetItem = CreateTargetItem(sourceItem);
        // Dictionary.Add throws on a duplicate or null source item, so source values must be
        // unique and non-null.
        _itemsMap.Add(sourceItem, targetItem);
        _items.Insert(index, targetItem);
        ++index;
      }
    }

    /// <summary>
    /// Removes the items from the itemsMap as well as the <see cref="_items"/> at <paramref name="index" />.
    /// </summary>
    /// <param name="sourceItems">The source items.</param>
    /// <param name="index">The index where to start removing items. If not provided, the index will be deduced using the <paramref name="sourceItems"/></param>
    private void RemoveItems(IEnumerable<TSource> sourceItems, int index = -1)
    {
      foreach (var sourceItem in sourceItems)
      {
        // With a known index, removal always happens at that position, because later items shift
        // down. Removing 2 items at index 3 takes positions 3 and 4.
        if (index >= 0)
        {
          _items.RemoveAt(index);
        }
        else
        {
          _items.Remove(_itemsMap[sourceItem]);
        }


        _itemsMap.Remove(sourceItem);
      }
    }

    /// <summary>
    /// Replaces the <paramref name="oldItems"/> with <paramref name="newItems"/> in both the itemsMap and the <see cref="_items"/> at <paramref name="index" />.
    /// </summary>
    /// <param name="oldItems">The old source items.</param>
    /// <param name="newItems">The new source items.</param>
    /// <param name="index">The index where to replace the source items.</param>
    private void ReplaceItems(IEnumerable<TSource> oldItems, IEnumerable<TSource> newItems, int index = -1)
    {
      if (index < 0)
      {
        // Without an index, the position of the first old item's target is used.
        index = _items.IndexOf(_itemsMap[oldItems.First()]);
      }

      if (index < 0)
      {
        throw new InvalidOperationException("Item does not exist");
      }

      //keep a dictionary of old source items with their target item image in case the source item is reused in the end
      var itemsMap = new Dictionary<TSource, TItem>();
      // Old keys are removed from the map first, so a new item equal to an old one reuses its
      // target and Add does not hit a duplicate key.
      foreach (var sourceItem in oldItems)
      {
        itemsMap.Add(sourceItem, _itemsMap[sourceItem]);
        _itemsMap.Remove(sourceItem);
      }

      var currentIndex = 0;
      foreach (var sourceItem in newItems)
      {
        //get the target item if the item already existed
        var targetItem = GetOrCreateTargetItem(sourceItem, itemsMap);

        // New targets overwrite consecutive slots starting at index, one per new source item.
        _items[index + currentIndex] = targetItem;
        _itemsMap.Add(sourceItem, targetItem);

        ++currentIndex;
      }
    }

    /// <summary>
    /// Moves items in both the itemsMap and the <see cref="_items"/> from <paramref name="oldIndex"/> to <paramref name="newIndex" />.
    /// </summary>
    /// <param name="oldIndex">The old index where to start moving the items.</param>
    /// <param name="newIndex">The new index where to start moving the items.</param>
    /// <param name="count">The number of items to move.</param>
    private void MoveItems(int oldIndex, int newIndex, int count)
    {
      var movedItemList = new TItem[count];

      for (int i = 0; i < count; ++i)
      {
        // Removing repeatedly at oldIndex collects a contiguous block, since later items shift
        // down after each removal.
        var currentIndex = oldIndex;

        movedItemList[i] = _items[currentIndex];

        _items.RemoveAt(currentIndex);
      }

      for (int i = 0; i < count; ++i)
      {
        // newIndex is applied to the shortened list. For [A,B,C,D,E] with old 1, new 3 and count
        // 2, B and C are removed to give [A,D,E], and inserting them gives [A,D,E,B,C]. The map
        // needs no change because the keys stay the same.
        _items.Insert(newIndex + i, movedItemList[i]);
      }
    }

    /// <summary>
    /// Resets the <see cref="_items"/> collection, associating it with the new list of items from the source property <see cref="_sourceProperty"/>.
    /// </summary>
    private void ResetItems()
    {
      var oldItemsMap = _itemsMap;
      _itemsMap = new Dictionary<TSource, TItem>();

      var newList = new List<TItem>(_sourceProperty.AvailableValues.Count);

      foreach (var sourceItem in _sourceProperty.AvailableValues)
      {
        // Targets of source items that survive keep their identity. Only new source items go
        // through the converter.
        var targetItem = GetOrCreateTargetItem(sourceItem, oldItemsMap);

        _itemsMap.Add(sourceItem, targetItem);

        newList.Add(targetItem);
      }

      // The map and the new list are complete before _items changes. Targets of source items that
      // are gone are dropped with the old map.
      _items.Swap(newList);
    }

    /// <summary>
    /// Gets the target item equivalent to the source item or creates a new one if none exists in the items map.
    /// </summary>
    /// <param name="sourceItem">A source item.</param>
    /// <param name="itemsMap">The items map of source items as keys and their target image as value.</param>
    /// <returns>A target item.</returns>
    private TItem GetOrCreateTargetItem(TSource sourceItem, IDictionary<TSource, TItem> itemsMap)
    {
      TItem targetItem;

      if (itemsMap.TryGetValue(sourceItem, out targetItem) == false)
      {
        targetItem = CreateTargetItem(sourceItem);
      }
      return targetItem;
    }

    /// <summary>
    /// Creates a target item.
    /// </summary>
    /// <param name="sourceItem">The source item to create the target item from.</param>
    /// <returns>The target item.</returns>
    private TItem CreateTargetItem(TSource sourceItem)
    {
      return _converter.Convert(sourceItem);
    }

    #endregion
  }
}
