/*
 * Lets the user pick a group's current context from an observable list in one of four ways:
 * directly, by numeric ID, by refracted angle relative to the probe, or by 1-based position (shown
 * as VPA). A ChoiceValue holds the current context, and bounded ID, angle and VPA values read from
 * it. Writing to any of them selects a matching context through that ChoiceValue, and numeric
 * properties expose each one with increments and read-only flags. The constructor rejects
 * duplicate IDs, builds everything under one notification lock and derives the bounds from the
 * list, and any later change to the list reruns that derivation through SwapSource. Choosing a
 * context notifies the three selectors, raises CurrentContextChanged and sends the new ID to the
 * pipeline configurator and the optional playback manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Diagnostic;
using Minoza.Model.Display.Colors;
using Minoza.Model.Extensions;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Playback;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology
{
    internal class ContextSelector : IContextSelector, IDisposable
    {
        #region Members

        /// <summary>
        /// Source of truth for the current context: every write from the ID, angle and VPA
        /// selectors ends up in this value's setter, SetCurrentContext.
        /// </summary>
        private readonly ChoiceValue<IContext> _instanceValueSelector;
        private readonly ChoiceProperty<IContext> _instancePropertySelector;

        /// <summary>
        /// Starts as the first context in the list and afterwards changes only through
        /// SetCurrentContext.
        /// </summary>
        private IContext _currentContext;
        private IObservableReadOnlyList<IContext> _contexts;

        #region Selectors

        // Id
        private readonly BoundedValue<Int32> _idSelector;

        // Angle
        private readonly BoundedValue<Double> _angleSelector;

        // Vpa
        private readonly BoundedValue<Double> _vpaSelector;

        // Lock
        private readonly NotificationLock _selectorLock;

        #endregion Selectors

        #region Properties

        private readonly NumericProperty<Int32> _selectedContextId;
        private readonly NumericProperty<Double> _currentContextAngle;
        private readonly NumericProperty<Double> _currentContextVpa;

        #endregion Properties

        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private readonly UInt32 _groupId;
        private readonly IPlaybackCommandManager _playbackManager;

        /// <summary>
        /// _isReadOnly locks every selector, while the angle and VPA flags lock only their own
        /// selector on top of it.
        /// </summary>
        private Boolean _isReadOnly;
        private Boolean _isAngleReadOnly;
        private Boolean _isVpaReadOnly;

        #endregion Members

        public Boolean IsAngleSelectionAvailable { get; private set; }
        public event Action CurrentContextChanged;

        #region IContexts Interface

        public IChoiceProperty<IContext> Contexts => _instancePropertySelector;
        public INumericProperty<Double> CurrentContextAngle => _currentContextAngle;
        public INumericProperty<Double> CurrentContextVPA => _currentContextVpa;
        public INumericProperty<Int32> SelectedContextID => _selectedContextId;

        public Boolean IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                // Only this setter skips an unchanged value; the angle and VPA setters reapply all
                // flags on every assignment.
                if (_isReadOnly == value) return;

                _isReadOnly = value;
                UpdateAvailabilityAndReadOnly();
            }
        }

        public Boolean IsAngleReadOnly
        {
            get { return _isAngleReadOnly;}
            set
            {
                _isAngleReadOnly = value;
                UpdateAvailabilityAndReadOnly();
            }
        }

        public Boolean IsVpaReadOnly
        {
            get { return _isVpaReadOnly;}
            set
            {
                _isVpaReadOnly = value;
                UpdateAvailabilityAndReadOnly();
            }
        }

        #endregion IContext Interface

        #region Ctor

        public ContextSelector(IObservableReadOnlyList<IContext> contexts, Boolean isReadOnly,
                               IBusinessPipelineConfigurator businessPipelineConfigurator, UInt32 groupId,
                               IPlaybackCommandManager playbackCommandManager = null)
        {
            if (contexts == null)
                throw new ArgumentNullException("contexts");

            if (businessPipelineConfigurator == null)
                throw new ArgumentNullException("businessPipelineConfigurator");

            // An empty list is rejected because the constructor reads contexts.First() and the ID
            // and angle ranges need at least one context.
            if (contexts.Count <= 0)
                throw new ArgumentException("Context collection cannot be empty", "contexts");

            _businessPipelineConfigurator = businessPipelineConfigurator;
            _groupId = groupId;
            _playbackManager = playbackCommandManager;

            // Checked before anything is stored, so duplicate IDs throw NotSupportedException and
            // leave nothing half-built.
            ValidateContexts(contexts);

            _contexts = contexts;

            _isReadOnly = isReadOnly;

            #region Builder Pool

            var valueBuilder = ValueBuilderPool.Instance;
            var propertyBuilder = PropertyBuilderPool.Instance;

            #endregion Builder Pool

            #region Setup Locks

            // Setup locks
            _selectorLock = new NotificationLock(valueBuilder.NotificationLock);

            #endregion Setup Locks

            #region Setup builders

            // Lists and ChoiceValue<IContext>
            var choiceValueBuilder = valueBuilder.GetChoiceValueBuilderInstance<IContext>(DiagnosticSingleton.HandlePropertyLogging);
            var choicePropertyBuilder = propertyBuilder.GetChoicePropertyBuilderInstance<IContext>(DiagnosticSingleton.HandlePropertyLogging);

            // Setup locks
            choiceValueBuilder.NotificationLock = _selectorLock;
            choicePropertyBuilder.NotificationLock = _selectorLock;

            var boundedIntValueBuilder = valueBuilder.GetBoundedValueBuilderInstance<Int32>(DiagnosticSingleton.HandlePropertyLogging);
            var boundedIntPropertyBuilder = propertyBuilder.GetNumericPropertyBuilderInstance<Int32>(DiagnosticSingleton.HandlePropertyLogging);


            boundedIntValueBuilder.NotificationLock = _selectorLock;
            boundedIntPropertyBuilder.NotificationLock = _selectorLock;

            var boundedDoubleValueBuilder = valueBuilder.GetBoundedValueBuilderInstance<Double>(DiagnosticSingleton.HandlePropertyLogging);
            var boundedDoublePropertyBuilder = propertyBuilder.GetNumericPropertyBuilderInstance<Double>(DiagnosticSingleton.HandlePropertyLogging);

            boundedDoubleValueBuilder.NotificationLock = _selectorLock;
            boundedDoublePropertyBuilder.NotificationLock = _selectorLock;

            #endregion Setup builders

            #region Instance Contexts Selector

            // Must be set before the choice value is built, because its getter GetCurrentContext
            // returns this field.
            _currentContext = contexts.First();

            _instanceValueSelector = choiceValueBuilder.
                SetAvailableItemsLocal(contexts).
                SetValue(GetCurrentContext, SetCurrentContext).
                BuildResult("InstanceContextSelectorValue");

            // Reset clears whatever state the pooled builder still holds from earlier use.
            _instancePropertySelector = choicePropertyBuilder.
                Reset().
                SetSourceValue(_instanceValueSelector).
                BuildResult("InstanceContextSelectorProperty");

            #endregion Instance Contexts Selector

            #region Id Selector

            boundedIntValueBuilder.Reset();
            // Starts with a wide 0 to Int32.MaxValue - 1 range at step 1; UpdateIdSelectors then
            // narrows it to the IDs actually present.
            _idSelector = boundedIntValueBuilder.
                SetFullBoundary(0, Int32.MaxValue - 1).
                SetFixedResolution(1).
                SetValue(GetCurrentInstanceId, SelectById).
                BuildResult("SelectedContextID_Value");

            boundedIntPropertyBuilder.Reset();
            _selectedContextId = boundedIntPropertyBuilder.
                SetSourceValue(_idSelector).
                SetDecimalDigits(0).
                SetIncrementPreDefined(new[] { 1, 10 }).
                BuildResult("SelectedContextID_Property");

            _selectedContextId.UpdateDebugInformation(GetType().FullName);

            #endregion Id Selector

            #region Angle Selector

            boundedDoubleValueBuilder.Reset();
            // Starts at -90 to 90 degrees with unlimited resolution; UpdateAngleSelectors then
            // sets the real bounds from the contexts.
            _angleSelector = boundedDoubleValueBuilder.
                SetFullBoundary(-90.0, 90.0).
                SetUnlimitedResolution().
                SetValue(GetCurrentRefractedAngleRelativeToProbe, SelectByAngle).
                SetUnitType(UnitType.Degree).
                BuildResult("CurrentContextAngle_Value");

            // Reads _contexts, so it relies on the list being assigned earlier in the constructor.
            var angleIncrements = GetAngleStepIncrements();

            boundedDoublePropertyBuilder.Reset();
            _currentContextAngle = boundedDoublePropertyBuilder.
                SetSourceValue(_angleSelector).
                SetDecimalDigits(1).
                SetIncrementPreDefined(angleIncrements).
                SetUnit(UnitType.Degree).
                SetColor(UltrasoundColors.AngleRulerColor).
                BuildResult("CurrentContextAngle_Property");

            _currentContextAngle.UpdateDebugInformation(GetType().FullName);

            #endregion Angle Selector

            #region Vpa Selector

            boundedDoubleValueBuilder.Reset();
            // The VPA value is a 1-based position in the list, so the minimum stays 1 and only the
            // maximum is later changed to fit the list.
            _vpaSelector = boundedDoubleValueBuilder.
                SetFullBoundary(1.0, 999999.0).
                SetFixedResolution(1.0).
                SetValue(GetCurrentVirtualProbeAperture, SelectByVitrualProbeAperture).
                BuildResult("CurrentContextVPA_Value");

            boundedDoublePropertyBuilder.Reset();
            _currentContextVpa = boundedDoublePropertyBuilder.
                SetSourceValue(_vpaSelector).
                SetDecimalDigits(0).
                SetIncrementPreDefined(new[] { 1.0, 10.0 }).
                SetColor(UltrasoundColors.AngleRulerColor).
                BuildResult("CurrentContextVPA_Property");

            _currentContextVpa.UpdateDebugInformation(GetType().FullName);

            #endregion End Vpa Selector

            // Here UpdateAngleSelectors runs after UpdateAvailabilityAndReadOnly, so the angle
            // selector's read-only flag comes from the angle step. In SwapSource the availability
            // update runs last and decides that flag instead.
            UpdateIdSelectors();
            UpdateVirtualProbeAppertureSelectors();
            UpdateAvailabilityAndReadOnly();
            UpdateAngleSelectors();

            #region Reinit builders Lock

            choiceValueBuilder.NotificationLock = valueBuilder.NotificationLock;
            choicePropertyBuilder.NotificationLock = valueBuilder.NotificationLock;
            boundedIntValueBuilder.NotificationLock = valueBuilder.NotificationLock;
            boundedIntPropertyBuilder.NotificationLock = valueBuilder.NotificationLock;
            boundedDoubleValueBuilder.NotificationLock = valueBuilder.NotificationLock;
            boundedDoublePropertyBuilder.NotificationLock = valueBuilder.NotificationLock;

            #endregion Reinit builders Lock
            // Subscribes last, so the handler never runs against a half-built selector.
            RegisterToContextsEvents();
        }

        #endregion Ctor

        #region Public Method

        /// <summary>
        /// Validation comes first, so a list with duplicate IDs throws while the old list and its
        /// subscription stay in place.
        /// </summary>
        internal void SwapSource(IObservableReadOnlyList<IContext> contexts)
        {
            ValidateContexts(contexts);

            UnregisterFromContextsEvents();

            _contexts = contexts;
            // Replaces the choice value's available items, which every other selector derives its
            // bounds from.
            _instanceValueSelector.Items.Swap(contexts);

            RegisterToContextsEvents();

            // The bound and flag updates run inside a locked scope of the selector lock shared by
            // all these values.
            using (_selectorLock.GetLockedScope())
            {
                UpdateIdSelectors();
                UpdateAngleSelectors();
                UpdateVirtualProbeAppertureSelectors();

                UpdateAvailabilityAndReadOnly();
            }
        }

        #endregion Public Method

        #region Private Methods

        private void RegisterToContextsEvents()
        {
            if (_contexts != null)
            {
                _contexts.CollectionChanged += OnContextsOnCollectionChanged;
            }
        }

        private void UnregisterFromContextsEvents()
        {
            if (_contexts != null)
            {
                _contexts.CollectionChanged -= OnContextsOnCollectionChanged;
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            // Only managed resources are released, and only on an explicit Dispose call.
            if (!disposing)
                return;

            UnregisterFromContextsEvents();

            _selectorLock?.Dispose();
            _instancePropertySelector?.Dispose();
            _selectedContextId?.Dispose();
            _currentContextAngle?.Dispose();
            _currentContextVpa?.Dispose();
        }

        /// <summary>
        /// Sends the new context's ID to the pipeline for this group, then calls
        /// PlayOnContextChange when a playback manager was supplied.
        /// </summary>
        protected virtual void OnCurrentContextChanged()
        {
            _businessPipelineConfigurator.SetContextId(_groupId, _currentContext.ID);
            _playbackManager?.PlayOnContextChange();
        }

        #endregion IDisposable

        #region Context

        private IContext GetCurrentContext()
        {
            return _currentContext;
        }

        private static void ValidateContexts(IEnumerable<IContext> contexts)
        {
            // Example: IDs 1, 2, 2 form a group for 2 with two members, so the check throws.
            var duplicatedIds = ContainsDuplicated(contexts.ExtractIds(), new IntegerEqualityComparer<UInt32>());

            if (duplicatedIds)
                throw new System.NotSupportedException("All context IDs must be unique.");
        }

        private static Boolean ContainsDuplicated<T>(IEnumerable<T> items, IEqualityComparer<T> comparer)
        {
            // Groups the items by the comparer and returns true as soon as one group has more than
            // one member.
            return items.GroupBy(item => item, comparer)
                        .Where(group => group.Count() > 1)
                        .Select(group => group.Key)
                        .Any();
        }

        /// <summary>
        /// Any change to the list, whatever its kind, reruns SwapSource with the same list to
        /// validate it again and recompute every bound.
        /// </summary>
        private void OnContextsOnCollectionChanged(Object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            SwapSource(_contexts);
        }

        /// <summary>
        /// Stores the new context, then refreshes the ID, angle and VPA values that read from it.
        /// </summary>
        private void SetCurrentContext(IContext context)
        {
            _currentContext = context;

            // Value notifications and CurrentContextChanged are raised inside a scope that
            // disables property-changed notifications; the pipeline and playback update happens
            // after that scope ends.
            using (NotificationLockProvider.Instance.GetDisablePropertyChangedScope())
            {
                _idSelector.NotifyValuePropertyChanged();
                _angleSelector.NotifyValuePropertyChanged();
                _vpaSelector.NotifyValuePropertyChanged();

                CurrentContextChanged?.Invoke();
            }

            OnCurrentContextChanged();
        }

        #endregion Context

        #region Id Properties

        private Int32 GetCurrentInstanceId()
        {
            // Narrows the UInt32 ID to Int32 to fit the bounded integer selector.
            return (Int32)_instanceValueSelector.Value.ID;
        }

        /// <summary>
        /// IDs must be evenly spaced: 0, 1, 2 gives minimum 0, maximum 2 and step 1, while 1, 2, 4
        /// throws NotSupportedException.
        /// </summary>
        private void UpdateIdSelectors()
        {
            var allIds = _instancePropertySelector.AvailableValues.ExtractIdInformations();
            if (!allIds.IsStepConstant)
                throw new System.NotSupportedException("Non-consecutive context ID is not supported.");

            _idSelector.IsReadOnly = _isReadOnly;

            _idSelector.SetValues((Int32)allIds.Minimum,
                                  (Int32)allIds.Maximum,
                                  (Int32)allIds.Step,
                                  (Int32)_instanceValueSelector.Value.ID);
        }

        #endregion Id Properties

        #region Angle Properties

        private Double GetCurrentRefractedAngleRelativeToProbe()
        {
            return _instanceValueSelector.Value.GetRefractedAngleRelativeToProbe();
        }

        private void UpdateAngleSelectors()
        {
            var allAngles = _instancePropertySelector.AvailableValues.ExtractRefractedAngleRelativeToProbeInformations();
            if (!allAngles.IsStepConstant)
                throw new System.NotSupportedException("Non-consecutive context angle is not supported.");

            // A step of about zero means every context has the same angle, so angle selection is
            // switched off and the value forced read-only.
            if (Comparison.AreApproximatelyEqual(allAngles.Step, 0d))
            {
                _angleSelector.IsReadOnly = true;
                IsAngleSelectionAvailable = false;
            }
            else
            {
                _angleSelector.IsReadOnly = _isReadOnly;
                IsAngleSelectionAvailable = true;
            }

            // The displayed property is also read-only when there is at most one context.
            _currentContextAngle.IsReadOnly = Comparison.AreApproximatelyEqual(allAngles.Step, 0d) || _isReadOnly || (_contexts.Count <= 1);

            // Only the minimum, maximum and current angle are passed here, with no step.
            _angleSelector.SetValues(allAngles.Minimum,
                                     allAngles.Maximum,
                                     _instanceValueSelector.Value.GetRefractedAngleRelativeToProbe());

            // Increments are rebuilt each time because the angle step can change when the list is
            // swapped.
            UpdateAngleSelectorIncrements();
        }

        private void UpdateAngleSelectorIncrements()
        {
            // Swap keeps the bounded value and unit converter and replaces only the increment
            // strategy.
            var predefinedStrategy = new PredefinedStrategy<Double>(GetAngleStepIncrements(),
                                                                    NotificationLockProvider.Instance.PropertyChangedLock);

            _currentContextAngle.Swap(_currentContextAngle.BoundedValue, _currentContextAngle.UnitConverter, predefinedStrategy);
        }

        private IReadOnlyList<Double> GetAngleStepIncrements()
        {
            // With one context there is no angle step, so a default increment of 1.0 is used.
            if (_contexts.Count <= 1)
                return new List<Double>() { 1.0 };
            else
                return GetAngleIncrementFactors(_contexts.ExtractRefractedAngleStep()).ToList();
        }

        private static IEnumerable<Double> GetAngleIncrementFactors(Double first)
        {
            // The step's sign is dropped: a step of -2.5 degrees gives the single increment 2.5.
            return new List<Double>() { Math.Abs(first) };
        }

        #endregion Angle Properties

        #region Vpa Properties

        private void UpdateVirtualProbeAppertureSelectors()
        {
            var allVpa = _instancePropertySelector.AvailableValues.ExtractVirtualProbeAppertureInformations();
            if (!allVpa.IsStepConstant)
                throw new System.NotSupportedException("Non-consecutive context VPA is not supported.");

            // Read-only with one context or none; only the maximum is updated, so it follows the
            // list length.
            _vpaSelector.IsReadOnly = _isReadOnly || (_instancePropertySelector.AvailableValues.Count <= 1);
            _vpaSelector.Maximum = allVpa.Maximum;
        }

        #endregion Vpa Properties

        #region Value-side methods

        private void SelectById(Int32 id)
        {
            // First throws if no context has this ID; the bounded ID range and step limit which
            // values arrive here.
            _instanceValueSelector.Value = _instanceValueSelector.AvailableValues.First(context => context.ID == id);
        }

        private void SelectByAngle(Double refractedAngle)
        {
            // Aggregate keeps the context nearest to the requested angle; because the comparison
            // is strict, a tie keeps the later one. Example: angles 10 and 20 with a request for
            // 15 pick 20.
            if (!_instancePropertySelector.AvailableValues.Any())
                return;
            else
                _instanceValueSelector.Value = _instancePropertySelector.AvailableValues.Aggregate(
                    (x, y) => Math.Abs(x.GetRefractedAngleRelativeToProbe() - refractedAngle) < Math.Abs(y.GetRefractedAngleRelativeToProbe() - refractedAngle) ? x : y);
        }

        private Int32 IndexOf(IContext searchedContext)
        {
            var index = -1;
            // The counter goes up once per context checked, so when the ID matches it holds that
            // context's zero-based position.
            var foundContext = _instancePropertySelector.AvailableValues.FirstOrDefault(context =>
            {
                ++index;
                return searchedContext.ID == context.ID;
            });

            // Throws ArgumentException if no context has the searched ID.
            if (foundContext == null)
                throw new ArgumentException("Unable to find index of specified context");

            return index;
        }

        private void SelectByVitrualProbeAperture(Double vpa)
        {
            // VPA n selects the item at index n - 1, so VPA 3 picks the third context; any
            // out-of-range index is left to the list's indexer.
            _instanceValueSelector.Value = _instancePropertySelector.AvailableValues[(Int32)vpa - 1];
        }

        #endregion Value-side methods

        private void UpdateAvailabilityAndReadOnly()
        {
            // The VPA flag is applied to the displayed property, but the angle flag is applied to
            // the underlying bounded value.
            _instancePropertySelector.IsReadOnly = _isReadOnly;
            _idSelector.IsReadOnly = _isReadOnly;
            _angleSelector.IsReadOnly = _isAngleReadOnly || _isReadOnly;
            _currentContextVpa.IsReadOnly = _isVpaReadOnly || _isReadOnly;
        }

        #region Convert

        private Double GetCurrentVirtualProbeAperture()
        {
            // Converts the zero-based position from IndexOf into the 1-based VPA value.
            return IndexOf(_instanceValueSelector.Value) + 1;
        }

        #endregion Convert

        #endregion Private Methods
    }
}
