/*
 * Sets up and runs wedge delay calibration for one group: it exposes the calibration settings as
 * properties, keeps Gate1 placed around the chosen target echo, and hands the acquisition and
 * result steps to calibration sections. The constructor wires everything in a fixed order. For
 * non-UltraSonic groups it first registers the acquisition pipelines, then builds the amplitude
 * and echo properties, marks itself initialized, creates the first section, and applies the
 * default echo type. Echo settings, window changes and the calibration state flow back through
 * event handlers. These handlers adjust bounds, read-only flags and gate positions. Leave undoes
 * the subscriptions and disposes the properties, after which the public getters return null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Builders;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Reading;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Property;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using IGate = Minoza.Model.UltrasoundTechnology.Gate.IGate;
using Minoza.Model.UltrasoundTechnology.Zoom;
using UltrasoundFoundation;
using UltrasoundFoundation.Unit;
using ToolUnits = Minoza.Model.Tool.Units;
using GateEventType = Minoza.Model.UltrasoundTechnology.Gate.GateEventType;
using GateConfigurationType = Minoza.Model.UltrasoundTechnology.Gate.GateConfigurationType;
using DataType = Minoza.Model.Data.DataType;
namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// Exposes the calibration settings as properties and drives the sections. Most getters return
    /// null until construction has finished and again after Leave, because both gate on
    /// _isInitialized.
    /// </summary>
    internal class WedgeDelayCalibration : IWedgeDelayCalibration, ILeavable
    {
        /// <summary>
        /// Readings that the reading setter shows while the calibration runs. The constructor
        /// passes a fresh list built from this array, and Leave replaces it with an empty list.
        /// </summary>
        private static readonly ReadingType[] ReadingTypes = {ReadingType.WedgeDelayReference, ReadingType.WedgeDelayError, ReadingType.AmplitudeLevel,
                                                              ReadingType.AmplitudeError};
        
        /// <summary>
        /// Preferred depth for an object echo, in millimetres. It is clamped into the A-scan depth
        /// window before use.
        /// </summary>
        private const double DefaultTargetDepth = 10;
        /// <summary>
        /// Preferred sound path for a wall echo, in millimetres. It is converted to the tool
        /// distance unit before use.
        /// </summary>
        private const double DefaultTargetRadius = 50;
        /// <summary>
        /// Starting echo tolerance. It is cut down to the computed maximum when that is smaller.
        /// </summary>
        private const double DefaultTolerance = 1.0;
        
        /// <summary>
        /// Distance that Gate1 starts before the target echo. The constructor also uses it as the
        /// lower limit for a flank gate threshold.
        /// </summary>
        private const double DefaultMovingGateStartOffset = 10; // mm
        private const double DefaultMovingGateWidth = 20; // mm

        /// <summary>
        /// Selector passed to the layout's scan configuration factory. The target group is read
        /// from it once, in the constructor.
        /// </summary>
        private readonly IChoiceProperty<IGroup> _groupSelector;
        private readonly Group _targetGroup;
        /// <summary>
        /// Holds which contexts the calibration covers. GetFirstSection only supports the
        /// all-contexts case, and the selection is forced read-only by
        /// UpdateAvailabilityAndReadOnly.
        /// </summary>
        private readonly CalibrationContextSelection _calibrationContextSelection;
        private readonly ICalibrationService _calibrationService;
        private readonly ICalibrationAcquisitionController _calibrationAcquisitionController;
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private readonly IPalettes _palettes;
        /// <summary>
        /// Tracks the positions of the reference gate under the acquisition controller's data lock.
        /// </summary>
        private readonly ConfigurationGatePositionsAccessor _configurationGatePositionsAccessor;
        private readonly EmptyCyclePublisher _emptyCyclePublisher;
        private readonly IMergedAxisUpdater _mergedAxisUpdater;

        private EchoType _echoType;
        private ChoiceProperty<EchoType> _echoTypeProperty;

        private GeometryType _gateGeometryType;
        private ChoiceProperty<GeometryType> _geometryTypeProperty;

        /// <summary>
        /// Backing store for the object echo depth. It is read and written through _depthEchoValue,
        /// and its bounds come from the A-scan window.
        /// </summary>
        private double _targetDepthEcho;
        /// <summary>
        /// Backing store for the wall echo sound path. It is read and written through
        /// _radiusEchoValue, and its bounds are the window limits converted to sound path.
        /// </summary>
        private double _targetRadiusEcho;

        private BoundedValue<double> _depthEchoValue;
        private BoundedValue<double> _radiusEchoValue;

        /// <summary>
        /// Converts the wall echo sound path into the display unit without angle correction. It is
        /// paired with the radius value when the echo type swaps.
        /// </summary>
        private UltrasoundUnitConverter<double> _modelHalfPathToBusinessTimeConverter;
        /// <summary>
        /// Converts the object echo depth into the display unit using angle correction from the
        /// context. It is paired with the depth value when the echo type swaps.
        /// </summary>
        private UltrasoundUnitConverter<double> _modelDepthToBusinessTimeConverter;
        /// <summary>
        /// Turns a true depth into a sound path. Its angle is refreshed from the current context on
        /// every call in TrueDepthToSoundPath.
        /// </summary>
        private UltrasoundUnitConverter<double> _trueDepthToSoundPathConverter;
        private NumericProperty<double> _depthEchoProperty;
        private NumericProperty<double> _radiusEchoProperty;
        /// <summary>
        /// Refers to the same object as _depthEchoProperty. SetEchoType swaps its source between
        /// the depth and radius values, so it always shows the echo in use.
        /// </summary>
        private NumericProperty<double> _targetEchoProperty;

        private double _targetEchoTolerance;
        private BoundedValue<double> _echoToleranceValue;
        private NumericProperty<double> _echoToleranceProperty;

        private readonly CalibrationReadingSetter _calibrationReadingSetter;
        private readonly ICalibrationReadingConfigurator _readingsConfigurator;

        /// <summary>
        /// Sections created by GetFirstSection. At most one is used, because AcceptCalibration
        /// refuses to handle more than one.
        /// </summary>
        private readonly List<WedgeDelayCalibrationSection> _calibrationSections;

        private NumericPropertyDecorator<double> _referenceAmplitude;
        private BoundedValue<double> _amplitudeTolerance;
        /// <summary>
        /// Wraps the amplitude tolerance value so that availability and read-only can be overridden
        /// from the calibration state.
        /// </summary>
        private NumericPropertyDecorator<double> _referenceAmplitudeTolerance;

        private readonly IDisplaySettings _displaySettings;
        /// <summary>
        /// Data identifier returned when Gate1 amplitude is registered on the C-scan pipeline. It
        /// stays unset for UltraSonic groups.
        /// </summary>
        private readonly CScanDataIdentifier _referenceAmplitudeGateSourceDataId;

        /// <summary>
        /// Layout built for display. It is only created for non-UltraSonic groups, so it may be
        /// null.
        /// </summary>
        private readonly IInternalLayout _layoutDisplayed;
        
        /// <summary>
        /// Set at the end of construction and cleared in Leave. EnsureInitialized and the public
        /// getters depend on it.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Each step of the chain may be null, so callers must check the result before subscribing
        /// to it.
        /// </summary>
        internal IObservableValue<Color> UnitColor => _targetGroup.InternalFormationSettings.GetInternalUltrasoundFormation()?.InternalAScanWindow?.UltrasoundUnitTypeSettings?.UnitColor;

        public event LeavedEventHandler Leaved;

        public ICalibrationContextSelection ContextSelection => !_isInitialized ? null : _calibrationContextSelection;
        
        public IChoiceProperty<GeometryType> GateGeometry => !_isInitialized ? null : _geometryTypeProperty;

        public IValueProperty<bool> IsCalibrated { get; }

        public INumericProperty<double> ReferenceAmplitude => !_isInitialized ? null : _referenceAmplitude;

        public INumericProperty<double> AmplitudeTolerance => !_isInitialized ? null : _referenceAmplitudeTolerance;

        public uint SourceGroupId => _targetGroup.ID;

        public string SourceGroupAutoName => _targetGroup.AutoName.Value;

        public string SourceGroupUserName => _targetGroup.UserName.Value;

        public FormationType LawConfiguration => _targetGroup.FormationSettings.Type.Value;

        public IChoiceProperty<EchoType> EchoType => !_isInitialized ? null : _echoTypeProperty;

        public INumericProperty<double> DepthEcho => !_isInitialized ? null : _depthEchoProperty;
        
        public INumericProperty<double> RadiusEcho => !_isInitialized ? null : _radiusEchoProperty;

        public INumericProperty<double> EchoTolerance => !_isInitialized ? null : _echoToleranceProperty;

        /// <summary>
        /// Always throws. Callers must use Readings instead.
        /// </summary>
        public IReadingSelection OldReadings => throw new InvalidOperationException("Obsolete, use Readings.");

        /// <summary>
        /// Null for UltraSonic groups, because no reading configurator is created for them.
        /// </summary>
        public IObservableReadOnlyList<IReading> Readings => !_isInitialized ? null : _readingsConfigurator?.SelectedActiveReadings;

        public ILayout LayoutDisplayed => !_isInitialized ? null : _layoutDisplayed;

        internal IReadOnlyList<IWedgeDelayCalibrationSection> StartedCalibrationSections => _calibrationSections;

        internal CalibrationReadingSetter CalibrationReadingSetter => _calibrationReadingSetter;
        
        /// <summary>
        /// Builds all properties and pipelines, then leaves the object initialized with one section
        /// already created. The target group is read from groupSelector once, and later changes of
        /// the selector are not followed. Gate1 must exist in the current gate selector, since
        /// First throws otherwise. The steps must run in this order: _isInitialized is set before
        /// the methods that call EnsureInitialized, and the echo tolerance is built after the depth
        /// and radius values it depends on.
        /// </summary>
        public WedgeDelayCalibration(IChoiceProperty<IGroup> groupSelector, ICalibrationAcquisitionController calibrationAcquisitionController,
                                     IBusinessPipelineConfigurator businessPipelineConfigurator, ICalibrationReadingConfiguratorFactory readingConfiguratorFactory,
                                     ICalibrationService calibrationService, IDisplaySettings displaySettings, IReadingDescriptorFactory readingDescriptorFactory,
                                     IPalettes palettes, EmptyCyclePublisher emptyCyclePublisher, IMergedAxisUpdater mergedAxisUpdater)
        {
            calibrationAcquisitionController.ThrowIfNull(nameof(calibrationAcquisitionController));
            businessPipelineConfigurator.ThrowIfNull(nameof(businessPipelineConfigurator));
            calibrationService.ThrowIfNull(nameof(calibrationService));
            displaySettings.ThrowIfNull(nameof(displaySettings));
            readingDescriptorFactory.ThrowIfNull(nameof(readingDescriptorFactory));
            palettes.ThrowIfNull(nameof(palettes));
            emptyCyclePublisher.ThrowIfNull(nameof(emptyCyclePublisher));
            mergedAxisUpdater.ThrowIfNull(nameof(mergedAxisUpdater));

            _groupSelector = groupSelector;
            // The cast requires the selected group to be the concrete Group type.
            _targetGroup = (Group) groupSelector.Value;
            _calibrationService = calibrationService;
            _calibrationAcquisitionController = calibrationAcquisitionController;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _displaySettings = displaySettings;
            _palettes = palettes;
            _emptyCyclePublisher = emptyCyclePublisher;

            _mergedAxisUpdater = mergedAxisUpdater;
            var vbp = ValueBuilderPool.Instance;
            var pbp = PropertyBuilderPool.Instance;
            var vbb = pbp.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);
            var bvb = vbp.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);
            var vpb = pbp.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);

            var phasedArrayGroup = _targetGroup.BusinessPhasedArrayConventionalGroup;
            // When the calibrated state changes, read-only flags are recomputed. It is also the
            // source of IsCalibrated.
            var isCalibratedValue = phasedArrayGroup.CalibrationState.WedgeDelayCalibrated;
            isCalibratedValue.ValueChanged += OnWedgeDelayCalibrationStateChanged;

            var referenceGate = _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues.First(g => g.ID == (uint)GateID.Gate1);

            var isUt = _targetGroup.GroupTechnology.Value == Technology.UltraSonic;
            
            // Only non-UltraSonic groups get readings and pipeline registration. For UltraSonic
            // groups these fields stay null and ClearEnvelope and SetEchoType skip the envelope
            // pipeline.
            if (!isUt)
            {
                _readingsConfigurator = readingConfiguratorFactory.CreateCalibrationReadingConfigurator(_targetGroup);
                _calibrationReadingSetter = new CalibrationReadingSetter(_readingsConfigurator, new List<ReadingType>(ReadingTypes));

                var globalCscanPipelineConfigurator = _businessPipelineConfigurator.SingleContextCScanData[(uint)PipelineType.Phased, _targetGroup.ID];

                var globalAscanPipelineConfigurator = _businessPipelineConfigurator.SingleContextAScan[(uint)PipelineType.Phased, _targetGroup.ID];
                var commonDisplayAscan = _businessPipelineConfigurator.SingleContextAScan[(uint) PipelineType.PostAcquisition, _targetGroup.ID];
                // Gate1 amplitude follows the current context on the post-acquisition A-scan, the
                // phased A-scan and the phased C-scan pipelines. The two A-scan configurators may
                // be null, but the C-scan one is used without a check.
                commonDisplayAscan?.SetAmplitudeContextTracking(GateID.Gate1, SourceContextConfiguration.SourceCondition.CurrentContext);
                globalAscanPipelineConfigurator?.SetAmplitudeContextTracking(GateID.Gate1, SourceContextConfiguration.SourceCondition.CurrentContext);
                globalCscanPipelineConfigurator.SetAmplitudeContextTracking(GateID.Gate1, SourceContextConfiguration.SourceCondition.CurrentContext);

                // Each C-scan cycle is written into the acquisition controller. The returned
                // accessor is given back to the controller so it can read the group data.
                var cScanGroupAccessor = globalCscanPipelineConfigurator.RegisterCycleDataHandler(_calibrationAcquisitionController.WriteData);
                _calibrationAcquisitionController.SetCScanGroupDataAccessor(cScanGroupAccessor);
                _referenceAmplitudeGateSourceDataId = globalCscanPipelineConfigurator.RegisterAmplitudeGate(GateID.Gate1, referenceGate.SignalPolarity.Value);

                // This envelope pipeline starts in Object mode. The SetEchoType call near the end
                // of the constructor switches it to the default wall echo.
                var wallEchoPipelineConfigurator = _businessPipelineConfigurator.MultiContextEnvelopeCScanData[(uint) PipelineType.PerformanceCheck, _targetGroup.ID];
                wallEchoPipelineConfigurator.SetDataType(DataType.Envelope, Calibration.EchoType.Object);
                wallEchoPipelineConfigurator.SetAScanSynchronization(_targetGroup.AScanSynchronization.Value);
                var envelopeGroupAccessor = wallEchoPipelineConfigurator.RegisterCycleDataHandler(_calibrationAcquisitionController.WriteData);
                _calibrationAcquisitionController.SetFirstEnvelopeGroupDataAccessor(envelopeGroupAccessor);
            }

            // IsCalibrated
            IsCalibrated = vbb.SetSourceValue(isCalibratedValue)
                                        .SetReadOnly(true)
                                        .BuildResult(nameof(IsCalibrated));

            // ReferenceAmplitude
            INumericProperty<double> value = _targetGroup.AmplitudeSettings.ReferenceAmplitude;
            value.PropertyChanged += OnReferenceAmplitudeChanged;

            _referenceAmplitude = new NumericPropertyDecorator<double>(value);
            _referenceAmplitude.OverrideAvailability(!IsCalibrated.Value);

            //AmplitudeTolerance
            _amplitudeTolerance = bvb.Reset()
                                   .SetUnitType(UnitType.Gain_Decibel)
                                   .SetFullBoundary(0.0, CalculateAmplitudeToleranceMaximum())
                                   .SetFixedResolution(phasedArrayGroup.ReferenceAmplitude.Resolution)
                                   .SetValue(0.0)
                                   .BuildResult("AmplitudeTolerance_Value");

            var amplitudeToleranceBuilder = vpb.Reset()
                                                 .SetSourceValue(_amplitudeTolerance)
                                                 .SetUnit(UnitType.Gain_Decibel)
                                                 .AddUnitParameters(UnitType.Gain_Decibel, new[] {1.0, 5.0, 10.0}, 1, 0)
                                                 .BuildResult("AmplitudeTolerance_GroupProperty");
            _referenceAmplitudeTolerance = new NumericPropertyDecorator<double>(amplitudeToleranceBuilder);
            _referenceAmplitudeTolerance.OverrideAvailability(!IsCalibrated.Value);

            // Configuration variables
            UnitType modelEchoUnit = UnitType.Distance_Millimeter;

            _modelDepthToBusinessTimeConverter = new UltrasoundUnitConverter<double>(modelEchoUnit, PathCorrectionType.None, AngleCorrectionType.None, ToolUnits.Instance.DistanceUnitType.ChoiceValue.Value,
                                                                                    PathCorrectionType.None, AngleCorrectionType.FromContext,
                                                                                    _targetGroup.PhasedArrayConventionalVelocity.TotalVelocityValue.Value,
                                                                                    UnitType.Velocity_MillimeterPerMicrosecond,
                                                                                    0.0, UnitType.Angle_Degree);
            
            _modelHalfPathToBusinessTimeConverter = new UltrasoundUnitConverter<double>(modelEchoUnit, PathCorrectionType.None, AngleCorrectionType.None, ToolUnits.Instance.DistanceUnitType.ChoiceValue.Value,
                                                                                      PathCorrectionType.None, AngleCorrectionType.None,
                                                                                      _targetGroup.PhasedArrayConventionalVelocity.TotalVelocityValue.Value,
                                                                                      UnitType.Velocity_MillimeterPerMicrosecond,
                                                                                      0.0, UnitType.Angle_Degree);

            var activeContext = _targetGroup.FormationSettings.Contexts.Value.ContextSelector;
            // Built with the context angle at this moment. TrueDepthToSoundPath overwrites the
            // angle before each conversion.
            _trueDepthToSoundPathConverter = new UltrasoundUnitConverter<double>(_targetGroup.UnitType.Value, PathCorrectionType.None, AngleCorrectionType.FromContext,
                                                                                 _targetGroup.UnitType.Value, PathCorrectionType.None, AngleCorrectionType.None,
                                                                                 _targetGroup.Velocity.TotalVelocity.Value, _targetGroup.Velocity.TotalVelocity.Unit,
                                                                                 activeContext.CurrentContextAngle.Value, activeContext.CurrentContextAngle.Unit);

            // Wall is the default echo type. The value's setter goes through SetEchoType, so
            // picking a type also changes gate geometry and pipeline data.
            _echoType = Calibration.EchoType.Wall;
            var echoTypeValue = vbp.GetChoiceValueBuilderInstance<EchoType>(DiagnosticSingleton.HandlePropertyLogging)
                                   .SetAvailableItemsLocal(Enum.GetValues(typeof(EchoType)).Cast<EchoType>())
                                   .SetValue(() => _echoType, SetEchoType)
                                   .BuildResult($"{EchoType}_Value");
            var echoTypePropertyBuilder = pbp.GetChoicePropertyBuilderInstance<EchoType>(DiagnosticSingleton.HandlePropertyLogging);

            _echoTypeProperty = echoTypePropertyBuilder.SetSourceValue(echoTypeValue)
                                                       .BuildResult("EchoType_Property");
            _echoTypeProperty.UpdateDebugInformation(GetType().FullName, ".ctor");

            
            var utStartValue = _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.StartInDepth;
            var utRangeValue = _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.RangeInDepth;
            // When the window start or range changes, the stored depth is pushed back through its
            // bounded value.
            utStartValue.ValueChanged += OnUTStartRangeConfigurationChanged;
            var utEchoMaxValue = utStartValue.Value + utRangeValue.Value;
            utRangeValue.ValueChanged += OnUTStartRangeConfigurationChanged;
            // Clamps the default depth into the window. For example, with start 0 and range 50 the
            // depth is 10. With start 20 it becomes 20. With start 0 and range 5 it becomes 5.
            _targetDepthEcho = Math.Min(Math.Max(utStartValue.Value, DefaultTargetDepth), utEchoMaxValue);
            bvb.Reset();
            // The first Reset above has no effect, because the chain resets again. The bounds are
            // delegates, so they follow the live window instead of being copied.
            _depthEchoValue = bvb.Reset()
                                   .SetDelegatedBoundary(GetDepthEchoMin, GetDepthEchoMax)
                                   .SetValue(() => _targetDepthEcho, SetTargetDepthEcho)
                                   .SetUnitType(UnitType.Distance_Millimeter)
                                   .BuildResult("DepthEcho_Value");

            _depthEchoProperty = vpb.Reset()
                                    .SetSourceValue(_depthEchoValue)
                                    .SetUnit(ToolUnits.Instance.DistanceUnitType.ChoiceValue.Value, _modelDepthToBusinessTimeConverter)
                                    .AddUnitParameters(UnitType.Distance_Millimeter, new[] { 0.01, 0.1, 1.0, 10.0 }, 1, 2)
                                    .AddUnitParameters(UnitType.Distance_Inch, new[] {0.001, 0.01, 0.1, 1.0, 10.0}, 0.01, 3)
                                    .BuildResult("DepthEcho_Property");
            _depthEchoProperty.UpdateDebugInformation(GetType().FullName, ".ctor");
            // Sets the default increment. The increments are 1.0 of the millimetre list and 0.01
            // of the inch list.
            _depthEchoProperty.IncrementsChoice.Value = 1.0;
            
            _targetEchoProperty = _depthEchoProperty;

            var defaultTargetRadius = BaseUtil.Net.Unit.UnitUtils.Convert(DefaultTargetRadius, UnitType.Distance_Millimeter, ToolUnits.Instance.DistanceUnitType.ChoiceValue.Value);
            // Same clamp as the depth, but in sound path. The window ends are converted with the
            // current context angle.
            _targetRadiusEcho = Math.Min(Math.Max(TrueDepthToSoundPath(utStartValue.Value), defaultTargetRadius), TrueDepthToSoundPath(utEchoMaxValue));
            _radiusEchoValue = bvb.Reset()
                                   .SetValue(() => _targetRadiusEcho, SetTargetRadiusEcho)
                                   .SetDelegatedBoundary(GetRadiusEchoMin, GetRadiusEchoMax)
                                   .SetUnitType(UnitType.Distance_Millimeter)
                                   .BuildResult("RadiusEcho_Value");

            _radiusEchoProperty = vpb.Reset()
                                    .SetSourceValue((IBoundedValue<double>) _radiusEchoValue)
                                    .SetUnit(ToolUnits.Instance.DistanceUnitType.ChoiceValue.Value, _modelHalfPathToBusinessTimeConverter)
                                    .AddUnitParameters(UnitType.Distance_Millimeter, new[] { 0.01, 0.1, 1.0, 10.0 }, 1, 2)
                                    .AddUnitParameters(UnitType.Distance_Inch, new[] {0.001, 0.01, 0.1, 1.0, 10.0}, 0.01, 3)
                                    .BuildResult("RadiusEcho_Property");
            _radiusEchoProperty.UpdateDebugInformation(GetType().FullName, ".ctor");
            // Setting the value calls SetTargetRadiusEcho before _echoToleranceValue exists. That
            // is why the setters check for null.
            _radiusEchoProperty.Value = defaultTargetRadius;
            
            // The echo type is still Wall here, so the maximum comes from the radius bounds. For
            // example, radius 50 with bounds 0 to 80 gives min(50, 30) = 30, and the tolerance
            // starts at 1.0.
            var maxEchoTol = CalculateEchoToleranceMaximum();
            _targetEchoTolerance = Math.Min(DefaultTolerance, maxEchoTol);
            _echoToleranceValue = bvb.Reset()
                                     .SetValue(() => _targetEchoTolerance, SetEchoTolerance)
                                     .SetFullBoundary(0.0, maxEchoTol)
                                     .SetUnitType(UnitType.Distance_Millimeter)
                                     .BuildResult("EchoTolerance_Value");
            
            _echoToleranceProperty = vpb.Reset()
                                        .SetSourceValue(_echoToleranceValue)
                                        .SetUnit(ToolUnits.Instance.DistanceUnitType.ChoiceValue.Value)
                                        .AddUnitParameters(UnitType.Distance_Millimeter, new[] { 0.01, 0.1, 1.0, 10.0 }, 1, 2)
                                        .AddUnitParameters(UnitType.Distance_Inch, new[] { 0.001, 0.01, 0.1, 1.0, 10.0 }, 0.01, 3)
                                        .BuildResult("EchoTolerance_Property");
            _echoToleranceProperty.UpdateDebugInformation(GetType().FullName, ".ctor");
            _echoToleranceProperty.IncrementsChoice.Value = 1.0;

            // Curved matches the Wall default. SetEchoType below sets it again through
            // SetGateGeometryType.
            _gateGeometryType = GeometryType.Curved;
            var gateGeometryValue = vbp.GetChoiceValueBuilderInstance<GeometryType>(DiagnosticSingleton.HandlePropertyLogging)
                                       .SetAvailableItemsLocal(Enum.GetValues(typeof(GeometryType)).Cast<GeometryType>())
                                       .SetValue(() => _gateGeometryType, SetGateGeometryType)
                                       .BuildResult("GateGeometry_Value");
            var gateGeometryPropertyBuilder = pbp.GetChoicePropertyBuilderInstance<GeometryType>(DiagnosticSingleton.HandlePropertyLogging);

            _geometryTypeProperty = gateGeometryPropertyBuilder.SetSourceValue(gateGeometryValue)
                                                               .BuildResult("GateGeometry_Property");
            _geometryTypeProperty.UpdateDebugInformation(GetType().FullName, ".ctor");

            _calibrationContextSelection = new CalibrationContextSelection(_targetGroup.FormationSettings.Contexts.Value, businessPipelineConfigurator, _targetGroup.ID);
            // This only holds until UpdateAvailabilityAndReadOnly, which always makes the
            // selection read-only.
            _calibrationContextSelection.SetReadOnly(IsCalibrated.Value);
            
            // A flank gate gets a threshold of at least DefaultMovingGateStartOffset. Other event
            // types keep their threshold.
            if (referenceGate.EventType.Value == GateEventType.Flank)
            {
                referenceGate.Threshold.Value = Math.Max(DefaultMovingGateStartOffset, referenceGate.Threshold.Value);
            }

            // Shares the acquisition controller's data lock, so gate positions are read in step
            // with acquisition writes.
            _configurationGatePositionsAccessor = new ConfigurationGatePositionsAccessor(_calibrationAcquisitionController.DataLock);
            _configurationGatePositionsAccessor.AddGate(referenceGate);

            ((IReferenceAmplitudeSetter)_calibrationAcquisitionController).SetContextGroup(phasedArrayGroup);
            
            _calibrationSections = new List<WedgeDelayCalibrationSection>();
            // Must be set before the next three calls. They reach EnsureInitialized or return
            // early while it is false.
            _isInitialized = true;

            UpdateAvailabilityAndReadOnly();

            // This calls GetFirstSection, so a section exists right after construction. It throws
            // if the context selection does not cover all contexts.
            SetGateToDefaultValues();

            // Applies the default wall echo: curved geometry, the radius value behind the target
            // property, and the envelope data type.
            SetEchoType(_echoType);

            var state = UnitColor;
            if (state != null)
            {
                state.ValueChanged += OnUnitColorValueChanged;
                // Copies the current unit color to the echo properties at once, rather than
                // waiting for the first change.
                OnUnitColorValueChanged(state,null);
            }
            if (!isUt)
            {
                _layoutDisplayed = CreateLayout();
            }
            // These handlers are subscribed last, so the initial value assignments above do not
            // move the gate. The gate is placed once, explicitly, on the next line.
            _depthEchoProperty.PropertyChanged += OnDepthPropertyOnPropertyChanged;
            _radiusEchoProperty.PropertyChanged += OnRadiusPropertyPropertyChanged;

            UpdateGateDisplacement(referenceGate, _echoType == Calibration.EchoType.Object ? _depthEchoProperty : _radiusEchoProperty);
        }

        /// <summary>
        /// Places the gate start DefaultMovingGateStartOffset before the echo value and sets a
        /// fixed DefaultMovingGateWidth. All values are converted to the gate's own units. For
        /// example, an echo at 50 mm with a gate in millimetres gives start 40 and width 20.
        /// </summary>
        private void UpdateGateDisplacement(IGate gate, INumericProperty<double> echoValue)
        {
            gate.Start.Value = BaseUtil.Net.Unit.UnitUtils.Convert(echoValue.Value, echoValue.Unit, gate.Start.Unit) -
                               BaseUtil.Net.Unit.UnitUtils.Convert(DefaultMovingGateStartOffset, UnitType.Distance_Millimeter, gate.Start.Unit);
            gate.Width.Value = BaseUtil.Net.Unit.UnitUtils.Convert(DefaultMovingGateWidth, UnitType.Distance_Millimeter, gate.Width.Unit);
        }

        /// <summary>
        /// Applies the last result of the single section. It throws if the group is already
        /// calibrated or if more than one section exists. It does nothing when there is no section
        /// or no result yet.
        /// </summary>
        public void AcceptCalibration()
        {
            EnsureInitialized();
            
            if (IsCalibrated.Value)
            {
                throw new InvalidOperationException();
            }

            if (_calibrationSections.Count == 0)
            {
                return;
            }

            if (_calibrationSections.Count > 1)
            {
                throw new NotImplementedException("https://tracker.example:8443/browse/FREEDOM-5412");
            }

            var calibrationResult = _calibrationSections[0].LastCalibratedResults;
            // Applied with true. Reset applies its result with false.
            calibrationResult?.Apply(null, true);
        }
        
        /// <summary>
        /// Clears the envelope collected on the performance check pipeline. UltraSonic groups have
        /// no such pipeline, so for them this does nothing.
        /// </summary>
        public void ClearEnvelope()
        {
            EnsureInitialized();

            if (_targetGroup.GroupTechnology.Value == Technology.UltraSonic)
            {
                return;
            }

            _businessPipelineConfigurator.MultiContextEnvelopeCScanData[(uint) PipelineType.PerformanceCheck, _targetGroup.ID].ClearEnvelope();
        }

        /// <summary>
        /// Replaces the section list with one new section covering all contexts. Earlier sections
        /// are removed from the list without calling Leave on them. If the context selection is not
        /// set to all contexts, it throws.
        /// </summary>
        public IWedgeDelayCalibrationSection GetFirstSection()
        {
            EnsureInitialized();

            _calibrationSections.Clear();

            // Unlike the constructor, this uses null-tolerant lookups, so the section may receive
            // a null reference gate.
            var referenceGate = _targetGroup.FormationSettings.UltrasoundFormation.Value?.CScanGateAccessor.GetCurrentGateSelector()?.AvailableValues.FirstOrDefault(gate=>gate.ID == (uint)GateID.Gate1);

            var businessGroup = _targetGroup.BusinessPhasedArrayConventionalGroup;
            var businessWedgeDelayCalibrationDescriptor = new WedgeDelayCalibrationInputs
            {
                TargetContextGroup = businessGroup
            };
            var chooseRef = _calibrationService.CreateCompensationGainInputs(_targetGroup.BusinessPhasedArrayConventionalGroup);
            if (_calibrationContextSelection.AllContexts.Value)
            {
                // Runs when the section reports a context change. After Leave it does nothing,
                // because _isInitialized is false.
                void ContextChangedHandler()
                {
                    if (!_isInitialized)
                    {
                        return;
                    }

                    ClearEnvelope();
                }

                // The reference amplitude is given both as the decorated property and as a
                // delegate reading the business group's live value. The pipeline scope is also a
                // delegate, so the section opens a fresh scope each time.
                var section = new WedgeDelayCalibrationSection(ReferenceAmplitude, _targetEchoProperty, () => businessGroup.ReferenceAmplitude.Value,
                                                               _targetGroup.AmplitudeSettings.TotalGain, referenceGate,
                                                               _calibrationService, businessWedgeDelayCalibrationDescriptor,
                                                               _targetGroup.FormationSettings.Contexts.Value,
                                                               _calibrationAcquisitionController,
                                                               _calibrationAcquisitionController, _echoTypeProperty,
                                                               chooseRef,
                                                               _targetGroup.AScanStart, _targetGroup.AScanRange, _referenceAmplitudeGateSourceDataId,
                                                               ContextChangedHandler,  
                                                               () => _businessPipelineConfigurator.GetPipelineConfigurationScope(), 0, _businessPipelineConfigurator, _targetGroup.ID);

                _calibrationSections.Add(section);
                // A new section follows the current calibrated state.
                // UpdateAvailabilityAndReadOnly keeps it in step afterwards.
                section.SetReadOnly(IsCalibrated.Value, false);

                return section;
            }
            else
            {
                throw new NotImplementedException("https://tracker.example:8443/browse/FREEDOM-5421");
            }
        }
        
        /// <summary>
        /// Cancel pending changes and leave the calibration state.
        /// </summary>
        public void LeaveCalibrationState()
        {
            Leave();
        }

        /// <summary>
        /// Applies a reset of the transducer delay calibration, then closes the sections. The
        /// pipeline configuration scope is opened first and covers both steps. It is disposed even
        /// if EnsureInitialized throws.
        /// </summary>
        public void Reset()
        {
            using var _ = _businessPipelineConfigurator?.GetPipelineConfigurationScope();
            EnsureInitialized();
            
            _calibrationService.CreateResetCalibrationResult(_targetGroup.BusinessPhasedArrayConventionalGroup,
                                                             Minoza.BusinessCore.Calibration.CalibrationType.TransducerDelay).Apply(null, false);
            ClearSections();
        }

        /// <summary>
        /// Ends the calibration. Listeners are notified first. Unaccepted results are cancelled
        /// unless the group is calibrated, and then sections, layout, readings and subscriptions
        /// are released. A second call throws from EnsureInitialized.
        /// </summary>
        public void Leave()
        {
            EnsureInitialized();
            Leaved?.Invoke();
            // Once the group is calibrated, the results stay as they are and no result is
            // cancelled.
            if (!IsCalibrated.Value)
            {
                foreach (var section in _calibrationSections)
                {
                    section.LastCalibratedResults?.Cancel();
                }
            }
            ClearSections();

            _layoutDisplayed?.Dispose();
            // Replacing the readings with an empty list removes the calibration readings from
            // display.
            _calibrationReadingSetter?.SetCurrentReadings(new List<ReadingType>());

            _targetGroup.AmplitudeSettings.ReferenceAmplitude.PropertyChanged -= OnReferenceAmplitudeChanged;
            _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.StartInDepth.ValueChanged -= OnUTStartRangeConfigurationChanged;
            _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.RangeInDepth.ValueChanged -= OnUTStartRangeConfigurationChanged;

            // Cleared before disposal, so that state-change callbacks arriving afterwards stop at
            // the guard in UpdateAvailabilityAndReadOnly.
            _isInitialized = false;
            _calibrationContextSelection.Dispose();
            _configurationGatePositionsAccessor.Dispose();
            _readingsConfigurator?.Dispose();
            _geometryTypeProperty.Dispose();
            _targetEchoProperty.Dispose();
            _echoTypeProperty.Dispose();
            _echoToleranceProperty.Dispose();
            _referenceAmplitude.Dispose();
            _referenceAmplitudeTolerance.Dispose();
            _amplitudeTolerance.Dispose();


            // UnitColor is evaluated again here. If the chain now yields a different observable,
            // this unsubscribes from that one.
            if(UnitColor!=null)
            UnitColor.ValueChanged -= OnUnitColorValueChanged;
            if (_depthEchoProperty != null)
            {
                _depthEchoProperty.PropertyChanged -= OnDepthPropertyOnPropertyChanged;
                _depthEchoProperty.Dispose();
            }

            if (_radiusEchoProperty != null)
            {
                _radiusEchoProperty.PropertyChanged -= OnRadiusPropertyPropertyChanged;
                _radiusEchoProperty.Dispose();
            }
            _depthEchoValue.Dispose();
            _echoToleranceValue.Dispose();
        }

        /// <summary>
        /// Places the section's gate A around the active echo value: depth for Object, radius
        /// otherwise. This creates a new first section as a side effect.
        /// </summary>
        private void SetGateToDefaultValues()
        {
            var defaultTargetEcho = _echoTypeProperty.Value == Calibration.EchoType.Object ? _depthEchoProperty.Value : _radiusEchoProperty.Value;

            var section = GetFirstSection();
            CalibrationUtils.SetGateToDefaultValues(section.GateAStart, section.GateAWidth, defaultTargetEcho);
        }

        /// <summary>
        /// Calls Leave on every section before emptying the list.
        /// </summary>
        private void ClearSections()
        {
            foreach (var section in _calibrationSections)
            {
                section.Leave();
            }
            _calibrationSections.Clear();
        }

        private void OnWedgeDelayCalibrationStateChanged(object sender,EventArgs eventArgs)
        {
            UpdateAvailabilityAndReadOnly();
        }
        
        /// <summary>
        /// Writing the stored depth back through _depthEchoValue applies bounds that now read the
        /// new window start and range. The radius value is not refreshed here.
        /// </summary>
        private void OnUTStartRangeConfigurationChanged(object sender, EventArgs eventArgs) 
        {
            _depthEchoValue.Value = _targetDepthEcho;
        }

        /// <summary>
        /// Only acts when the sender is an observable color. Both echo properties take the same
        /// color.
        /// </summary>
        private void OnUnitColorValueChanged(object sender,EventArgs e)
        {
            if(sender is IObservableValue<Color> state)
            {
                _depthEchoProperty.Color = state.Value;
                _radiusEchoProperty.Color = state.Value;            
            }
        }
        
        /// <summary>
        /// Only changes to Value move Gate1. Changes to other properties, such as unit or color,
        /// are ignored.
        /// </summary>
        private void OnDepthPropertyOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(NumericProperty<double>.Value))
            {
                return;
            }

            // Gate1 is looked up again each time. If there is no ultrasound formation the gate is
            // null and the update is skipped.
            IGate gate = _targetGroup.FormationSettings.UltrasoundFormation.Value?.CScanGateAccessor.ByGroupGates.First(x => x.Key == GateID.Gate1).Value;
            if (gate != null)
            {
                UpdateGateDisplacement(gate, _depthEchoProperty);
            }
        }

        /// <summary>
        /// Same as the depth handler, but Gate1 follows the sound path value.
        /// </summary>
        private void OnRadiusPropertyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(NumericProperty<double>.Value))
            {
                return;
            }

            IGate gate = _targetGroup.FormationSettings.UltrasoundFormation.Value?.CScanGateAccessor.ByGroupGates.First(x => x.Key == GateID.Gate1).Value;
            if(gate != null)
            {
                UpdateGateDisplacement(gate, _radiusEchoProperty);
            }
        }
        
        /// <summary>
        /// Delegated lower bound of the depth value. It is the live A-scan window start in depth.
        /// </summary>
        private double GetDepthEchoMin()
        {
            return _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.StartInDepth.Value;
        }

        /// <summary>
        /// Delegated upper bound of the depth value. It is the window start plus range, read live.
        /// For example, start 5 and range 40 give 45.
        /// </summary>
        private double GetDepthEchoMax()
        {
            var startInDepth = _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.StartInDepth;
            var rangeInDepth = _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.RangeInDepth;

            return startInDepth.Value + rangeInDepth.Value;
        }

        /// <summary>
        /// The radius bounds are the depth window ends turned into sound path at the current
        /// context angle.
        /// </summary>
        private double GetRadiusEchoMin()
        {
            return TrueDepthToSoundPath(GetDepthEchoMin());
        }

        private double GetRadiusEchoMax()
        {
            return TrueDepthToSoundPath(GetDepthEchoMax());
        }

        /// <summary>
        /// The converter keeps one angle, so the current context angle is written into it before
        /// converting. This makes every call follow the active context.
        /// </summary>
        private double TrueDepthToSoundPath(double value)
        {
            IContextSelector activeContext = _targetGroup.FormationSettings.Contexts.Value.ContextSelector;
            _trueDepthToSoundPathConverter.Angle = activeContext.CurrentContextAngle.Value;
            return _trueDepthToSoundPathConverter.Convert(value);
        }

        /// <summary>
        /// The tolerance maximum depends on the distance from the target to its bounds, so it is
        /// recomputed on every change. The null check covers calls made during construction, before
        /// the tolerance exists.
        /// </summary>
        private void SetTargetDepthEcho(double targetDepth)
        {
            _targetDepthEcho = targetDepth;
            if (_echoToleranceValue == null)
            {
                return;
            }
            _echoToleranceValue.Maximum = CalculateEchoToleranceMaximum();
        }

        /// <summary>
        /// Same as SetTargetDepthEcho, for the sound path target.
        /// </summary>
        private void SetTargetRadiusEcho(double targetRadius)
        {
            _targetRadiusEcho = targetRadius;
            if (_echoToleranceValue == null)
            {
                return;
            }
            _echoToleranceValue.Maximum = CalculateEchoToleranceMaximum();
        }

        private void SetEchoTolerance(double tolerance)
        {
            _targetEchoTolerance = tolerance;
        }

        /// <summary>
        /// Recomputes the amplitude tolerance maximum when the reference amplitude's value or
        /// either bound changes. Property names are compared case-insensitively.
        /// </summary>
        private void OnReferenceAmplitudeChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            if (string.Compare(nameof(BoundedValue<double>.Value), eventArgs.PropertyName, StringComparison.InvariantCultureIgnoreCase) == 0
             || string.Compare(nameof(BoundedValue<double>.Maximum), eventArgs.PropertyName, StringComparison.InvariantCultureIgnoreCase) == 0
             || string.Compare(nameof(BoundedValue<double>.Minimum), eventArgs.PropertyName, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                _amplitudeTolerance.Maximum = CalculateAmplitudeToleranceMaximum();
            }
        }

        /// <summary>
        /// Returns the smaller distance from the reference amplitude to its minimum or maximum.
        /// This keeps the tolerance band inside the range. For example, value 80 with bounds 0 to
        /// 100 gives min(80, 20) = 20.
        /// </summary>
        private double CalculateAmplitudeToleranceMaximum()
        {
            var businessGroupReferenceAmplitude = _targetGroup.AmplitudeSettings.ReferenceAmplitude;
            var referenceAmplitudeTuningMaximumDistance = businessGroupReferenceAmplitude.Value - businessGroupReferenceAmplitude.Minimum;
            var referenceAmplitudeTuningMinimumDistance = businessGroupReferenceAmplitude.Maximum - businessGroupReferenceAmplitude.Value;
            
            return Math.Min(referenceAmplitudeTuningMaximumDistance, referenceAmplitudeTuningMinimumDistance);
        }

        /// <summary>
        /// Returns the smaller distance from the active target to its nearest bound, depth for
        /// Object and sound path otherwise. For example, depth 10 with bounds 0 to 50 gives min(10,
        /// 40) = 10. A target on a bound gives 0.
        /// </summary>
        private double CalculateEchoToleranceMaximum()
        {
            if (_echoType == Calibration.EchoType.Object)
            {
                var targetEchoMinimumDistance = _targetDepthEcho - _depthEchoValue.Minimum;
                var targetEchoMaximumDistance = _depthEchoValue.Maximum - _targetDepthEcho;
                return Math.Min(targetEchoMinimumDistance, targetEchoMaximumDistance);
            }
            else
            {
                var targetRadiusMinimumDistance = _targetRadiusEcho - _radiusEchoValue.Minimum;
                var targetRadiusMaximumDistance = _radiusEchoValue.Maximum - _targetRadiusEcho;
                return Math.Min(targetRadiusMinimumDistance, targetRadiusMaximumDistance);
            }
        }
        
        /// <summary>
        /// Any type other than Object is handled as a wall echo: curved geometry, and the sound
        /// path value with the half-path converter. Object uses flat geometry with the depth value
        /// and angle-corrected converter. _echoType is set after the swap and before
        /// UpdateAvailabilityAndReadOnly, which reads it.
        /// </summary>
        public void SetEchoType(EchoType echoType)
        {
            if (echoType == Calibration.EchoType.Object)
            {
                SetGateGeometryType(GeometryType.Flat);
                _targetEchoProperty.Swap(_depthEchoValue, _modelDepthToBusinessTimeConverter);
            }
            else
            {
                SetGateGeometryType(GeometryType.Curved);
                _targetEchoProperty.Swap(_radiusEchoValue, _modelHalfPathToBusinessTimeConverter);
            }

            _echoType = echoType;
            // The envelope pipeline is told which echo type to collect, except for UltraSonic
            // groups, which have none.
            if (_targetGroup.GroupTechnology.Value != Technology.UltraSonic)
            {
                _businessPipelineConfigurator.MultiContextEnvelopeCScanData[(uint) PipelineType.PerformanceCheck, _targetGroup.ID].SetDataType(DataType.Envelope, echoType);
            }

            UpdateAvailabilityAndReadOnly();
        }
        
        /// <summary>
        /// Curved geometry uses path-dependent correction with a sound path gate. Flat geometry
        /// uses single-element correction with a basic gate. Only Gate1 of the current selector is
        /// changed, and it must exist.
        /// </summary>
        private void SetGateGeometryType(GeometryType gateGeometry)
        {
            if (gateGeometry == GeometryType.Curved)
            {
                _targetGroup.UltrasoundCorrectionType.Value = UltrasoundCorrectionType.PathDependant;
                _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues.First(gate=>gate.ID == (uint)GateID.Gate1).ConfigurationType.Value = GateConfigurationType.SoundPath;
            }
            else
            {
                _targetGroup.UltrasoundCorrectionType.Value = UltrasoundCorrectionType.SingleElement;
                _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues.First(gate=>gate.ID == (uint)GateID.Gate1).ConfigurationType.Value = GateConfigurationType.Basic;
            }

            _gateGeometryType = gateGeometry;
        }

        /// <summary>
        /// Builds the wedge delay layout from the disposition database. The target echo property,
        /// echo tolerance and amplitude tolerance are passed to the scan configuration factory.
        /// ConfigurePipeline is given as the pipeline callback.
        /// </summary>
        private IInternalLayout CreateLayout()
        {
            var setupLayoutDispositionConverter = new SetupLayoutDispositionConverter();
            var setupLayoutDispositionRoot = setupLayoutDispositionConverter.Convert(LayoutDispositionDatabase.WedgeDelayCalibration);
            // The target echo property is passed as a single live object, so the layout follows
            // echo type swaps.
            var numericProperties = new List<INumericProperty<double>>{(INumericProperty<double>) _targetEchoProperty};
            
            var layoutBuilder = new LayoutBuilder(
                                                  new CalibrationScanConfigurationFactory(ContextSelection, _groupSelector, numericProperties,
                                                                                          EchoTolerance, AmplitudeTolerance, _displaySettings, _businessPipelineConfigurator,
                                                                                          GateID.Gate1, _palettes, _emptyCyclePublisher, 0, null, null),
                                                  _mergedAxisUpdater, _businessPipelineConfigurator, ConfigurePipeline, null, new NullZoomCommand { ThrowOnSet = true },
                                                  () => false);

            return layoutBuilder.Build(setupLayoutDispositionRoot);
        }

        /// <summary>
        /// Copies Gate1's event type into the performance check pipeline. If the group has no
        /// Gate1, null is passed.
        /// </summary>
        private void ConfigurePipeline()
        {
            var pipelineConfigurator = _businessPipelineConfigurator.MultiContextEnvelopeCScanData[(uint) PipelineType.PerformanceCheck, _targetGroup.ID];
            var gate = _targetGroup.InternalGates.FirstOrDefault(g => g.ID == (uint)GateID.Gate1);
            pipelineConfigurator.SetGateEventType(gate?.EventType.Value);
        }
        

        private void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("Uninitialized calibration cannot be used.");
            }
        }

        /// <summary>
        /// Recomputes every editable flag from the calibrated state. Once calibrated, all settings
        /// are read-only. The echo value not in use is always read-only, and gate geometry can only
        /// be edited for an object echo. Does nothing before construction finishes or after Leave.
        /// </summary>
        private void UpdateAvailabilityAndReadOnly()
        {
            if (!_isInitialized)
            {
                return;
            }
            
            var isCalibratedValue = IsCalibrated.Value;

            _referenceAmplitude.OverrideReadOnly(isCalibratedValue);
            _referenceAmplitudeTolerance.OverrideReadOnly(isCalibratedValue);
            
            _echoTypeProperty.IsReadOnly = isCalibratedValue;

            if (_echoType == Calibration.EchoType.Object)
            {
                _depthEchoProperty.IsReadOnly = isCalibratedValue;
                _radiusEchoProperty.IsReadOnly = true;
                _geometryTypeProperty.IsReadOnly = isCalibratedValue;
            }
            else
            {
                _depthEchoProperty.IsReadOnly = true;
                _radiusEchoProperty.IsReadOnly = isCalibratedValue;
                _geometryTypeProperty.IsReadOnly = true;
            }
            
            _echoToleranceProperty.IsReadOnly = isCalibratedValue;

            // The context selection is always read-only, whatever the calibrated state.
            _calibrationContextSelection.SetReadOnly(true);

            // Each section gets the same calibrated state as the properties above.
            foreach (var section in _calibrationSections)
            {
                section.SetReadOnly(IsCalibrated.Value, false);
            }
        }
    }

    
}
