/*
 * Three classes turn the formation settings into observable lists and properties for display.
 * PhasedArrayConventionalVisualization picks the ray-tracing accessor that matches the current
 * formation type. It copies that accessor's lines, each paired with the beam spread, and its focal
 * points into its own lists. It rebuilds them when the context collection or the accessor's
 * collections change. It owns a TimeOfFlightDiffractionVisualization, which reports whether the
 * formation is TOFD and forwards beam-spread property changes while active; a nested observer
 * tells it when the formation type or the conventional inspection technique changes.
 * TotalFocusingMethodVisualization exposes the zones of a total focusing method formation, or null
 * for any other type, and refreshes them only when UpdateFormationType is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Minoza.Model.Display.RayTracing;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;
using Minoza.Model.Diagnostic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using Minoza.Model.Data;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Display
{
    internal sealed class PhasedArrayConventionalVisualization : IPhasedArrayConventionalVisualization
    {
        #region Private fields

        /// <summary>
        /// One BeamRayTracing per accessor line; the whole content is replaced on every rebuild
        /// rather than edited item by item.
        /// </summary>
        private readonly LocalObservableList<IBeamRayTracing> _beamsRayTracing = new LocalObservableList<IBeamRayTracing>();
        /// <summary>
        /// Mirror of the current accessor's focal points, or empty when no accessor applies to the
        /// formation type.
        /// </summary>
        private readonly LocalObservableList<VolumePosition> _focalPoints = new LocalObservableList<VolumePosition>();
        /// <summary>
        /// Holds the two lists and the TOFD visualization so that a single Dispose call releases
        /// them all.
        /// </summary>
        private readonly DisposableComposite _disposables = new DisposableComposite();

        private readonly IFormationSettings _formationSettings;
        private readonly TimeOfFlightDiffractionVisualization _timeOfFlightDiffractionVisualization;

        /// <summary>
        /// Context collection used only as a change signal: its items are never read, and any
        /// change reruns the full accessor selection. Null until UpdateContexts is called.
        /// </summary>
        private IContextCollection _currentContexts;
        /// <summary>
        /// Kept in a field so handlers can later be detached from the same accessor they were
        /// attached to, even after the formation type has switched to another accessor.
        /// </summary>
        private IRayTracingAccessor _rayTracingAccessor;

        #endregion

        #region Public members

        public PhasedArrayConventionalVisualization(IInternalFormationSettings formationSettings)
        {
            formationSettings.ThrowIfNull(nameof(formationSettings));

            // The constructor takes the internal settings interface because the TOFD visualization
            // built below needs it; this field only uses the public subset.
            _formationSettings = formationSettings;

            _disposables.Add(_beamsRayTracing);
            _disposables.Add(_focalPoints);

            _timeOfFlightDiffractionVisualization = new TimeOfFlightDiffractionVisualization(formationSettings);
            _disposables.Add(_timeOfFlightDiffractionVisualization);
        }

        public IObservableReadOnlyList<IBeamRayTracing> BeamsRayTracing => _beamsRayTracing;
        public ITimeOfFlightDiffractionVisualization TimeOfFlightDiffraction => _timeOfFlightDiffractionVisualization;
        public IObservableReadOnlyList<VolumePosition> FocalPoints => _focalPoints;

        /// <summary>
        /// Disposes the owned collections first, then detaches the handlers from the accessor and
        /// the context collection, which are not disposed here.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
            UnregisterFromRayTracingAccessorEvents();
            UnregisterCurrentContextCollectionEvent();
        }

        /// <summary>
        /// Detaches from the previous collection before replacing it, so changes to the old one no
        /// longer trigger rebuilds. A null argument is accepted: nothing is subscribed, but the
        /// beams and focal points are still rebuilt from the current settings.
        /// </summary>
        public void UpdateContexts(IContextCollection contextCollection)
        {
            UnregisterCurrentContextCollectionEvent();

            _currentContexts = contextCollection;

            RegisterCurrentContextCollectionEvent();

            UpdateBeamsRayTracing();
        }

        /// <summary>
        /// A null accessor clears the beams; otherwise the list is swapped with a fresh projection
        /// of the accessor's lines.
        /// </summary>
        internal void UpdateBeamsRayTracing(IRayTracingAccessor rayTracingAccessor)
        {
            if (rayTracingAccessor != null)
            {
                var beamRayTracings = CreateBeamRayTracings(rayTracingAccessor);
                _beamsRayTracing.Swap(beamRayTracings);
            }
            else
            {
                _beamsRayTracing.Clear();
            }
        }

        #endregion

        #region Private members

        private void UpdateBeamsRayTracing()
        {
            // The type is read once, so the whole switch works on a single consistent value.
            var type = _formationSettings.Type.Value;

            // Must run before the field is overwritten; otherwise the old accessor would keep its
            // handlers and keep triggering rebuilds.
            UnregisterFromRayTracingAccessorEvents();
            // Linear, LinearComb and TopWedgeLinear all share the Linear formation's accessor; for
            // example, TopWedgeLinear reads _formationSettings.Linear.Value.RayTracing. Any type
            // not listed falls to default, and both lists are then cleared.
            switch (type)
            {
                case FormationType.Sectorial:
                    _rayTracingAccessor = _formationSettings.Sectorial.Value.RayTracing;
                    break;
                case FormationType.Compound:
                    _rayTracingAccessor = _formationSettings.Compound.Value.RayTracing;
                    break;
                case FormationType.Conventional:
                    _rayTracingAccessor = _formationSettings.Conventional.Value.RayTracing;
                    break;
                case FormationType.Linear:
                case FormationType.LinearComb:
                case FormationType.TopWedgeLinear:
                    _rayTracingAccessor = _formationSettings.Linear.Value.RayTracing;
                    break;
                default:
                    _rayTracingAccessor = null;
                    break;
            }

            // Both lists are refreshed from the new accessor before its events are hooked, so the
            // handlers attached below always belong to the accessor whose data is shown.
            UpdateBeamsRayTracing(_rayTracingAccessor);
            UpdateFocalPoints();
            RegisterToRayTracingAccessorEvents();
        }

        private void RegisterToRayTracingAccessorEvents()
        {
            // No accessor means no subscription; the matching null check on unregister keeps the
            // two methods symmetric.
            if (_rayTracingAccessor == null)
                return;
            _rayTracingAccessor.Lines.CollectionChanged += OnRayTracingLinesCollectionChanged;
            _rayTracingAccessor.FocalPoints.CollectionChanged += OnRayTracingFocalPointsCollectionChanged;
        }

        private void UnregisterFromRayTracingAccessorEvents()
        {
            if (_rayTracingAccessor == null)
                return;
            _rayTracingAccessor.Lines.CollectionChanged -= OnRayTracingLinesCollectionChanged;
            _rayTracingAccessor.FocalPoints.CollectionChanged -= OnRayTracingFocalPointsCollectionChanged;
        }

        /// <summary>
        /// Replaces the whole list with the accessor's current focal points, not just the changed
        /// items.
        /// </summary>
        private void UpdateFocalPoints()
        {
            if (_rayTracingAccessor != null)
            {
                _focalPoints.Swap(_rayTracingAccessor.FocalPoints);
            }
            else
            {
                _focalPoints.Clear();
            }
        }

        /// <summary>
        /// The event arguments are ignored; any add, remove or reset leads to the same full
        /// reselection.
        /// </summary>
        private void OnContextsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateBeamsRayTracing();
        }

        /// <summary>
        /// Any change to the accessor's lines rebuilds every beam, not only the affected ones.
        /// </summary>
        private void OnRayTracingLinesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateBeamsRayTracing(_rayTracingAccessor);
        }

        /// <summary>
        /// Focal-point changes refresh only the focal points and leave the beams as they are.
        /// </summary>
        private void OnRayTracingFocalPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateFocalPoints();
        }

        private void RegisterCurrentContextCollectionEvent()
        {
            if (_currentContexts == null)
                return;
            _currentContexts.CollectionChanged += OnContextsCollectionChanged;
        }

        private void UnregisterCurrentContextCollectionEvent()
        {
            if (_currentContexts == null)
                return;
            _currentContexts.CollectionChanged -= OnContextsCollectionChanged;
        }

        /// <summary>
        /// The beam spread is read once into a local variable and captured by the lambda, so every
        /// beam created by this projection shares that one spread object.
        /// </summary>
        private static IEnumerable<BeamRayTracing> CreateBeamRayTracings(IRayTracingAccessor rayTracingAccessor)
        {
            var spread = rayTracingAccessor.BeamSpread;

            return rayTracingAccessor.Lines.Select(lines => new BeamRayTracing(lines, spread));
        }

        #endregion
    }

    /// <summary>
    /// Reports whether the formation is TOFD and forwards beam-spread changes while it is.
    /// Subscriptions are rebuilt whenever the nested observer reports a change of formation type or
    /// inspection technique.
    /// </summary>
    internal sealed class TimeOfFlightDiffractionVisualization : ITimeOfFlightDiffractionVisualization
    {
        #region Private fields

        private readonly IInternalFormationSettings _formationSettings;

        private readonly ObservableValue<bool> _isActiveValue;
        private readonly ValueProperty<bool> _isActiveProperty;
        private readonly InspectionTechniqueObserver _inspectionTechniqueObserver;

        #endregion

        #region Public members

        public TimeOfFlightDiffractionVisualization(IInternalFormationSettings formationSettings)
        {
            // Both builders are taken from shared pools and configured with the diagnostic logging
            // handler before the argument check runs.
            var valueBuilder = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);
            var propertyBuilder = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);

            formationSettings.ThrowIfNull(nameof(formationSettings));

            _formationSettings = formationSettings;

            // The value comes from the IsFormationTofd delegate and is marked read-only; the
            // exposed property only wraps this source value.
            _isActiveValue = valueBuilder
                .SetValue(IsFormationTofd, true).SetReadOnly(true).BuildResult(nameof(IsActive) + "_Value");
            _isActiveProperty = propertyBuilder
                .SetSourceValue(_isActiveValue)
                .BuildResult(nameof(IsActive) + "_Property");

            // The observer calls back only on later changes, so the initial subscription is made
            // explicitly just below.
            _inspectionTechniqueObserver = new InspectionTechniqueObserver(formationSettings, OnInspectionTechniqueChanged);

            // Subscribe
            UpdateOnBeamSpreadSubcription();
        }

        public IValueProperty<bool> IsActive => _isActiveProperty;

        /// <summary>
        /// Raised with the beam spread's own sender and event arguments, passed through unchanged.
        /// </summary>
        public event EventHandler BeamSpreadChanged;

        /// <summary>
        /// The property is disposed before its source value; the beam-spread handler is removed
        /// last, using whatever formation is current at that moment.
        /// </summary>
        public void Dispose()
        {
            _isActiveProperty.Dispose();
            _isActiveValue.Dispose();

            _inspectionTechniqueObserver.Dispose();

            // Unsubscribe
            UnsubscribeOnBeamSpreadChanged();
        }

        private bool IsFormationTofd()
        {
            return _formationSettings.IsFormationTofd();
        }

        #endregion

        #region Private members

        private void OnInspectionTechniqueChanged()
        {
            UpdateOnBeamSpreadSubcription();
        }

        /// <summary>
        /// Unsubscribing first prevents the handler from being attached twice when the technique or
        /// type changes but the formation stays the same.
        /// </summary>
        private void UpdateOnBeamSpreadSubcription()
        {
            UnsubscribeOnBeamSpreadChanged();
            SubscribeOnBeamSpreadChanged();
        }

        private void SubscribeOnBeamSpreadChanged()
        {
            var formation = _formationSettings.GetInternalUltrasoundFormation();
            // Subscribes only when a formation exists and IsActive is true, so beam-spread changes
            // are forwarded only while the formation counts as TOFD.
            if (formation == null || !IsActive.Value)
                return;
            formation.RayTracing.BeamSpread.PropertyChanged += OnBeamSpreadChanged;
        }

        private void UnsubscribeOnBeamSpreadChanged()
        {
            var formation = _formationSettings.GetInternalUltrasoundFormation();
            if (formation == null)
                return;

            formation.RayTracing.BeamSpread.PropertyChanged -= OnBeamSpreadChanged;
        }

        private void OnBeamSpreadChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            BeamSpreadChanged?.Invoke(sender, e);
        }

        #endregion

        #region Private types

        /// <summary>
        /// Always watches the formation type, and watches the inspection technique only while the
        /// type is Conventional. Either change invokes the owner's callback.
        /// </summary>
        private sealed class InspectionTechniqueObserver : IDisposable
        {
            #region Private fields

            private readonly IFormationSettings _formationSettings;
            private readonly Action _changedHandler;
            private readonly PropertyChangeActionTrigger _formationTypeObserver;
            private PropertyChangeActionTrigger _inspectionTechniqueObserver;

            #endregion

            #region Public members

            public InspectionTechniqueObserver(IFormationSettings formationSettings, Action changedHandler)
            {
                changedHandler.ThrowIfNull(nameof(changedHandler));

                _formationSettings = formationSettings;
                _changedHandler = changedHandler;

                // This trigger lives for the observer's whole lifetime and is released only in
                // Dispose.
                _formationTypeObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(formationSettings.Type,
                    OnFormationTypeChanged);

                UpdateFormationSubscription();
            }

            public void Dispose()
            {
                _formationTypeObserver.Dispose();
                UnsubscribeInspectionTechnique();
            }

            #endregion

            #region Private members

            /// <summary>
            /// The previous technique trigger is always released first. For any type other than
            /// Conventional, the method stops there and no technique trigger remains.
            /// </summary>
            private void UpdateFormationSubscription()
            {
                UnsubscribeInspectionTechnique();

                if (_formationSettings.Type.Value != FormationType.Conventional)
                    return;

                var conventionalFormation = _formationSettings.Conventional.Value;

                SubscribeInspectionTechnique(conventionalFormation);
            }

            private void SubscribeInspectionTechnique(IConventionalFormation conventionalFormation)
            {
                _inspectionTechniqueObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                    conventionalFormation.InspectionTechnique,
                    OnInspectionTechniqueChanged);
            }

            private void UnsubscribeInspectionTechnique()
            {
                _inspectionTechniqueObserver?.Dispose();
                _inspectionTechniqueObserver = null;
            }

            /// <summary>
            /// The technique subscription is rebuilt before the callback runs, so the owner reacts
            /// to a state that already matches the new type.
            /// </summary>
            private void OnFormationTypeChanged(FormationType formationType)
            {
                UpdateFormationSubscription();

                _changedHandler();
            }

            /// <summary>
            /// The new technique value is not used; only the fact that it changed is passed on.
            /// </summary>
            private void OnInspectionTechniqueChanged(InspectionTechnique inspectionTechnique)
            {
                _changedHandler();
            }

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Exposes the computation zone and zone of influence of the total focusing method formation,
    /// plus a visibility flag. It does not observe the settings itself, so the zones change only
    /// through UpdateFormationType.
    /// </summary>
    internal sealed class TotalFocusingMethodVisualization : ITotalFocusingMethodVisualization
    {
        private readonly DisposableComposite _disposables = new DisposableComposite();
        private readonly IInternalFormationSettings _formationSettings;

        private readonly ValueProperty<IComputationZone> _computationZone;
        private readonly ValueProperty<IZoneOfInfluence> _zoneOfInfluence;
        private readonly ValueProperty<bool> _isTotalFocusingMethodZoneOfInfluenceVisible;

        /// <summary>
        /// Returns null for every type except TotalFocusingMethod. For example, with type
        /// Conventional both zone properties end up null.
        /// </summary>
        private ITotalFocusingMethodFormation TotalFocusingMethodFormation
        {
            get
            {
                if (_formationSettings.Type.Value != FormationType.TotalFocusingMethod)
                    return null;
                return _formationSettings.TotalFocusingMethod.Value;
            }
        }
        
        public IValueProperty<IComputationZone> TotalFocusingMethodComputationZone => _computationZone;
        public IValueProperty<IZoneOfInfluence> TotalFocusingMethodZoneOfInfluence => _zoneOfInfluence;
        public IValueProperty<bool> IsTotalFocusingMethodZoneOfInfluenceVisible => _isTotalFocusingMethodZoneOfInfluenceVisible;

        public TotalFocusingMethodVisualization(IInternalFormationSettings formationSettings)
        {
            formationSettings.ThrowIfNull(nameof(formationSettings));

            _formationSettings = formationSettings;
            
            var totalFocusingMethod = TotalFocusingMethodFormation;

            // The visibility flag starts false and is not changed anywhere in this class.
            InitializeProperty(out _isTotalFocusingMethodZoneOfInfluenceVisible, false, nameof(IsTotalFocusingMethodZoneOfInfluenceVisible));
            InitializeProperty(out _computationZone, totalFocusingMethod?.ComputationZone, nameof(TotalFocusingMethodComputationZone));
            InitializeProperty(out _zoneOfInfluence, totalFocusingMethod?.ZoneOfInfluence, nameof(TotalFocusingMethodZoneOfInfluence));

            // Assigns the same values the initializers just used. After construction, callers must
            // call UpdateFormationType themselves when the formation type changes.
            UpdateFormationType();

        }

        public void Dispose()
        {
            _disposables.Dispose();

        }

        public void UpdateFormationType()
        {
            // The getter re-checks the type on each call, so switching away from
            // TotalFocusingMethod sets both properties to null.
            var totalFocusingMethod = TotalFocusingMethodFormation;
            _computationZone.Value = totalFocusingMethod?.ComputationZone;
            _zoneOfInfluence.Value = totalFocusingMethod?.ZoneOfInfluence;
        }


        /// <summary>
        /// Builds an observable value holding initialValue and a property wrapping it; both are
        /// added to _disposables so that Dispose releases them together with the other properties.
        /// </summary>
        private void InitializeProperty<T>(out ValueProperty<T> property, T initialValue, string debugName)
        {
            var observableValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<T>()
                .SetValue(initialValue)
                .BuildResult(debugName + "_Value");

            property = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<T>()
                .SetSourceValue(observableValue)
                .BuildResult(debugName + "_Property");

            _disposables.Add(property);
            _disposables.Add(observableValue);
        }


    }
}
