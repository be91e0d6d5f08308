/*
 * Gate dictionary that can forward Value changes of each gate's EventType, PeakType or IsEnabled
 * to subscribers, so they need not track individual gates. Each kind has its own trigger, created
 * the first time its property is read. When a trigger's client count changes, triggers without
 * clients are disposed and those with clients are pointed at the current gates. While at least one
 * trigger has a client, the collection listens to its own CollectionChanged and re-points the
 * triggers whenever the gates change.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value;
using Minoza.Model.Tool.Property;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
   public class ObservableReadOnlyGateCollection<TKey> : ObservableDictionary<TKey, IGate>, IObservableReadOnlyGateCollection<TKey>
   {
      private NotifyPropertyChangedChildActionTrigger _childrenEventTypeTrigger;
      private NotifyPropertyChangedChildActionTrigger _childrenPeakTypeTrigger;
      private NotifyPropertyChangedChildActionTrigger _childrenIsEnabledTrigger;
      /// <summary>
      /// Guards against attaching or detaching the self-handler twice; records whether
      /// OnBaseCollectionChanged is currently attached.
      /// </summary>
      private bool _selfListening = false;

      /// <summary>
      /// Only the Value property of each child observable is forwarded.
      /// </summary>
      private static readonly string[] PropertyToRaise = new[] { nameof( ObservableValue<int>.Value) };

      public INotifyPropertyChanged ChildEventTypeChanged
      {
         get
         {
            // Created lazily; after being disposed for lack of clients, it is recreated on the
            // next read.
            if( null == _childrenEventTypeTrigger )
            {
               _childrenEventTypeTrigger = new NotifyPropertyChangedChildActionTrigger( );
               _childrenEventTypeTrigger.ClientCountChanged += OnClientCountChanged;
            }
            return _childrenEventTypeTrigger;
         }
      }

      public INotifyPropertyChanged ChildPeakTypeChanged
      {
         get
         {
            if( null == _childrenPeakTypeTrigger )
            {
               _childrenPeakTypeTrigger = new NotifyPropertyChangedChildActionTrigger( );
               _childrenPeakTypeTrigger.ClientCountChanged += OnClientCountChanged;
            }
            return _childrenPeakTypeTrigger;
         }
      }

      public INotifyPropertyChanged ChildIsEnabledChanged
      {
         get
         {
            if( null == _childrenIsEnabledTrigger )
            {
               _childrenIsEnabledTrigger = new NotifyPropertyChangedChildActionTrigger( );
               _childrenIsEnabledTrigger.ClientCountChanged += OnClientCountChanged;
            }
            return _childrenIsEnabledTrigger;
         }
      }

      public ObservableReadOnlyGateCollection( INotificationLock notificationLock )
         : base( notificationLock )
      {

      }

      private void UpdateSelfSubscription()
      {
         // The null-conditionals are needed because UpdateSubscriptions may have just disposed and
         // nulled a trigger.
         bool doListen = _childrenEventTypeTrigger?.GotClient == true ||
                         _childrenPeakTypeTrigger?.GotClient == true ||
                         _childrenIsEnabledTrigger?.GotClient == true;

         if( doListen == _selfListening )
            return;

         _selfListening = doListen;
         if( _selfListening )
         {
            CollectionChanged += OnBaseCollectionChanged;
         }
         else
         {
            CollectionChanged -= OnBaseCollectionChanged;
         }
      }

      private void OnBaseCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
      {
         UpdateSubscriptions();
      }

      private void OnClientCountChanged()
      {
         // UpdateSubscriptions runs first, so a trigger that lost its last client is already gone
         // when deciding whether to keep listening to the collection.
         UpdateSubscriptions();
         UpdateSelfSubscription();
      }

      private void UpdateSubscriptions()
      {
         // A trigger with a client is re-pointed at the gates present now; after a swap from gates
         // A and B to A, B and I, all three EventType values are watched.
         if( null != _childrenEventTypeTrigger )
         {
            if( !_childrenEventTypeTrigger.GotClient )
            {
               _childrenEventTypeTrigger?.Dispose();
               _childrenEventTypeTrigger = null;
            }
            else
               SubscribeEventType( );
         }

         if( null != _childrenPeakTypeTrigger )
         {
            if( !_childrenPeakTypeTrigger.GotClient )
            {
               _childrenPeakTypeTrigger?.Dispose();
               _childrenPeakTypeTrigger = null;
            }
            else
               SubscribePeakType( );
         }

         if( null != _childrenIsEnabledTrigger )
         {
            if( !_childrenIsEnabledTrigger.GotClient )
            {
               _childrenIsEnabledTrigger?.Dispose();
               _childrenIsEnabledTrigger = null;
            }
            else
               SubscribeIsEnabled( );
         }
      }

      private void SubscribeEventType( )
      {
         // Collects the EventType observable of each gate currently in Values.
         var allEventTypes = from gate in Values select gate.EventType;
         _childrenEventTypeTrigger.ChangeSource( allEventTypes, PropertyToRaise );
      }

      private void SubscribePeakType( )
      {
         var allPeakType = from gate in Values select gate.PeakType;
         _childrenPeakTypeTrigger.ChangeSource( allPeakType, PropertyToRaise );
      }

      private void SubscribeIsEnabled( )
      {
         var allIsEnabled= from gate in Values select gate.IsEnabled;
         _childrenIsEnabledTrigger.ChangeSource( allIsEnabled, PropertyToRaise );
      }
   }
}
