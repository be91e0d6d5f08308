/*
 * Wraps one business context group for the model layer and keeps model-side state in step with it.
 * The constructor checks the GroupSetup against the business group and creates amplitude settings
 * and velocity. It then calls the formation-settings factory, passing getters that read those two
 * objects. Finally it builds names, readings, thickness source, positions, zooms, cursors and data
 * sources on top. Most formation-backed properties are read through
 * PhasedArrayConventionalFormation, so they are null for TFM groups, and business gate and probe
 * assembly events keep the thickness source choices, C-scan sources and gate read-only flags
 * consistent. SetBusinessGroup swaps the backing group and adds or removes the
 * phased-array/conventional-only properties when the technology crosses to or from TFM. ApplySetup
 * and ExtractSetup round-trip the state through GroupSetup, and Dispose releases owned objects and
 * detaches handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Utilities;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Specimen;
using Minoza.DataComponent;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Display.Palette;
using Minoza.Model.File;
using Minoza.Model.Inspection;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Playback;
using Minoza.Model.Position;
using Minoza.Model.Probe;
using Minoza.Model.Reading;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology.Calibration;
using Minoza.Model.UltrasoundTechnology.Calibration.DGS;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.MultiElement;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using Minoza.Model.UltrasoundTechnology.Sizing;
using Minoza.Model.UltrasoundTechnology.Sizing.Converters;
using Minoza.Model.UltrasoundTechnology.Zoom;
using ICalibrationState = Minoza.Model.UltrasoundTechnology.Calibration.ICalibrationState;
using InspectionTechnique = Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <inheritdoc cref="IGroup" />
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "Note: On se permet une exception car cette classe est un point central et comporte donc un grand nombre de dépendances dans un but de simplification", MessageId = "Minoza.Model.UltrasoundTechnology.Group")]
    internal sealed class Group : IInternalGroup
    {
        #region Internal properties

        /// <summary>Occurs when the group formation type has changed. </summary>
        public event EventHandler FormationChanged
        {
            // Each subscription is forwarded to whichever formation is current at the moment of
            // the call; when the formation is not phased array/conventional the handler is not
            // attached anywhere.
            add
            {
                FormationPhasedArrayConventionalBase formation = PhasedArrayConventionalFormation;
                if (formation != null)
                {
                    formation.Changed += value;
                }
            }
            // Detaches from the formation that is current at the moment of the call, which is not
            // necessarily the one the handler was added to.
            remove
            {
                FormationPhasedArrayConventionalBase formation = PhasedArrayConventionalFormation;
                if (formation != null)
                {
                    formation.Changed -= value;
                }
            }
        }

        #endregion Internal Properties

        /// <summary>
        /// Read-only to callers; only SetBusinessGroup changes it, through SetValue, when the
        /// business group is replaced.
        /// </summary>
        private readonly ObservableValue<Technology> _groupTechnology;
        /// <summary>
        /// Shared specimen used by both velocity kinds, by ThicknessSettings and by the TOFD
        /// default gate layout in SetDefaultValueForLinearAt0.
        /// </summary>
        private readonly IObservableValue<ISpecimen> _specimen;

        /// <inheritdoc/>
        public uint ID => BusinessGroup.ID;

        /// <inheritdoc/>
        public Technology ConnectorTechnology => ModelEnumsConverter.Convert(BusinessGroup.ConnectorTechnology);

        /// <summary>
        /// Built from the business group's data area in CreateProperties and re-pointed to the new
        /// data area by SetBusinessGroup.
        /// </summary>
        private Patch _patch;

        /// <inheritdoc />
        public IPatch Patch => _patch;

        /// <inheritdoc />
        public IInternalPatch InternalPatch => _patch;

        /// <summary>
        /// Only built for phased array/conventional groups; it is null while the group is TFM and
        /// is rebuilt when the group leaves TFM.
        /// </summary>
        private ChoiceProperty<IThicknessSource> _thicknessSourceProperty;

        /// <inheritdoc cref="IThicknessSource" />
        public IChoiceProperty<IThicknessSource> ThicknessSource => _thicknessSourceProperty;

        /// <inheritdoc />
        public IObservableValue<Technology> GroupTechnology => _groupTechnology;

        /// <inheritdoc />
        public IObservableValue<bool> IsGeneratorAvailable => BusinessPhasedArrayConventionalGroup.IsGeneratorAvailable;

        /// <summary>
        /// Rebuilt by CreateAmplitudeSettingsFromFormation for either business group kind; its
        /// PercentageMode is read lazily by the formation settings through the getter passed to the
        /// factory.
        /// </summary>
        private AmplitudeSettings _ampitudeSettings;

        /// <summary>
        /// This and the other formation-backed properties use the null-conditional operator, so
        /// they return null for TFM groups instead of throwing.
        /// </summary>
        public IChoiceProperty<uint> AveragingFactors => PhasedArrayConventionalFormation?.InternalDataFiltering.AveragingFactors;

        public IValueProperty<bool> IsLawGenerationSupported => PhasedArrayConventionalFormation?.IsLawGenerationSupported;

        public IChoiceProperty<UltrasoundCorrectionType> UltrasoundCorrectionType => PhasedArrayConventionalFormation?.InternalAScanWindow.UltrasoundCorrectionType;

        /// <summary>
        /// Integer property that starts at 0 with no unit; see InitializeReferenceContextId.
        /// </summary>
        private NumericProperty<int> _referenceContextId;

        /// <summary>Gets reference context property</summary>
        /// <value>The _reference context Id</value>
        public INumericProperty<int> ReferenceContextId => _referenceContextId;

        /// <summary>
        /// Comes from the amplitude settings rather than the formation, so it stays available when
        /// the group is TFM.
        /// </summary>
        public INumericProperty<double> TotalGain => AmplitudeSettings.TotalGain;

        public IValueProperty<UltrasoundUnitType> UltrasoundUnitType => PhasedArrayConventionalFormation?.InternalAScanWindow.UltrasoundUnitType;

        public IChoiceProperty<RectificationType> RectificationType => AmplitudeSettings.RectificationType;

        public IChoiceProperty<AScanSynchronizationType> AScanSynchronization => PhasedArrayConventionalFormation?.InternalAScanWindow.SourceSynchronization;

        public IChoiceProperty<TransceiverMode> TransceiverMode => PhasedArrayConventionalFormation?.TransceiverMode;

        public INumericProperty<double> AScanRange => PhasedArrayConventionalFormation?.InternalAScanWindow.Range;

        public INumericProperty<double> ProgrammedAScanRange => PhasedArrayConventionalFormation?.InternalAScanWindow.ProgrammedRange;

        public INumericProperty<double> AScanStart => PhasedArrayConventionalFormation?.InternalAScanWindow.Start;

        public INumericProperty<double> ProgrammedAScanStart => PhasedArrayConventionalFormation?.InternalAScanWindow.ProgrammedStart;

        public IObservableValue<UnitType> UnitType => PhasedArrayConventionalFormation?.InternalAScanWindow.UnitType;

        public IChoiceProperty<AscanExtraRangeType> AScanExtraRange => PhasedArrayConventionalFormation?.InternalAScanWindow.ExtraRange;

        /// <summary>
        /// Editable user name; each change calls the setup-changed notification.
        /// </summary>
        private ValueProperty<string> _userName;

        public IValueProperty<string> UserName => _userName;

        /// <summary>
        /// Read-only wrapper around _autoNameValue; ApplySetup writes through
        /// _autoNameValue.SetValue because the property itself cannot be set.
        /// </summary>
        private ValueProperty<string> _autoName;

        /// <summary>
        /// Source value behind AutoName, kept so the group can still change a value that callers
        /// see as read-only.
        /// </summary>
        private ObservableValue<string> _autoNameValue;

        public IValueProperty<string> AutoName => _autoName;

        public INumericProperty<double> ReferenceAmplitude => InternalAmplitudeSettings.ReferenceAmplitude;

        public INumericProperty<double> PulserFrequency => PhasedArrayConventionalFormation?.InternalDataFiltering.PulserFrequency;

        public INumericProperty<double> WedgeDelay => PhasedArrayConventionalFormation?.InternalAScanWindow.Delay;

        public INumericProperty<double> RejectionLevel => PhasedArrayConventionalFormation?.InternalDataFiltering.RejectionLevel;

        public IReadOnlyValueProperty<int> AScanScaleFactor => PhasedArrayConventionalFormation?.InternalAScanWindow.ScaleFactor;

        /// <summary>
        /// Refers to whichever of PhasedArrayConventionalVelocity or TotalFocusingMethodVelocity
        /// CreateVelocityFromFormation built last.
        /// </summary>
        public IVelocity Velocity { get; private set; }

        /// <summary>
        /// Its getter reads InternalProbeAssembly live, so replacing the assembly only needs a
        /// change notification, not a new value.
        /// </summary>
        private readonly ObservableValue<IProbeAssembly> _probeAssemblyValue;

        /// <summary>
        /// Read-only property over _probeAssemblyValue; callers cannot replace the probe assembly
        /// through it.
        /// </summary>
        private readonly ValueProperty<IProbeAssembly> _probeAssemblyProperty;

        public IValueProperty<IProbeAssembly> SourceProbeAssembly => _probeAssemblyProperty;

        public IFormationSettings FormationSettings => InternalFormationSettings;

        /// <summary>
        /// Called once in the constructor; it receives getters, not values, so the formation
        /// settings always see the current percentage mode and the current Velocity object even
        /// after SetBusinessGroup replaces it.
        /// </summary>
        public delegate IInternalFormationSettings FormationSettingsBuilder(IContextGroup businessGroup, Func<double> percentageModeGetter, Func<IVelocity> velocityGetter, UltrasoundCorrectionType correctionType, UltrasoundUnitType unitType, IInternalProbe probe);

        public ICalibrationState CalibrationStates => _calibrationStates;

        public IValueProperty<bool> IsVideoFilterEnabled => PhasedArrayConventionalFormation?.InternalDataFiltering.IsVideoFilterEnabled;

        public IChoiceProperty<DataSourceType> DataSource => _ascanDateSource.DataSource;

        /// <summary>
        /// Currently chosen thickness source, read and written by ThicknessSourceChoiceValue
        /// through its getter and SetThicknessSource.
        /// </summary>
        private IThicknessSource _thicknessSource;
        /// <summary>
        /// Candidate source computed after a gate event, peak type or enabled state changes;
        /// ThicknessSourceFallbackHandler prefers it when it is still among the available choices.
        /// </summary>
        private IThicknessSource _newThicknessSource;

        /// <summary>
        /// Only exists for phased array/conventional groups; SafeUpdateIsModificationByContext
        /// writes its source value directly.
        /// </summary>
        private ValueProperty<bool> _timeCorrectedGainIsModificationByContext;

        /// <summary>
        /// Property whose getter and setter go through _areGatesByContextValue and
        /// SetAreGatesByContext.
        /// </summary>
        private ValueProperty<bool> _areGatesByContext;

        public IValueProperty<bool> AreGatesByContext => _areGatesByContext;

        public INumericProperty<double> PulseWidth => PhasedArrayConventionalFormation?.InternalDataFiltering.PulseWidth;

        public IValueProperty<bool> TimeCorrectedGainIsModificationByContext => _timeCorrectedGainIsModificationByContext;

        /// <inheritdoc/>
        public IAmplitudeSettings AmplitudeSettings => InternalAmplitudeSettings;

        /// <inheritdoc />
        public IPalettesState PalettesState => _palettesState;

        /// <inheritdoc />
        public IContextGroup BusinessGroup { get; private set; }

        /// <inheritdoc />
        public IPhasedArrayConventionalContextGroup BusinessPhasedArrayConventionalGroup { get; private set; }

        /// <summary>
        /// Backing value of AreGatesByContext; reset to false when the group becomes TFM.
        /// </summary>
        private bool _areGatesByContextValue;

        /// <summary>
        /// Holds the reading setup; replaced with defaults by UpdateReadings when the technology
        /// moves to or from TFM.
        /// </summary>
        private ReadingSelector _readings;

        public IReadingSelector Readings => _readings;

        /// <summary>
        /// Null for TFM groups; created from the setup or from defaults when the group is or
        /// becomes phased array/conventional.
        /// </summary>
        private ThicknessSettings _thicknessSettings;

        public IThicknessSettings ThicknessSettings => _thicknessSettings;

        public IInternalThicknessSettings InternalThicknessSettings => _thicknessSettings;

        /// <summary>Gets the velocity for phased array and conventional context groups</summary>
        public VelocityPhasedArrayAndConventional PhasedArrayConventionalVelocity { get; private set; }

        /// <summary>Gets the velocity for total focusing method group</summary>
        public VelocityTotalFocusingMethod TotalFocusingMethodVelocity { get; private set; }

        /// <summary>
        /// Null when the formation is not phased array/conventional; code that indexes into it
        /// assumes the gates at positions 0, 1 and 2 exist.
        /// </summary>
        public IReadOnlyList<Gate.IGate> InternalGates => PhasedArrayConventionalFormation?.ContextsAndGates.Gates;

        /// <inheritdoc />
        public IContextCollection InternalContexts => PhasedArrayConventionalFormation?.ContextsAndGates?.Contexts;

        public IInternalAmplitudeSettings InternalAmplitudeSettings => _ampitudeSettings;

        /// <inheritdoc />
        public IInternalFormationSettings InternalFormationSettings { get; private set; }

        /// <summary>
        /// Taken from the current business group on each read, so it follows SetBusinessGroup.
        /// </summary>
        public ISizing Sizing => BusinessGroup.Sizing;

        /// <summary>
        /// Null for TFM formations, before the formation settings are built and after Dispose has
        /// cleared them.
        /// </summary>
        [Obsolete("Null if this is TFM group")]
        private FormationPhasedArrayConventionalBase PhasedArrayConventionalFormation
        {
            get { return (InternalFormationSettings?.UltrasoundFormation?.Value as FormationPhasedArrayConventionalBase); }
        }

        /// <summary>Gets all CScan data sources</summary>
        public IReadOnlyList<IChoiceProperty<CScanDataSource>> CScanDataSources => _cscanDataSources.CscanDataSources;

        /// <summary>
        /// Built from the gates known at construction and refreshed when gates are enabled or
        /// disabled or the business group changes.
        /// </summary>
        private readonly CScanDataSourceList _cscanDataSources;

        /// <inheritdoc />
        public IGroupPositionCollection PositionList => _internalPositionList;

        /// <inheritdoc />
        public IZooms Zooms => _zooms;

        /// <inheritdoc />
        public ICursor ScanDataCursor => _scanDataCursor;

        /// <inheritdoc />
        public ICursor IndexDataCursor => _indexDataCursor;

        /// <inheritdoc />
        public IInternalProbeAssembly InternalProbeAssembly { get; private set; }

        /// <summary>
        /// Passed to user name, readings, position list and A-scan data source so any of them can
        /// report that the setup changed.
        /// </summary>
        private readonly Action _notifyModelSetupChanged;

        /// <summary>
        /// Gets callbacks that give a palette range depending on rectification and receives the
        /// thickness settings.
        /// </summary>
        private readonly PalettesState _palettesState;

        /// <summary>
        /// Group positions tied to this group's ID, data area and A-scan window.
        /// </summary>
        private readonly GroupPositionCollection _internalPositionList;

        private readonly Zooms _zooms;

        /// <summary>
        /// Attached to the business calibration state for phased array/conventional groups and
        /// detached otherwise.
        /// </summary>
        private readonly CalibrationStatesAdapter _calibrationStates;

        /// <summary>
        /// Scan and index cursors, each bound to the inspection position pair and the matching
        /// probe positioning offset.
        /// </summary>
        private readonly DataCursor _scanDataCursor;
        private readonly DataCursor _indexDataCursor;
        private readonly IPlaybackCommandManager _playbackCommandManager;

        /// <inheritdoc />
        public ChoiceValue<IThicknessSource> ThicknessSourceChoiceValue { get; private set; }

        /// <summary>
        /// Rebuilt by FilterThicknessSourceList and used as the external list of available items
        /// for ThicknessSourceChoiceValue.
        /// </summary>
        private LocalObservableList<IThicknessSource> _filteredThicknessSourceValues;

        /// <inheritdoc />
        public bool InterpolationEnabled => BusinessGroup.InterpolationEnabled;

        /// <inheritdoc />
        public uint InterpolationFactor => BusinessGroup.InterpolationFactor;

        /// <summary>
        /// Null until SetStateMachine is called; SetThicknessSource, UpdateAscanDataSource and the
        /// DAC/DGS editor factories read it.
        /// </summary>
        private IInternalStateMachine _stateMachine;
        private ObservableValue<bool> _timeCorrectedGainIsModificationByContextValue;
        private readonly ICalibrationService _businessCalibrationService;
        /// <summary>
        /// A-scan data source configuration; it is built late in the constructor, after the
        /// thickness source property it depends on.
        /// </summary>
        private readonly AscanDataSource _ascanDateSource;

        /// <summary>
        /// True when at least one gate has a synchronization type other than None; false without
        /// formation settings or gates.
        /// </summary>
        public bool HasGateSynchronizationEnabled
        {
            get
            {
                if (InternalFormationSettings == null || InternalGates == null)
                {
                    return false;
                }
                return InternalGates.Any(x => x.SynchronizationType.Value != GateSynchronizationType.None);
            }
        }

        public ICompliance CurveCompliance => BusinessGroup.Sizing.Compliance;

        /// <summary>
        /// Holds one scope per business gate whose disposal detaches that gate's peak type and
        /// event type handlers; it is cleared before new handlers are registered.
        /// </summary>
        private DisposableComposite _gateDisposables = new DisposableComposite();

        /// <summary>
        /// Order matters: amplitude settings and velocity come before the formation factory,
        /// calibration states before CreateProperties, and the thickness source property before the
        /// A-scan data source.
        /// </summary>
        internal Group(IContextGroup group, ICScanDataAccessor cScanDataAccessor, double percentageMode, GroupSetup groupSetup,
            IInternalProbeAssembly probeAssembly, string autoName, IObservableValue<ISpecimen> specimen,
            FormationSettingsBuilder formationSettingsBuilder, IBusinessPipelineConfigurator businessPipelineConfigurator, ICalibrationService businessCalibrationService,
            Action notifyModelSetupChanged, IZoomAvailabilityRules zoomAvailabilityRules, IInternalInspection inspection, ICollection<ReadingType> availableReadings,
            IPlaybackCommandManager playbackCommandManager)
        {
            // Only these arguments are checked for null up front.
            group.ThrowIfNull(nameof(group));
            groupSetup.ThrowIfNull(nameof(groupSetup));
            probeAssembly.ThrowIfNull(nameof(probeAssembly));
            specimen.ThrowIfNull(nameof(specimen));
            notifyModelSetupChanged.ThrowIfNull(nameof(notifyModelSetupChanged));
            zoomAvailabilityRules.ThrowIfNull(nameof(zoomAvailabilityRules));
            if (availableReadings == null)
            {
                throw new ArgumentNullException(nameof(availableReadings));
            }
            // The setup must describe this very business group, e.g. a setup with ID 3 passed with
            // a business group of ID 4 throws.
            if (groupSetup.ID != group.ID)
            {
                throw new ArgumentException("Context group Id mismatch between group setup and business group");
            }
            _playbackCommandManager = playbackCommandManager;
            BusinessGroup = group;
            // Null for TFM groups; most of the phased array/conventional branches in this class
            // test this cast.
            BusinessPhasedArrayConventionalGroup = group as IPhasedArrayConventionalContextGroup;
            _businessCalibrationService = businessCalibrationService;

            _notifyModelSetupChanged = notifyModelSetupChanged;
            // Built read-only so callers cannot change it; the group updates it itself with
            // SetValue.
            _groupTechnology = ValueBuilderPool.Instance
                .GetObservableValueBuilderInstance<Technology>(null)
                .Reset()
                .SetValue(ModelEnumsConverter.Convert(BusinessGroup.GroupTechnology))
                .SetReadOnly(true)
                .BuildResult();

            _zooms = new Zooms(zoomAvailabilityRules);
            InternalProbeAssembly = probeAssembly;
            _specimen = specimen;

            // Convert the stored setup enums into the model enums the formation factory expects.
            UltrasoundCorrectionType ultrasoundCorrectionType = groupSetup.UltrasoundCorrectionType.Convert();

            UltrasoundUnitType ultrasoundUnitType = groupSetup.UltrasoundUnitType.Convert();
            // These must exist before the factory call because the getters passed to it read
            // _ampitudeSettings.PercentageMode and Velocity.
            CreateAmplitudeSettingsFromFormation(percentageMode, cScanDataAccessor);
            CreateVelocityFromFormation();
            InternalFormationSettings = formationSettingsBuilder(group, () => _ampitudeSettings.PercentageMode, () => Velocity, ultrasoundCorrectionType, ultrasoundUnitType, probeAssembly.InternalPulser);
            InternalFormationSettings.ApplySetup(groupSetup.FormationSetup);

            // Restores gates-by-context mode and the current gate at context 0; ApplySetup later
            // uses the setup's current context instead.
            RestoreGateSelection(InternalFormationSettings, groupSetup);

            // For a TFM group InternalGates is null here, so the list starts from no gates.
            _cscanDataSources = new CScanDataSourceList(InternalGates);
            ApplyCScanSourceSetup(groupSetup);

            // Created before CreateProperties because InitializeCalibrationStates, reached through
            // it, attaches or detaches this adapter.
            _calibrationStates = new CalibrationStatesAdapter();

            CreateProperties(groupSetup, autoName, _notifyModelSetupChanged, availableReadings);

            // Out parameters let the readonly fields be assigned inside a helper.
            InitializeProbeAssembly(out _probeAssemblyValue, out _probeAssemblyProperty);

            // The A-scan window is null when the formation is not phased array/conventional.
            _internalPositionList = new GroupPositionCollection(ID, _notifyModelSetupChanged, BusinessGroup.DataArea,
                InternalFormationSettings.GetInternalUltrasoundFormation()?.InternalAScanWindow);
            _internalPositionList.ApplySetup(groupSetup.GroupPositions);

            // Handlers are attached before the leg count handler is run once, so a TOFD
            // conventional formation starts with the current leg count.
            RegisterToBusinessGroupEvents();
            RegisterToProbeAssemblyEvents();
            OnProbeAssemblyLegCountChanged();

            // Context selection is only available for phased array/conventional formations.
            if (InternalContexts != null)
            {
                InternalContexts.ContextSelector.SelectedContextID.Value = groupSetup.CurrentContextID;
            }
            _zooms.ApplyPaletteZoomSetup(groupSetup.PaletteZoomSetups);

            // InitializeThicknessSource ran earlier with _ascanDateSource still null, so this
            // constructor call hands the thickness source property over directly.
            _ascanDateSource = new AscanDataSource(groupSetup.DataSource, InternalFormationSettings, businessPipelineConfigurator, _thicknessSourceProperty, notifyModelSetupChanged, BusinessGroup);

            // The palette range is read through callbacks so it follows later rectification
            // changes.
            _palettesState = new PalettesState(ThicknessSettings, GetMinimumPalette, GetMaximumPalette);
            _scanDataCursor = new DataCursor(inspection.ScanPosition, inspection.DistanceScanPosition, InternalProbeAssembly.InternalMechanicalSettings.ProbePositioning.ScanOffset);
            _indexDataCursor = new DataCursor(inspection.IndexPosition, inspection.DistanceIndexPosition, InternalProbeAssembly.InternalMechanicalSettings.ProbePositioning.IndexOffset);

            // Reacts to formation type changes, including the switch to TOFD that loads default
            // gate and window values.
            InternalFormationSettings.Type.PropertyChanged += OnFormationTypePropertyChanged;
            if (AScanSynchronization != null)
            {
                AScanSynchronization.PropertyChanged += OnAScanSynchronizationChanged;
            }

            // Initial sync of Gate I's read-only flag with the current A-scan synchronization.
            UpdateAScanSynchronizationGateIReadOnly();

            // Amplitude settings and Gate A's configuration type read-only flag start from the
            // current gate enabled state and formation type.
            _ampitudeSettings.UpdateGateAEnabledState(IsGateEnabled(GateID.GateA));
            UpdateGateAConfigurationTypeReadOnly();
        }

        /// <summary>
        /// Returns -100 for RF rectification, giving a palette range of -100 to 100; otherwise the
        /// range is 0 to 100.
        /// </summary>
        private double GetMinimumPalette()
        {
            return RectificationType.Value == Minoza.Model.UltrasoundTechnology.RectificationType.Rf
                ? -100
                : 0;
        }

        private double GetMaximumPalette()
        {
            return 100;
        }

        /// <summary>Release the resources</summary>
        public void Dispose()
        {
            // InternalFormationSettings is cleared at the end of this method, so a second call
            // returns here and does nothing.
            if (InternalFormationSettings == null)
            {
                return;
            }

            _palettesState?.Dispose();
            // Handlers are detached before the objects they belong to are disposed.
            InternalFormationSettings.Type.PropertyChanged -= OnFormationTypePropertyChanged;
            if (AScanSynchronization != null)
            {
                AScanSynchronization.PropertyChanged -= OnAScanSynchronizationChanged;
            }
            _ampitudeSettings?.Dispose();
            _thicknessSettings?.Dispose();
            _patch?.Dispose();
            _referenceContextId?.Dispose();
            _userName?.Dispose();
            _autoName?.Dispose();
            _readings?.Dispose();
            _timeCorrectedGainIsModificationByContext?.Dispose();
            _calibrationStates?.Dispose();
            _filteredThicknessSourceValues?.Dispose();
            _thicknessSourceProperty?.Dispose();
            _areGatesByContext?.Dispose();
            _probeAssemblyProperty?.Dispose();
            _cscanDataSources.Dispose();
            _ascanDateSource.Dispose();

            PhasedArrayConventionalVelocity?.Dispose();
            TotalFocusingMethodVelocity?.Dispose();
            (InternalFormationSettings as IDisposable)?.Dispose();
            // Clearing it marks the group as disposed for later calls.
            InternalFormationSettings = null;
            // Unregistering reads BusinessPhasedArrayConventionalGroup and InternalProbeAssembly,
            // which are still set at this point.
            UnregisterFromBusinessGroupEvents();
            UnregisterFromProbeAssemblyEvents();
        }

        // Update Gate's AScanSynchronizationReadOnly on AScan SynchronizationChanged
        private void OnAScanSynchronizationChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateAScanSynchronizationGateIReadOnly();
        }

        /// <summary>
        /// Makes Gate I's A-scan synchronization read-only exactly when the A-scan synchronization
        /// is Selection; nothing happens without gates or without a Gate I.
        /// </summary>
        private void UpdateAScanSynchronizationGateIReadOnly()
        {
            if (InternalGates == null)
            {
                return;
            }

            IInternalGate gate = InternalGates.FirstOrDefault(x => x.ID == (uint)GateID.GateI) as IInternalGate;
            if (gate == null)
            {
                return;
            }

            gate.AScanSynchronizationReadOnly.Value = AScanSynchronization.Value == AScanSynchronizationType.Selection;
        }

        /// <summary>
        /// The ScopeWrapper detaches from the old group's events on entry and, on leaving the using
        /// block, registers again, this time on the new group, because the fields have been swapped
        /// by then.
        /// </summary>
        public void SetBusinessGroup(IContextGroup newBusinessGroup)
        {
            using (new ScopeWrapper(UnregisterFromBusinessGroupEvents, RegisterToBusinessGroupEvents))
            {
                // Both technologies are captured before BusinessGroup is overwritten so the
                // transition tests below can compare them.
                Minoza.BusinessCore.Technology oldTechnology = BusinessGroup.GroupTechnology;
                Minoza.BusinessCore.Technology newTechnology = newBusinessGroup.GroupTechnology;

                BusinessGroup = newBusinessGroup;
                // The patch follows the new group's data area.
                _patch.SetBusinessDataArea(BusinessGroup.DataArea);
                BusinessPhasedArrayConventionalGroup = newBusinessGroup as IPhasedArrayConventionalContextGroup;
                ITotalFocusingMethodContextGroup businessTotalFocusingMethodGroup = newBusinessGroup as ITotalFocusingMethodContextGroup;

                _groupTechnology.SetValue(ModelEnumsConverter.Convert(newBusinessGroup.GroupTechnology));

                // One of the two casts is null; the amplitude settings get whichever business
                // group type applies.
                if (BusinessPhasedArrayConventionalGroup != null)
                {
                    _ampitudeSettings.SwapBusinessGroup(BusinessPhasedArrayConventionalGroup);
                }
                else
                {
                    _ampitudeSettings.SwapBusinessGroup(businessTotalFocusingMethodGroup);
                }
                // Disposes the previous velocity objects and builds the one matching the new
                // group, so Velocity now refers to it.
                CreateVelocityFromFormation();

                InternalFormationSettings.SetBusinessGroup(newBusinessGroup);

                // Readings go back to defaults only when crossing to or from TFM; a TFM group
                // always uses Manual, otherwise the technique comes from the new phased
                // array/conventional group.
                if (NeedToUpdateReading(oldTechnology, newTechnology))
                {
                    Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique inspectionTechnique =
                        (newTechnology == Minoza.BusinessCore.Technology.TFM)
                            ? Model.UltrasoundTechnology.SingleElement.InspectionTechnique.Manual
                            : BusinessPhasedArrayConventionalGroup.InspectionTechnique.Value;
                    UpdateReadings(newTechnology, inspectionTechnique);
                }

                // Leaving TFM rebuilds the phased array/conventional properties with both flags
                // false, then default thickness settings, which need ThicknessSourceChoiceValue to
                // exist first.
                if (oldTechnology == Minoza.BusinessCore.Technology.TFM && newTechnology != Minoza.BusinessCore.Technology.TFM)
                {
                    InitializePhasedArrayConventionalGroupProperties(false, false);
                    InitializeThicknessSettings(DefaultState.DefaultThicknessSettings);
                }
                else if (oldTechnology != Minoza.BusinessCore.Technology.TFM && newTechnology == Minoza.BusinessCore.Technology.TFM)
                {
                    RemovePhasedArrayConventionalGroupProperties();
                    _thicknessSettings = null;
                }

                // C-scan sources are refreshed and reset to defaults on every swap, even when the
                // technology does not change.
                _cscanDataSources.UpdateAvailableCScanDataSources(InternalGates, false, false);
                _cscanDataSources.SetDefaultDataSources();
                _ascanDateSource.UpdateBusinessGroup(newBusinessGroup);
            }
        }

        /// <summary>
        /// Skipped entirely unless the formation is phased array/conventional with contexts and
        /// gates.
        /// </summary>
        private void OnFormationTypePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((PhasedArrayConventionalFormation?.ContextsAndGates == null) || (BusinessPhasedArrayConventionalGroup == null))
            {
                return;
            }

            // Gate A's read-only flag is updated for any property change; the TOFD defaults and
            // data source update only react to the Value property.
            UpdateGateAConfigurationTypeReadOnly();
            if(e.PropertyName != "Value")
            {
                return;
            }

            // Switching to TOFD loads default gate positions and A-scan window derived from the
            // specimen thickness.
            if (InternalFormationSettings.Type.Value == FormationType.Tofd)
            {
                SetDefaultValueForLinearAt0();
            }
            _ascanDateSource.OnFormationTypeChanged();
        }

        private void SetDefaultValueForLinearAt0()
        {
            Gate.Gate gateA = InternalGates[0] as Gate.Gate;
            Gate.Gate gateB = InternalGates[1] as Gate.Gate;
            Gate.Gate gateI = InternalGates[2] as Gate.Gate;

            double thicknessInMM = GetThicknessInmm(_specimen.Value);

            SetGateDefaultSettings(gateA, -5, 20, 20);
            SetGateDefaultSettings(gateB, 3, thicknessInMM, 20);
            SetGateDefaultSettings(gateI, 3, thicknessInMM, 20);

            double conversion = UnitUtils.GetConversionFactor(BaseUtil.Net.Unit.UnitType.Millimeter, AScanStart.Unit);
            double aScanStart = -10 * conversion;
            double aScanEnd = (3 * thicknessInMM + 10) * conversion;

            IInternalAScanWindow aScan = PhasedArrayConventionalFormation.InternalAScanWindow;
            aScan.SetWindow(aScanStart, aScanEnd, aScan.PointQuantity.Value, 
                aScan.AutomaticPointQuantity.Value, aScan.UltrasoundUnitTypeSettings.ContextRefractedAngle);
            // Also turns the video filter on and sets C-scan source 0 to thickness and source 1 to
            // Gate A amplitude, which needs at least two C-scan sources.
            BusinessGroup.IsVideoFilterEnabled.Value = true;
            CScanDataSources[0].Value = CScanDataSource.CreateThicknessDataSource();
            CScanDataSources[1].Value = CScanDataSource.CreateAmplitudeDataSource(GateID.GateA);
        }

        /// <summary>
        /// Start and width are in millimetres and converted to the gate's unit. The gate is enabled
        /// around the edits and its previous state restored, so a disabled gate gets the new window
        /// and threshold but stays disabled.
        /// </summary>
        private void SetGateDefaultSettings(Gate.Gate gate, double start, double width, double threshold)
        {
            double conversion = UnitUtils.GetConversionFactor(BaseUtil.Net.Unit.UnitType.Millimeter, gate.Start.Unit);
            bool gateEnabled = gate.IsEnabled.Value;
            gate.IsEnabled.Value = true;
            gate.SetCscanWindow(start * conversion, width * conversion);
            gate.Threshold.Value = threshold;
            gate.IsEnabled.Value = gateEnabled;
        }

        /// <summary>
        /// Uses the thickness for plates and pipes; any other part type is treated as a bar and
        /// uses twice the radius, e.g. a 0.5 in radius gives 1 in, which is 25.4 mm.
        /// </summary>
        private double GetThicknessInmm(ISpecimen specimen)
        {
            if (specimen.PartType.Value == PartType.Plate)
            {
                return specimen.Plate.Thickness.Value * UnitUtils.GetConversionFactor(specimen.Plate.Thickness.Unit, BaseUtil.Net.Unit.UnitType.Millimeter);
            }
            if (specimen.PartType.Value == PartType.Pipe)
            {
                return specimen.Pipe.Thickness.Value * UnitUtils.GetConversionFactor(specimen.Pipe.Thickness.Unit, BaseUtil.Net.Unit.UnitType.Millimeter);
            }
            return specimen.Bar.Radius.Value * 2 * UnitUtils.GetConversionFactor(specimen.Bar.Radius.Unit, BaseUtil.Net.Unit.UnitType.Millimeter);
        }

        /// <summary>
        /// True only when exactly one side is TFM; PhasedArray to Conventional gives false, TFM to
        /// PhasedArray gives true.
        /// </summary>
        private static bool NeedToUpdateReading(Minoza.BusinessCore.Technology oldTechnology, Minoza.BusinessCore.Technology newTechnology)
        {
            return ((oldTechnology != Minoza.BusinessCore.Technology.TFM && newTechnology == Minoza.BusinessCore.Technology.TFM) ||
                    (oldTechnology == Minoza.BusinessCore.Technology.TFM && newTechnology != Minoza.BusinessCore.Technology.TFM));
        }

        /// <summary>
        /// Replaces the readings with the default setup for the given technology and inspection
        /// technique.
        /// </summary>
        private void UpdateReadings(Minoza.BusinessCore.Technology technology, InspectionTechnique inspectionTechnique)
        {
            ReadingSetup readingSetup = DefaultState.GetReadingSetup(ModelEnumsConverter.Convert(technology), inspectionTechnique);
            _readings.ApplySetup(readingSetup);
        }

        /// <summary>
        /// The value starts at 0 with no unit, and the property gets a single unit parameter of 1.
        /// </summary>
        private void InitializeReferenceContextId()
        {
            IBoundedValue<int> reference = ValueBuilderPool.Instance
                 .GetBoundedValueBuilderInstance<int>()
                 .SetValue(0)
                 .SetUnitType(BaseUtil.Net.Unit.UnitType.None)
                 .BuildResult(string.Format("{0}_Value", ReferenceContextId));

            _referenceContextId = PropertyBuilderPool.Instance
                .GetNumericPropertyBuilderInstance<int>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(reference)
                .SetUnit(BaseUtil.Net.Unit.UnitType.None)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.None, new [] {1})
                .BuildResult(string.Format("{0}_Property", ReferenceContextId));
        }

        /// <summary>
        /// Static so the constructor can call it before the remaining properties exist; nothing
        /// happens when the formation is not phased array/conventional.
        /// </summary>
        private static void RestoreGateSelection(IInternalFormationSettings formationSettings, GroupSetup groupSetup)
        {
            formationSettings.GetInternalUltrasoundFormation()?.InternalGateAccessor.RestoreGateSelection(groupSetup.GatesByContext, 0, (GateID)groupSetup.CurrentGateID);
        }

        /// <summary>
        /// The value is writable and every change through the property calls the setup-changed
        /// notification.
        /// </summary>
        private void InitializeUserName(string userName)
        {
            ObservableValue<string> userNameValue = ValueBuilderPool.Instance
                 .GetObservableValueBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging)
                 .Reset()
                 .SetValue(userName)
                 .SetReadOnly(false)
                 .BuildResult("UserName_Value");

            _userName = PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging)
                .Reset()
                .SetSourceValue(userNameValue)
                .SetValueChangedCallback(_notifyModelSetupChanged)
                .BuildResult(nameof(UserName));
        }

        /// <summary>
        /// Source value is read-only and the property has no change callback, so auto name changes
        /// do not notify a setup change.
        /// </summary>
        private void InitializeAutoName(string initialAutoName)
        {
            _autoNameValue = ValueBuilderPool.Instance
                 .GetObservableValueBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging)
                 .SetReadOnly(true)
                 .SetValue(initialAutoName)
                 .BuildResult("AutoName_Value");

            _autoName = PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_autoNameValue)
                .BuildResult("AutoName_Property");
        }

        /// <summary>
        /// The property becomes read-only to callers while the state machine is in analysis state;
        /// the group can still change it through the source value.
        /// </summary>
        private void InitializeIsModificationByContext(bool initialTimeCorrectedGainIsModificationByContext)
        {
            _timeCorrectedGainIsModificationByContextValue =
                ValueBuilderPool.Instance
                     .GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                     .Reset()
                     .SetValue(initialTimeCorrectedGainIsModificationByContext)
                     .BuildResult("AutoName_Value");

            _timeCorrectedGainIsModificationByContext = PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .Reset()
                .SetSourceValue(_timeCorrectedGainIsModificationByContextValue)
                .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                .BuildResult("AutoName_Property");

            _timeCorrectedGainIsModificationByContext.UpdateDebugInformation(GetType().FullName,
                "InitializeIsModificationByContext");
        }

        /// <summary>
        /// Writes the source value directly, so it works even when the property is externally
        /// read-only.
        /// </summary>
        public void SafeUpdateIsModificationByContext(bool enable)
        {
            _timeCorrectedGainIsModificationByContextValue.SetValue(enable);
        }

        /// <summary>
        /// TFM groups have no business calibration state, so the adapter is detached instead.
        /// </summary>
        private void InitializeCalibrationStates()
        {
            if (BusinessPhasedArrayConventionalGroup == null)
            {
                _calibrationStates.DetachFromBusiness();
                return;
            }
            _calibrationStates.SetBusiness(BusinessPhasedArrayConventionalGroup.CalibrationState);
        }

        /// <summary>
        /// The getter reads InternalProbeAssembly each time; the setter throws
        /// NotSupportedException, and the property is read-only as well.
        /// </summary>
        private void InitializeProbeAssembly(out ObservableValue<IProbeAssembly> probeValue, out ValueProperty<IProbeAssembly> probeProperty)
        {
            probeValue = ValueBuilderPool.Instance
                         .GetObservableValueBuilderInstance<IProbeAssembly>()
                         .SetValue(() => InternalProbeAssembly, probeAssembly => { throw new NotSupportedException(); })
                         .BuildResult();

            probeProperty = PropertyBuilderPool.Instance
                         .GetValuePropertyBuilderInstance<IProbeAssembly>()
                         .SetSourceValue(probeValue)
                         .SetReadOnly(true)
                         .BuildResult();
        }

        /// <summary>
        /// Builds the filtered list first so the initial choice is its first entry, which is null
        /// when no gate is enabled because the filter then inserts a single null.
        /// </summary>
        private void InitializeThicknessSource()
        {
            _filteredThicknessSourceValues = new LocalObservableList<IThicknessSource>();
            FilterThicknessSourceList();
            _thicknessSource = _filteredThicknessSourceValues.FirstOrDefault();
            ThicknessSourceChoiceValue = new ChoiceValueBuilder<IThicknessSource>()
                                         .SetAvailableItemsExternal(_filteredThicknessSourceValues)
                                         .SetValue(() => _thicknessSource,
                                             SetThicknessSource)
                  .SetFallBackHandlerDelegated(ThicknessSourceFallbackHandler)
                                         .BuildResult();

            _thicknessSourceProperty = PropertyBuilderPool.Instance
                                             .GetChoicePropertyBuilderInstance<IThicknessSource>(DiagnosticSingleton.HandlePropertyLogging)
                                             .SetSourceValue(ThicknessSourceChoiceValue)
                                             .BuildResult("ThicknessSource_Property");

            // Null during construction, because the A-scan data source is built later; after a
            // switch away from TFM it updates the existing data source.
            _ascanDateSource?.UpdateThicknessSource(_thicknessSourceProperty);
            _thicknessSourceProperty.UpdateDebugInformation(GetType().FullName, "InitializeThicknessSource");
            // A choice with at most one option is made read-only.
            UpdateThicknessSourceReadonly();
        }

        /// <summary>
        /// Always reports success: it picks _newThicknessSource when it is among the choices,
        /// otherwise the first choice, or null when there are none.
        /// </summary>
        private bool ThicknessSourceFallbackHandler(IThicknessSource previousChoice, IEnumerable<IThicknessSource> availableChoices, out IThicknessSource newChoice)
        {
            List<IThicknessSource> availableChoicesList = availableChoices.ToList();
            if (availableChoicesList.Contains(_newThicknessSource))
            {
                newChoice = _newThicknessSource;
            }
            else
            {
                newChoice = availableChoicesList.IsNullOrEmpty() ? null : availableChoicesList.First();
            }

            return true;
        }

        private void InitializeThicknessSettings(ThicknessSettingsSetup thicknessSettingsSetup)
        {
            // Takes the thickness source choice value, so it must run after
            // InitializeThicknessSource.
            _thicknessSettings = new ThicknessSettings(thicknessSettingsSetup, ThicknessSourceChoiceValue, _specimen);
        }

        /// <summary>
        /// The observable reads _areGatesByContextValue and writes through SetAreGatesByContext, so
        /// setting the property also updates the formation's gate-by-context state.
        /// </summary>
        private void InitializeAreGatesByContext(bool initialValue)
        {
            _areGatesByContextValue = initialValue;
            ObservableValue<bool> areGatesByContext =
                ValueBuilderPool.Instance
                     .GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                     .Reset()
                     .SetValue(() => _areGatesByContextValue, SetAreGatesByContext)
                     .BuildResult(String.Format("{0}", AreGatesByContext));

            _areGatesByContext = PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .Reset()
                .SetSourceValue(areGatesByContext)
                .BuildResult(String.Format("{0}", AreGatesByContext));
        }

        /// <summary>
        /// The data source is reconfigured with the current state only after a state machine has
        /// been attached.
        /// </summary>
        private void SetThicknessSource(IThicknessSource thicknessSource)
        {
            _thicknessSource = thicknessSource;
            if (_stateMachine != null)
            {
                _ascanDateSource.ConfigureDataSource(_stateMachine.CurrentState, true);
            }
        }

        /// <summary>
        /// Patch, reference context, names and readings exist for every group; the remaining
        /// properties and thickness settings only for phased array/conventional groups.
        /// </summary>
        private void CreateProperties(GroupSetup groupSetup, string autoName, Action notifyModelSetupChanged, ICollection<ReadingType> availableReadings)
        {
            _patch = new Patch(BusinessGroup.DataArea);
            InitializeReferenceContextId();
            InitializeUserName(groupSetup.UserName);
            InitializeAutoName(autoName);
            _readings = new ReadingSelector(groupSetup.ReadingSetup, notifyModelSetupChanged, availableReadings);
            if (BusinessPhasedArrayConventionalGroup != null)
            {
                InitializePhasedArrayConventionalGroupProperties(groupSetup.TimeCorrectedGainIsModificationByContext, groupSetup.GatesByContext);
                InitializeThicknessSettings(groupSetup.ThicknessSettings);
            }
        }

        /// <summary>
        /// Calibration states must exist before this runs, and the thickness source before
        /// InitializeThicknessSettings uses it.
        /// </summary>
        private void InitializePhasedArrayConventionalGroupProperties(bool timeCorrectedGainIsModificationByContext, bool gatesByContext)
        {
            InitializeIsModificationByContext(timeCorrectedGainIsModificationByContext);
            InitializeCalibrationStates();
            InitializeThicknessSource();
            InitializeAreGatesByContext(gatesByContext);
        }

        /// <summary>
        /// Counterpart of InitializePhasedArrayConventionalGroupProperties used when the group
        /// becomes TFM; the properties are dropped, not disposed.
        /// </summary>
        private void RemovePhasedArrayConventionalGroupProperties()
        {
            _timeCorrectedGainIsModificationByContext = null;
            _calibrationStates.DetachFromBusiness();
            _filteredThicknessSourceValues = null;
            ThicknessSourceChoiceValue = null;
            _thicknessSourceProperty = null;
            _areGatesByContextValue = false;
            _areGatesByContext = null;
        }

        // Gates by context methods
        internal void SetGateByContextState(bool areGateByContext)
        {
            // Forwards to the phased array/conventional formation's contexts and gates.
            PhasedArrayConventionalFormation.ContextsAndGates.SetGateByContextState(areGateByContext);
        }

        // Probe Assembly methods
        internal void SetProbeAssembly(IInternalProbeAssembly probeAssembly)
        {
            // Passing the same instance does nothing, so handlers are never attached twice.
            if (InternalProbeAssembly == probeAssembly)
            {
                return;
            }
            // Handlers move from the old assembly to the new one before the data filtering is
            // pointed at the new pulser.
            UnregisterFromProbeAssemblyEvents();
            InternalProbeAssembly = probeAssembly;
            RegisterToProbeAssemblyEvents();
            PhasedArrayConventionalFormation?.InternalDataFiltering.UpdateSelectedProbe(InternalProbeAssembly.InternalPulser);
            // SourceProbeAssembly reads InternalProbeAssembly live, so a notification is enough
            // for observers to see the new assembly.
            _probeAssemblyValue.NotifyValuePropertyChanged();
        }

        private void SetAreGatesByContext(bool value)
        {
            _areGatesByContextValue = value;
            SetGateByContextState(value);
        }

        /// <summary>
        /// For TFM groups only the amplitude settings store the new mode. Otherwise the old
        /// reference amplitude is read before the change so it can be rescaled when needToUpdate is
        /// true.
        /// </summary>
        internal void OnPercentageModeChanged(double percentageMode, bool needToUpdate)
        {
            if (BusinessPhasedArrayConventionalGroup == null)
            {
                _ampitudeSettings.PercentageMode = percentageMode;
                return;
            }

            double oldReferenceAmplitude = AmplitudeSettings.ReferenceAmplitude.Value;
            _ampitudeSettings.PercentageMode = percentageMode;
            if (needToUpdate)
            {
                _ampitudeSettings.AdjustAmplitudeReferenceToPercentageMode(oldReferenceAmplitude);
            }
            // Contexts and filtering get the caller's flag, while each gate in the current C-scan
            // selector is told with needToUpdate false.
            PhasedArrayConventionalFormation.ContextsAndGates.SetPercentageMode(percentageMode, needToUpdate);
            PhasedArrayConventionalFormation.InternalDataFiltering.SetPercentageMode(percentageMode, needToUpdate);

            foreach (Gate.Gate gate in PhasedArrayConventionalFormation.CScanGateAccessor.GetCurrentGateSelector().AvailableValues.OfType<Gate.Gate>())
            {
                gate.OnPercentageModeChanged(percentageMode, false);
            }
        }

        public void OnStateChanged()
        {
            _ascanDateSource.OnStateChanged();
        }

        /// <summary>
        /// Does nothing until a state machine is attached; it reconfigures without applying the
        /// configuration.
        /// </summary>
        public void UpdateAscanDataSource()
        {
            if (_stateMachine == null)
            {
                return;
            }
            ConfigureDataSource(_stateMachine.CurrentState, false);
        }

        /// <summary>
        /// Configures the datasource of this group according to the specified state.
        /// </summary>
        public void ConfigureDataSource(State state, bool applyConfiguration)
        {
            _ascanDateSource.ConfigureDataSource(state, applyConfiguration);
        }

        /// <summary>
        /// TFM groups have no gates to watch. The gate list is captured as a list so the same gates
        /// can be unregistered later.
        /// </summary>
        private void RegisterToBusinessGroupEvents()
        {
            if (BusinessPhasedArrayConventionalGroup == null)
            {
                return;
            }
            BusinessPhasedArrayConventionalGroup.Gates.CollectionChanged += OnBusinessGatesCollectionChanged;
            BusinessPhasedArrayConventionalGroup.GatesEnabledChanged += OnBusinessGroupGatesEnabledChanged;
            BusinessPhasedArrayConventionalGroup.InspectionTechniqueChanged += OnInspectionTechniqueChanged;
            _businessContextGroupGates = BusinessPhasedArrayConventionalGroup.Gates.Values.ToList();
            RegisterToBusinessContextGroupGates();
        }

        /// <summary>
        /// The pulser may be null, in which case only the leg count is watched.
        /// </summary>
        private void RegisterToProbeAssemblyEvents()
        {
            InternalProbeAssembly.LegCountChanged += OnProbeAssemblyLegCountChanged;
            if (InternalProbeAssembly.Pulser != null)
            {
                InternalProbeAssembly.Pulser.ProbeConfiguration.PropertyChanged += OnProbeConfigurationPropertyChanged;
            }
        }

        private void UnregisterFromProbeAssemblyEvents()
        {
            InternalProbeAssembly.LegCountChanged -= OnProbeAssemblyLegCountChanged;
            if (InternalProbeAssembly.Pulser != null)
            {
                InternalProbeAssembly.Pulser.ProbeConfiguration.PropertyChanged -= OnProbeConfigurationPropertyChanged;
            }
        }

        /// <summary>
        /// Only Value changes count. TOFD or Creep forces the Shear wave type and locks it; any
        /// other configuration unlocks it and keeps the current wave type.
        /// </summary>
        private void OnProbeConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("Value"))
            {
                return;
            }

            bool isTofd = (InternalProbeAssembly.Pulser.ProbeConfiguration.Value == Minoza.Model.Probe.ProbeConfigurationType.Tofd) || (InternalProbeAssembly.Pulser.ProbeConfiguration.Value == Minoza.Model.Probe.ProbeConfigurationType.Creep);

            if (Velocity.WaveType is ConvertibleChoiceProperty<Minoza.BusinessCore.WaveType, WaveType> waveType)
            {
                waveType.IsReadOnly = false;
                if (isTofd)
                {
                    waveType.Value = WaveType.Shear;
                    waveType.IsReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Mirrors RegisterToBusinessGroupEvents and does nothing for TFM groups.
        /// </summary>
        private void UnregisterFromBusinessGroupEvents()
        {
            if (BusinessPhasedArrayConventionalGroup == null)
            {
                return;
            }
            BusinessPhasedArrayConventionalGroup.Gates.CollectionChanged -= OnBusinessGatesCollectionChanged;
            BusinessPhasedArrayConventionalGroup.GatesEnabledChanged -= OnBusinessGroupGatesEnabledChanged;
            BusinessPhasedArrayConventionalGroup.InspectionTechniqueChanged -= OnInspectionTechniqueChanged;
            UnregisterFromBusinessContextGroupGates();
        }

        /// <summary>
        /// Each closure captures its own gate so the handlers know which gate changed; the scope's
        /// exit action detaches both handlers for that gate.
        /// </summary>
        private void RegisterToBusinessContextGroupGates()
        {
            if (_businessContextGroupGates == null)
            {
                return;
            }
            _gateDisposables.Clear();
            foreach (Minoza.BusinessCore.IGate gate in _businessContextGroupGates)
            {
                PropertyChangedEventHandler peakTypeHandler = (sender, args) => OnGatePeakTypeChanged(gate);
                PropertyChangedEventHandler eventTypeHandler = (sender, args) => OnGateEventTypeChanged(gate);
                gate.PeakType.PropertyChanged += peakTypeHandler;
                gate.EventType.PropertyChanged += eventTypeHandler;
                ScopeWrapper scope = new ScopeWrapper( () => {}, () =>
                {
                    gate.PeakType.PropertyChanged -= peakTypeHandler;
                    gate.EventType.PropertyChanged -= eventTypeHandler;
                });
                _gateDisposables.Add(scope);
            }
        }

        private void UnregisterFromBusinessContextGroupGates()
        {
            if (_businessContextGroupGates == null)
            {
                return;
            }
            _gateDisposables.Clear();
        }

        /// <summary>
        /// When the business gate collection changes, handlers are moved from the old snapshot to
        /// the new gate list.
        /// </summary>
        private void OnBusinessGatesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (BusinessPhasedArrayConventionalGroup == null)
            {
                return;
            }

            UnregisterFromBusinessContextGroupGates();
            _businessContextGroupGates = BusinessPhasedArrayConventionalGroup.Gates.Values.ToList();
            RegisterToBusinessContextGroupGates();
        }

        private IEnumerable<Minoza.BusinessCore.IGate> _businessContextGroupGates;

        /// <summary>
        /// Passe un setup à la struture et recupère tous les états notamment les paliers.
        /// </summary>
        /// <param name="newSetup">New Setup</param>
        public void ApplySetup(GroupSetup newSetup)
        {
            if (newSetup.ID != ID)
            {
                throw new InvalidOperationException(String.Format("Setup for group id {0} passed to group {1}", newSetup.ID, ID));
            }

            UserName.Value = newSetup.UserName;
            _autoNameValue.SetValue(newSetup.AutoName);
            _ascanDateSource.ApplySetup(newSetup.DataSource);
            var formation = InternalFormationSettings.GetInternalUltrasoundFormation();
            if (formation != null)
            {
                formation.InternalAScanWindow.ApplySetup(newSetup);
                SafeUpdateIsModificationByContext(newSetup.TimeCorrectedGainIsModificationByContext);
                // Gates-by-context mode is set before the gate selection is restored for the
                // setup's current context and gate.
                AreGatesByContext.Value = newSetup.GatesByContext;

                formation.InternalGateAccessor.RestoreGateSelection(newSetup.GatesByContext, (uint)newSetup.CurrentContextID, SetupEnumsConverter.Convert((Minoza.Model.Setup.Enums.GateID)newSetup.CurrentGateID));
                _thicknessSettings.ApplySetup(newSetup.ThicknessSettings, InternalGates);
                InternalFormationSettings.ApplySetup(newSetup.FormationSetup);
            }

            // Context selection, C-scan sources, readings, positions and zooms are applied after
            // the formation setup.
            if (InternalContexts != null)
            {
                InternalContexts.ContextSelector.SelectedContextID.Value = newSetup.CurrentContextID;
            }
            ApplyCScanSourceSetup(newSetup);
            _readings.ApplySetup(newSetup.ReadingSetup);
            _internalPositionList.ApplySetup(newSetup.GroupPositions);
            _zooms.ApplyPaletteZoomSetup(newSetup.PaletteZoomSetups);
        }

        /// <summary>
        /// Applies entries pairwise up to the shorter list, e.g. three setup entries and two C-scan
        /// sources set only the first two; a null list changes nothing.
        /// </summary>
        private void ApplyCScanSourceSetup(GroupSetup groupSetup)
        {
            if (groupSetup.CScanSources == null)
            {
                return;
            }

            int count = groupSetup.CScanSources.Count;
            for (int index = 0, size = Math.Min(CScanDataSources.Count, count); index < size; index++)
            {
                CScanDataSources[index].Value = GetCScanDataSourceFromSetup(groupSetup.CScanSources[index]);
            }
        }

        /// <summary>
        /// Extrait Le setup du groupe notamment les paliers
        /// </summary>
        public static GroupSetup ExtractSetup(IInternalGroup group)
        {
            return ((Group)group).ExtractSetup();
        }

        /// <summary>
        /// Extrait Le setup du groupe notamment les paliers
        /// </summary>
        public GroupSetup ExtractSetup()
        {
            List<PaletteZoomSetup> paletteZoomSetups = _zooms.ExtractPaletteZoomSetup();

            GroupSetup groupSetup;
            if (GroupTechnology.Value == Technology.TFM)
            {
                groupSetup = new GroupSetup
                {
                    ID = ID,
                    UltrasoundCorrectionType = Minoza.Model.Setup.Enums.UltrasoundCorrectionType.Off,
                    UltrasoundUnitType = Minoza.Model.Setup.Enums.UltrasoundUnitType.Depth,
                    TimeCorrectedGainIsModificationByContext = false,
                    DataSource = DataSource.Value.Convert(),
                    GatesByContext = false,
                    CurrentGateID = 0,
                    ThicknessSettings = new ThicknessSettingsSetup(),
                    GroupPositions = _internalPositionList.ExtractSetup(),
                    FormationSetup = InternalFormationSettings.ExtractSetup()
                };
            }
            else
            {
                IInternalAScanWindow aScanWindow = InternalFormationSettings.GetInternalUltrasoundFormation().InternalAScanWindow;
                IContextSelector contexts = InternalContexts?.ContextSelector;

                groupSetup = new GroupSetup
                {
                    ID = ID,
                    UltrasoundCorrectionType = aScanWindow.UltrasoundCorrectionType.Value.Convert(),
                    UltrasoundUnitType = aScanWindow.UltrasoundUnitType.Value.Convert(),
                    TimeCorrectedGainIsModificationByContext = TimeCorrectedGainIsModificationByContext.Value,
                    DataSource = DataSource.Value.Convert(),
                    GatesByContext = AreGatesByContext.Value,
                    CurrentGateID = GetCurrentGateId(this),
                    ThicknessSettings = _thicknessSettings.ExtractSetup(),
                    GroupPositions = _internalPositionList.ExtractSetup(),
                    CurrentContextID = contexts?.SelectedContextID.Value ?? 0,
                    FormationSetup = InternalFormationSettings.ExtractSetup()
                };
            }
            // These fields are common to both branches and filled after the technology-specific
            // part.
            groupSetup.PaletteZoomSetups = paletteZoomSetups;
            groupSetup.UserName = UserName.Value;
            groupSetup.AutoName = AutoName.Value;
            groupSetup.ReadingSetup = ExtractReadingSetup();

            List<CScanSourceSetup> cscanDataSources = new List<CScanSourceSetup>();
            // Each C-scan source is stored with its flags, and its gate is converted to the setup
            // enum or left null when the source has no gate.
            foreach (IChoiceProperty<CScanDataSource> iDataSource in CScanDataSources)
            {
                CScanDataSource dataSource = iDataSource.Value;
                Minoza.Model.Setup.Enums.GateID? gate = dataSource.Gate.HasValue ? SetupEnumsConverter.Convert(dataSource.Gate.Value) : (Minoza.Model.Setup.Enums.GateID?)null;
                cscanDataSources.Add(new CScanSourceSetup
                {
                    Gate = gate,
                    IsPosition = dataSource.IsPosition,
                    IsAmplitude = dataSource.IsAmplitude,
                    IsThickness = dataSource.IsThickness
                });
            }
            groupSetup.CScanSources = cscanDataSources;
            return groupSetup;
        }

        /// <summary>
        /// Compares a freshly extracted setup, so the result depends on GroupSetup.Equals.
        /// </summary>
        public bool CompareSetup(GroupSetup setupToCompare)
        {
            return ExtractSetup().Equals(setupToCompare);
        }

        /// <summary>
        /// Extracts the reading setup from this group.
        /// </summary>
        public ReadingSetup ExtractReadingSetup()
        {
            return _readings.ExtractSetup();
        }

        /// <summary>
        /// Deterines the source of these <see cref="ICursor">cursor</see> for the specified state machine.
        /// </summary>
        /// <param name="stateMachine">The <see cref="IInternalStateMachine"/> where this cursor must retrieve the current session information.</param>
        public void SetStateMachine(IInternalStateMachine stateMachine)
        {
            _scanDataCursor.SetStateMachine(stateMachine);
            _indexDataCursor.SetStateMachine(stateMachine);
            _stateMachine = stateMachine;
            _ascanDateSource.SetStateMachine(stateMachine);
        }

        /// <summary>
        /// Shifts to the source use to update the position of these cursor.
        /// </summary>
        /// <remarks>If the source was the data area, it becomes the tablet and inversely.</remarks>
        public void SwapCursorPositionSource()
        {
            _scanDataCursor.SwapCursorPositionSource();
            _indexDataCursor.SwapCursorPositionSource();
        }

        /// <summary>
        /// Returns a gate relative to its context and identifier.
        /// </summary>
        /// <param name="contextId">The concerned context idntifier.</param>
        /// <param name="gateId">The concerned gate identifier.</param>
        public Gate.IGate GetGate(int contextId, GateID gateId)
        {
            IReadOnlyList<Gate.IGate> internalGates = InternalGates;
            if(internalGates==null)
            {
                return null;
            }
            return internalGates.FirstOrDefault(g => g.ID == (uint)gateId);
        }

        /// <summary>
        /// Only the amplitude settings hold the C-scan data accessor.
        /// </summary>
        public void SetCScanDataAccessor(ICScanDataAccessor cScanDataAccessor)
        {
            _ampitudeSettings.CScanDataAccessor = cScanDataAccessor;
        }

        public override string ToString()
        {
            return string.Format("GroupId={0} - GroupName={1}", ID, UserName.Value);
        }

        /// <inheritdoc />
        public IDistanceAmplitudeCorrectionEditor CreateDacEditor(int contextIndex)
        {
            if (BusinessPhasedArrayConventionalGroup == null)
            {
                return null;
            }
            IUnitConverter<double> converter = PhasedArrayConventionalFormation.InternalAScanWindow.UltrasoundUnitTypeSettings.SizingUnitConverter;
            AmplitudeRatioToAmplitudeConverter dacConverter = new AmplitudeRatioToAmplitudeConverter(InternalAmplitudeSettings.ReferenceAmplitude);
            if (_stateMachine.CurrentState != State.Review)
            {
                return BusinessPhasedArrayConventionalGroup.CreateDacEditor(contextIndex, converter, dacConverter);
            }
            return BusinessPhasedArrayConventionalGroup.CreateReadOnlyDacEditor(contextIndex, converter, dacConverter);
        }

        /// <inheritdoc />
        public IDgsEditor CreateDgsEditor()
        {
             return new DgsEditor(_businessCalibrationService, BusinessPhasedArrayConventionalGroup, CurveCompliance);
        }

        /// <inheritdoc />
        public IDgsEditor CreateLiveDgsEditor()
        {
            return new LiveDgsEditor(_businessCalibrationService, BusinessPhasedArrayConventionalGroup, _stateMachine.CurrentState, CurveCompliance);
        }

        /// <inheritdoc />
        public bool IsSizingCurveSynchronized()
        {
            return BusinessGroup.GroupTechnology == Minoza.BusinessCore.Technology.PhasedArray
                ||
                   (BusinessGroup.GroupTechnology == Minoza.BusinessCore.Technology.Conventional && (BusinessGroup as IPhasedArrayConventionalContextGroup).IsSizingCurveSynchronized());
        }

        /// <inheritdoc />
        public IManualDacCalibration CreateManualDacCalibration(int contextIndex)
        {
            if (BusinessPhasedArrayConventionalGroup == null)
            {
                throw new NotSupportedException("Calibration not supported for this group.");
            }

            IUnitConverter<double> converter = PhasedArrayConventionalFormation.InternalAScanWindow.UltrasoundUnitTypeSettings.SizingUnitConverter;
            AmplitudeRatioToAmplitudeConverter dacConverter = new AmplitudeRatioToAmplitudeConverter(InternalAmplitudeSettings.ReferenceAmplitude);
            return BusinessPhasedArrayConventionalGroup.CreateManualDacCalibration(contextIndex, converter, dacConverter, _ampitudeSettings.PercentageMode);
        }

        /// <inheritdoc />
        public IDacCalibration CreateDacCalibration(ICalibrationEnvelopeGrabber envelopeGrabber)
        {
            if (BusinessPhasedArrayConventionalGroup == null)
            {
                throw new NotSupportedException("Calibration not supported for this group.");
            }

            IUnitConverter<double> converter = PhasedArrayConventionalFormation.InternalAScanWindow.UltrasoundUnitTypeSettings.SizingUnitConverter;
            AmplitudeRatioToAmplitudeConverter dacConverter = new AmplitudeRatioToAmplitudeConverter(InternalAmplitudeSettings.ReferenceAmplitude);
            return BusinessPhasedArrayConventionalGroup.CreateDacCalibration(envelopeGrabber, converter, dacConverter, _ampitudeSettings.PercentageMode);
        }

        [Obsolete("To be removed")]
        internal void OnDistanceUnitChanged()
        {
            if (InternalFormationSettings.Type.Value == FormationType.Zone)
            {
                return;
            }
            PhasedArrayConventionalFormation.InternalAScanWindow.UltrasoundUnitTypeSettings.UpdateDistanceUnit();
            PhasedArrayConventionalFormation.ContextsAndGates.UpdateDistanceUnit();
        }

        /// <summary>
        /// Gate A's configuration type is read-only exactly while the formation is TOFD; nothing
        /// happens without gates or without a Gate A.
        /// </summary>
        private void UpdateGateAConfigurationTypeReadOnly()
        {
            if (InternalGates == null)
            {
                return;
            }

            if (!(InternalGates.FirstOrDefault(x => x.ID == (uint) GateID.GateA) is IInternalGate gate))
            {
                return;
            }

            gate.SetConfigurationTypeReadOnly(InternalFormationSettings.IsFormationTofd());
        }

        /// <summary>
        /// Read-only when one or no choice is left, e.g. with only Gate A enabled the list holds
        /// one entry; with no gate enabled it holds a single null.
        /// </summary>
        private void UpdateThicknessSourceReadonly()
        {
            ThicknessSourceChoiceValue.IsReadOnly = ThicknessSourceChoiceValue.AvailableValues.Count <= 1;
        }

        /// <summary>
        /// The current source is rebuilt with the gate's new event type, the list is filtered again
        /// and the new source is set as the value directly.
        /// </summary>
        private void OnGateEventTypeChanged(Minoza.BusinessCore.IGate gate)
        {
            Gate.GateEventType gateEventType = gate.EventType.Value.Convert();
            _newThicknessSource = Gate.ThicknessSource.CreateNewWithGateEventChanged(
                _thicknessSource,
                (GateID)gate.ID,
                gateEventType);
            FilterThicknessSourceList();
            ThicknessSourceChoiceValue.SetValue(_newThicknessSource);
            UpdateThicknessSourceReadonly();
        }

        /// <summary>
        /// Unlike the event type case, no value is set here; if the choice value falls back,
        /// ThicknessSourceFallbackHandler prefers the new source.
        /// </summary>
        private void OnGatePeakTypeChanged(Minoza.BusinessCore.IGate gate)
        {
            Gate.GatePeakType gatePeakType = ModelEnumsConverter.GatePeakTypeConverter.ConvertBack(gate.PeakType.Value);
            _newThicknessSource = Gate.ThicknessSource.CreateNewWithGatePeakTypeChanged(
                 _thicknessSource,
                 (GateID)gate.ID,
                 gatePeakType);
            FilterThicknessSourceList();
            UpdateThicknessSourceReadonly();
        }

        /// <summary>
        /// False for TFM groups and when the business gate count is not greater than the gate's
        /// numeric ID.
        /// </summary>
        private bool IsGateEnabled(GateID gateId)
        {
            return BusinessPhasedArrayConventionalGroup != null && BusinessPhasedArrayConventionalGroup.Gates.Count > (int)gateId &&
                   BusinessPhasedArrayConventionalGroup.Gates[(uint)gateId].IsEnabled.Value;
        }

        private bool IsGateEnabled(uint gateId)
        {
            return IsGateEnabled((GateID)gateId);
        }

        /// <summary>
        /// Disabling a gate derives a source without that gate, while enabling keeps the current
        /// source; thickness choices, C-scan sources and, for Gate A, amplitude settings are then
        /// refreshed.
        /// </summary>
        private void OnBusinessGroupGatesEnabledChanged(uint gateId, bool isEnabled)
        {
            IInternalGate gate = InternalGates[(int)gateId] as IInternalGate;
            if (isEnabled == false)
            {
                _newThicknessSource = Gate.ThicknessSource.CreateNewWithDisabledGate(
                _thicknessSource,
                (GateID)gateId);
            }
            else
            {
                _newThicknessSource = _thicknessSource;
            }

            gate?.RaiseUpdateGateCycleHandler();

            FilterThicknessSourceList();
            UpdateThicknessSourceReadonly();

            _cscanDataSources.UpdateAvailableCScanDataSources(InternalGates, !isEnabled, isEnabled);

            if (gateId == (uint)GateID.GateA)
            {
                _ampitudeSettings.UpdateGateAEnabledState(isEnabled);
            }
        }

        /// <summary>
        /// Readings return to defaults for the group's current technology and the new technique.
        /// </summary>
        private void OnInspectionTechniqueChanged(Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique inspectionTechnique)
        {
            UpdateReadings(BusinessGroup.GroupTechnology, inspectionTechnique);
        }

        /// <summary>
        /// Only for a conventional formation in TOFD transceiver mode with a receiver that is not
        /// centered; the probe assembly's leg count is copied into the ray tracing.
        /// </summary>
        private void OnProbeAssemblyLegCountChanged()
        {
            if (InternalProbeAssembly.HasReceiver.Value && !InternalProbeAssembly.IsCentered.Value && TransceiverMode?.Value == Minoza.Model.UltrasoundTechnology.TransceiverMode.TOFD &&
                InternalFormationSettings.Type.Value == FormationType.Conventional)
            {
                var conventional = (IUltrasoundFormation)InternalFormationSettings.Conventional.Value;
                conventional.RayTracing.LegQuantity.Value = InternalProbeAssembly.LegCount.Value;
            }
        }

        /// <summary>
        /// Disposes any previous settings; if the business group is neither kind, the field stays
        /// null.
        /// </summary>
        private void CreateAmplitudeSettingsFromFormation(double percentageMode, ICScanDataAccessor cScanDataAccessor)
        {
            _ampitudeSettings?.Dispose();
            _ampitudeSettings = null;

            if (BusinessPhasedArrayConventionalGroup != null)
            {
                _ampitudeSettings = new AmplitudeSettings(BusinessPhasedArrayConventionalGroup, percentageMode, cScanDataAccessor, _playbackCommandManager, this, _businessCalibrationService);
            }
            else if (BusinessGroup is ITotalFocusingMethodContextGroup totalFocusingMethodContextGroup)
            {
                _ampitudeSettings = new AmplitudeSettings(totalFocusingMethodContextGroup, percentageMode, _playbackCommandManager);
            }
        }

        /// <summary>
        /// Disposes both old velocity objects before building the one for the current business
        /// group; Velocity keeps its old value if neither kind matches.
        /// </summary>
        private void CreateVelocityFromFormation()
        {
            PhasedArrayConventionalVelocity?.Dispose();
            TotalFocusingMethodVelocity?.Dispose();

            if (BusinessPhasedArrayConventionalGroup != null)
            {
                PhasedArrayConventionalVelocity = new VelocityPhasedArrayAndConventional(BusinessPhasedArrayConventionalGroup, _specimen, InternalProbeAssembly);
                Velocity = PhasedArrayConventionalVelocity;
            }
            else if (BusinessGroup is ITotalFocusingMethodContextGroup totalFocusingMethodContextGroup)
            {
                TotalFocusingMethodVelocity = new VelocityTotalFocusingMethod(totalFocusingMethodContextGroup, _specimen);
                Velocity = TotalFocusingMethodVelocity;
            }
        }

        private void FilterThicknessSourceList()
        {
            if (BusinessPhasedArrayConventionalGroup == null)
            {
                return;
            }

            List<ThicknessSource> thicknessSources = new List<ThicknessSource>();
            Minoza.BusinessCore.IGate gateI = BusinessPhasedArrayConventionalGroup.Gates[(uint)GateID.GateI];
            Minoza.BusinessCore.IGate gateB = BusinessPhasedArrayConventionalGroup.Gates[(uint)GateID.GateB];
            Minoza.BusinessCore.IGate gateA = BusinessPhasedArrayConventionalGroup.Gates[(uint)GateID.GateA];

            AddThicknessSourceIfGateIsEnabled(thicknessSources, gateI);
            AddThicknessSourceIfGateIsEnabled(thicknessSources, gateA);
            AddThicknessSourceIfGateIsEnabled(thicknessSources, gateB);
            AddThicknessSourceIfBothGateIsEnabled(thicknessSources, gateB, gateA);                      // (gateB, gateA)
            AddThicknessSourceIfBothGateIsEnabled(thicknessSources, gateA, gateI);                      // (gateA, gateI)
            AddThicknessSourceIfBothGateIsEnabled(thicknessSources, gateB, gateI);                      // (gateB, gateI)

            // An empty result becomes a single null entry so the choice list is never empty.
            if (!thicknessSources.Any())
            {
                thicknessSources.Add(null);
            }

            // The entries are sorted before they replace the filtered list's contents.
            _filteredThicknessSourceValues.Swap(thicknessSources.OrderBy(x => x));
        }

        private void AddThicknessSourceIfGateIsEnabled(ICollection<ThicknessSource> list, Minoza.BusinessCore.IGate gate)
        {
            if (!IsGateEnabled(gate.ID))
            {
                return;
            }
            if (gate.ID == (uint)GateID.GateI)
            {
                list.Add(new ThicknessSource(
                    new ThicknessMeasure((GateID)gate.ID, Gate.GateEventType.Positive, gate.PeakType.Value.Convert()), null));
                list.Add(new ThicknessSource(
                    new ThicknessMeasure((GateID)gate.ID, Gate.GateEventType.Negative, gate.PeakType.Value.Convert()), null));
            }
            else
            {
                list.Add(new ThicknessSource(
                        new ThicknessMeasure((GateID)gate.ID, gate.EventType.Value.Convert(), gate.PeakType.Value.Convert()), null));
            }
        }

        /// <summary>
        /// The first gate keeps its own event type; when the second is Gate I, two entries are
        /// added, one with Negative and one with Positive event type.
        /// </summary>
        private void AddThicknessSourceIfBothGateIsEnabled(ICollection<ThicknessSource> list, Minoza.BusinessCore.IGate gate1, Minoza.BusinessCore.IGate gate2)
        {
            if (!(IsGateEnabled(gate1.ID) && IsGateEnabled(gate2.ID)))
            {
                return;
            }
            if (gate2.ID == (uint)GateID.GateI)
            {
                list.Add(new ThicknessSource(
                        new ThicknessMeasure((GateID)gate1.ID, gate1.EventType.Value.Convert(), gate1.PeakType.Value.Convert()),
                        new ThicknessMeasure((GateID)gate2.ID, Gate.GateEventType.Negative, gate2.PeakType.Value.Convert())));

                list.Add(new ThicknessSource(
                        new ThicknessMeasure((GateID)gate1.ID, gate1.EventType.Value.Convert(), gate1.PeakType.Value.Convert()),
                        new ThicknessMeasure((GateID)gate2.ID, Gate.GateEventType.Positive, gate2.PeakType.Value.Convert())));
            }
            else
            {
                list.Add(new ThicknessSource(
                        new ThicknessMeasure((GateID)gate1.ID, gate1.EventType.Value.Convert(), gate1.PeakType.Value.Convert()),
                        new ThicknessMeasure((GateID)gate2.ID, gate2.EventType.Value.Convert(), gate2.PeakType.Value.Convert())));
            }
        }

        /// <summary>
        /// Create a CScanDataSource according to a CScanSourceSetup.
        /// </summary>
        private static CScanDataSource GetCScanDataSourceFromSetup(CScanSourceSetup cScanSourceSetup)
        {
            if (cScanSourceSetup.IsAmplitude)
            {
                return CScanDataSource.CreateAmplitudeDataSource(cScanSourceSetup.Gate.Value.Convert());
            }

            if (cScanSourceSetup.IsPosition)
            {
                return CScanDataSource.CreatePositionDataSource(cScanSourceSetup.Gate.Value.Convert());
            }

            return CScanDataSource.CreateThicknessDataSource();
        }

        /// <summary>
        /// Returns the current gate Id of this group.
        /// </summary>
        private static uint GetCurrentGateId(IGroup group)
        {
            return group.FormationSettings.UltrasoundFormation.Value?.CScanGateAccessor.GetCurrentGateSelector().Value?.ID ?? 0;
        }
    }
}
