using BaseUtil.Net.Collections;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Diagnostic;
using Minoza.Model.Probe;
using Minoza.Model.Setup;
using Minoza.Model.UltrasoundTechnology.Gate;
using System;
using System.ComponentModel;
using System.Linq;
using GateEventType = Minoza.BusinessCore.GateEventType;
using IGateCollection = Minoza.Model.UltrasoundTechnology.Gate.IGateCollection;

namespace Minoza.Model.UltrasoundTechnology
{
    internal sealed class AscanSynchronization : IDisposable
    {
        private readonly IPhasedArrayConventionalContextGroup _businessContextGroup;
        private readonly IInternalProbe _probe;
        /// <summary>
        /// Value layer with delegated getter and setter; its available items are the shared list,
        /// which is refreshed when the business value or its options change.
        /// </summary>
        private readonly ChoiceValue<AScanSynchronizationType> _sourceSynchronizationTypeValue;
        private readonly ChoiceProperty<AScanSynchronizationType> _sourceSynchronization;

        /// <summary>
        /// Read-only observable whose getter is IsSourceSynchronizationReadOnly; it holds no stored
        /// flag, so every change must be pushed with NotifyValuePropertyChanged.
        /// </summary>
        private readonly ObservableValue<bool> _sourceSynchronizationExternalReadOnly;
        private readonly IObservableValue<bool> _isAscanWindowReadOnly;
        private readonly LocalObservableList<AScanSynchronizationType> _sourceSynchronizationTypes = new LocalObservableList<AScanSynchronizationType>(null);

        /// <summary>
        /// Context whose beam delay is copied to all contexts when Gate1 is chosen; it stays 0
        /// until UpdateCurrentContext is called.
        /// </summary>
        private int _currentContextId;
        private IObservableValue<GateEventType> _observedGateIEventType;
        private bool _isSourceSynchronizationReadOnly;
        public IChoiceProperty<AScanSynchronizationType> SourceSynchronization => _sourceSynchronization;
        public IGateCollection Gates { get; set; }
        public event Action ShowBeamDelaysResetWarning;

        public AscanSynchronization(IPhasedArrayConventionalContextGroup businessContextGroup,
            IObservableValue<bool> isAscanWindowReadOnly,
            IInternalProbe probe)
        {
            _businessContextGroup = businessContextGroup;
            _isAscanWindowReadOnly = isAscanWindowReadOnly;
            _probe = probe;

            // Fills the choice list before the value is built over it.
            UpdateSourceSynchronizationTypes();

            _sourceSynchronizationExternalReadOnly = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .SetReadOnly(true)
                .SetValue(IsSourceSynchronizationReadOnly)
                .BuildResult(null);

            _sourceSynchronizationTypeValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<AScanSynchronizationType>(DiagnosticSingleton.HandlePropertyLogging)
                .SetValue(GetSourceSynchronization, SetSourceSynchronization)
                .SetAvailableItemsExternal(_sourceSynchronizationTypes)
                .BuildResult("SourceSynchronization_Value");

            _sourceSynchronization = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<AScanSynchronizationType>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_sourceSynchronizationTypeValue)
                .SetExternalReadOnly(_sourceSynchronizationExternalReadOnly)
                .BuildResult("SourceSynchronization_Property");
            _sourceSynchronization.UpdateDebugInformation(GetType().FullName, ".ctor");

            _probe.WedgeChanged += OnWedgeChanged;
            _businessContextGroup.GateCollectionChanged += OnBusinessGateCollectionChanged;
            // Gate I's event type is watched because Thickness makes the property read-only.
            _observedGateIEventType = _businessContextGroup.Gates[(uint)GateID.GateI].EventType;
            _observedGateIEventType.PropertyChanged += OnBusinessGateIEventTypeChanged;
            var ascanSynchronization = _businessContextGroup.AScanSynchronization;
            ascanSynchronization.ValueChanged += OnBusinessAScanSynchronizationValueChanged;
            ascanSynchronization.AvailableValues.CollectionChanged += OnBusinessAScanSynchronizationCollectionChanged;
        }

        public void Dispose()
        {
            _probe.WedgeChanged -= OnWedgeChanged;
            if (_observedGateIEventType != null)
            {
                _observedGateIEventType.PropertyChanged -= OnBusinessGateIEventTypeChanged;
            }
            _businessContextGroup.GateCollectionChanged -= OnBusinessGateCollectionChanged;
            var ascanSynchronization = _businessContextGroup.AScanSynchronization;
            ascanSynchronization.ValueChanged -= OnBusinessAScanSynchronizationValueChanged;
            ascanSynchronization.AvailableValues.CollectionChanged -= OnBusinessAScanSynchronizationCollectionChanged;
            _sourceSynchronizationTypes.Dispose();
            _sourceSynchronizationTypeValue.Dispose();
            _sourceSynchronization.Dispose();
            _sourceSynchronizationExternalReadOnly.Dispose();
        }

        private void UpdateSourceSynchronizationTypes()
        {
            // Each business source maps to MainBang or Gate1, so duplicates can occur: two gate
            // sources both become Gate1.
            var availableSourceSynchronizationElements = _businessContextGroup.AScanSynchronization.AvailableValues.Select(type => type.IsMainBang ? AScanSynchronizationType.MainBang : AScanSynchronizationType.Gate1).ToList();
            _sourceSynchronizationTypes.Swap(availableSourceSynchronizationElements);
        }

