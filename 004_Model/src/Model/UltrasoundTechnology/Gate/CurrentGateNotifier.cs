/*
 * Tracks the gate selector of the formation that is current in the current group and republishes
 * it. A formation change rebuilds everything from that formation's CScan gate accessor. A change
 * to its AreGatesByContext flag fetches a new selector from the same accessor. Each rebuild
 * mirrors the selector's available gates into a GateID-keyed collection and follows that list's
 * changes. GateSelectionChanged fires after each of these and whenever the selector's value
 * changes, so listeners reread GateSelector rather than keeping it.
 */
using System;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
   internal sealed class CurrentGateNotifier : ICurrentGateNotifier
   {
      /// <summary>
      /// Keyed copy of GateSelector.AvailableValues, built with a null notification lock and
      /// refilled wholesale on every change.
      /// </summary>
      private readonly ObservableReadOnlyGateCollection<GateID> _availableGates;
      private ICurrentFormationNotifier _currentFormationNotifier;
      private ICScanGateAccessor _currentGateAccessor;
      private PropertyChangeActionTrigger _gateByContextActionTrigger;
      private PropertyChangeActionTrigger _currentGateSelectorActionTrigger;

      /// <summary>
      /// True only while the current formation supplied an accessor; false when the formation
      /// notifier is invalid or the formation type is Invalid.
      /// </summary>
      public bool IsValid
      {
         get { return _currentGateAccessor != null; }
      }

      public IObservableReadOnlyGateCollection<GateID> AvailableGates
      {
         get { return _availableGates; }
      }

      /// <summary>
      /// Taken from the current accessor and replaced on each rebuild, so it is null whenever
      /// IsValid is false.
      /// </summary>
      public IChoiceProperty<IGate> GateSelector { get; private set; }

      public event Action GateSelectionChanged;

      public CurrentGateNotifier( ICurrentFormationNotifier currentFormationNotifier )
      {
         _currentFormationNotifier = currentFormationNotifier ?? throw new ArgumentNullException( "currentFormationNotifier" );
         _availableGates = new ObservableReadOnlyGateCollection<GateID>( null );

         _currentFormationNotifier.CurrentFormationTypeChanged += OnCurrentGroupCurrentFormationChanged;
         Update();
      }

      public void ChangeSelection( IGate gate )
      {
         GateSelector.Value = gate;
      }

      public void Dispose()
      {
         // Unsubscribes from the selector's list and from the formation notifier before dropping
         // the references, then empties the mirrored collection.
         _currentGateAccessor = null;
         if( GateSelector != null )
            GateSelector.AvailableValues.CollectionChanged -= OnAvailableGatesChanged;
         GateSelector = null;
         if( _currentFormationNotifier != null )
            _currentFormationNotifier.CurrentFormationTypeChanged -= OnCurrentGroupCurrentFormationChanged;
         _currentFormationNotifier = null;

         _gateByContextActionTrigger?.Dispose();
         _gateByContextActionTrigger = null;

         _currentGateSelectorActionTrigger?.Dispose();
         _currentGateSelectorActionTrigger = null;

         _availableGates.Clear();
      }

      private void Update()
      {
         // The old AreGatesByContext trigger is disposed first so the previous accessor can no
         // longer call back into this instance.
         _gateByContextActionTrigger?.Dispose();
         _gateByContextActionTrigger = null;

         if( !_currentFormationNotifier.IsValid || _currentFormationNotifier.CurrentGroupCurrentFormationType == FormationType.Invalid )
         {
            _currentGateAccessor = null;
         }
         else
         {
            var ultrasoundFormation = _currentFormationNotifier.CurrentGroupFormationSettings.UltrasoundFormation.Value;
            _currentGateAccessor = ultrasoundFormation.CScanGateAccessor;
            _gateByContextActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger( _currentGateAccessor.AreGatesByContext, OnGateByContextChange );
         }

         UpdateGateCollection();
      }

      private void UpdateGateCollection()
      {
         _currentGateSelectorActionTrigger?.Dispose();
         _currentGateSelectorActionTrigger = null;

         // Detach from the previous selector's list before replacing it; otherwise its changes
         // would keep refilling _availableGates.
         if( GateSelector != null )
            GateSelector.AvailableValues.CollectionChanged -= OnAvailableGatesChanged;
         GateSelector = _currentGateAccessor?.GetCurrentGateSelector();

         if( GateSelector == null )
         {
            _availableGates.Clear();
            return;
         }

         GateSelector.AvailableValues.CollectionChanged += OnAvailableGatesChanged;

         UpdateAvailableGates();

         _currentGateSelectorActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger( GateSelector, OnCurrentGateChanged );
      }

      private void OnAvailableGatesChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
      {
         UpdateAvailableGates();
      }

      private void UpdateAvailableGates()
      {
         // Each available gate is keyed by its ID cast to GateID, so a gate whose ID equals
         // GateID.Gate_B is stored under Gate_B; Swap then replaces the whole content in one step.
         var hashSet = new System.Collections.Generic.HashSet<System.Collections.Generic.KeyValuePair<GateID, IGate>>(
            from gate in GateSelector.AvailableValues
            select new System.Collections.Generic.KeyValuePair<GateID, IGate>( (GateID)gate.ID, gate ) );
         _availableGates.Swap( hashSet );
      }

      private void OnCurrentGateChanged( IGate obj )
      {
         GateSelectionChanged?.Invoke();
      }

      private void OnGateByContextChange( bool obj )
      {
         // Only the selector and its mirror are rebuilt here; the accessor and the
         // AreGatesByContext trigger are kept, unlike a formation change, which goes through
         // Update.
         UpdateGateCollection();
         GateSelectionChanged?.Invoke();
      }

      private void OnCurrentGroupCurrentFormationChanged()
      {
         Update();
         GateSelectionChanged?.Invoke();
      }
   }
}
