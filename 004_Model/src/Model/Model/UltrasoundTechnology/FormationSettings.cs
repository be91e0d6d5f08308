/*
 * Keeps the beam formation of one acquisition group in step with its business context group. It
 * builds a phased array, conventional or total focusing settings object from the group's
 * technology, and publishes the active formation through per-type read-only value properties that
 * are cleared when the type leaves them. A formation type choice enters through the choice value
 * and SetFormationType. A switch inside the same family swaps the published property, while a
 * switch across families is handed to the business-group change delegate; SetBusinessGroup
 * rebuilds the settings when a new group is supplied. The offered types are recomputed on probe,
 * wedge and multigroup events, and beam formation type changes made on a phased array group flow
 * back through OnBusinessFormationTypeChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.FullMatrixCapture;
using Minoza.BusinessCore.PhasedArray;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Diagnostic;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Playback;
using Minoza.Model.Probe;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.MultiElement;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;
using IPhasedArrayTechnology = Minoza.BusinessCore.PhasedArray.IPhasedArrayTechnology;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Between SetBusinessGroup calls only the settings field that matches the group's technology
    /// is created by InitializeFormation. The other settings fields are null, so code touching one
    /// of them must first check the current formation type.
    /// </summary>
    internal sealed class FormationSettings : IInternalFormationSettings
    {
        /// <summary>
        /// Threshold written to gate 1 when the type becomes TandemLinear, and only if that gate is
        /// enabled.
        /// </summary>
        private const int CouplingCheckGateDefaultThreshold = 40;

        /// <summary>
        /// Threshold written to gate 1 for every other type except Scan, under the same
        /// enabled-gate condition.
        /// </summary>
        private const int UltrasoundFormationGateADefaultThreshold = 25;

        private readonly IPhasedArrayTechnology _phasedArrayTechnology;
        private readonly IFullMatrixCaptureTechnology _fullMatrixCaptureTechnology;
        private readonly IObservableValue<ISpecimen> _specimen;
        private readonly Func<double> _percentageModeGetter;
        private readonly Func<IVelocity> _velocityGetter;

        private readonly IInternalProbe _probe;

        /// <summary>
        /// Invoked by SetFormationType with the group ID and the requested type when the request
        /// crosses families. In that case this class does not change _currentFormationType itself.
        /// </summary>
        private readonly Action<uint, FormationType> _businessGroupChangeDelegate;
        /// <summary>
        /// Number of connectors in use. TFM is offered to a group that is neither FMC nor
        /// multigroup only when this returns exactly 1.
        /// </summary>
        private readonly Func<uint> _getConnectorsInUseQuantity;

        private readonly IPlaybackCommandManager _playbackCommandManager;
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;

        /// <summary>
        /// Source value of Type: reads _currentFormationType, writes through SetFormationType,
        /// takes its items from _availableFormationChoices, and is read-only while fewer than two
        /// choices exist.
        /// </summary>
        private readonly ChoiceValue<FormationType> _formationChoiceValue;
        private readonly ChoiceProperty<FormationType> _type;

        /// <summary>
        /// Multigroup state. Its changes rebuild the choice list because LinearScan at zero angle
        /// and TFM both depend on it.
        /// </summary>
        private readonly IObservableValue<bool> _isMultigroup;

        /// <summary>
        /// Item source shared with the choice value. UpdateAvailableFormationChoices replaces its
        /// content with Swap instead of creating a new list.
        /// </summary>
        private readonly ObservableList<FormationType> _availableFormationChoices;

        /// <summary>
        /// Backing values of IsBeamTriggeringGenerationActivated and IsDelayCalculationActivated.
        /// Both are read-only whenever the current type is not a phased array type.
        /// </summary>
        private readonly ObservableValue<bool> _isBeamTriggeringGenerationObservable;
        private readonly ObservableValue<bool> _isDelayCalculationActivated;

        /// <summary>
        /// Each per-type property holds its formation only while the current type maps to it.
        /// ResetOldFormation sets it back to null when the type leaves it.
        /// </summary>
        private readonly ValueProperty<ISectorialFormation> _sectorial;
        private readonly ValueProperty<ILinearFormation> _linear;
        private readonly ValueProperty<ICompoundFormation> _compound;
        private readonly ValueProperty<ICustomFormation> _custom;
        private readonly ValueProperty<IConventionalFormation> _conventional;
        /// <summary>
        /// Typed as the internal TFM interface. It is exposed both as TotalFocusingMethod and as
        /// InternalTfmFormation.
        /// </summary>
        private readonly ValueProperty<IInternalTfmFormation> _totalFocusingMethod;
        /// <summary>
        /// Contexts of the active formation, null for Scan, reassigned after each type change.
        /// </summary>
        private readonly ValueProperty<IContextCollection> _contexts;
        /// <summary>
        /// Active formation as a single value, null for Scan, reassigned after each type or group
        /// change.
        /// </summary>
        private readonly ValueProperty<IUltrasoundFormation> _formation;

        /// <summary>
        /// Lock protecting modification of formation value properties to make sure they are never null when they have been never null before
        /// </summary>
        private readonly NotificationLock _formationLock;

        /// <summary>
        /// Called only when the offered list really changes. It is assigned after the constructor's
        /// first list build, so that build does not call it.
        /// </summary>
        private readonly Action _availableFormationTypeChanged;
        /// <summary>
        /// Per-type filter for the offered list, asked with the probe and the current group.
        /// </summary>
        private readonly Func<FormationType, IInternalProbe, IContextGroup, bool> _canChangeFormationTypeTo;

        #region Fields

        /// <summary>
        /// Wraps the group's flag only for phased array or conventional groups and is null for FMC
        /// groups. It is disposed and rebuilt on every InitializeFormation.
        /// </summary>
        private ValueProperty<bool> _areDelaysAdjustedForInstrumentLimitations;

        /// <summary>
        /// Probe configuration recorded at construction and after each probe change.
        /// AdjustCurrentFormationType compares the new configuration against it.
        /// </summary>
        private ProbeConfigurationType _lastProbeConfigurationType;

        /// <summary>
        /// Current business context group. Its GroupTechnology decides which settings object exists
        /// and which types are offered. Only SetBusinessGroup replaces it.
        /// </summary>
        private IContextGroup _businessGroup;

        /// <summary>
        /// All IsGateEnabledChanged subscribers combined. InitializeFormation attaches it to each
        /// newly created phased array or conventional settings object, so subscriptions carry over
        /// to a new group.
        /// </summary>
        private Action _isGateEnabledChanged;

        private readonly ICalibrationService _calibrationService;

        /// <summary>
        /// Type that was current before the last SetFormationType call. SetBusinessGroup passes it
        /// to UpdateFormation to clear the previous family's property.
        /// </summary>
        private FormationType _lastFormationType;
        /// <summary>
        /// Type currently in force. It is set by InitializeFormation, by a same-family
        /// SetFormationType and by OnBusinessFormationTypeChanged.
        /// </summary>
        private FormationType _currentFormationType;

        /// <summary>
        /// Linear, Sectorial, Compound and Custom formations
        /// </summary>
        private PhasedArrayFormationSettings _phasedArraySettings;

        /// <summary>
        /// Conventional formation
        /// </summary>
        private ConventionalFormationSettings _conventionalSettings;

        /// <summary>
        /// Tfm formation
        /// </summary>
        private TotalFocusingMethod.FormationSettings _totalFocusingMethodSettings;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the formation type changes before the customization is changed.
        /// </summary>
        public event EventHandler<FormationTypeEventArgs> FormationTypeChanging;

        /// <summary>
        /// Occurs when the IsGateEnabled value changes on any gate.
        /// </summary>
        public event Action IsGateEnabledChanged
        {
            // The handler is added to the combined delegate and attached to whichever phased array
            // or conventional settings exist now. Settings created later get it from
            // InitializeFormation. The TFM settings never receive it.
            add
            {
                //Here we subscribe to the event for all formations
                _isGateEnabledChanged += value;
                if (_phasedArraySettings != null)
                    _phasedArraySettings.IsGateEnabledChanged += value;

                if (_conventionalSettings != null)
                    _conventionalSettings.IsGateEnabledChanged += value;
            }
            remove
            {
                // Mirrors add: removed from the combined delegate and from whichever settings
                // exist now.
                _isGateEnabledChanged -= value;
                if (_phasedArraySettings != null)
                    _phasedArraySettings.IsGateEnabledChanged -= value;

                if (_conventionalSettings != null)
                    _conventionalSettings.IsGateEnabledChanged -= value;
            }
        }

        #endregion

        #region Properties

        public IChoiceProperty<FormationType> Type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// Reads true for non phased array types and ignores writes for them. For phased array
        /// types it reads and writes the flag on the phased array settings.
        /// </summary>
        public IValueProperty<bool> IsBeamTriggeringGenerationActivated { get; }

        /// <summary>
        /// Same behaviour as IsBeamTriggeringGenerationActivated, but for the delay calculation
        /// flag of the phased array settings.
        /// </summary>
        public IValueProperty<bool> IsDelayCalculationActivated { get; }

        public IReadOnlyValueProperty<ISectorialFormation> Sectorial
        {
            get
            {
                return _sectorial;
            }
        }

        public IReadOnlyValueProperty<ILinearFormation> Linear
        {
            get
            {
                return _linear;
            }
        }

        public IReadOnlyValueProperty<ICompoundFormation> Compound
        {
            get
            {
                return _compound;
            }
        }

        public IReadOnlyValueProperty<ICustomFormation> Custom
        {
            get
            {
                return _custom;
            }
        }

        public IReadOnlyValueProperty<IConventionalFormation> Conventional
        {
            get
            {
                return _conventional;
            }
        }

        /// <summary>
        /// TotalFocusingMethod and InternalTfmFormation return the same backing property.
        /// </summary>
        public IReadOnlyValueProperty<ITotalFocusingMethodFormation> TotalFocusingMethod
        {
            get { return _totalFocusingMethod; }
        }

        public IReadOnlyValueProperty<IInternalTfmFormation> InternalTfmFormation
        {
            get { return _totalFocusingMethod; }
        }

        public IValueProperty<IContextCollection> Contexts
        {
            get
            {
                return _contexts;
            }
        }

        public IValueProperty<IUltrasoundFormation> UltrasoundFormation
        {
            get { return _formation; }
        }

        /// <summary>
        /// Null when the group is not a phased array or conventional group, because the backing
        /// field is null then.
        /// </summary>
        public IValueProperty<bool> AreDelaysAdjustedForInstrumentLimitations
        {
            get { return _areDelaysAdjustedForInstrumentLimitations; }
        }

        #endregion

        /// <summary>
        /// Only playbackCommandManager and canChangeFormationTypeTo are null-checked. The order of
        /// steps matters. The settings object is created first. Type is built before the
        /// Initialize*Property calls because they read Type.Value. Contexts and UltrasoundFormation
        /// come after those calls because they read the per-type properties.
        /// </summary>
        public FormationSettings(IPhasedArrayTechnology phasedArrayTechnology, IFullMatrixCaptureTechnology fullMatrixCaptureTechnology,
                                 IObservableValue<ISpecimen> specimen, IContextGroup businessGroup, ICalibrationService calibrationService, Func<double> percentageModeGetter, Func<IVelocity> velocityGetter,
                                 UltrasoundCorrectionType correctionType, UltrasoundUnitType unitType, IInternalProbe probe, IObservableValue<bool> isMultigroup, Action<uint, FormationType> businessGroupChangeHandler,
                                 Func<uint> getConnectorsInUseQuantity, IPlaybackCommandManager playbackCommandManager, IBusinessPipelineConfigurator businessPipelineConfigurator,
                                 Action availableFormationTypeChanged, Func<FormationType, IInternalProbe, IContextGroup, bool> canChangeFormationTypeTo)
        {
            playbackCommandManager.ThrowIfNull("playbackCommandManager");
            canChangeFormationTypeTo.ThrowIfNull("canChangeFormationTypeTo");

            _phasedArrayTechnology = phasedArrayTechnology;
            _fullMatrixCaptureTechnology = fullMatrixCaptureTechnology;
            _specimen = specimen;
            _percentageModeGetter = percentageModeGetter;
            _velocityGetter = velocityGetter;
            _probe = probe;
            _businessGroupChangeDelegate = businessGroupChangeHandler;
            _getConnectorsInUseQuantity = getConnectorsInUseQuantity;
            _playbackCommandManager = playbackCommandManager;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _canChangeFormationTypeTo = canChangeFormationTypeTo;

            _calibrationService = calibrationService;
            _businessGroup = businessGroup;
            _isMultigroup = isMultigroup;

            // The same lock is given to the builders of Type, Contexts, UltrasoundFormation and
            // the per-type formation properties, and SetFormationType holds it for the whole
            // switch.
            _formationLock = new NotificationLock(NotificationLockProvider.Instance.PropertyChangedLock);

            // The initial type comes from the group: a phased array group's beam formation type,
            // Conventional for conventional groups, Scan for FMC groups. Only the matching
            // settings object is created.
            InitializeFormation(GetFormationType(_businessGroup), correctionType, unitType);

            // The first build runs while _availableFormationTypeChanged is still null. The
            // null-conditional call in UpdateAvailableFormationChoices therefore does nothing for
            // it.
            _availableFormationChoices = new LocalObservableList<FormationType>();
            UpdateAvailableFormationChoices();
            _availableFormationTypeChanged = availableFormationTypeChanged;
            _isMultigroup.ValueChanged += MultigroupValueChanged;

            // The getter reads _currentFormationType directly. The setter runs SetFormationType.
            // The read-only state is evaluated through IsFormationTypeReadOnly on each query.
            _formationChoiceValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<FormationType>(DiagnosticSingleton.HandlePropertyLogging)
                                                            .SetAvailableItemsExternal(_availableFormationChoices)
                                                            .SetValue(() => _currentFormationType,
                                                                      SetFormationType)
                                                            .SetReadOnly(IsFormationTypeReadOnly)
                                                            .BuildResult(nameof(_formationChoiceValue));
            // Last and current start equal, so a SetBusinessGroup call before any type change
            // clears the property of the type in force.
            _lastFormationType = _currentFormationType;

            // The property name carries the group ID. For example, group 3 yields Type_Group3.
            using (BuilderUtils.CreateChoicePropertyBuilder(out ChoicePropertyBuilder<FormationType> typeBuilder, _formationLock))
            {
                _type = typeBuilder.SetSourceValue(_formationChoiceValue)
                                   .BuildResult($"{nameof(Type)}_Group{_businessGroup.ID}");
                _type.UpdateDebugInformation(GetType().FullName);
            }

            _sectorial = InitializeSectorialProperty();
            _linear = InitializeLinearProperty();
            _compound = InitializeCompoundProperty();
            _custom = InitializeCustomProperty();
            _conventional = InitializeConventionalProperty();
            _totalFocusingMethod = InitializeTfmProperty();
            // The read-only lambda is evaluated against _currentFormationType, so it follows later
            // type changes without being rebuilt.
            _isBeamTriggeringGenerationObservable = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                                                                            .SetValue(GetBeamTriggeringGeneration, SetBeamTriggeringGeneration)
                                                                            .SetReadOnly(() => !IsPhasedArrayFormation(_currentFormationType))
                                                                            .BuildResult(nameof(_isBeamTriggeringGenerationObservable));
            IsBeamTriggeringGenerationActivated = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                                                                       .SetSourceValue(_isBeamTriggeringGenerationObservable)
                                                                       .BuildResult($"{nameof(IsBeamTriggeringGenerationActivated)}_Group{_businessGroup.ID}");
            _isDelayCalculationActivated = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                                                                   .SetValue(GetDelayCalculation, SetDelayCalculation)
                                                                   .SetReadOnly(() => !IsPhasedArrayFormation(_currentFormationType))
                                                                   .BuildResult(nameof(_isDelayCalculationActivated));
            IsDelayCalculationActivated = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                                                               .SetSourceValue(_isDelayCalculationActivated)
                                                               .BuildResult($"{nameof(IsDelayCalculationActivated)}_Group{_businessGroup.ID}");

            using (BuilderUtils.CreateLocalValuePropertyBuilder(out LocalValuePropertyBuilder<IContextCollection> contextsBuilder, _formationLock))
            {
                // Built after the per-type properties, since GetCurrentContextsOrNull reads them.
                _contexts = contextsBuilder.SetValue(GetCurrentContextsOrNull())
                                .SetReadOnly()
                                .BuildResult(nameof(Contexts));
            }

            using (BuilderUtils.CreateLocalValuePropertyBuilder(out LocalValuePropertyBuilder<IUltrasoundFormation> formationBuilder, _formationLock))
            {
                _formation = formationBuilder.SetValue(GetInternalUltrasoundFormation())
                                .SetReadOnly()
                                .BuildResult(nameof(Contexts));
            }

            // Seeds the comparison in AdjustCurrentFormationType with the probe present at
            // construction.
            _lastProbeConfigurationType = probe.ConfiguredTransducer.Value.ProbeKey.ProbeConfigurationType;

            // Subscribes to the group's beam formation type only when the current type is a phased
            // array type.
            RegisterFormationEvents();
            _probe.ProbeChanged += OnProbeChanged;
            _probe.WedgeChanged += OnWedgeChanged;
        }

        /// <summary>
        /// For example, a Line probe yields only LinearScan, so Type becomes read-only. With no
        /// choice at all it is read-only as well.
        /// </summary>
        private bool IsFormationTypeReadOnly()
        {
            return _availableFormationChoices.Count <= 1;
        }

        /// <summary>
        /// A wedge change can change the wedge angle, which decides whether LinearScan at zero is
        /// offered.
        /// </summary>
        private void OnWedgeChanged()
        {
            UpdateAvailableFormationChoices();
        }

        private void OnProbeChanged()
        {
            // The offered list is rebuilt before the formation type is adjusted.
            UpdateAvailableFormationChoices();

            ProbeConfigurationType newProbeConfigurationType = _probe.ConfiguredTransducer.Value.ProbeKey.ProbeConfigurationType;

            AdjustCurrentFormationType(newProbeConfigurationType);
            _lastProbeConfigurationType = newProbeConfigurationType;

            // Square and Line configurations lock the sectorial first element, last element and
            // aperture, and other configurations unlock them. Properties that are not
            // NumericProperty<int> are left unchanged.
            bool isLockedType = _probe.ProbeConfiguration.Value == ProbeConfigurationType.Square || _probe.ProbeConfiguration.Value == ProbeConfigurationType.Line;
            if (Sectorial.Value != null)
            {
                NumericProperty<int> firstElement = Sectorial.Value.FirstElement as NumericProperty<int>;
                NumericProperty<int> lastElement = Sectorial.Value.LastElement as NumericProperty<int>;
                NumericProperty<int> elementAperture = Sectorial.Value.ElementAperture as NumericProperty<int>;

                if (firstElement != null)
                {
                    firstElement.IsReadOnly = isLockedType;
                }

                if (lastElement != null)
                {
                    lastElement.IsReadOnly = isLockedType;
                }

                if (elementAperture != null)
                {
                    elementAperture.IsReadOnly = isLockedType;
                }
            }

            // Lets listeners re-read the read-only state, which depends on the refreshed choice
            // count.
            _formationChoiceValue.NotifyReadOnlyPropertyChanged();
        }

        private void AdjustCurrentFormationType(ProbeConfigurationType newProbeConfigurationType)
        {
            /*
             * After disconnecting TrueArray transducer and connecting Orthogonal probe,
             * transducer config and wedge change notification are sending separately,
             * so that we need to handling second reaction and prevention from loading/using wrong formation type.
             * this reaction is not required when probe is connected for the first time
             */
            if (_lastProbeConfigurationType != newProbeConfigurationType && _lastProbeConfigurationType == ProbeConfigurationType.Line)
            {
                // For example, with the last configuration Line and the new one Square, Sectorial
                // is requested through the choice value, the same path a user choice takes.
                _formationChoiceValue.SetValue(FormationType.Sectorial);
            }
        }

        /// <summary>
        /// A null setup changes nothing. Only the data of the current type is applied: Custom
        /// receives the law file name, Conventional receives the two TOFD distances, and every
        /// other type ignores the setup.
        /// </summary>
        public void ApplySetup(FormationSetup formationSetup)
        {
            if (formationSetup == null)
            {
                return;
            }

            if (_currentFormationType == FormationType.Custom)
            {
                // A null file name is passed on as an empty string.
                _custom.Value.SetFileName(formationSetup.CustomFormationLawFileName ?? "");
            }
            else if (IsConventionalFormation(_currentFormationType))
            {
                INumericProperty<double> entryPointDistance = _conventional?.Value?.TofdTargetEntryPointDistance;
                if (entryPointDistance != null)
                {
                    // The setup stores micrometers and the value is converted to the property's
                    // own unit. For example, 12000 µm becomes 12 when the property is in
                    // millimeters.
                    entryPointDistance.Value = UnitUtils.Convert(formationSetup.TofdTargetEntryPointDistance, UnitType.Micrometer, entryPointDistance.Unit);
                }

                INumericProperty<double> backwallDistance = _conventional?.Value?.TofdTargetBackwallDistance;
                if (backwallDistance != null)
                {
                    backwallDistance.Value = UnitUtils.Convert(formationSetup.TofdTargetBackwallDistance, UnitType.Micrometer, backwallDistance.Unit);
                }
            }
        }

        /// <summary>
        /// Inverse of ApplySetup. It reads from the current type only and returns null for types
        /// other than Custom and Conventional.
        /// </summary>
        public FormationSetup ExtractSetup()
        {
            if (_currentFormationType == FormationType.Custom)
            {
                return new FormationSetup
                {
                    CustomFormationLawFileName = _custom.Value.LawFilename.Value
                };
            }
            else if (IsConventionalFormation(_currentFormationType))
            {
                // A missing distance property leaves 0 in the setup.
                double tofdTargetEntryPointDistance = 0;
                INumericProperty<double> entryPointDistance = _conventional?.Value?.TofdTargetEntryPointDistance;
                if (entryPointDistance != null)
                {
                    // Converted from the property's unit back to micrometers, the unit ApplySetup
                    // expects.
                    tofdTargetEntryPointDistance = UnitUtils.Convert(entryPointDistance.Value, entryPointDistance.Unit, UnitType.Micrometer);
                }

                double tofdTargetBackwallDistance = 0;
                INumericProperty<double> backwallDistance = _conventional?.Value?.TofdTargetBackwallDistance;
                if (backwallDistance != null)
                {
                    tofdTargetBackwallDistance = UnitUtils.Convert(backwallDistance.Value, backwallDistance.Unit, UnitType.Micrometer);
                }

                return new FormationSetup
                {
                    TofdTargetEntryPointDistance = tofdTargetEntryPointDistance,
                    TofdTargetBackwallDistance = tofdTargetBackwallDistance
                };
            }

            return null;
        }

        /// <summary>
        /// Detaches the probe, wedge, multigroup and group handlers first. It then disposes the
        /// settings objects and the delays property, then the values and properties built in the
        /// constructor, and the shared lock last.
        /// </summary>
        public void Dispose()
        {
            _probe.ProbeChanged -= OnProbeChanged;
            _probe.WedgeChanged -= OnWedgeChanged;
            _isMultigroup.ValueChanged -= MultigroupValueChanged;

            UnregisterFormationEvents();

            _phasedArraySettings?.Dispose();
            _phasedArraySettings = null;

            _conventionalSettings?.Dispose();
            _conventionalSettings = null;

            _totalFocusingMethodSettings?.Dispose();

            _areDelaysAdjustedForInstrumentLimitations?.Dispose();
            _areDelaysAdjustedForInstrumentLimitations = null;

            _isBeamTriggeringGenerationObservable.Dispose();
            _isDelayCalculationActivated.Dispose();

            _formationChoiceValue.Dispose();
            _type.Dispose();
            _contexts.Dispose();
            _formation.Dispose();

            _sectorial.Dispose();
            _linear.Dispose();
            _compound.Dispose();
            _custom.Dispose();
            _totalFocusingMethod.Dispose();
            _conventional.Dispose();

            _formationLock.Dispose();
        }

        public bool IsFormationTofd()
        {
            // True only for a Conventional type whose conventional formation uses the TOFD
            // technique. A null conventional formation gives false.
            return Type.Value == FormationType.Conventional && Conventional.Value?.InspectionTechnique.Value == SingleElement.InspectionTechnique.Tofd;
        }

        public void UpdateAvailableFormationTypes()
        {
            // Public entry for rebuilding the offered list outside the probe, wedge and multigroup
            // events.
            UpdateAvailableFormationChoices();
        }

        private void InitializeAreDelaysAdjustedForInstrumentLimitations()
        {
            // Only phased array or conventional groups carry this flag. For any other group the
            // property stays null.
            if (_businessGroup is IPhasedArrayConventionalContextGroup phasedArrayGroup)
            {
                _areDelaysAdjustedForInstrumentLimitations = PropertyBuilderPool.Instance
                                                                                .GetValuePropertyBuilderInstance<bool>()
                                                                                .SetSourceValue(phasedArrayGroup.AreDelaysAdjustedForInstrumentLimitations)
                                                                                .BuildResult();
            }
            else
            {
                _areDelaysAdjustedForInstrumentLimitations = null;
            }
        }

        /// <summary>
        /// Example: Sectorial to Linear stays in the phased array family, so the sectorial property
        /// is cleared, the linear one is published and the phased array settings are told the new
        /// type. Sectorial to Conventional crosses families, so only the delegate runs. The refresh
        /// steps below then use whatever type is current once the delegate returns.
        /// </summary>
        private void SetFormationType(FormationType newFormationType)
        {
            using (_formationLock.GetLockedScope())
            {
                _lastFormationType = _currentFormationType;

                if (NeedChangeBusinessGroup(_lastFormationType, newFormationType))
                {
                    _businessGroupChangeDelegate(_businessGroup.ID, newFormationType);
                }
                else
                {
                    _currentFormationType = newFormationType;
                    UpdateFormation(_lastFormationType, newFormationType);

                    if (IsPhasedArrayFormation(_currentFormationType))
                    {
                        _phasedArraySettings.SetFormationType(_currentFormationType);
                    }
                }

                // Assigned after the property swap, because GetCurrentContextsOrNull reads the
                // per-type properties.
                _contexts.ObservableValue.Value = GetCurrentContextsOrNull();
                _formation.ObservableValue.Value = GetInternalUltrasoundFormation();
                // Raised after Contexts and UltrasoundFormation are updated and before gate
                // defaults are written, with the current type first and the previous one second.
                FormationTypeChanging?.Invoke(this, new FormationTypeEventArgs(_currentFormationType, _lastFormationType));
                SetGatesDefaultParameters();
                SetGateSynchronizationReadOnlyState();
            }
        }

        private void SetGatesDefaultParameters()
        {
            // Scan is skipped because GetInternalUltrasoundFormation returns null for it.
            if (_currentFormationType == FormationType.Scan)
            {
                return;
            }

            // First throws if the formation has no gate with ID 1.
            IInternalGate gateA = GetInternalUltrasoundFormation().ContextsAndGates.Gates.First(g => g.ID == 1u);
            if (!gateA.IsEnabled.Value)
            {
                return;
            }

            // For example, TandemLinear gets 40 and Sectorial gets 25. A disabled gate keeps its
            // threshold.
            gateA.Threshold.Value = _currentFormationType == FormationType.TandemLinear ? CouplingCheckGateDefaultThreshold : UltrasoundFormationGateADefaultThreshold;
        }

        private void SetGateSynchronizationReadOnlyState()
        {
            // Scan is skipped here as well, because the formation lookup returns null for it.
            if (_currentFormationType == FormationType.Scan)
            {
                return;
            }

            foreach (IInternalGate gate in GetInternalUltrasoundFormation().ContextsAndGates.Gates)
            {
                // Synchronization type stays editable only for LinearScan. Every other type locks
                // it on all gates.
                gate.SetSynchronizationTypeReadOnly(!(_currentFormationType == FormationType.LinearScan));
            }
        }

        private void UpdateFormation(FormationType oldFormationType, FormationType newFormationType)
        {
            // Reset must run before set. Linear to LinearScan clears and then refills the same
            // linear property, so the reverse order would leave it null.
            ResetOldFormation(oldFormationType);
            SetNewFormation(newFormationType);
        }

        /// <summary>
        /// Takes the formation from the settings of the new family, so those settings must already
        /// exist. An unknown type throws ArgumentOutOfRangeException.
        /// </summary>
        private void SetNewFormation(FormationType newFormationType)
        {
            switch (newFormationType)
            {
                case FormationType.Conventional:
                    _conventional.ObservableValue.Value = _conventionalSettings.Formation;
                    break;
                case FormationType.TandemLinear:
                case FormationType.LinearScan:
                case FormationType.Linear:
                    _linear.ObservableValue.Value = _phasedArraySettings.LinearFormation;
                    break;
                case FormationType.Sectorial:
                    _sectorial.ObservableValue.Value = _phasedArraySettings.SectorialFormation;
                    break;
                case FormationType.Compound:
                    _compound.ObservableValue.Value = _phasedArraySettings.CompoundFormation;
                    break;
                case FormationType.Custom:
                    _custom.ObservableValue.Value = _phasedArraySettings.CustomFormation;
                    break;
                case FormationType.Scan:
                    _totalFocusingMethod.ObservableValue.Value = _totalFocusingMethodSettings.Formation;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(newFormationType));
            }
        }

        /// <summary>
        /// Clears the property that the old type maps to. TandemLinear, LinearScan and Linear all
        /// share the linear property.
        /// </summary>
        private void ResetOldFormation(FormationType oldFormationType)
        {
            switch (oldFormationType)
            {
                case FormationType.Conventional:
                    _conventional.ObservableValue.Value = null;
                    break;
                case FormationType.TandemLinear:
                case FormationType.LinearScan:
                case FormationType.Linear:
                    _linear.ObservableValue.Value = null;
                    break;
                case FormationType.Sectorial:
                    _sectorial.ObservableValue.Value = null;
                    break;
                case FormationType.Compound:
                    _compound.ObservableValue.Value = null;
                    break;
                case FormationType.Custom:
                    _custom.ObservableValue.Value = null;
                    break;
                case FormationType.Scan:
                    _totalFocusingMethod.ObservableValue.Value = null;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(oldFormationType));
            }
        }

        /// <summary>
        /// Sets the current type and creates the settings for its family. The group is cast to the
        /// interface that family needs, so a group whose technology disagrees with the type fails
        /// the cast. A type outside the three families throws NotSupportedException.
        /// </summary>
        private void InitializeFormation(FormationType formationType, UltrasoundCorrectionType correctionType, UltrasoundUnitType unitType)
        {
            _currentFormationType = formationType;

            switch (formationType)
            {
                case FormationType.Sectorial:
                case FormationType.Linear:
                case FormationType.TandemLinear:
                case FormationType.LinearScan:
                case FormationType.Compound:
                case FormationType.Custom:
                    IPhasedArrayConventionalContextGroup businessGroupPa = (IPhasedArrayConventionalContextGroup)_businessGroup;
                    // The A-scan window is created before the settings that receive it. It gets
                    // their gates only afterwards, because the gates belong to those settings.
                    AScanWindow aScanWindow = new AScanWindow(businessGroupPa, _calibrationService, correctionType, unitType, _probe);
                    _phasedArraySettings = new PhasedArrayFormationSettings(businessGroupPa,
                                                                            _phasedArrayTechnology.DefaultBeamParametersFactory,
                                                                            _phasedArrayTechnology.GroupBeamParametersFactory,
                                                                            _percentageModeGetter,
                                                                            _velocityGetter,
                                                                            aScanWindow,
                                                                            _probe,
                                                                            _playbackCommandManager,
                                                                            _businessPipelineConfigurator);
                    aScanWindow.SetGates(_phasedArraySettings.InternalGates);
                    // Attaches the combined IsGateEnabledChanged subscribers. At construction
                    // nothing has subscribed yet, so nothing is attached then.
                    _phasedArraySettings.IsGateEnabledChanged += _isGateEnabledChanged;
                    break;
                case FormationType.Conventional:
                    IPhasedArrayConventionalContextGroup businessGroupC = (IPhasedArrayConventionalContextGroup)_businessGroup;
                    AScanWindow aScanWindowC = new AScanWindow(businessGroupC, _calibrationService, correctionType, unitType, _probe);
                    _conventionalSettings = new ConventionalFormationSettings(businessGroupC, _percentageModeGetter, _velocityGetter, aScanWindowC, _probe, _playbackCommandManager, _businessPipelineConfigurator);
                    aScanWindowC.SetGates(_conventionalSettings.InternalGates);
                    _conventionalSettings.IsGateEnabledChanged += _isGateEnabledChanged;
                    break;
                case FormationType.Scan:
                    ITotalFocusingMethodContextGroup tfmGroupBusiness = (ITotalFocusingMethodContextGroup)_businessGroup;
                    _totalFocusingMethodSettings = new TotalFocusingMethod.FormationSettings(tfmGroupBusiness, _probe, _playbackCommandManager);
                    break;
                default:
                    throw new NotSupportedException(_currentFormationType.ToString());
            }

            // Runs once the settings exist. The synchronization step reads the new formation's
            // gates.
            InitializeAreDelaysAdjustedForInstrumentLimitations();
            SetGateSynchronizationReadOnlyState();
        }

        private void MultigroupValueChanged(object sender, EventArgs e)
        {
            // The multigroup state decides whether LinearScan at zero and TFM are offered, so the
            // list and the read-only state are refreshed.
            UpdateAvailableFormationChoices();

            _formationChoiceValue.NotifyReadOnlyPropertyChanged();
        }

        private void UpdateAvailableFormationChoices()
        {
            List<FormationType> newChoices = new List<FormationType>();

            // A conventional group offers only Conventional. Every other technology goes through
            // the phased array and TFM rules.
            if (_businessGroup.GroupTechnology == BusinessCore.Technology.UltrasoundConventional)
            {
                newChoices.Add(FormationType.Conventional);
            }
            else
            {
                AddAvailablePhasedArrayFormations(newChoices);
            }

            // The list is replaced and listeners told only when content or order differs. For
            // example, rebuilding an identical list notifies no one.
            if (!_availableFormationChoices.SequenceEqual(newChoices))
            {
                _availableFormationChoices.Swap(newChoices);

                _availableFormationTypeChanged?.Invoke();
            }
        }

        private void AddAvailablePhasedArrayFormations(IList<FormationType> choices)
        {
            ProbeKey probeKey = _probe.ConfiguredTransducer.Value.ProbeKey;
            // A dual probe that is not a Line configuration gets Sectorial, TandemLinear and
            // Custom, each only if allowed, and nothing else: no Linear, Compound, LinearScan or
            // Scan.
            if (probeKey.ProbeConfigurationType != ProbeConfigurationType.Line && probeKey.IsDual())
            {
                AddPhasedArrayFormation(FormationType.Sectorial, choices);
                AddPhasedArrayFormation(FormationType.TandemLinear, choices);
                AddPhasedArrayFormation(FormationType.Custom, choices);

                return;
            }

            // A Line configuration gets only LinearScan, whether or not it is dual.
            if (probeKey.ProbeConfigurationType == ProbeConfigurationType.Line)
            {
                AddPhasedArrayFormation(FormationType.LinearScan, choices);

                return;
            }
            else if (!IsMultiGroupTfm())
            {
                // A single group, or a multigroup group that is not FMC, gets the five phased
                // array types. A multigroup FMC group skips them. AddLinearAtZero then adds
                // nothing because of its multigroup check, leaving Scan as the only candidate.
                AddPhasedArrayFormation(FormationType.Sectorial, choices);
                AddPhasedArrayFormation(FormationType.Linear, choices);
                AddPhasedArrayFormation(FormationType.Compound, choices);
                AddPhasedArrayFormation(FormationType.TandemLinear, choices);
                AddPhasedArrayFormation(FormationType.Custom, choices);
            }

            // The order of additions is the order shown. Because SequenceEqual compares order,
            // reordering these calls would count as a change.
            AddLinearAtZero(choices);
            AddTfmFormation(choices);
        }

        private void AddPhasedArrayFormation(FormationType formationType, IList<FormationType> choices)
        {
            // Each type passes through the injected filter, so any type listed above can still be
            // left out.
            if (_canChangeFormationTypeTo(formationType, _probe, _businessGroup))
            {
                choices.Add(formationType);
            }
        }

        private void AddLinearAtZero(IList<FormationType> choices)
        {
            // Offered only outside multigroup, when the wedge angle is approximately 0 and the
            // filter allows it. For example, a 0° wedge qualifies and a 36° wedge does not.
            if (!_isMultigroup.Value && Comparison.AreApproximatelyEqual(_probe.ConfiguredWedge.Value.MultiElementWedge.Angle.Value, 0) && _canChangeFormationTypeTo(FormationType.LinearScan, _probe, _businessGroup))
            {
                choices.Add(FormationType.LinearScan);
            }
        }

        private void AddTfmFormation(IList<FormationType> choices)
        {
            // A wire-oriented probe never gets Scan.
            if (_probe.PhasedArrayBusinessProbe.Orientation == ProbeOrientation.Wire)
            {
                return;
            }

            // An FMC group needs only the filter.
            if (_businessGroup.GroupTechnology == BusinessCore.Technology.FullMatrixCapture)
            {
                if (_canChangeFormationTypeTo(FormationType.Scan, _probe, _businessGroup))
                {
                    choices.Add(FormationType.Scan);
                }
            }
            else if (!_isMultigroup.Value)
            {
                // Both 90 and 270 are passed, and at least one must come back as supported. The
                // specimen, exactly one connector in use and the filter are also required.
                List<double> angles = new List<double> { 90, 270 };
                if (_fullMatrixCaptureTechnology.IsTotalFocusingMethodSupported(_specimen.Value, angles, out IReadOnlyList<double> supportedAngles) && _getConnectorsInUseQuantity() == 1 // Only one multi-group is used
                    && supportedAngles.Count > 0 && _canChangeFormationTypeTo(FormationType.Scan, _probe, _businessGroup))
                {
                    choices.Add(FormationType.Scan);
                }
            }
        }

        private bool IsMultiGroupTfm()
        {
            // True only in multigroup mode with an FMC group.
            return _isMultigroup.Value && _businessGroup.GroupTechnology == BusinessCore.Technology.FullMatrixCapture;
        }

        /// <summary>
        /// Rebuilds everything for a new group. The new type is computed first. The old group's
        /// handler is detached. Correction and unit types are read from the formation about to be
        /// destroyed. The settings are then destroyed and recreated for the new group, the previous
        /// type's property is cleared, the new one is published, and the group handler is
        /// reattached.
        /// </summary>
        public void SetBusinessGroup(IContextGroup newBusinessGroup)
        {
            FormationType newFormationType = GetFormationType(newBusinessGroup);
            UnregisterFormationEvents();

            // The new A-scan window keeps the user's correction and unit types. When leaving Scan,
            // fixed TransducerDelay and VelocityTimeOfFlight are used because the lookup returns
            // null for Scan.
            GetCurrentCorrectionAndUnitTypes(out UltrasoundCorrectionType correctionType, out UltrasoundUnitType unitType);

            DestroyCurrentFormation();

            _businessGroup = newBusinessGroup;
            InitializeFormation(newFormationType, correctionType, unitType);
            // Clears the property of _lastFormationType and publishes the new formation. The
            // cross-family path of SetFormationType set _lastFormationType to the type in force
            // before the switch.
            UpdateFormation(_lastFormationType, newFormationType);
            _formation.ObservableValue.Value = GetInternalUltrasoundFormation();

            // Only the beam triggering value is notified here. Both its value and its read-only
            // state depend on the type that has just changed.
            _isBeamTriggeringGenerationObservable.NotifyValuePropertyChanged();
            _isBeamTriggeringGenerationObservable.NotifyReadOnlyPropertyChanged();

            RegisterFormationEvents();
        }

        private void DestroyCurrentFormation()
        {
            // All three settings fields and the delays property end up null, ready for
            // InitializeFormation.
            _phasedArraySettings?.Dispose();
            _phasedArraySettings = null;

            _conventionalSettings?.Dispose();
            _conventionalSettings = null;

            _totalFocusingMethodSettings?.Dispose();
            _totalFocusingMethodSettings = null;

            _areDelaysAdjustedForInstrumentLimitations?.Dispose();
            _areDelaysAdjustedForInstrumentLimitations = null;
        }

        private bool GetBeamTriggeringGeneration()
        {
            // Non phased array types report true. For example, Conventional reads true without
            // touching the phased array settings, which are null then.
            return !IsPhasedArrayFormation(_currentFormationType) || _phasedArraySettings.IsBeamTriggeringGenerationActivated;
        }

        private void SetBeamTriggeringGeneration(bool value)
        {
            // Writes are dropped outside phased array types.
            if (IsPhasedArrayFormation(_currentFormationType))
            {
                _phasedArraySettings.IsBeamTriggeringGenerationActivated = value;
            }
        }

        private bool GetDelayCalculation()
        {
            return !IsPhasedArrayFormation(_currentFormationType) || _phasedArraySettings.IsDelayCalculationActivated;
        }

        private void SetDelayCalculation(bool value)
        {
            if (IsPhasedArrayFormation(_currentFormationType))
            {
                _phasedArraySettings.IsDelayCalculationActivated = value;
            }

        }

        private void RegisterFormationEvents()
        {
            // Only phased array types subscribe. A conventional group is cast to the same
            // interface but never subscribed.
            if (IsPhasedArrayFormation(_currentFormationType))
            {
                ((IPhasedArrayConventionalContextGroup)_businessGroup).BeamFormationType.ValueChanged += OnBusinessFormationTypeChanged;
            }
        }

        private void OnBusinessFormationTypeChanged(object sender, EventArgs e)
        {
            // Throws InvalidProgramException if the group is not a phased array or conventional
            // group.
            if (!(_businessGroup is IPhasedArrayConventionalContextGroup phasedArrayGroup))
            {
                throw new InvalidProgramException("FormationType change is expected only when group is PhasedArray");
            }
            FormationType newFormationType = phasedArrayGroup.BeamFormationType.Value;
            // Unlike SetFormationType, this path does not ask the business-group delegate, raise
            // FormationTypeChanging or reset gate thresholds. It only swaps the published property
            // and refreshes Contexts and UltrasoundFormation.
            if (newFormationType != _currentFormationType)
            {
                // UpdateFormation runs while _currentFormationType still holds the old type, which
                // ResetOldFormation needs.
                UpdateFormation(_currentFormationType, newFormationType);
                _currentFormationType = newFormationType;
                if (IsPhasedArrayFormation(_currentFormationType))
                {
                    _phasedArraySettings.SetFormationType(_currentFormationType);
                }

                _contexts.ObservableValue.Value = GetCurrentContextsOrNull();
                _formation.ObservableValue.Value = GetInternalUltrasoundFormation();
            }
        }

        private void UnregisterFormationEvents()
        {
            // Unsubscribes for any phased array or conventional group, whether or not it was
            // subscribed. Removing a handler that is not attached leaves the event unchanged.
            if (_businessGroup is IPhasedArrayConventionalContextGroup phasedArrayGroup)
            {
                phasedArrayGroup.BeamFormationType.ValueChanged -= OnBusinessFormationTypeChanged;
            }
        }

        private void GetCurrentCorrectionAndUnitTypes(out UltrasoundCorrectionType correctionType, out UltrasoundUnitType unitType)
        {
            // Scan has no formation here to read from, so fixed values are returned.
            if (_currentFormationType == FormationType.Scan)
            {
                correctionType = UltrasoundCorrectionType.TransducerDelay;
                unitType = UltrasoundUnitType.VelocityTimeOfFlight;
            }
            else
            {
                IInternalUltrasoundFormation formationToReuse = GetInternalUltrasoundFormation();
                correctionType = formationToReuse.InternalAScanWindow.UltrasoundCorrectionType.Value;
                unitType = formationToReuse.InternalAScanWindow.UltrasoundUnitType.Value;
            }
        }

        private ValueProperty<ISectorialFormation> InitializeSectorialProperty()
        {
            // Reads Type.Value, so it must run after _type is built. It holds the sectorial
            // formation only when the type is Sectorial.
            SectorialFormation formation = Type.Value == FormationType.Sectorial ? _phasedArraySettings?.SectorialFormation : null;

            using (BuilderUtils.CreateLocalValuePropertyBuilder(out LocalValuePropertyBuilder<ISectorialFormation> sectorialBuilder, _formationLock))
            {
                return sectorialBuilder.SetValue(formation)
                                       .SetReadOnly()
                                       .BuildResult($"Property_{nameof(Sectorial)}");
            }
        }

        private ValueProperty<ILinearFormation> InitializeLinearProperty()
        {
            // IsLinear decides which types share the linear formation, matching the Linear,
            // TandemLinear and LinearScan grouping used elsewhere.
            LinearFormation formation = Type.Value.IsLinear() ? _phasedArraySettings?.LinearFormation : null;

            using (BuilderUtils.CreateLocalValuePropertyBuilder(out LocalValuePropertyBuilder<ILinearFormation> linearBuilder, _formationLock))
            {
                return linearBuilder.SetValue(formation)
                                    .SetReadOnly()
                                    .BuildResult($"Property_{nameof(Linear)}");
            }
        }

        private ValueProperty<ICompoundFormation> InitializeCompoundProperty()
        {
            CompoundFormation formation = Type.Value == FormationType.Compound ? _phasedArraySettings?.CompoundFormation : null;

            using (BuilderUtils.CreateLocalValuePropertyBuilder(out LocalValuePropertyBuilder<ICompoundFormation> compoundBuilder, _formationLock))
            {
                return compoundBuilder.SetValue(formation)
                                      .SetReadOnly()
                                      .BuildResult($"Property_{nameof(Compound)}");
            }
        }

        private ValueProperty<ICustomFormation> InitializeCustomProperty()
        {
            CustomFormation formation = Type.Value == FormationType.Custom ? _phasedArraySettings?.CustomFormation : null;

            using (BuilderUtils.CreateLocalValuePropertyBuilder(out LocalValuePropertyBuilder<ICustomFormation> compoundBuilder, _formationLock))
            {
                return compoundBuilder.SetValue(formation)
                                      .SetReadOnly()
                                      .BuildResult($"Property_{nameof(Compound)}");
            }
        }

        private ValueProperty<IConventionalFormation> InitializeConventionalProperty()
        {
            // Null unless the type is Conventional, since only then do the conventional settings
            // exist.
            ConventionalFormation formation = Type.Value == FormationType.Conventional ? _conventionalSettings?.Formation : null;

            using (BuilderUtils.CreateLocalValuePropertyBuilder(out LocalValuePropertyBuilder<IConventionalFormation> conventionalBuilder, _formationLock))
            {
                return conventionalBuilder.SetValue(formation)
                                          .SetReadOnly()
                                          .BuildResult($"Property_{nameof(Conventional)}");
            }
        }

        private ValueProperty<IInternalTfmFormation> InitializeTfmProperty()
        {
            // Null unless the type is Scan, since only then do the TFM settings exist.
            TfmFormation formation = Type.Value == FormationType.Scan ? _totalFocusingMethodSettings?.Formation : null;

            using (BuilderUtils.CreateLocalValuePropertyBuilder(out LocalValuePropertyBuilder<IInternalTfmFormation> propertyBuilder, _formationLock))
            {
                return propertyBuilder.SetValue(formation)
                                      .BuildResult($"Property_{nameof(TotalFocusingMethod)}");
            }
        }

        private static FormationType GetFormationType(IContextGroup businessGroup)
        {
            // A phased array group supplies its own beam formation type. Conventional and FMC
            // groups map to one fixed type each. Any other technology throws
            // NotSupportedException.
            switch (businessGroup.GroupTechnology)
            {
                case BusinessCore.Technology.PhasedArray:
                    return ((IPhasedArrayConventionalContextGroup)businessGroup).BeamFormationType.Value;
                case BusinessCore.Technology.UltrasoundConventional:
                    return FormationType.Conventional;
                case BusinessCore.Technology.FullMatrixCapture:
                    return FormationType.Scan;
                default:
                    throw new NotSupportedException(businessGroup.GroupTechnology.ToString());
            }
        }

        /// <summary>
        /// Create a new group with a phased array or ultrasound conventional technology when formation type changes between PhasedArray and Conventional
        /// </summary>
        private static bool NeedChangeBusinessGroup(FormationType oldFormationType, FormationType newFormationType)
        {
            // True when the two types fall into different families. For example, Sectorial to
            // Linear gives false, Linear to Conventional gives true, and Conventional to Scan
            // gives true.
            return IsPhasedArrayFormation(oldFormationType) != IsPhasedArrayFormation(newFormationType) ||
                IsConventionalFormation(oldFormationType) != IsConventionalFormation(newFormationType) ||
                IsTotalFocusingMethodFormation(oldFormationType) != IsTotalFocusingMethodFormation(newFormationType);
        }

        private static bool IsPhasedArrayFormation(FormationType formation)
        {
            // Six types form the phased array family and share one settings object.
            return formation == FormationType.Sectorial ||
                formation == FormationType.LinearScan ||
                formation == FormationType.TandemLinear ||
                formation == FormationType.Linear ||
                formation == FormationType.Compound ||
                formation == FormationType.Custom;
        }

        private static bool IsConventionalFormation(FormationType formation)
        {
            return formation == FormationType.Conventional;
        }

        private static bool IsTotalFocusingMethodFormation(FormationType formation)
        {
            return formation == FormationType.Scan;
        }

        public void TriggerBeamGeneration(bool force = false)
        {
            // Does nothing outside phased array types.
            if (IsPhasedArrayFormation(_currentFormationType))
            {
                _phasedArraySettings.TriggerBeamGeneration(force);
            }
        }

        private IContextCollection GetCurrentContextsOrNull()
        {
            // Reads the public per-type properties, so the property matching the current type must
            // already hold its formation. Scan and unknown types give null.
            switch (_currentFormationType)
            {
                case FormationType.Sectorial:
                    return Sectorial.Value.Contexts;
                case FormationType.Linear:
                case FormationType.TandemLinear:
                case FormationType.LinearScan:
                    return Linear.Value.Contexts;
                case FormationType.Compound:
                    return Compound.Value.Contexts;
                case FormationType.Conventional:
                    return Conventional.Value.Contexts;
                case FormationType.Custom:
                    return Custom.Value.Contexts;
                default:
                    return null;
            }
        }

        public IInternalUltrasoundFormation GetInternalUltrasoundFormation()
        {
            // Reads the settings objects directly, so it works before the per-type properties are
            // updated. Scan gives null, which the gate helpers above guard against.
            switch (_currentFormationType)
            {
                case FormationType.Sectorial:
                    return _phasedArraySettings.SectorialFormation;
                case FormationType.Linear:
                case FormationType.TandemLinear:
                case FormationType.LinearScan:
                    return _phasedArraySettings.LinearFormation;
                case FormationType.Compound:
                    return _phasedArraySettings.CompoundFormation;
                case FormationType.Custom:
                    return _phasedArraySettings.CustomFormation;
                case FormationType.Conventional:
                    return _conventionalSettings.Formation;
                default:
                    return null;
            }
        }
    }
}
