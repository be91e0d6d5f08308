/*
 * Keeps an A-scan layout gate collection in step with the gates of the currently selected group,
 * taken either per context (filtered to the selected context) or per group, as the C-scan gate
 * accessor's AreGatesByContext flag decides. Triggers on the group selector, its formation type,
 * AreGatesByContext, A-scan synchronization, the context selector and the observed gates
 * collection all end in UpdateGates. UpdateGates drops every per-gate observer and rebuilds the
 * observable gates, the selection and the axis indicators. Each enabled gate becomes an
 * AScanLayoutGate wrapped in an observable property, and edits to that gate or to either reference
 * axis move its indicators in place. StopObserving detaches the handlers, and StartObserving
 * attaches them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// Keyed by GateID; in context mode the ContextGateID keys of the selected context are reduced
    /// to their GateID part.
    /// </summary>
    internal class SelfUpdatingAScanGateCollection : Scans.LayoutGateCollection<GateID>
    {
        /// <summary>
        /// Selects the current group to read gates from.
        /// </summary>
        private readonly IChoiceProperty<IGroup> _groupSelector;

        /// <summary>
        /// Selects the current context to read context gates from.
        /// </summary>
        private IValueProperty<IContext> _contextSelector;

        /// <summary>
        /// Indicates the ultrasound display axis.
        /// </summary>
        private IInternalDisplayAxis _ultrasoundDisplayAxis;

        /// <summary>
        /// Indicates the amplitude display axis.
        /// </summary>
        private IInternalDisplayAxis _amplitudeDisplayAxis;

        /// <summary>
        /// Responsible for observing changes in the context selector.
        /// </summary>
        private PropertyChangeActionTrigger _contextChangeObserver;

        /// <summary>
        /// Responsible for observing changes in the formation type.
        /// </summary>
        private PropertyChangeActionTrigger _formationTypeChangeObserver;

        /// <summary>
        /// Responsible for observing changes in the CScanGateAccessor's AreGatesByContext property.
        /// </summary>
        private PropertyChangeActionTrigger _areGatesByContextChangeObserver;

        /// <summary>
        /// Responsible for observing changes in the AScanSynchronization type.
        /// </summary>
        private PropertyChangeActionTrigger _ascanSynchronizationTypeChangeObserver;

        /// <summary>
        /// The gates collection currently observed for changes.
        /// </summary>
        private INotifyCollectionChanged _observedGatesCollection;

        /// <summary>
        /// Observers used to update the collection.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _gateObservers = new List<PropertyChangeActionTrigger>();

        /// <summary>
        /// Indicators representing each Gate Start on the Ultrasound axis.
        /// </summary>
        private readonly Dictionary<int, Axes.AxisIndicator> _startIndicators = new Dictionary<int, Axes.AxisIndicator>();

        /// <summary>
        /// Indicators representing each Gate End on the Ultrasound axis.
        /// </summary>
        private readonly Dictionary<int, Axes.AxisIndicator> _endIndicators = new Dictionary<int, Axes.AxisIndicator>();

        /// <summary>
        /// Indicators representing each Gate Threshold on the Ultrasound axis.
        /// </summary>
        private readonly Dictionary<int, Axes.AxisIndicator> _thresholdIndicators = new Dictionary<int, Axes.AxisIndicator>();

        /// <summary>
        /// Events that should be disposed when gates are changed. These events are not handled by 
        /// the <see cref="PropertyChangeActionTrigger"/>. These event handlers are not set to null so
        /// they need a separated collection for the disposable actions.
        /// </summary>
        private readonly List<Action> _gateEventDisposables = new List<Action>();

        /// <summary>
        /// Raised after a gate's synchronization type changes and the gates have been rebuilt; the
        /// sender is that gate (null if it is not an IGate) and the event args are null.
        /// </summary>
        public event EventHandler SynchronizationTypeChanged;

        /// <summary>
        /// Only the group selector is checked here, because it is readonly and kept for the
        /// object's lifetime; the other arguments are checked by StartObserving, which runs at once
        /// so the collection is filled on construction.
        /// </summary>
        public SelfUpdatingAScanGateCollection(IChoiceProperty<IGroup> groupSelector, IValueProperty<IContext> contextSelector,
            IInternalDisplayAxis ultrasoundDisplayAxis, IInternalDisplayAxis amplitudeDisplayAxis)
        {
            if (groupSelector == null)
            {
                throw new ArgumentNullException("groupSelector");
            }

            _groupSelector = groupSelector;

            StartObserving(contextSelector, ultrasoundDisplayAxis, amplitudeDisplayAxis);
        }

        /// <summary>
        /// Detaches the group handler and disposes the context, per-gate, formation,
        /// AreGatesByContext and synchronization observers, so no later setting change rebuilds the
        /// gates until StartObserving is called again.
        /// </summary>
        public void StopObserving()
        {
            _groupSelector.PropertyChanged -= OnCurrentGroupChanged;
            _contextChangeObserver?.Dispose();
            ClearGateObservers();

            // Stays null until the first rebuild that reaches SwapAndUpdateObservers, e.g. never
            // set while the group is null or its formation is Single.
            if (_observedGatesCollection != null)
            {
                _observedGatesCollection.CollectionChanged -= HandleGatesCollectionChange;
            }

            _formationTypeChangeObserver?.Dispose();
            _areGatesByContextChangeObserver?.Dispose();
            _ascanSynchronizationTypeChangeObserver?.Dispose();
        }

        /// <summary>
        /// The context selector and both axes are stored before any rebuild because
        /// CreateObservableGate reads them. _groupSelector.Value must be non-null here, since the
        /// formation observer and the final AreGatesByContext read dereference it without a check.
        /// </summary>
        public void StartObserving(IValueProperty<IContext> contextSelector, IInternalDisplayAxis ultrasoundDisplayAxis, 
            IInternalDisplayAxis amplitudeDisplayAxis)
        {
            if (contextSelector == null)
            {
                throw new ArgumentNullException("contextSelector");
            }

            if (ultrasoundDisplayAxis == null)
            {
                throw new ArgumentNullException("ultrasoundDisplayAxis");
            }

            if (amplitudeDisplayAxis == null)
            {
                throw new ArgumentNullException("amplitudeDisplayAxis");
            }

            _contextSelector = contextSelector;
            _ultrasoundDisplayAxis = ultrasoundDisplayAxis;
            _amplitudeDisplayAxis = amplitudeDisplayAxis;

            _groupSelector.PropertyChanged += OnCurrentGroupChanged;
            UpdateFormationTypeObserver();
            UpdateAreGatesByContextObserver();
            UpdateAscanSynchronizationTypeObserver();

            UpdateGates();
            
            // The context observer is only needed in context mode; it is set up last, from the
            // current flag, and afterwards kept in step by HandleAreGatesByContextChange.
            UpdateContextChangeObserver(this.CScanGateAccessor.AreGatesByContext.Value);
        }

        /// <summary>
        /// Invoked with no arguments whenever an observed gate reports a change of its enabled
        /// state; no rebuild happens on that path.
        /// </summary>
        public Action IsEnabledChanged;

        /// <summary>
        /// Reads the A-scan window correction type from the formation settings block that matches
        /// the current formation type. Linear, Helical and Matrix share the Linear block, and any
        /// type not listed falls to the Sectorial block.
        /// </summary>
        private UltrasoundCorrectionType UltrasoundCorrectionAccessor
        {
            get
            {
                switch (_groupSelector.Value.FormationSettings.Type.Value)
                {
                    case FormationType.Compound:
                        return _groupSelector.Value.FormationSettings.Compound.Value.AScanWindow.UltrasoundCorrectionType.Value;
                    case FormationType.Conventional:
                        return _groupSelector.Value.FormationSettings.Conventional.Value.AScanWindow.UltrasoundCorrectionType.Value;
                    case FormationType.Linear:
                    case FormationType.Helical:
                    case FormationType.Matrix:
                        return _groupSelector.Value.FormationSettings.Linear.Value.AScanWindow.UltrasoundCorrectionType.Value;
                    case FormationType.Custom:
                        return _groupSelector.Value.FormationSettings.Custom.Value.AScanWindow.UltrasoundCorrectionType.Value;

                    default:
                        return _groupSelector.Value.FormationSettings.Sectorial.Value.AScanWindow.UltrasoundCorrectionType.Value;
                }
            }
        }

        /// <summary>
        /// Uses the same formation-to-settings mapping as UltrasoundCorrectionAccessor, so gates
        /// and correction type come from the same settings block.
        /// </summary>
        private ICScanGateAccessor CScanGateAccessor
        {
            get
            {
                switch (_groupSelector.Value.FormationSettings.Type.Value)
                {
                    case FormationType.Compound:
                        return _groupSelector.Value.FormationSettings.Compound.Value.CScanGateAccessor;
                    case FormationType.Conventional:
                        return _groupSelector.Value.FormationSettings.Conventional.Value.CScanGateAccessor;
                    case FormationType.Linear:
                    case FormationType.Helical:
                    case FormationType.Matrix:
                        return _groupSelector.Value.FormationSettings.Linear.Value.CScanGateAccessor;
                    case FormationType.Custom:
                        return _groupSelector.Value.FormationSettings.Custom.Value.CScanGateAccessor;

                    default:
                        return _groupSelector.Value.FormationSettings.Sectorial.Value.CScanGateAccessor;
                }
            }
        }

        /// <summary>
        /// Reacts only to a change of the selected group itself. The formation, AreGatesByContext
        /// and synchronization observers are rebound first because they are attached to properties
        /// of the previous group.
        /// </summary>
        private void OnCurrentGroupChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("Value"))
            {
                return;
            }

            UpdateFormationTypeObserver();
            UpdateAreGatesByContextObserver();
            UpdateAscanSynchronizationTypeObserver();
            
            // ToList copies the values before Gates is modified. The ID is cast through int to
            // convert it to GateID. Only the by-group gates are checked, even when gates are by
            // context.
            foreach(var gate in this.CScanGateAccessor.ByGroupGates.Values.ToList())
            {
                if (!gate.IsEnabled.Value)
                {
                    this.Gates.Remove((GateID)(int)gate.ID);
                }
            }

            UpdateGates();
        }

        /// <summary>
        /// Per-gate observers and event hooks are cleared first, because the rebuild adds new ones
        /// for every gate and would otherwise stack handlers. With no group or a Single formation
        /// nothing else happens, and Gates and the indicators keep their previous contents.
        /// </summary>
        private void UpdateGates()
        {
            ClearGateObservers();

            if (_groupSelector.Value != null && _groupSelector.Value.FormationSettings.Type.Value != FormationType.Single)
            {
                if (this.CScanGateAccessor.AreGatesByContext.Value)
                {
                    this.UpdateCurrentContextGates(this.CScanGateAccessor.ByContextGates);
                }
                else
                {
                    UpdateCurrentGroupGates(this.CScanGateAccessor.ByGroupGates);
                }

                // Runs after the swap because indicators are built from the new contents of Gates.
                UpdateGateIndicators();
            }
        }

        /// <summary>
        /// Events are hooked on the gates of every context. Only enabled gates whose key matches
        /// the selected context's ID become observable, keyed by GateID. With keys (context 1, gate
        /// 0) and (context 2, gate 0) and context 2 selected, only the second is kept, under gate
        /// 0.
        /// </summary>
        private void UpdateCurrentContextGates(ICScanGateCollection<ContextGateID> contextGates)
        {
            // Disabled gates are hooked too, so that their UpdateGateCycleHandler can report being
            // enabled again and trigger a rebuild.
            StartObservingGates(contextGates.Values);

            var observableGates =
                contextGates.Where(pair => pair.Key.ContextID == _contextSelector.Value.ID)
                            .Where(pair => pair.Value.IsEnabled.Value)
                            .ToDictionary(pair => pair.Key.GateID, pair => CreateObservableGate(pair.Value));
            // The selector's current gate; it may be null, and SwapAndUpdateObservers then leaves
            // the selection alone.
            var selectedGate = contextGates.Selector.Value;
            SwapAndUpdateObservers(contextGates, observableGates, selectedGate);
        }

        /// <summary>
        /// Same as the context path but without filtering by context: every enabled group gate is
        /// kept under its own key.
        /// </summary>
        private void UpdateCurrentGroupGates(ICScanGateCollection<GateID> groupGates)
        {
            StartObservingGates(groupGates.Values);

            var observableGates =
                groupGates.Where(pair => pair.Value.IsEnabled.Value)
                          .ToDictionary(pair => pair.Key, pair => CreateObservableGate(pair.Value));
            var selectedGate = groupGates.Selector.Value;
            SwapAndUpdateObservers(groupGates, observableGates, selectedGate);
        }

        /// <summary>
        /// Only gates that implement IInternalGate are hooked; other gates still take part in the
        /// collection but send no notifications here. Each subscription is paired with an
        /// unsubscribe action that ClearGateObservers runs on the next rebuild.
        /// </summary>
        private void StartObservingGates(IEnumerable<IGate> gates)
        {
            foreach (var gate in gates)
            {
                var internalGate = gate as IInternalGate;
                if (internalGate != null)
                {
                    internalGate.SynchronizationTypeChanged += GateSynchronizationChanged;
                    internalGate.IsEnabledChanged += IsEnabledGateChanged;
                    internalGate.UpdateGateCycleHandler += UpdateGateCycleHandler;
                    _gateEventDisposables.Add(() => internalGate.SynchronizationTypeChanged -= GateSynchronizationChanged);
                    _gateEventDisposables.Add(() => internalGate.UpdateGateCycleHandler -= UpdateGateCycleHandler);
                    _gateEventDisposables.Add(() => internalGate.IsEnabledChanged -= IsEnabledGateChanged);
                }
            }
        }

        /// <summary>
        /// The new dictionary is passed to Swap first and the selection follows, so it refers to
        /// the new set of gates. The ID is cast through int to GateID. The collection-change
        /// subscription is moved last.
        /// </summary>
        private void SwapAndUpdateObservers(INotifyCollectionChanged gateNotifyCollectionChanged, IDictionary<GateID, IValueProperty<Data.IGate>> gates, IGate selectedGate)
        {
            Swap(gates);

            if (selectedGate != null)
            {
                SetSelected((GateID)(int)selectedGate.ID);
            }

            UpdateGatesCollectionObserver(gateNotifyCollectionChanged);
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps exactly one handler even when the same collection
        /// is passed on every rebuild.
        /// </summary>
        private void UpdateGatesCollectionObserver(INotifyCollectionChanged observableGatesCollection)
        {
            if (_observedGatesCollection != null)
            {
                _observedGatesCollection.CollectionChanged -= HandleGatesCollectionChange;
            }

            _observedGatesCollection = observableGatesCollection;
            _observedGatesCollection.CollectionChanged += HandleGatesCollectionChange;
        }

        /// <summary>
        /// Disposes the value triggers and runs the unsubscribe actions, then empties both lists,
        /// so calling it again does nothing.
        /// </summary>
        private void ClearGateObservers()
        {
            this._gateObservers.ForEach(observer => observer.Dispose());
            this._gateObservers.Clear();

            foreach (var disposable in _gateEventDisposables)
            {
                disposable();
            }

            _gateEventDisposables.Clear();
        }

        /// <summary>
        /// Recreated on each group change because the Type property belongs to the group. Unlike
        /// the other observers, it reads _groupSelector.Value without a null check.
        /// </summary>
        private void UpdateFormationTypeObserver()
        {
            _formationTypeChangeObserver?.Dispose();
            _formationTypeChangeObserver =
                PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_groupSelector.Value.FormationSettings.Type,
                                                                            HandleFormationTypeChange);
        }

        /// <summary>
        /// Created only for a non-null group whose formation is not Single, the same condition
        /// UpdateGates uses before touching the accessor.
        /// </summary>
        private void UpdateAreGatesByContextObserver()
        {
            _areGatesByContextChangeObserver?.Dispose();

            if (_groupSelector.Value != null && _groupSelector.Value.FormationSettings.Type.Value != FormationType.Single)
            {
                _areGatesByContextChangeObserver =
                    PropertyChangeActionTriggerFactory.CreateValueActionTrigger(this.CScanGateAccessor.AreGatesByContext,
                                                                                HandleAreGatesByContextChange);
            }
        }

        /// <summary>
        /// Any synchronization change rebuilds the gates, because each AScanLayoutGate receives the
        /// synchronization type when it is created.
        /// </summary>
        private void UpdateAscanSynchronizationTypeObserver()
        {
            _ascanSynchronizationTypeChangeObserver?.Dispose();

            if (_groupSelector.Value != null)
            {                
                _ascanSynchronizationTypeChangeObserver =
                    PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_groupSelector.Value.AScanSynchronization,
                                                                                HandleAscanSynchronizationTypeChange);
            }
        }

        /// <summary>
        /// Rebuilds the three indicator maps from scratch. Each gate that is not synchronized gets
        /// start and end indicators on the ultrasound axis and a threshold indicator on the
        /// amplitude axis, all in the gate's color. Synchronized gates get none, which is why
        /// HandleGateChanged first checks the start map. Example: start 10 and width 5 put the
        /// start indicator at 10 and the end indicator at 15.
        /// </summary>
        private void UpdateGateIndicators()
        {
            var ultrasoundIndicators = new List<AxisIndicator>();
            var amplitudeIndicators = new List<AxisIndicator>();
            this._startIndicators.Clear();
            this._endIndicators.Clear();
            this._thresholdIndicators.Clear();
            foreach (var observableGate in this.Gates.Values)
            {
                if (!observableGate.Value.IsSynchronized)
                {
                    var gateStart = GetAscanSynchronizedGateStart(observableGate.Value);

                    var startIndicator = new AxisIndicator(observableGate.Color);
                    startIndicator.Position.Value = gateStart;
                    ultrasoundIndicators.Add(startIndicator);
                    // Keyed by the Data.IGate Id, the same key HandleGateChanged looks up.
                    this._startIndicators.Add(observableGate.Value.Id, startIndicator);

                    var endIndicator = new AxisIndicator(observableGate.Color);
                    endIndicator.Position.Value = (gateStart + observableGate.Value.AbsoluteWidth);
                    ultrasoundIndicators.Add(endIndicator);
                    this._endIndicators.Add(observableGate.Value.Id, endIndicator);

                    var thresholdIndicator = new AxisIndicator(observableGate.Color);
                    thresholdIndicator.Position.Value = observableGate.Value.AbsoluteThreshold;
                    amplitudeIndicators.Add(thresholdIndicator);
                    this._thresholdIndicators.Add(observableGate.Value.Id, thresholdIndicator);
                }
            }
            // Both axes receive their complete new indicator lists at once, so indicators of gates
            // that were removed or are now synchronized disappear.
            _ultrasoundDisplayAxis.InternalElements.SwapIndicators(ultrasoundIndicators);
            _amplitudeDisplayAxis.InternalElements.SwapIndicators(amplitudeIndicators);
        }

        /// <summary>
        /// Enabling needs a full rebuild so the gate gets its observable wrapper and observers.
        /// Disabling only removes it from Gates, and indicators are not rebuilt on that path.
        /// </summary>
        private void UpdateGateChanged(IGate gateValue, bool isEnabled)
        {
            if (isEnabled)
            {
                UpdateGates();
            } else
            {
                this.Gates.Remove((GateID)(int)gateValue.ID);
            }
        }

        /// <summary>
        /// The rebuild runs before the event is raised, so listeners see the updated gates and
        /// indicators.
        /// </summary>
        private void GateSynchronizationChanged(object sender, EventArgs e)
        {
            var gate = sender as IGate;
            UpdateGates();

            if (this.SynchronizationTypeChanged != null)
            {
                this.SynchronizationTypeChanged(gate, null);
            }
        }

        private void IsEnabledGateChanged()
        {
            if (this.IsEnabledChanged != null)
            {
                this.IsEnabledChanged();
            }
        }

        /// <summary>
        /// Passes the gate's current IsEnabled value, which decides between a rebuild and a
        /// removal.
        /// </summary>
        private void UpdateGateCycleHandler(IGate gate)
        {
            this.UpdateGateChanged(gate, gate.IsEnabled.Value);
        }

        /// <summary>
        /// The AScanLayoutGate receives the reference axes, the context selector, the correction
        /// type and the current synchronization type. It is wrapped in an observable value and then
        /// in a value property colored from the gate's Start.
        /// </summary>
        private IValueProperty<Data.IGate> CreateObservableGate(IGate gate)
        {
            var ultrasoundAxis = _ultrasoundDisplayAxis.ReferenceAxis;
            var amplitudeAxis = _amplitudeDisplayAxis.ReferenceAxis;

            var observableGate = new AScanLayoutGate(gate, ultrasoundAxis, amplitudeAxis, this._contextSelector, 
                this.UltrasoundCorrectionAccessor, _groupSelector.Value.AScanSynchronization.Value);

            var observableGateValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<Data.IGate>().SetValue(observableGate).BuildResult();

            var obervableGateProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<Data.IGate>().SetSourceValue(observableGateValue).SetColor(gate.Start.Color).BuildResult();


            // Eight triggers cover gate start, width, threshold and editing state plus start and
            // range of both reference axes. They all refresh the same observable value and sit in
            // _gateObservers, so the next ClearGateObservers disposes them.
            _gateObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(gate.Start, (start) => HandleGateChanged(observableGateValue)));
            _gateObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(gate.Width, (start) => HandleGateChanged(observableGateValue)));
            _gateObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(gate.Threshold, (start) => HandleGateChanged(observableGateValue)));
            _gateObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(ultrasoundAxis.Start, (start) => HandleGateChanged(observableGateValue)));
            _gateObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(ultrasoundAxis.Range, (range) => HandleGateChanged(observableGateValue)));
            _gateObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(amplitudeAxis.Start, (start) => HandleGateChanged(observableGateValue)));
            _gateObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(amplitudeAxis.Range, (range) => HandleGateChanged(observableGateValue)));
            _gateObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(gate.IsEditing, (edition) => HandleGateChanged(observableGateValue)));

            return obervableGateProperty;
        }

        /// <summary>
        /// Registered only in context mode; switching context changes which gates pass the filter,
        /// so the whole set is rebuilt.
        /// </summary>
        private void HandleContextChange(IContext context)
        {
            UpdateGates();
        }

        /// <summary>
        /// The AreGatesByContext observer is rebound first because a new formation type selects a
        /// different accessor, or none for Single.
        /// </summary>
        private void HandleFormationTypeChange(FormationType formationType)
        {
            UpdateAreGatesByContextObserver();
            UpdateGates();
        }

        /// <summary>
        /// Starts or stops watching the context selector before rebuilding, so context changes are
        /// followed only in context mode.
        /// </summary>
        private void HandleAreGatesByContextChange(bool areGatesByContext)
        {
            UpdateContextChangeObserver(areGatesByContext);
            UpdateGates();
        }

        private void HandleAscanSynchronizationTypeChange(AScanSynchronizationType type)
        {
            UpdateGates();
        }

        /// <summary>
        /// True creates a trigger on the context selector; false disposes the existing one and
        /// nulls the field.
        /// </summary>
        private void UpdateContextChangeObserver(bool areGatesByContext)
        {
            if (areGatesByContext)
            {
                _contextChangeObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_contextSelector, HandleContextChange);
            }
            else
            {
                _contextChangeObserver?.Dispose();
                _contextChangeObserver = null;
            }
        }

        /// <summary>
        /// Any add, remove or reset in the observed gates collection leads to a full rebuild.
        /// </summary>
        private void HandleGatesCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateGates();
        }

        /// <summary>
        /// Moves the indicators of a gate in place, without a rebuild, only when it has them, i.e.
        /// it was not synchronized at the last rebuild. Change notification is raised in every
        /// case. Example: start 20 and width 6 move the start indicator to 20 and the end indicator
        /// to 26.
        /// </summary>
        private void HandleGateChanged(ObservableValue<Data.IGate> observableGateValue)
        {
            if (this._startIndicators.ContainsKey(observableGateValue.Value.Id))
            {
                var gateStart = GetAscanSynchronizedGateStart(observableGateValue.Value);

                this._startIndicators[observableGateValue.Value.Id].Position.Value = gateStart;
                this._endIndicators[observableGateValue.Value.Id].Position.Value = gateStart + observableGateValue.Value.AbsoluteWidth;
                this._thresholdIndicators[observableGateValue.Value.Id].Position.Value = observableGateValue.Value.AbsoluteThreshold;
            }

            observableGateValue.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Returns the start position of the gate on the ultrasound axis. Under linear A-scan synchronization
        /// the first gate (i.e. the gate with Id "0") is centered on zero.
        /// </summary>
        private double GetAscanSynchronizedGateStart(Data.IGate gate)
        {
            // Example: gate Id 0 with width 8 under Linear synchronization starts at -4 and its
            // end indicator sits at 4. Any other gate or synchronization type uses AbsoluteStart.
            if (gate.Id == 0 && _groupSelector.Value.AScanSynchronization.Value == AScanSynchronizationType.Linear)
            {
                return gate.AbsoluteWidth * -0.5;
            }

            return gate.AbsoluteStart;
        }
    }
}
