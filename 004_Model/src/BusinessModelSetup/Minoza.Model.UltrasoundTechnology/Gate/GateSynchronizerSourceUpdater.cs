/*
 * Keeps the synchronization sources offered by each gate of a group up to date, and converts
 * between gate synchronization types and synchronization sources. When the group's gate list
 * changes, or the Value of the A-scan synchronization choice changes, every gate is told to
 * refresh its available sources. UpdateFormationType triggers the same full refresh, while
 * UpdateAvailableSynchronizationSource refreshes every gate except the one that changed. The event
 * handlers stay attached from construction until Dispose.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    internal sealed class GateSynchronizerSourceUpdater : IGateSynchronizerSourceUpdater, IDisposable
    {
        private readonly IObservableReadOnlyList<IInternalGate> _modelGroupGates;
        private readonly IChoiceProperty<AScanSynchronizationType> _aScanSynchronization;

        public bool IsAScanSynchronizationEnabled
        {
            // Synchronization counts as enabled only for the AvailableInGroup choice; any other
            // value counts as disabled.
            get { return _aScanSynchronization.Value == AScanSynchronizationType.AvailableInGroup; }
        }

        public GateSynchronizerSourceUpdater(IObservableReadOnlyList<IInternalGate> modelGroupGates, IChoiceProperty<AScanSynchronizationType> aScanSynchronization)
        {
            _modelGroupGates = modelGroupGates;
            _modelGroupGates.CollectionChanged += OnModelGroupGatesChanged;

            _aScanSynchronization = aScanSynchronization;
            _aScanSynchronization.PropertyChanged += OnAScanSynchronizationTypeChanged;
        }

        public void Dispose()
        {
            // Detaching here stops the gate list and the choice property from calling into this
            // object after disposal.
            _modelGroupGates.CollectionChanged -= OnModelGroupGatesChanged;
            _aScanSynchronization.PropertyChanged -= OnAScanSynchronizationTypeChanged;
        }

        public void UpdateAvailableSynchronizationSource(GateID changedGateId)
        {
            foreach (var gate in _modelGroupGates)
            {
                // The changed gate is skipped, so only the other gates recompute the sources they
                // can sync to. GateID is compared through its integer value.
                if (gate.ID != (int) changedGateId)
                {
                    gate.UpdateAvailableSynchronizationSource();
                }
            }
        }

        /// <summary>
        /// The formation type argument is not read; any call simply refreshes every gate.
        /// </summary>
        public void UpdateFormationType(FormationType formationType)
        {
            SynchronizeAllGateSourceAvailableValues();
        }

        /// <summary>
        /// Gate index 0 stands for gate A and 1 for gate B. End-of-gate types map to the Positive
        /// event, and height of gate B maps to the Bidirectional event. Every other type,
        /// HeightOfGateA included, yields the main bang source.
        /// </summary>
        public static SynchronizationSource SynchronizationTypeToSource(GateSynchronizationType gateSynchronizationType)
        {
            if (gateSynchronizationType == GateSynchronizationType.EndOfGateB)
            {
                return SynchronizationSource.CreateGate(1, Minoza.BusinessCore.GateEventType.Positive);
            }

            if (gateSynchronizationType == GateSynchronizationType.HeightOfGateB)
            {
                return SynchronizationSource.CreateGate(1, Minoza.BusinessCore.GateEventType.Bidirectional);
            }

            if (gateSynchronizationType == GateSynchronizationType.EndOfGateA)
            {
                return SynchronizationSource.CreateGate(0, Minoza.BusinessCore.GateEventType.Positive);
            }

            return SynchronizationSource.CreateMainBang();
        }

        public static GateSynchronizationType SynchronizationSourceToType(SynchronizationSource synchronizationSource)
        {
            // Indeed, the source of A-Scan synchronization can be only other gates owned by the same group, 
            // which is why we only handle gate sources here.
            var gateEvent = synchronizationSource.GateEvent;

            // A source with no gate ID, or with an ID other than 0 or 1, falls through to
            // HeightOfGateA. For gates 0 and 1, a Bidirectional event gives a height type and any
            // other event gives an end type.
            if (synchronizationSource.GateId != null)
            {
                switch (synchronizationSource.GateId.Value)
                {
                    case 0:
                        return gateEvent == Minoza.BusinessCore.GateEventType.Bidirectional ? GateSynchronizationType.HeightOfGateA : GateSynchronizationType.EndOfGateA;
                    case 1:
                        return gateEvent == Minoza.BusinessCore.GateEventType.Bidirectional ? GateSynchronizationType.HeightOfGateB : GateSynchronizationType.EndOfGateB;
                }
            }

            return GateSynchronizationType.HeightOfGateA;
        }

        public static GateSynchronizationType GetGateSynchronizationType(GateID gateId, GateEventType gateEventType)
        {
            // Same mapping as SynchronizationSourceToType, but taking a GateID and this
            // GateEventType; any gate other than A or B gives HeightOfGateA.
            switch (gateId)
            {
                case GateID.GateA:
                    {
                        return gateEventType == GateEventType.Bidirectional ? GateSynchronizationType.HeightOfGateA : GateSynchronizationType.EndOfGateA;
                    }

                case GateID.GateB:
                    {
                        return gateEventType == GateEventType.Bidirectional ? GateSynchronizationType.HeightOfGateB : GateSynchronizationType.EndOfGateB;
                    }
            }

            return GateSynchronizationType.HeightOfGateA;
        }

        private void OnModelGroupGatesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SynchronizeAllGateSourceAvailableValues();
        }

        private void SynchronizeAllGateSourceAvailableValues()
        {
            foreach (var gate in _modelGroupGates)
            {
                gate.UpdateAvailableSynchronizationSource();
            }
        }

        private void OnAScanSynchronizationTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Value trigger a refresh; notifications for other properties of the
            // choice are ignored.
            if (e.PropertyName == "Value")
            {
                SynchronizeAllGateSourceAvailableValues();
            }
        }

    }
}
