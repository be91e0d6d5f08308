/*
 * Runs a sensitivity calibration session for one phased-array group. The constructor captures the
 * group selected at that moment, its total gain and gate A. It builds the observable properties a
 * caller binds to: reference amplitude, tolerance, geometry, section count, current section and
 * manually calibrated contexts. It then builds one calibration section and the displayed layout.
 * Choosing how many contexts are calibrated manually rebuilds the sections through SetSectionQty,
 * and selecting a section rebuilds the layout, whose ConfigurePipeline callback registers gate A's
 * amplitude source and wires the acquisition controller. Sections must be calibrated in order, and
 * FinishCalibration and AcceptCalibration turn section results into one group result. Leave
 * unsubscribes, restores the initial gain if uncalibrated and disposes everything, after which
 * guarded properties return null and guarded methods throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using JetBrains.Annotations;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using static Minoza.BusinessCore.Pipeline.SourceContextConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Builders;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Reading;
using Minoza.Model.Tool.Property;
using Minoza.Model.UltrasoundTechnology.Gate;
using IGate = Minoza.Model.UltrasoundTechnology.Gate.IGate;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Minoza.Model.UltrasoundTechnology.Calibration;
using GateConfigurationType = Minoza.Model.UltrasoundTechnology.Gate.GateConfigurationType;
using DataType = Minoza.Model.Data.DataType;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// One instance serves one calibration session. Leave ends it by clearing _isInitialized, after
    /// which EnsureInitialized makes every guarded method throw, including a second Leave.
    /// </summary>
    [NotNull]
    internal class SensitivityCalibration : ISensitivityCalibration, ILeavable
    {
        /// <summary>
        /// Raised at the very start of Leave, before any cleanup, so handlers still see live
        /// sections and properties.
        /// </summary>
        public event LeavedEventHandler Leaved;

        /// <summary>
        /// Readings shown while calibrating. A copy goes to CalibrationReadingSetter in the
        /// constructor, and Leave replaces it with an empty list.
        /// </summary>
        private static readonly ReadingType[]                        ReadingTypes = new[] { ReadingType.GateA_PeakAmplitude, ReadingType.Envelope };


        /// <summary>
        /// Kept for the layout's scan configuration factory and for the envelope lookup in
        /// ClearEnvelope. _targetGroup is its value cast once at construction and does not follow
        /// later selection changes.
        /// </summary>
        private readonly IChoiceProperty<IGroup>                           _groupSelector;
        private readonly IInternalGroup                                    _targetGroup;
        private readonly CalibrationContextSelection                       _calibrationContextSelection;
        private readonly ICalibrationService                               _businessCalibration;
        private readonly ICalibrationAcquisitionController                 _calibrationAcquisitionController;
        private readonly IBusinessPipelineConfigurator                     _businessPipelineConfigurator;
        private readonly IDisplaySettings                                  _displaySettings;
        /// <summary>
        /// Not readonly because ConfigurePipeline assigns it when gate A's amplitude is registered
        /// and then pushes it to the current section. A section created earlier receives whatever
        /// value was held when it was built.
        /// </summary>
        private          CScanDataIdentifier                               _referenceAmplitudeGateSourceDataId;
        private readonly IPalettes                                         _palettes;
        /// <summary>
        /// Created over the acquisition controller's data lock with gate A added, and disposed in
        /// Leave.
        /// </summary>
        private readonly ConfigurationGatePositionsAccessor                _configurationGatePositionsAccessor;
        private readonly ChoiceProperty<GeometryType>                      _geometryTypeProperty;
        private readonly ChoiceProperty<ISensitivityCalibrationSection>    _sectionProperty;
        /// <summary>
        /// Holds sections ordered by SectionIndex starting at 0. ClearSections empties it and
        /// SetSectionQty refills it. It is also the available-items list given to _sectionProperty.
        /// </summary>
        private readonly ObservableList<SensitivityCalibrationSection>     _calibrationSections;
        /// <summary>
        /// Read and written through the section accessor. It is assigned before ChangeLayout so
        /// that Section.Value already names the new section while the layout and pipeline are
        /// rebuilt.
        /// </summary>
        private          ISensitivityCalibrationSection                    _currentSection;
        /// <summary>
        /// Wraps the group's ReferenceAmplitude so availability and read-only can be overridden
        /// locally without changing the group property itself.
        /// </summary>
        private readonly NumericPropertyDecorator<double>                  _referenceAmplitude;
        private readonly NumericProperty<int>                              _sectionQtyProperty;
        /// <summary>
        /// Percent tolerance whose upper bound tracks how far the reference amplitude sits from its
        /// nearer limit. OnReferenceAmplitudeChanged keeps that bound current.
        /// </summary>
        private readonly BoundedValue<double>                              _amplitudeTolerance;
        private readonly NumericPropertyDecorator<double>                  _referenceAmplitudeTolerance;
        private readonly ICalibrationReadingConfigurator                   _readingsConfigurator;
        private readonly CalibrationReadingSetter                          _calibrationReadingSetter;
        private          GeometryType                                      _geometryType;
        private readonly ValueProperty<IInternalLayout>                    _layoutDisplayed;
        private readonly EmptyCyclePublisher                               _emptyCyclePublisher;
        private readonly IMergedAxisUpdater                                _mergedAxisUpdater;
        /// <summary>
        /// Set true only at the end of the constructor and false at the end of Leave. While it is
        /// false the guarded properties return null, and UpdateAvailabilityAndReadOnly and the
        /// envelope-clearing delegate do nothing. This lets construction steps run before every
        /// field exists.
        /// </summary>
        private          bool                                              _isInitialized;
        private readonly BoundedValue<int>                                 _sectionQtyValue;
        /// <summary>
        /// Backing store of the ManuallyCalibratedContexts choice, starting at All. CreateSection
        /// reads it to flag inputs as a two- or three-angle calibration.
        /// </summary>
        private          ManuallyCalibratedContexts                        _manuallyCalibratedManuallyCalibratedContexts;
        private readonly ChoiceValue<ManuallyCalibratedContexts>           _manuallyCalibratedContextsValue;
        private readonly ChoiceProperty<ManuallyCalibratedContexts>        _manuallyCalibratedContextsProperty;
        /// <summary>
        /// Set by FinishCalibration. ClearSections resets it to null, so AcceptCalibration computes
        /// it again from the current sections.
        /// </summary>
        private          ISensitivityCalibrationResult                     _finalCalibrationResult;
        private readonly IGate                                             _gateA;
        /// <summary>
        /// Total gain captured at construction and again after Reset. Leave writes it back when the
        /// group ends uncalibrated, undoing gain changes made during calibration.
        /// </summary>
        private          double                                            _initialGain;

        /// <summary>
        /// Returns null until the constructor finishes and after Leave. The same guard is on each
        /// property here that exposes a member Leave disposes.
        /// </summary>
        public INumericProperty<double> AmplitudeTolerance
        {
            get
            {
                if ( !_isInitialized ) {
                    return null;
                }
                return _referenceAmplitudeTolerance;
            }
        }

        public ICalibrationContextSelection ContextSelection
        {
            get
            {
                if ( !_isInitialized ) {
                    return null;
                }
                return _calibrationContextSelection;
            }
        }

        public INumericProperty<int> SectionQty
        {
            get
            {
                if ( !_isInitialized ) {
                    return null;
                }
                return _sectionQtyProperty;
            }
        }

        public IChoiceProperty<GeometryType> Geometry
        {
            get
            {
                if ( !_isInitialized ) {
                    return null;
                }
                return _geometryTypeProperty;
            }
        }

        public IChoiceProperty<ISensitivityCalibrationSection> Section
        {
            get
            {
                if ( !_isInitialized ) {
                    return null;
                }
                return _sectionProperty;
            }
        }

        public IChoiceProperty<ManuallyCalibratedContexts> ManuallyCalibratedContexts
        {
            get
            {
                if ( !_isInitialized ) {
                    return null;
                }
                return _manuallyCalibratedContextsProperty;
            }
        }

        /// <summary>
        /// Read-only mirror of the business group's SensitivityCalibrated state. It is unguarded,
        /// so it stays readable after Leave.
        /// </summary>
        public IValueProperty<bool> IsCalibrated { get; }

        public INumericProperty<double> ReferenceAmplitude
        {
            get
            {
                if ( !_isInitialized ) {
                    return null;
                }
                return _referenceAmplitude;
            }
        }

        /// <summary>
        /// Unguarded like the other group details below. It reads the group captured at
        /// construction, so it keeps working after Leave.
        /// </summary>
        public uint SourceGroupId
        {
            get
            {
                return _targetGroup.ID;
            }
        }

        public string SourceGroupAutoName
        {
            get
            {
                return _targetGroup.AutoName.Value;
            }
        }

        public string SourceGroupUserName
        {
            get
            {
                return _targetGroup.UserName.Value;
            }
        }

        public FormationType LawConfiguration
        {
            get
            {
                return _targetGroup.FormationSettings.Type.Value;
            }
        }

        public IReadingSelection OldReadings
        {
            get
            {
                throw new NotImplementedException("Obsolete, use Readings.");
            }
        }

        /// <summary>
        /// The configurator's selected active readings, which CalibrationReadingSetter fills from
        /// ReadingTypes.
        /// </summary>
        public IObservableReadOnlyList<IReading> Readings
        {
            get
            {
                if ( !_isInitialized ) {
                    return null;
                }
                return _readingsConfigurator.SelectedActiveReadings;
            }
        }

        public IReadOnlyValueProperty<ILayout> LayoutDisplayed
        {
            get
            {
                if ( !_isInitialized ) {
                    return null;
                }
                return _layoutDisplayed;
            }
        }

        /// <summary>
        /// Unguarded internal view of the live section list, so it reflects every rebuild by
        /// SetSectionQty and ClearSections.
        /// </summary>
        internal IReadOnlyList<ISensitivityCalibrationSection> CalibrationSections
        {
            get
            {
                return _calibrationSections;
            }
        }

        /// <summary>
        /// Builds the members in dependency order. IsCalibrated comes first because the decorators,
        /// the geometry property, the context selection and the first section all take their
        /// initial read-only or availability state from it. The layout is built last, after
        /// _isInitialized is set, because CreateLayout reads guarded properties such as
        /// ContextSelection and AmplitudeTolerance that would otherwise be null.
        /// </summary>
        public SensitivityCalibration([NotNull] IChoiceProperty<IGroup>                   groupSelector,
                                      [NotNull] ICalibrationAcquisitionController calibrationAcquisitionController,
                                      [NotNull] IBusinessPipelineConfigurator     businessPipelineConfigurator,
                                      [NotNull] ICalibrationReadingConfiguratorFactory readingConfiguratorFactory,
                                      [NotNull] ICalibrationService               businessCalibration,
                                      [NotNull] IDisplaySettings                  displaySettings,
                                      [NotNull] IReadingDescriptorFactory         readingDescriptorFactory,
                                      [NotNull] IPalettes                         palettes,
                                      [NotNull] EmptyCyclePublisher               emptyCyclePublisher,
                                      [NotNull] IMergedAxisUpdater                mergedAxisUpdater)
        {
            // Each dependency is checked up front, so a null argument fails before any
            // subscription is made on the group.
            groupSelector.ThrowIfNull(nameof(groupSelector));
            calibrationAcquisitionController.ThrowIfNull(nameof(calibrationAcquisitionController));
            businessPipelineConfigurator.ThrowIfNull(nameof(businessPipelineConfigurator));
            readingConfiguratorFactory.ThrowIfNull(nameof(readingConfiguratorFactory));
            businessCalibration.ThrowIfNull(nameof(businessCalibration));
            displaySettings.ThrowIfNull(nameof(displaySettings));
            readingDescriptorFactory.ThrowIfNull(nameof(readingDescriptorFactory));
            palettes.ThrowIfNull(nameof(palettes));
            emptyCyclePublisher.ThrowIfNull(nameof(emptyCyclePublisher));
            mergedAxisUpdater.ThrowIfNull(nameof(mergedAxisUpdater));
            _groupSelector = groupSelector;
            // The cast fixes the target group here; a selected group that is not an IInternalGroup
            // throws InvalidCastException.
            _targetGroup = (IInternalGroup)groupSelector.Value;
            _businessCalibration = businessCalibration;
            _calibrationAcquisitionController = calibrationAcquisitionController;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _displaySettings = displaySettings;
            _palettes = palettes;
            _emptyCyclePublisher = emptyCyclePublisher;
            _mergedAxisUpdater = mergedAxisUpdater;
            // Captured before any calibration step changes the gain, so Leave can restore it.
            _initialGain = _targetGroup.AmplitudeSettings.TotalGain.Value;
            var gateSelector = _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector();
            // Gate A is the available gate whose ID is 1. First throws InvalidOperationException
            // if the current selector offers no such gate.
            _gateA = gateSelector.AvailableValues.First(gate => gate.ID == 1);

            ValueBuilderPool valueBuilderPool = ValueBuilderPool.Instance;
            PropertyBuilderPool propertyBuilderPool = PropertyBuilderPool.Instance;

            ValuePropertyBuilder<bool> boolBuilderPair = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);
            IPhasedArrayConventionalContextGroup businessGroup = _targetGroup.BusinessPhasedArrayConventionalGroup;
            IObservableValue<bool> sensitivityCalibratedValue = businessGroup.CalibrationState.SensitivityCalibrated;
            // This subscription is removed in Leave. Without that removal, the group would keep
            // this instance reachable and keep calling it after disposal.
            sensitivityCalibratedValue.ValueChanged += OnSensitivityCalibrationStateChanged;

            _readingsConfigurator = readingConfiguratorFactory.CreateCalibrationReadingConfigurator(_targetGroup);
            _calibrationReadingSetter = new CalibrationReadingSetter(_readingsConfigurator, new List<ReadingType>(ReadingTypes));
            // A read-only view over the business calibration state, so it changes only when that
            // state changes and never through this property.
            IsCalibrated = boolBuilderPair.SetSourceValue(sensitivityCalibratedValue)
                                          .SetReadOnly(true)
                                          .BuildResult("IsCalibrated");

            INumericProperty<double> referenceAmplitudeProperty = _targetGroup.AmplitudeSettings.ReferenceAmplitude;
            referenceAmplitudeProperty.PropertyChanged += OnReferenceAmplitudeChanged;
            _referenceAmplitude        =  new NumericPropertyDecorator<double>(referenceAmplitudeProperty);
            // Reference amplitude editing is unavailable once the group is calibrated.
            // UpdateAvailabilityAndReadOnly later also drives its read-only flag.
            _referenceAmplitude.OverrideAvailability(!IsCalibrated.Value);

            var                         doubleValueBuilders = valueBuilderPool.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);
            // Upper bound example: a reference amplitude of 80 with limits 0 and 100 gives min(80,
            // 20) = 20, so the tolerance ranges from 0 to 20 percent and starts at 5.
            _amplitudeTolerance = doubleValueBuilders.SetUnitType(UnitType.Percent)
                                                     .SetFullBoundary(0, CalculateToleranceMaximum())
                                                     .SetFixedResolution(businessGroup.ReferenceAmplitude.Resolution)
                                                     .SetValue(5.0)
                                                     .BuildResult("AmplitudeTolerance_Value");

            var doublePropertyBuilders = propertyBuilderPool.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);

            // The user-facing property over the tolerance value, in percent, offering steps of
            // 0.1, 1 and 10.
            NumericProperty<double> groupProperty = doublePropertyBuilders.SetSourceValue(_amplitudeTolerance)
                                                                            .SetUnit(UnitType.Percent)
                                                                            .AddUnitParameters(UnitType.Percent, new[] { 0.1, 1.0, 10.0 }, 1.0, 0)
                                                                            .BuildResult("AmplitudeTolerance_GroupProperty");

            groupProperty.UpdateDebugInformation(GetType().FullName, ".ctor");
            _referenceAmplitudeTolerance = new NumericPropertyDecorator<double>(groupProperty);
            _referenceAmplitudeTolerance.OverrideAvailability(!IsCalibrated.Value);
            _referenceAmplitudeTolerance.IncrementsChoice.Value = 1;

            // Runs before the geometry property exists. It writes the group correction type and
            // gate A configuration, while the axis update is skipped because LayoutDisplayed
            // returns null until initialization ends.
            SetGeometryType(GeometryType.TrueDepth);

            // The choice value reads _geometryType and writes through SetGeometryType, so picking
            // a geometry reconfigures the correction type, gate A and the ultrasound axis.
            ChoiceValue<GeometryType> geometryTypeValue = valueBuilderPool.GetChoiceValueBuilderInstance<GeometryType>(DiagnosticSingleton.HandlePropertyLogging)
                                                                                .SetAvailableItemsLocal(Enum.GetValues(typeof(GeometryType)).Cast<GeometryType>())
                                                                                .SetValue(() => _geometryType, SetGeometryType)
                                                                                .BuildResult("Geometry_Value");

            ChoicePropertyBuilder<GeometryType> geometryTypePropertyBuilders = propertyBuilderPool.GetChoicePropertyBuilderInstance<GeometryType>(DiagnosticSingleton.HandlePropertyLogging);
            // Starts read-only if the group is already calibrated, and
            // UpdateAvailabilityAndReadOnly keeps this flag current afterwards.
            _geometryTypeProperty = geometryTypePropertyBuilders.SetSourceValue(geometryTypeValue)
                                                                .SetReadOnly(IsCalibrated.Value)
                                                                .BuildResult("Geometry_Property");

            _geometryTypeProperty.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Context selection covers all of the group's contexts and is locked while the group
            // is calibrated.
            _calibrationContextSelection = new CalibrationContextSelection(_targetGroup.FormationSettings.Contexts.Value, businessPipelineConfigurator, _targetGroup.ID);
            _calibrationContextSelection.SetReadOnly(IsCalibrated.Value);

            // Gate A's threshold is reset to the calibration default before any section uses the
            // gate.
            CalibrationUtils.SetThresholdToDefaultValue(_gateA.Threshold);

            // Positions of gate A are tracked under the acquisition controller's data lock. The
            // controller is then given the business group as its context group.
            _configurationGatePositionsAccessor = new ConfigurationGatePositionsAccessor(_calibrationAcquisitionController.DataLock);
            _configurationGatePositionsAccessor.AddGate(_gateA);

            ((IReferenceAmplitudeSetter)_calibrationAcquisitionController).SetContextGroup(_targetGroup.BusinessPhasedArrayConventionalGroup);

            // The first section starts at index 0 over all of the group's contexts, matching the
            // initial All choice.
            SensitivityCalibrationSection section = CreateSection(_targetGroup.FormationSettings.Contexts.Value, 0);

            _calibrationSections = new LocalObservableList<SensitivityCalibrationSection>(null) { section };
            _currentSection      = section;

            // Section count ranges from 0 to 3 in steps of 1. Reading it returns the current
            // section count, and writing it runs SetSectionQty. For example, setting 2 clears the
            // sections, creates indices 0 and 1, and switches the context selection to two partial
            // selectors.
            _sectionQtyValue = valueBuilderPool.GetBoundedValueBuilderInstance<int>()
                                               .Reset()
                                               .SetFixedResolution(1)
                                               .SetFullBoundary(0, 3)
                                               .SetValue(() => _calibrationSections.Count, SetSectionQty)
                                               .BuildResult();

            _sectionQtyProperty = propertyBuilderPool.GetNumericPropertyBuilderInstance<int>()
                                                     .SetSourceValue(_sectionQtyValue)
                                                     .AddUnitParameters(UnitType.Unitless, new[] { 1 }, 1, 0)
                                                     .SetUnit(UnitType.Unitless)
                                                     .SetReadonly(false)
                                                     .BuildResult();

            // Reading returns _currentSection, and writing goes through SetCurrentSection, which
            // ignores null.
            var sectionAccessor = new DelegatedValueAccessor<ISensitivityCalibrationSection>( () => _currentSection , SetCurrentSection );
            _sectionProperty = propertyBuilderPool.GetLocalChoicePropertyBuilderInstance<ISensitivityCalibrationSection>(DiagnosticSingleton.HandlePropertyLogging)
                                                  .SetAvailableItems(_calibrationSections)
                                                  .SetValue(sectionAccessor)
                .SetReadOnly(false)
                                                  .BuildResult("Section_Property");

            _manuallyCalibratedManuallyCalibratedContexts = Calibration.ManuallyCalibratedContexts.All;
            // The choice offers every ManuallyCalibratedContexts value, and setting one runs
            // SetManuallyCalibratedContexts, which rebuilds the sections.
            _manuallyCalibratedContextsValue              = valueBuilderPool.GetChoiceValueBuilderInstance<ManuallyCalibratedContexts>(DiagnosticSingleton.HandlePropertyLogging)
                                                                            .SetAvailableItemsLocal(Enum.GetValues(typeof(ManuallyCalibratedContexts)).Cast<ManuallyCalibratedContexts>())
                                                                            .SetValue(() => _manuallyCalibratedManuallyCalibratedContexts, SetManuallyCalibratedContexts)
                                                                            .BuildResult("ManuallyCalibratedContexts_Value");

            _manuallyCalibratedContextsProperty = propertyBuilderPool.GetChoicePropertyBuilderInstance<ManuallyCalibratedContexts>(DiagnosticSingleton.HandlePropertyLogging)
                                                                     .SetSourceValue(_manuallyCalibratedContextsValue)
                                                                     .BuildResult("ManuallyCalibratedContexts_Property");

            _manuallyCalibratedContextsProperty.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Starts empty; ChangeLayout disposes whatever it holds before storing a new layout.
            _layoutDisplayed = propertyBuilderPool.GetLocalValuePropertyBuilderInstance<IInternalLayout>()
                                                  .SetValue(null)
                                                  .BuildResult("LayoutDisplayed");

            // Must precede both calls, because each one bails out or reads null from guarded
            // members while uninitialized.
            _isInitialized = true;
            UpdateAvailabilityAndReadOnly();
            ChangeLayout();
        }

        /// <summary>
        /// Throws if the group is already calibrated and does nothing when there are no sections,
        /// which also keeps FinishCalibration from indexing an empty result list. When no final
        /// result exists yet and every section is calibrated, FinishCalibration computes one. A
        /// valid final result is then applied with the second argument true. An incomplete or
        /// invalid calibration returns silently.
        /// </summary>
        public void AcceptCalibration()
        {
            EnsureInitialized();
            if ( IsCalibrated.Value ) {
                throw new InvalidOperationException();
            }
            if ( _calibrationSections.Count == 0 ) {
                return;
            }
            if ( _finalCalibrationResult == null && AllSectionsAreCalibrated() ) {
                FinishCalibration();
            }
            if ( _finalCalibrationResult == null || !_finalCalibrationResult.IsValid ) {
                return;
            }
            _finalCalibrationResult.Apply(null, true);
        }

        /// <summary>
        /// Collects each section's last result. If any section lacks one, the counts differ and
        /// NOT_CALIBRATED is returned without changing _finalCalibrationResult. Other outcomes set
        /// _finalCalibrationResult and return a result with the default Type on success, or INVALID
        /// or NO_DATA_OVER_THE_ENTIRE_RANGE on failure.
        /// </summary>
        public SensitivityCalibrationResult FinishCalibration()
        {
            EnsureInitialized();
            var calibrationResults = GetSectionCalibrationResults();
            if ( calibrationResults.Count != _calibrationSections.Count ) {
                return new SensitivityCalibrationResult() { Type = SensitivityCalibrationResult.ResultType.NOT_CALIBRATED };
            }
            // With all contexts calibrated together there is one section, so its result becomes
            // final directly. It is not applied here; AcceptCalibration applies it.
            if ( _calibrationContextSelection.AllContexts.Value ) {
                _finalCalibrationResult = calibrationResults[0];
                if ( !_finalCalibrationResult.IsValid ) {
                    return new SensitivityCalibrationResult() { Type = SensitivityCalibrationResult.ResultType.INVALID };
                }
                return new SensitivityCalibrationResult();
            }
            var allTargetContextIds = new List<uint>();

            // Collects the context IDs offered by every partial selector. Distinct then removes
            // duplicates, so three selectors each offering contexts 0 to 10 yield IDs 0 to 10
            // once.
            foreach ( IContextSelector contextSelector in _calibrationContextSelection.PartialContextSelector ) {
                allTargetContextIds.AddRange(contextSelector.Contexts.AvailableValues.Select(context => context.ID));
            }
            allTargetContextIds = allTargetContextIds.Distinct().ToList();
            // Only the last section's result, at index SectionQty minus 1, is passed to
            // Interpolate over those context IDs.
            var results = new List<ISensitivityCalibrationResult> { calibrationResults[SectionQty.Value - 1] };
            _finalCalibrationResult = _businessCalibration.Interpolate(results, allTargetContextIds);
            // A valid interpolated result is applied immediately with the second argument false.
            if ( _finalCalibrationResult.IsValid ) {
                _finalCalibrationResult.Apply(null, false);
                return new SensitivityCalibrationResult();
            }
            return new SensitivityCalibrationResult() { Type = SensitivityCalibrationResult.ResultType.NO_DATA_OVER_THE_ENTIRE_RANGE };
        }

        /// <summary>
        /// For the All choice, clears the multi-context calibration envelope keyed by the
        /// selector's current group ID. Otherwise it clears the single-context A-scan envelope of
        /// the target group.
        /// </summary>
        public void ClearEnvelope()
        {
            EnsureInitialized();
            if ( ManuallyCalibratedContexts.Value == Calibration.ManuallyCalibratedContexts.All ) {
                _businessPipelineConfigurator.MultiContextEnvelopeCScanData[PipelineFrequency.CalibrationEnvelope, _groupSelector.Value.ID].ClearEnvelope();
            }
            else {
                _businessPipelineConfigurator.SingleContextAScan[PipelineFrequency.AScan, _targetGroup.ID].ClearEnvelope();
            }
        }

        /// <summary>
        /// Delegates to Leave, so the same single-use rule applies.
        /// </summary>
        public void LeaveCalibrationState()
        {
            Leave();
        }

        /// <summary>
        /// Runs every step inside one pipeline configuration scope, which is disposed at the end of
        /// the using block even if EnsureInitialized throws. It applies a sensitivity reset result
        /// to the business group and recaptures the gain, so a later Leave restores the post-reset
        /// gain. It then rebuilds the sections for the current manually calibrated choice.
        /// </summary>
        public void Reset()
        {
            using ( _businessPipelineConfigurator.GetPipelineConfigurationScope() ) {
                EnsureInitialized();
                _businessCalibration.CreateResetCalibrationResult(_targetGroup.BusinessPhasedArrayConventionalGroup, Minoza.BusinessCore.Calibration.CalibrationType.SENSITIVITY_CALIBRATION).Apply(null, false);
                _initialGain = _targetGroup.AmplitudeSettings.TotalGain.Value;
                ClearSections();
                UpdateManuallyCalibratedContexts();
            }
        }

        /// <summary>
        /// Null is ignored. The order check runs first, so a bad state throws before anything
        /// changes. Availability is computed only for the newly chosen section. The layout is
        /// rebuilt after _currentSection is set because CreateLayout and ConfigurePipeline read
        /// Section.Value.SectionIndex. First throws if the section is not in the list.
        /// </summary>
        private void SetCurrentSection(ISensitivityCalibrationSection section)
        {
            if ( section == null ) {
                return;
            }
            ValidateCalibratedSectionsOrder();
            SetSectionCalibrationAvailability(section);
            _currentSection = section;
            ChangeLayout();
            _calibrationSections.First(s => s == section).SetGateSourceDataId(_referenceAmplitudeGateSourceDataId);
            _calibrationContextSelection.SetActiveContextSelector(section.SectionIndex);
        }

        /// <summary>
        /// Calibrated sections must form an unbroken prefix of the list. States true, true, false
        /// pass, while true, false, true throw when the third section is reached.
        /// </summary>
        private void ValidateCalibratedSectionsOrder()
        {
            bool foundFirstUncalibrated = false;
            foreach ( SensitivityCalibrationSection section in _calibrationSections ) {
                if ( !foundFirstUncalibrated ) {
                    if ( !section.IsCalibrated.Value ) {
                        foundFirstUncalibrated = true;
                    }
                }
                else if ( section.IsCalibrated.Value ) {
                    throw new InvalidOperationException($"Internal state is invalid, sections before {section.SectionIndex} should have been calibrated before.");
                }
            }
        }

        /// <summary>
        /// A section may calibrate only if every earlier section is calibrated and no later one is.
        /// With states true, false, false, index 1 passes because Take(1) is all true and Skip(2)
        /// has none calibrated. Index 2 fails because Take(2) contains false. Index 0 passes
        /// because Take(0) is empty and All is true on an empty sequence.
        /// </summary>
        private void SetSectionCalibrationAvailability(ISensitivityCalibrationSection currentSection)
        {
            var allSectionsState           = _calibrationSections.Select(section => section.IsCalibrated.Value).ToArray();
            bool doAllPreviousSectionsBeCalibrated   = allSectionsState.Take(currentSection.SectionIndex).All(isCalibrated => isCalibrated);
            bool areAnyRemainingSectionsBeCalibrated = allSectionsState.Skip(currentSection.SectionIndex + 1).Any(isCalibrated => isCalibrated);
            bool isCurrentSectionCalibrationAvailable  = doAllPreviousSectionsBeCalibrated && !areAnyRemainingSectionsBeCalibrated;
            currentSection.CanCalibrate.Value = isCurrentSectionCalibrationAvailable;
        }

        /// <summary>
        /// Each section gets fresh calibration and compensation gain inputs. The two- or
        /// three-angle flag is read from the current choice, so the choice must be stored before
        /// sections are created.
        /// </summary>
        private SensitivityCalibrationSection CreateSection(IContextCollection contexts, int sectionIndex)
        {
            var sensitivityCalibrationInputs = _businessCalibration.CreateSensitivityCalibrationInputs(_targetGroup.BusinessPhasedArrayConventionalGroup);
            sensitivityCalibrationInputs.Is2or3AnglesCalibration = _manuallyCalibratedManuallyCalibratedContexts == Calibration.ManuallyCalibratedContexts.TwoAngles || _manuallyCalibratedManuallyCalibratedContexts == Calibration.ManuallyCalibratedContexts.ThreeAngles;
            var compensationGainInputs = _businessCalibration.CreateCompensationGainInputs(_targetGroup.BusinessPhasedArrayConventionalGroup);
            // Checks _isInitialized so a section calling it before construction ends or after
            // Leave does nothing instead of throwing from EnsureInitialized.
            Action clearEnvelope = () => {
                if ( !_isInitialized ) {
                    return;
                }
                ClearEnvelope();
            };
            // The section receives both the reference amplitude decorator and a getter for the
            // business group's live value. It also receives UpdateAvailabilityAndReadOnly as a
            // callback to refresh locks when its own state changes.
            var section = new SensitivityCalibrationSection(_referenceAmplitude, () => _targetGroup.BusinessPhasedArrayConventionalGroup.ReferenceAmplitude.Value, _targetGroup.AmplitudeSettings.TotalGain, _gateA, _businessCalibration, sensitivityCalibrationInputs, contexts, _calibrationAcquisitionController,

                                                            compensationGainInputs, _targetGroup.AScanStart, _targetGroup.AScanRange, _referenceAmplitudeGateSourceDataId, clearEnvelope, UpdateAvailabilityAndReadOnly, sectionIndex, _businessPipelineConfigurator,  _targetGroup.ID);

            section.SetReadOnly(IsCalibrated.Value, false);
            return section;
        }

        /// <summary>
        /// The field is written before the update because CreateSection reads it while
        /// UpdateManuallyCalibratedContexts rebuilds the sections.
        /// </summary>
        private void SetManuallyCalibratedContexts(ManuallyCalibratedContexts manuallyCalibratedContexts)
        {
            _manuallyCalibratedManuallyCalibratedContexts = manuallyCalibratedContexts;
            UpdateManuallyCalibratedContexts();
        }

        /// <summary>
        /// All gives one section over every context. TwoAngles and ThreeAngles create two or three
        /// sections and pin the first partial selector to context 0 and the last one to the ID held
        /// by the selected section's LastContext selector. ThreeAngles places the middle selector
        /// at half that ID, so a last ID of 20 gives 0, 10 and 20.
        /// </summary>
        private void UpdateManuallyCalibratedContexts()
        {
            switch ( _manuallyCalibratedManuallyCalibratedContexts ) {
                case Calibration.ManuallyCalibratedContexts.All:
                    _calibrationContextSelection.LocalSetAllContexts(true);
                    SetSectionQty(1);
                    break;
                case Calibration.ManuallyCalibratedContexts.TwoAngles:
                    _calibrationContextSelection.LocalSetAllContexts(false);
                    SetSectionQty(2);
                    ContextSelection.PartialContextSelector[0].SelectedContextID.Value = 0;
                    ContextSelection.PartialContextSelector[1].SelectedContextID.Value = Section.Value.LastContext.SelectedContextID.Value;
                    break;
                case Calibration.ManuallyCalibratedContexts.ThreeAngles:
                    _calibrationContextSelection.LocalSetAllContexts(false);
                    SetSectionQty(3);
                    ContextSelection.PartialContextSelector[0].SelectedContextID.Value = 0;
                    ContextSelection.PartialContextSelector[1].SelectedContextID.Value = Section.Value.LastContext.SelectedContextID.Value / 2;
                    ContextSelection.PartialContextSelector[2].SelectedContextID.Value = Section.Value.LastContext.SelectedContextID.Value;
                    break;
                default:
                    // Any value outside the three handled cases throws NotSupportedException,
                    // leaving the sections already cleared by earlier calls as they are.
                    throw new NotSupportedException($"Invalid or unsupported {nameof(ManuallyCalibratedContexts)} '{_manuallyCalibratedManuallyCalibratedContexts}'.");
            }
        }

        /// <summary>
        /// Rebuilds the sections from scratch, so every earlier section result is discarded. With
        /// 3, sections 0, 1 and 2 are created, only 0 flagged first and only 2 flagged last. With 0
        /// the list stays empty and AcceptCalibration then returns early. The partial quantity is
        /// written only when the count is not 1.
        /// </summary>
        private void SetSectionQty(int sectionQty)
        {
            ClearSections();
            for ( int index = 0 ; index < sectionQty ; index++ ) {
                var section = CreateSection(_targetGroup.FormationSettings.Contexts.Value, index);
                section.IsFirstSection.Value = index == 0;
                section.IsLastSection.Value = index == sectionQty - 1;
                _calibrationSections.Add(section);
            }
            _calibrationContextSelection.LocalSetAllContexts(sectionQty == 1);
            if ( sectionQty != 1 ) {
                _calibrationContextSelection.PartialContextQuantity.Value = sectionQty;
            }
            Section.SelectFirst();
        }

        /// <summary>
        /// The order matters. The event fires first. If the group is uncalibrated, pending section
        /// results are cancelled and the initial gain is restored. Event handlers are then removed,
        /// and sections are cleared while members are still alive because ClearSections refreshes
        /// their read-only state. Finally every owned property is disposed and the instance is
        /// marked uninitialized, so a second call throws.
        /// </summary>
        public void Leave()
        {
            EnsureInitialized();
            Leaved?.Invoke();
            if ( !IsCalibrated.Value ) {
                foreach ( SensitivityCalibrationSection section in _calibrationSections ) {
                    section.LastCalibratedResults?.Cancel();
                }
                if ( _targetGroup != null ) {
                    _targetGroup.AmplitudeSettings.TotalGain.Value = _initialGain;
                }
            }
            if ( _targetGroup != null ) {
                // Null-conditional reads keep unsubscription from throwing if part of the group's
                // settings chain is missing.
                INumericProperty<double> referenceAmplitudeProperty = _targetGroup.AmplitudeSettings?.ReferenceAmplitude;
                if ( referenceAmplitudeProperty != null ) {
                    referenceAmplitudeProperty.PropertyChanged -= OnReferenceAmplitudeChanged;
                }
                IObservableValue<bool> sensitivityCalibratedValue = _targetGroup.BusinessPhasedArrayConventionalGroup?.CalibrationState?.SensitivityCalibrated;
                if ( sensitivityCalibratedValue != null ) {
                    sensitivityCalibratedValue.ValueChanged -= OnSensitivityCalibrationStateChanged;
                }
            }
            ClearSections();
            // Disposes the displayed layout before disposing the property that holds it.
            DeactivateLayout(_layoutDisplayed.Value);
            _layoutDisplayed.Dispose();
            _calibrationReadingSetter.SetCurrentReadings(new List<ReadingType>());
            _calibrationContextSelection.Dispose();
            _configurationGatePositionsAccessor.Dispose();
            _readingsConfigurator?.Dispose();
            _geometryTypeProperty.Dispose();
            _referenceAmplitude.Dispose();
            _referenceAmplitudeTolerance.Dispose();
            _manuallyCalibratedContextsProperty.Dispose();
            _manuallyCalibratedContextsValue.Dispose();
            _amplitudeTolerance.Dispose();
            _sectionProperty.Dispose();
            _sectionQtyProperty.Dispose();
            _sectionQtyValue.Dispose();
            _isInitialized = false;
        }

        /// <summary>
        /// Tolerates null, which is the state before the first ChangeLayout call.
        /// </summary>
        private static void DeactivateLayout(IInternalLayout layout)
        {
            layout?.Dispose();
        }

        /// <summary>
        /// Each section leaves before the list is emptied, and the final result is dropped with
        /// them. The lock refresh that follows sees no calibrated section, so editing reopens
        /// unless the group itself is calibrated.
        /// </summary>
        private void ClearSections()
        {
            foreach ( SensitivityCalibrationSection section in _calibrationSections ) {
                section.Leave();
            }
            _calibrationSections.Clear();
            _finalCalibrationResult = null;
            UpdateAvailabilityAndReadOnly();
        }

        /// <summary>
        /// Re-evaluates every lock whenever the group's calibrated state flips.
        /// </summary>
        private void OnSensitivityCalibrationStateChanged(object sender, EventArgs eventArgs)
        {
            UpdateAvailabilityAndReadOnly();
        }

        /// <summary>
        /// Recomputes the tolerance bound only when the reference amplitude's Value, Maximum or
        /// Minimum changes, compared case-insensitively. Other property notifications are ignored.
        /// </summary>
        private void OnReferenceAmplitudeChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            if ( string.Compare("Value", eventArgs.PropertyName, StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare("Maximum", eventArgs.PropertyName, StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare("Minimum", eventArgs.PropertyName, StringComparison.InvariantCultureIgnoreCase) == 0 ) {
                _amplitudeTolerance.Maximum = CalculateToleranceMaximum();
            }
        }

        /// <summary>
        /// The bound is the smaller gap between the reference amplitude and its limits. A value of
        /// 30 within 0 to 100 gives min(30, 70) = 30, and a value at either limit gives 0.
        /// </summary>
        private double CalculateToleranceMaximum()
        {
            INumericProperty<double> referenceAmplitudeValue = _targetGroup.AmplitudeSettings.ReferenceAmplitude;
            double                   distanceToMinimum       = referenceAmplitudeValue.Value - referenceAmplitudeValue.Minimum;
            double                   distanceToMaximum       = referenceAmplitudeValue.Maximum - referenceAmplitudeValue.Value;
            return Math.Min(distanceToMinimum, distanceToMaximum);
        }

        /// <summary>
        /// SoundPath selects sound-path settings; every other value is treated as true depth. The
        /// field is written last, after the group and gate have been updated.
        /// </summary>
        private void SetGeometryType(GeometryType type)
        {
            if ( type == GeometryType.SoundPath ) {
                SetSoundPathGeometryType();
            }
            else {
                SetTrueDepthGeometryType();
            }
            UpdateUltrasoundAxisVisibility(type);
            _geometryType = type;
        }

        /// <summary>
        /// True depth turns ultrasound correction off and measures gate A by peak amplitude.
        /// </summary>
        private void SetTrueDepthGeometryType()
        {
            _targetGroup.UltrasoundCorrectionType.Value = UltrasoundCorrectionType.Disabled;
            _gateA.ConfigurationType.Value = GateConfigurationType.PeakAmplitude;
        }

        /// <summary>
        /// Sound path enables sound-path correction and switches gate A to sound-path measurement.
        /// </summary>
        private void SetSoundPathGeometryType()
        {
            _targetGroup.UltrasoundCorrectionType.Value = UltrasoundCorrectionType.SoundPath;
            _gateA.ConfigurationType.Value = GateConfigurationType.SoundPath;
        }

        /// <summary>
        /// Does nothing until a layout exists. Otherwise it shows the first element of the first
        /// formation scan's ultrasound axis only for true depth, and First throws if the layout has
        /// no formation scan.
        /// </summary>
        private void UpdateUltrasoundAxisVisibility(GeometryType type)
        {
            if ( LayoutDisplayed?.Value == null ) {
                return;
            }
            var dataAxes = LayoutDisplayed.Value.GetScansOfType<IFormationScan>().First().DisplayAxes.DataAxes;
            IDisplayAxis axis = dataAxes[AxisType.Ultrasound];
            axis.Elements.First().IsActive.Value = type == GeometryType.TrueDepth;
        }

        /// <summary>
        /// The old layout is disposed before the new one is built and activated. Axis visibility is
        /// reapplied afterwards because the new layout starts with its own axis state.
        /// </summary>
        private void ChangeLayout()
        {
            DeactivateLayout(_layoutDisplayed.Value);
            IInternalLayout newLayout = CreateLayout();
            newLayout.Activate(false, true, true);
            _layoutDisplayed.Value = newLayout;
            UpdateUltrasoundAxisVisibility(_geometryType);
        }

        /// <summary>
        /// Picks the single-context disposition for All and the two- or three-angle disposition
        /// otherwise. With all contexts the scan factory targets gate One at section index 0; with
        /// partial contexts it gets no gate and the current section index. The zoom command is a
        /// null command set to throw on set.
        /// </summary>
        private IInternalLayout CreateLayout()
        {
            var      layoutDispositionConverter = new SetupLayoutDispositionConverter();
            LayoutRoot layoutRoot = ManuallyCalibratedContexts.Value == Calibration.ManuallyCalibratedContexts.All ? layoutDispositionConverter.Convert(LayoutDispositionDatabase.SensitivityCalibration) : layoutDispositionConverter.Convert(LayoutDispositionDatabase.SensitivityCalibration23Angles);
            var layoutBuilder = new LayoutBuilder(ContextSelection.AllContexts.Value ? (IScanConfigurationFactory)new CalibrationScanConfigurationFactory(ContextSelection, _groupSelector, new List<INumericProperty<double>>(), null, AmplitudeTolerance, _displaySettings, _businessPipelineConfigurator, GateID.One, _palettes, _emptyCyclePublisher, 0, null, null) : new CalibrationScanConfigurationFactory(ContextSelection, _groupSelector, new List<INumericProperty<double>>(), null, AmplitudeTolerance, _displaySettings, _businessPipelineConfigurator, null, _palettes, _emptyCyclePublisher, Section.Value.SectionIndex, null, null), _mergedAxisUpdater, _businessPipelineConfigurator,
                                                  ConfigurePipeline, null, new NullZoomCommand { ThrowOnSet = true }, () => false);
            return layoutBuilder.Build(layoutRoot);
        }

        /// <summary>
        /// Registers the acquisition controller as the C-scan cycle data handler and hands it the
        /// resulting accessor. It then registers gate A's amplitude with its polarity and pushes
        /// the new source ID to the current section before configuring readings.
        /// </summary>
        private void ConfigurePipeline()
        {
            ISingleContextCScanDataConfigurator cScanDataConfigurator = _businessPipelineConfigurator.SingleContextCScanData[5, _targetGroup.ID];
            IGroupDataAccessor localGroupDataAccessor = cScanDataConfigurator.RegisterCycleDataHandler(_calibrationAcquisitionController.WriteData);
            _calibrationAcquisitionController.SetCScanGroupDataAccessor(localGroupDataAccessor);
            _referenceAmplitudeGateSourceDataId = cScanDataConfigurator.RegisterAmplitudeGate(GateID.One, _gateA.SignalPolarity.Value);
            _calibrationSections.First(s => s == _currentSection).SetGateSourceDataId(_referenceAmplitudeGateSourceDataId);
            _readingsConfigurator.ConfigureCurrentReadings();
            // For All, amplitude context tracking for gate One is set to NEVER on both A-scan
            // configurators and the C-scan configurator. A peak envelope is then configured whose
            // accessor becomes the controller's first envelope accessor.
            if ( ManuallyCalibratedContexts.Value == Calibration.ManuallyCalibratedContexts.All ) {
                ISingleContextAScanConfigurator singleContextAScanConfigurator = _businessPipelineConfigurator.SingleContextAScan[5, _targetGroup.ID];
                _businessPipelineConfigurator.SingleContextAScan[PipelineFrequency.AScan, _targetGroup.ID]?.SetAmplitudeContextTracking(GateID.One, SourceCondition.NEVER);
                singleContextAScanConfigurator?.SetAmplitudeContextTracking(GateID.One, SourceCondition.NEVER);
                cScanDataConfigurator.SetAmplitudeContextTracking(GateID.One, SourceCondition.NEVER);
                IMultiContextCScanEnvelopeConfigurator multiContextEnvelopeCScanDataConfigurator = _businessPipelineConfigurator.MultiContextEnvelopeCScanData[PipelineFrequency.CalibrationEnvelope, _targetGroup.ID];
                multiContextEnvelopeCScanDataConfigurator.SetDataType(DataType.Peak);
                multiContextEnvelopeCScanDataConfigurator.SetAScanSynchronization(_targetGroup.AScanSynchronization.Value);
                IGroupDataAccessor groupDataAccessor = multiContextEnvelopeCScanDataConfigurator.RegisterCycleDataHandler(_calibrationAcquisitionController.WriteData);
                _calibrationAcquisitionController.SetFirstEnvelopeGroupDataAccessor(groupDataAccessor);
            }
            else {
                // For partial contexts, the C-scan source is the context chosen by the selector at
                // the current section's index.
                uint currentContextId = ((IReadOnlyList<IContextSelector>)ContextSelection.PartialContextSelector)[Section.Value.SectionIndex].Contexts.Value.ID;
                cScanDataConfigurator.SetContextSource(currentContextId);
            }
        }

        /// <summary>
        /// Guards every public action, so any call after Leave, including a second Leave, throws.
        /// </summary>
        private void EnsureInitialized()
        {
            if ( !_isInitialized ) {
                throw new InvalidOperationException("Uninitialized calibration cannot be used.");
            }
        }

        /// <summary>
        /// Geometry, tolerance and context selection lock only when the group is calibrated. The
        /// reference amplitude also locks as soon as any section is calibrated. Each section
        /// receives both flags, and its gain offset follows only the group state.
        /// </summary>
        private void UpdateAvailabilityAndReadOnly()
        {
            if ( !_isInitialized ) {
                return;
            }
            bool isCalibrated = IsCalibrated.Value;
            var  atLeastOneSectionIsCalibrated = AtLeastOneSectionIsCalibrated();
            _geometryTypeProperty.IsReadOnly = isCalibrated;
            _referenceAmplitude.OverrideReadOnly(isCalibrated | atLeastOneSectionIsCalibrated);
            _referenceAmplitudeTolerance.OverrideReadOnly(isCalibrated);
            _calibrationContextSelection.SetReadOnly(isCalibrated);
            foreach ( SensitivityCalibrationSection section in _calibrationSections ) {
                section.SetReadOnly(isCalibrated, atLeastOneSectionIsCalibrated);
                section.SetGainOffsetReadOnly(isCalibrated);
            }
        }

        /// <summary>
        /// Skips sections without a result, so a count below the section count means calibration is
        /// incomplete.
        /// </summary>
        private List<ISensitivityCalibrationResult> GetSectionCalibrationResults()
        {
            var results = new List<ISensitivityCalibrationResult>();
            foreach ( SensitivityCalibrationSection section in _calibrationSections ) {
                ISensitivityCalibrationResult sectionCalibrationResult = section.LastCalibratedResults;
                if ( sectionCalibrationResult != null ) {
                    results.Add(sectionCalibrationResult);
                }
            }
            return results;
        }

        private bool AllSectionsAreCalibrated()
        {
            // True for an empty list, because All holds on an empty sequence.
            return _calibrationSections.All(section => section.IsCalibrated.Value);
        }

        private bool AtLeastOneSectionIsCalibrated()
        {
            // False for an empty list, so clearing the sections reopens the reference amplitude
            // unless the group itself is calibrated.
            return _calibrationSections.Any(section => section.IsCalibrated.Value);
        }
    }
}
