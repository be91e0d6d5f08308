/*
 * Read-only observable view whose backing gate list can be swapped at run time. Changes to that
 * list are forwarded as the view's own CollectionChanged, and a swap is announced as a Reset
 * followed by an Add of the whole new list. Only CollectionChanged is supported; subscribing to
 * Changed or Changing throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using BaseUtil.Net.Collections;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
   internal sealed class GateCollectionProxy : IObservableReadOnlyList<Gate>, IDisposable
   {
      /// <summary>
      /// Null until SetSourceList is first called, so the indexer, Count and enumeration need it to
      /// have been called.
      /// </summary>
      private LocalObservableList<Gate> _sourceGates;

      public Gate this[int index] { get { return _sourceGates[ index ]; } }

      public int Count { get { return _sourceGates.Count; } }

      public event EventHandler Changed
      {
         add { throw new NotSupportedException( "This should not be in the interface and should never get called." ); }
         remove { throw new NotSupportedException( "This should not be in the interface and should never get called." ); }
      }

      public event EventHandler Changing 
      {
         add { throw new NotSupportedException( "This should not be in the interface and should never get called." ); }
         remove { throw new NotSupportedException( "This should not be in the interface and should never get called." ); }
      }

      public event NotifyCollectionChangedEventHandler CollectionChanged;

      public IEnumerator<Gate> GetEnumerator()
      {
         return _sourceGates.GetEnumerator();
      }

      public void SetSourceList( LocalObservableList<Gate> sourceGates )
      {
         if( null == sourceGates )
            throw new ArgumentNullException( "sourceGates" );

         // The old source is detached before the new one is attached, so only one list feeds this
         // proxy at a time.
         UnregisterFromSourceGateEvents( );
         _sourceGates = sourceGates;
         _sourceGates.CollectionChanged += OnSourceCollectionChanged;

         CollectionChanged?.Invoke( this, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
         // After the Reset, this Add event lists every gate of the new source as new items.
         CollectionChanged?.Invoke( this, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, _sourceGates ) );
      }

      IEnumerator IEnumerable.GetEnumerator( )
      {
         return _sourceGates.GetEnumerator();
      }

      private void UnregisterFromSourceGateEvents( )
      {
         if( _sourceGates != null )
            _sourceGates.CollectionChanged -= OnSourceCollectionChanged;
      }

      public void Dispose()
      {
         // Only detaches from the source; the source list itself is not disposed and stays with
         // whoever supplied it.
         UnregisterFromSourceGateEvents();
      }

      private void OnSourceCollectionChanged( object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs )
      {
         // Event arguments are passed on unchanged, with this proxy as the sender.
         CollectionChanged?.Invoke( this, notifyCollectionChangedEventArgs );
      }
   }
}
