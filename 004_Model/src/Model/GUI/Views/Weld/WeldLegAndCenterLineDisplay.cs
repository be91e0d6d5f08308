/*
 * Works out whether the weld, the legs, multiple legs and the center line should be shown, by
 * combining the user's saved choices with what the current group's formation type, the specimen's
 * part type and the specimen's weld allow. Each flag is an observable value whose getter
 * recomputes its result from cached state on every read, and a value property wraps it for outside
 * readers. The constructor caches the current group, formation type and part type. It then
 * subscribes to group selection, weld segment, overlay validity and, for pipes only, scan
 * orientation changes, and every handler refreshes read-only status and raises change
 * notifications. ApplySetup and ExtractSetup copy the stored choices to and from a
 * GeneralDisplaySetup, and after Dispose the getters throw.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Diagnostic;
using Minoza.Model.Setup;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;
using PartType = Minoza.Model.Specimen.PartType;
using ScopeWrapper = BaseUtil.Net.ScopeWrapper;

namespace Minoza.Model.Display
{
    /// <summary>
    /// Determines when and if the legs and weld and center line should be visible.
    /// </summary>
    internal class WeldLegAndCenterLineDisplay : IDisposable
    {
        /// <summary>
        /// Public wrappers, each built over the matching observable value below and disposed
        /// together with it.
        /// </summary>
        private readonly BaseUtil.Net.Value.Presentation.ValueProperty<bool> _showLegs;
        private readonly BaseUtil.Net.Value.Presentation.ValueProperty<bool> _showWeld;
        private readonly BaseUtil.Net.Value.Presentation.ValueProperty<bool> _showMultipleLegs;
        private readonly IInternalGroups _internalGroupSelection;
        private readonly ISpecimen _specimen;
        /// <summary>
        /// Computed values: the getters derive the effective result on each read, and the setters
        /// only record the user's choice.
        /// </summary>
        private readonly ObservableValue<bool> _showWeldValue;
        private readonly ObservableValue<bool> _showLegsValue;
        private readonly ObservableValue<bool> _showMultipleLegsValue;
        private readonly ObservableValue<bool> _showCenterLineValue;
        /// <summary>
        /// Rebuilt whenever the current group changes, so they always watch the current group's
        /// formation type and the specimen's part type.
        /// </summary>
        private PropertyChangeActionTrigger _formationTypeActionTrigger;
        private PropertyChangeActionTrigger _partTypeActionTrigger;

        /// <summary>
        /// Keeps the pipe scan-orientation handler from being attached twice or detached when it
        /// was never attached.
        /// </summary>
        private bool _isRegisteredToScanOrientationChanged;
        /// <summary>
        /// The user's requested visibility, kept apart from permission; the effective value is this
        /// flag AND the matching Are…AllowedToBeVisible check.
        /// </summary>
        private bool _isWeldVisible;
        private bool _isLegVisible;
        /// <summary>
        /// Cached so that change handlers can compare against them and skip updates when nothing
        /// has changed.
        /// </summary>
        private IInternalGroup _currentGroup;
        private FormationType _currentFormationType;
        private PartType _currentSpecimenPartType;
        /// <summary>
        /// Set by Dispose; the getters check it and throw once it is true.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Gets a value indicating whether the weld should be visible.
        /// </summary>
        public IValueProperty<bool> ShowWeld => _showWeld;

        /// <summary>
        /// Gets a value indicating whether the legs should be visible.
        /// </summary>
        public IValueProperty<bool> ShowLegs => _showLegs;

        /// <summary>
        /// Gets a value indicating whether multiple legs should be allowed on opposite sides or single out.
        /// </summary>
        public IValueProperty<bool> ShowMultipleLegs => _showMultipleLegs;

        /// <summary>
        /// Gets a value indicating whether the center line should be visible.
        /// </summary>
        public IValueProperty<bool> ShowCenterLine { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WeldLegAndCenterLineDisplay"/> class.
        /// </summary>
        /// <param name="specimen">Used to get the specimen weld parameters.</param>
        /// <param name="groupCollection">Used to get the current group.</param>
        /// <param name="generalDisplaySetup">Used for restoring settings.</param>
        public WeldLegAndCenterLineDisplay(ISpecimen specimen, IInternalGroups groupCollection, GeneralDisplaySetup generalDisplaySetup)
        {
            specimen.ThrowIfNull(nameof(specimen));
            groupCollection.ThrowIfNull(nameof(groupCollection));

            _specimen = specimen;
            _internalGroupSelection = groupCollection;
            // The group is read only here and in OnCurrentGroupChanged; no other code refreshes
            // it.
            _currentGroup = _internalGroupSelection.GetCurrentGroup();
            _currentFormationType = _currentGroup.InternalFormationSettings.Type.Value;
            _currentSpecimenPartType = _specimen.PartType.Value;

            var valuePool = ValueBuilderPool.Instance;
            var propertyPool = PropertyBuilderPool.Instance;

            // Seeded from the saved setup before the value is built, because GetShowWeldValue
            // reads this flag.
            _isWeldVisible = generalDisplaySetup.ShowWeld;
            // Writes go through SetWeldIsVisible, which stores the choice and also notifies the
            // center line value.
            _showWeldValue = valuePool
                .GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .SetValue(GetShowWeldValue, SetWeldIsVisible)
                .BuildResult(nameof(_showWeldValue));

           _isLegVisible = generalDisplaySetup.ShowLegs;
            _showLegsValue = valuePool
                .GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .SetValue(GetShowLegValue, value => { _isLegVisible = value; })
                .BuildResult(nameof(_showLegsValue));

            // The center line has no stored choice, so writes are ignored and the value comes only
            // from AreLegAllowedToBeVisible.
            _showCenterLineValue = valuePool
                .GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .SetValue(GetShowCenterLineValue, value => { })
                .BuildResult(nameof(_showCenterLineValue));

            _showWeld = propertyPool
               .GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
               .SetSourceValue(_showWeldValue)
               .BuildResult(nameof(ShowWeld) + "_Property");
            _showWeld.UpdateDebugInformation(GetType().FullName);

            _showLegs = propertyPool
               .GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
               .SetSourceValue(_showLegsValue)
               .BuildResult(nameof(ShowLegs) + "_Property");
            _showLegs.UpdateDebugInformation(GetType().FullName);

            ShowCenterLine = propertyPool
               .GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
               .SetSourceValue(_showCenterLineValue)
               .BuildResult(nameof(ShowCenterLine) + "_Property");

            // Multiple legs is a plain stored value, not a computed getter; UpdateShowWeld may
            // overwrite it from the specimen's weld presence.
            _showMultipleLegsValue = valuePool
               .GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
               .SetValue(generalDisplaySetup.ShowMultipleLegs)
               .BuildResult(nameof(_showMultipleLegsValue));

            _showMultipleLegs = propertyPool
               .GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
               .SetSourceValue(_showMultipleLegsValue)
               .BuildResult(nameof(ShowMultipleLegs) + "_Property");

            // Must run after the cached part and formation types above are set, because
            // registration and read-only status depend on them.
            UpdateScanOrientationChangedRegistration();
            UpdateReadOnlyStatus();
            CreateFormationTypeActionTrigger();
            CreatePartTypeActionTrigger();

            // All three subscriptions are removed again in Dispose.
            _internalGroupSelection.CurrentSelection.PropertyChanged += OnCurrentGroupChanged;
            _specimen.WeldGeometry.LeftSideSegments.CollectionChanged += Weld_CollectionChanged;
            _specimen.CustomWeldOverlay.HaveValidOverlay.PropertyChanged += HaveValidOverlay_PropertyChanged;
        }

        /// <summary>
        /// A change in overlay validity changes whether the weld is allowed, and it can also reset
        /// the stored weld choice.
        /// </summary>
        private void HaveValidOverlay_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateReadOnlyStatus();
            UpdateShowWeld();
        }

        /// <summary>
        /// Adding or removing left-side weld segments changes whether the weld exists, so the weld
        /// permission and choice are reevaluated.
        /// </summary>
        private void Weld_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateReadOnlyStatus();
            UpdateShowWeld();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // The null-conditional calls let Dispose run even if a member was never assigned.
            _showWeldValue?.Dispose();
            _showLegsValue?.Dispose();
            _showCenterLineValue?.Dispose();
            _partTypeActionTrigger?.Dispose();
            _formationTypeActionTrigger?.Dispose();
            _showLegs?.Dispose();
            _showWeld?.Dispose();
            _showMultipleLegsValue?.Dispose();
            _showMultipleLegs?.Dispose();

            _internalGroupSelection.CurrentSelection.PropertyChanged -= OnCurrentGroupChanged;
            _specimen.WeldGeometry.LeftSideSegments.CollectionChanged -= Weld_CollectionChanged;
            _specimen.CustomWeldOverlay.HaveValidOverlay.PropertyChanged -= HaveValidOverlay_PropertyChanged;

            // Detaches the pipe handler only if it is currently attached.
            UnregisterToScanOrientationChangedOnPipe();
            // From here on every getter throws MemberAccessException.
            _disposed = true;
        }

        /// <summary>
        /// Applies the required settings.
        /// </summary>
        /// <param name="generalDisplaySetup">The required settings.</param>
        public void ApplySetup(GeneralDisplaySetup generalDisplaySetup)
        {
            // Each scope captures its effective value now and, when the block ends, refreshes
            // read-only status and notifies only if the value changed; for example, weld shown
            // true, then setup ShowWeld false, gives a notification.
            using (GetNotifyPropertyChangedScope(_showWeldValue))
            using (GetNotifyPropertyChangedScope(_showLegsValue))
            {
                _isLegVisible = generalDisplaySetup.ShowLegs;
                _isWeldVisible = generalDisplaySetup.ShowWeld;
                _showMultipleLegsValue.SetValue(generalDisplaySetup.ShowMultipleLegs);
                // The center line has no scope, so it is notified without any check.
                _showCenterLineValue.NotifyValuePropertyChanged();
            }
        }

        /// <summary>
        /// Extracts the current settings.
        /// </summary>
        /// <param name="generalDisplaySetup">The settings to set.</param>
        public void ExtractSetup(GeneralDisplaySetup generalDisplaySetup)
        {
            // Stores the user's choices, not the effective values: legs chosen on for a Straight
            // part save as true even though ShowLegs reads false.
            generalDisplaySetup.ShowLegs = _isLegVisible;
            generalDisplaySetup.ShowWeld = _isWeldVisible;
            generalDisplaySetup.ShowMultipleLegs = _showMultipleLegsValue.Value;
        }

        /// <summary>
        /// Center line listeners are notified on each weld write, whatever the new value is.
        /// </summary>
        private void SetWeldIsVisible(bool visibility)
        {
            _isWeldVisible = visibility;
            _showCenterLineValue.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Locks a toggle against edits while the formation or part type does not permit it.
        /// </summary>
        private void UpdateReadOnlyStatus()
        {
            _showLegsValue.IsReadOnly = !AreLegAllowedToBeVisible();
            _showWeldValue.IsReadOnly = !AreWeldAllowedToBeVisible();
        }

        /// <summary>
        /// Effective weld visibility: for example, chosen true with a PathPlanning formation on a
        /// Straight part gives false.
        /// </summary>
        private bool GetShowWeldValue()
        {
            if (_disposed)
            {
                throw new MemberAccessException("The current instance has been disposed.");
            }

            if (!_isWeldVisible)
            {
                return false;
            }

            return AreWeldAllowedToBeVisible();
        }

        private bool GetShowLegValue()
        {
            if (_disposed)
            {
                throw new MemberAccessException("The current instance has been disposed.");
            }

            if (!_isLegVisible)
            {
                return false;
            }

            return AreLegAllowedToBeVisible();
        }

        /// <summary>
        /// Follows leg permission only; the user's leg choice has no effect on it.
        /// </summary>
        private bool GetShowCenterLineValue()
        {
            if (_disposed)
            {
                throw new MemberAccessException("The current instance has been disposed.");
            }

            return AreLegAllowedToBeVisible();
        }

        /// <summary>
        /// The old trigger is disposed first so that a previous group's formation type no longer
        /// calls OnFormationChanged.
        /// </summary>
        private void CreateFormationTypeActionTrigger()
        {
            _formationTypeActionTrigger?.Dispose();
            _formationTypeActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentGroup.InternalFormationSettings.Type, OnFormationChanged);
        }

        private void CreatePartTypeActionTrigger()
        {
            _partTypeActionTrigger?.Dispose();
            _partTypeActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_specimen.PartType, OnPartTypeChanged);
        }

        private void RaiseWeldAndLegsPropertyChanged()
        {
            _showLegsValue.NotifyValuePropertyChanged();
            _showWeldValue.NotifyValuePropertyChanged();
            _showCenterLineValue.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Repeated notifications with the same part type are ignored.
        /// </summary>
        private void OnPartTypeChanged(PartType partType)
        {
            if (_currentSpecimenPartType == partType)
            {
                return;
            }

            _currentSpecimenPartType = partType;
            // Switching to or from Pipe adds or removes the scan orientation subscription.
            UpdateScanOrientationChangedRegistration();
            UpdateReadOnlyStatus();
            RaiseWeldAndLegsPropertyChanged();
        }

        private void OnFormationChanged(FormationType type)
        {
            if (_currentFormationType == type)
            {
                return;
            }

            _currentFormationType = type;

            UpdateReadOnlyStatus();
            RaiseWeldAndLegsPropertyChanged();
        }

        /// <summary>
        /// Reacts only to changes of the selection's Value; other property notifications are
        /// ignored.
        /// </summary>
        private void OnCurrentGroupChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(_internalGroupSelection.CurrentSelection.Value))
            {
                return;
            }

            using (GetNotifyPropertyChangedScope(_showWeldValue))
            using (GetNotifyPropertyChangedScope(_showLegsValue))
            {
                // The group, formation type and part type are re-read together so that the
                // permission checks see a consistent state.
                _currentGroup = _internalGroupSelection.GetCurrentGroup();
                _currentFormationType = _currentGroup.InternalFormationSettings.Type.Value;
                _currentSpecimenPartType = _specimen.PartType.Value;

                UpdateScanOrientationChangedRegistration();

                // Triggers are rebound to the new group's formation property.
                CreateFormationTypeActionTrigger();
                CreatePartTypeActionTrigger();

                UpdateReadOnlyStatus();
                RaiseWeldAndLegsPropertyChanged();
            }
        }

        /// <summary>
        /// Updates the show weld depending on the presence of a weld.
        /// </summary>
        private void UpdateShowWeld()
        {
            // Overwrites the user's weld choice with whether a weld or a valid overlay exists, but
            // only when the two differ.
            bool shouldShowWeld = _specimen.CustomWeldOverlay.HaveValidOverlay.Value || _specimen.HasWeld;

            if (_isWeldVisible == shouldShowWeld)
            {
                return;
            }

            _isWeldVisible = shouldShowWeld;
            // Multiple legs follows the specimen weld alone, not the overlay, and is updated only
            // when the weld choice flips.
            _showMultipleLegs.SetValue(_specimen.HasWeld);
            RaiseWeldAndLegsPropertyChanged();
        }

        /// <summary>
        /// Nothing happens on entry; the value is captured when this method is called, which is
        /// before the body of the using block runs.
        /// </summary>
        private IDisposable GetNotifyPropertyChangedScope(ObservableValue<bool> value)
        {
            var initialValue = value.Value;
            return new ScopeWrapper(
                () => { },
                () =>
                {
                    if (value.Value != initialValue)
                    {
                        // The debug name picks the permission check: a value named _showLegsValue
                        // uses the legs rule, and any other name uses the weld rule.
                        value.IsReadOnly = value.DebugInformation.DebugName == nameof(_showLegsValue) ? !AreLegAllowedToBeVisible() : !AreWeldAllowedToBeVisible();
                        value.NotifyValuePropertyChanged();
                    }
                });
        }

        /// <summary>
        /// Only changes of the orientation's Value property count.
        /// </summary>
        private void OnScanOrientationChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
            {
                return;
            }

            UpdateReadOnlyStatus();
            RaiseWeldAndLegsPropertyChanged();
        }

        private void UpdateScanOrientationChangedRegistration()
        {
            // Reads the live part type rather than the cached one.
            if (_specimen.PartType.Value != PartType.Pipe)
            {
                UnregisterToScanOrientationChangedOnPipe();
            }
            else
            {
                RegisterToScanOrientationChangedOnPipe();
            }
        }

        /// <summary>
        /// Control if the weld can be visible depending on the formation.
        /// </summary>
        /// <returns>True if allowed to display otherwise false.</returns>
        private bool AreWeldAllowedToBeVisible()
        {
            // In PathPlanning the weld is allowed for any part type but Straight, even with no
            // weld; otherwise it needs a valid overlay or a weld.
            if (_currentFormationType == FormationType.PathPlanning)
            {
                return _currentSpecimenPartType != PartType.Straight;
            }

            return _specimen.CustomWeldOverlay.HaveValidOverlay.Value || _specimen.HasWeld;
        }

        /// <summary>
        /// Control if the legs can be visible depending on the formation.
        /// </summary>
        /// <returns>True if allowed to display otherwise false.</returns>
        private bool AreLegAllowedToBeVisible()
        {
            // Legs are never allowed in PathPlanning; otherwise they are allowed for every part
            // type except Straight.
            if (_currentFormationType == FormationType.PathPlanning)
            {
                return false;
            }

            return _currentSpecimenPartType != PartType.Straight;
        }

        /// <summary>
        /// Idempotent: a second call while already attached does nothing.
        /// </summary>
        private void RegisterToScanOrientationChangedOnPipe()
        {
            if (!_isRegisteredToScanOrientationChanged)
            {
                _specimen.Pipe.ScanOrientation.PropertyChanged += OnScanOrientationChanged;
                _isRegisteredToScanOrientationChanged = true;
            }
        }

        private void UnregisterToScanOrientationChangedOnPipe()
        {
            if (_isRegisteredToScanOrientationChanged)
            {
                _specimen.Pipe.ScanOrientation.PropertyChanged -= OnScanOrientationChanged;
                _isRegisteredToScanOrientationChanged = false;
            }
        }
    }
}
