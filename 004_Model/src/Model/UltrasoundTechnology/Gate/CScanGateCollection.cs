using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
   /// <summary>
   /// A collection of gates suitable for use with the Us indication
   /// and CScan display item. It exposes the collection items in a
   /// read only manner and manages the allow selection of the current
   /// gate from the internal collection.
   /// </summary>
   public class CScanGateCollection<TKey> : ObservableReadOnlyGateCollection<TKey>, ICScanGateCollection<TKey>
   {
      // Currently Current Gate. The Selector relies on this being a choice value
      // because we want to swap the underlying 'available gates ' collection while
      // keeping the selector itself still alive.
      private readonly ChoiceValue<IGate> _selectorValue;
      private readonly ObservableList<IGate> _selectorAllValues;
      private readonly ChoiceProperty<IGate> _selector;
      private readonly NotificationLock _selectorLock;

      /// <summary>
      /// When we're swapping The base collection events must
      /// still fire but manipulation of the gates themselves is
      /// not allowed.
      /// </summary>
      private bool _swapping;

      public IChoiceProperty<IGate> Selector
      {
         get { return _selector; }
      }

      public CScanGateCollection() : base( NotificationLockProvider.Instance.PropertyChangedLock )
      {
         INotificationLock notificationLock = NotificationLockProvider.Instance.PropertyChangedLock;

         _selectorLock = new NotificationLock( notificationLock );
         ChoiceValueBuilder<IGate> valueBuilder;
         using( BuilderUtils.CreateChoiceValueBuilder( out valueBuilder, _selectorLock ) )
         {
            _selectorAllValues = new LocalObservableList<IGate>( _selectorLock );
            _selectorValue = valueBuilder.SetValue( null ).SetAvailableItemsExternal( _selectorAllValues ).BuildResult( "Selector_Value" );
         }

         ChoicePropertyBuilder<IGate> propertyBuilder;
         using( BuilderUtils.CreateChoicePropertyBuilder( out propertyBuilder, _selectorLock ) )
            _selector = propertyBuilder.SetSourceValue( _selectorValue ).BuildResult( "Selector_Property" );
      }

      /// <summary>
      /// Set the contents of the entire collection at once, including
      /// the currently selected gate.
      /// </summary>
      /// <param name="items">List of the new gates</param>
      /// <param name="selectedGate">The index of the gate to select</param>
      public void SetContents( IEnumerable<KeyValuePair<TKey, IGate>> items, TKey selectedGate )
      {
         // Materialised once because the items are read twice, by the base swap and by the
         // selector swap; a lazy sequence would otherwise be enumerated again.
         var itemsList = items.ToList( );

         using( CollectionChangedLockable.GetLockedScopeNoAccumulation( ) )
         {
            // While set, Add and AddRange accept items and Clear leaves the selector alone; any
            // other time they throw or reset the selector.
            _swapping = true;
            base.Swap( itemsList );
            _swapping = false;
         }

         // The selector is updated in its own lock scope after the gates, so its available values
         // always come from the same list as the collection.
         using( _selectorLock.GetLockedScope( ) )
         {
            _selectorAllValues.Swap( itemsList.Select( item => item.Value ) );
            // If no key matches, FirstOrDefault yields a default pair whose Value is null, so the
            // selection is cleared.
            _selectorValue.Value = itemsList.FirstOrDefault( item => item.Key.Equals( selectedGate ) ).Value;
         }

         // A single Reset is raised only after both the gates and the selector are updated, so
         // listeners never see them disagree.
         RaiseCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
      }

      /// <summary>
      /// Only callable from inside SetContents; items enter this collection through that method
      /// alone.
      /// </summary>
      public override void Add( TKey key, IGate value )
      {
         if( !_swapping )
            throw new NotSupportedException( "Cannot directly add items this this collection. Use SetContents instead." );
         base.Add( key, value );
      }

      public override void AddRange( IEnumerable<KeyValuePair<TKey, IGate>> items )
      {
         if( !_swapping )
            throw new NotSupportedException( "Cannot directly add items this this collection. Use SetContents instead." );
         base.AddRange( items );
      }

      /// <summary>
      /// Removal and external swaps always throw; SetContents is the only way to change the
      /// contents.
      /// </summary>
      public override bool Remove( TKey key )
      {
         throw new NotSupportedException( );
      }

      public override void Swap( IEnumerable<KeyValuePair<TKey, IGate>> items )
      {
         throw new NotSupportedException( );
      }

      /// <summary>
      /// Gates are disposed before they are removed, since the collection owns them once added.
      /// </summary>
      public override void Clear( )
      {
         DisposeAllItems();

         base.Clear();

         // During a swap SetContents updates the selector itself, so it is left untouched here.
         if( _swapping )
            return;

         _selectorAllValues.Clear();
         _selectorValue.Value = null;
      }

      private void DisposeAllItems()
      {
         foreach( var gate in Values )
         {
            var disposable = gate as IDisposable;
            if( null == disposable )
               continue;

            disposable.Dispose( );
         }
      }

      /// <summary>
      /// Managed cleanup only when disposing; the selector lock is disposed last because the list
      /// and property were built on it.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         base.Dispose( disposing );
         if( !disposing )
            return;
         DisposeAllItems( );
         _selectorAllValues.Dispose( );
         _selector.Dispose( );
         _selectorLock.Dispose( );
      }

      /// <summary>
      /// Sets whether the current gate selector is read only.
      /// </summary>
      public void SetCurrentGateReadOnly( bool isReadOnly )
      {
         _selector.IsReadOnly = isReadOnly;
      }

      public void SetSelection( TKey key )
      {
         IGate item;
         // An unknown key leaves the current selection unchanged.
         if( !TryGetValue( key, out item ) ) return;
         _selector.SetValue( item );
      }
   }
}