        private bool IsSourceSynchronizationReadOnly()
        {
            var gateEventType = _businessContextGroup.Gates[(uint)GateID.GateI].EventType.Value;
            return _isAscanWindowReadOnly.Value ||
                   _businessContextGroup.GroupTechnology == Minoza.BusinessCore.Technology.Conventional ||
                   IsWedgeAngleDifferentFromZero() ||
                   gateEventType == GateEventType.Thickness ||
                   _isSourceSynchronizationReadOnly;
        }

        private AScanSynchronizationType GetSourceSynchronization()
        {
            return _businessContextGroup.AScanSynchronization.Value.IsMainBang 
                ? AScanSynchronizationType.MainBang 
                : AScanSynchronizationType.Gate1;
        }

        private void SetSourceSynchronization(AScanSynchronizationType aScanSynchronizationType)
        {
            if (aScanSynchronizationType == AScanSynchronizationType.Gate1)
            {
                // Before switching to Gate1, every context is given the current context's beam
                // delay.
                ApplyCurrentContextBeamDelayToAllContexts();
            }

            // Gate1 writes a gate source with index 0 and event Eip; MainBang writes a main-bang
            // source.
            var source = aScanSynchronizationType == AScanSynchronizationType.Gate1 ? SynchronizationSource.CreateGate(0, GateEventType.Eip) : SynchronizationSource.CreateMainBang();

            _businessContextGroup.AScanSynchronization.Value = source;
            // Keeps gate I's own synchronization setting in step; this is skipped when GetGate
            // returns null.
            Gates.GetGate(GateID.GateI)
                ?.SetAscanSynchronizationType(aScanSynchronizationType);
        }

        private void ApplyCurrentContextBeamDelayToAllContexts()
        {
            // Example: delays {0: 2, 1: 3} with current context 0 become {0: 2, 1: 2}; they
            // differ, so both are set in the current unit and the warning is raised. If all delays
            // were already equal, nothing is set and no warning is shown.
            var contextIdDelayPairs = _businessContextGroup.Contexts.ToDictionary(context => context.ID, context => context.BeamDelay.Value);

            var currentContextBeamDelayValue = _businessContextGroup.Contexts[_currentContextId].BeamDelay;
            var currentContextBeamDelay = currentContextBeamDelayValue.Value;
            var filledContextIdPairsDictionary = contextIdDelayPairs.ToDictionary(contextIdDelayPair => contextIdDelayPair.Key, _ => currentContextBeamDelay);

            if (!contextIdDelayPairs.SequenceEqual(filledContextIdPairsDictionary))
            {
                _businessContextGroup.SetMultipleBeamDelays(filledContextIdPairsDictionary, currentContextBeamDelayValue.Unit);
                ShowBeamDelaysResetWarning?.Invoke();
            }
        }

        private bool IsWedgeAngleDifferentFromZero()
        {
            // A single-element wedge uses SingleElementWedge; otherwise MultiElementWedge is used
            // when present, else the dual wedge.
            var configuredWedge = _probe.ConfiguredWedge.Value;
            var elementType = configuredWedge.ElementType.Value;
            if (elementType == ProbeElementType.Single)
            {
                return configuredWedge.SingleElementWedge.Angle.Value != 0;
            }

            if (configuredWedge.MultiElementWedge != null)
            {
                return configuredWedge.MultiElementWedge.Angle.Value != 0;
            }

            return configuredWedge.MultiElementDualWedge.Angle.Value != 0;
        }

        #region Events

        public void UpdateCurrentContext(int currentContextId)
        {
            _currentContextId = currentContextId;
        }

        public void SetSourceSynchronizationReadOnly(bool isReadOnly)
        {
            _isSourceSynchronizationReadOnly = isReadOnly;
            // The read-only value is derived, so listeners are told to evaluate it again.
            _sourceSynchronizationExternalReadOnly.NotifyValuePropertyChanged();
        }

        private void OnBusinessAScanSynchronizationCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Listeners re-read the value, then the choice list is rebuilt from the business
            // options.
            _sourceSynchronizationTypeValue.NotifyValuePropertyChanged();
            UpdateSourceSynchronizationTypes();
        }

        private void OnBusinessAScanSynchronizationValueChanged(object sender, EventArgs e)
        {
            _sourceSynchronizationTypeValue.NotifyValuePropertyChanged();
            UpdateSourceSynchronizationTypes();
        }

        private void OnWedgeChanged()
        {
            // A wedge angle other than 0 rules out Gate1, so the value is set to MainBang; the
            // read-only notification follows either way.
            if (_sourceSynchronizationTypeValue.Value == AScanSynchronizationType.Gate1 && IsWedgeAngleDifferentFromZero())
                _sourceSynchronizationTypeValue.SetValue(AScanSynchronizationType.MainBang);
            _sourceSynchronizationExternalReadOnly.NotifyValuePropertyChanged();
        }

        private void OnBusinessGateCollectionChanged(object sender, EventArgs e)
        {
            if (_observedGateIEventType != null)
            {
                // The old gate's event type is unhooked before the new one is hooked, so the
                // previous gate stops calling in.
                _observedGateIEventType.PropertyChanged -= OnBusinessGateIEventTypeChanged;
            }

            _observedGateIEventType = _businessContextGroup.Gates[(uint)GateID.GateI].EventType;
            _observedGateIEventType.PropertyChanged += OnBusinessGateIEventTypeChanged;
        }

        private void OnBusinessGateIEventTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change of event type can switch the Thickness read-only rule on or off.
            _sourceSynchronizationExternalReadOnly.NotifyValuePropertyChanged();
        }

        #endregion
    }
}
