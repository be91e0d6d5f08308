/*
 * Runs a two-echo velocity calibration on the group selected at construction. The constructor
 * wraps the group's A-scan start, range and gain, keeps two target echo distances in metres and
 * shows them through depth or half-path unit converters, wraps gates 1 and 2 in calibration gates,
 * builds a calibration layout and subscribes to group, gate and angle events. Once both gates have
 * grabbed an echo time, CalibrateVelocity passes the times and targets to the calibration service
 * and applies a valid result. AcceptCalibration and Reset then commit or undo it. Leave tears
 * everything down and puts back the starting velocity if the group is not calibrated; most members
 * return null or throw outside that window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.BusinessCore.ProbeWedge;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Diagnostic;
using Minoza.Model.Display;
using Minoza.Model.Display.Colors;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Reading;
using Minoza.Model.Setup.Layout;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Property;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.Zoom;
using UltrasoundFoundation;
using UltrasoundFoundation.Unit;
using IGate = Minoza.Model.UltrasoundTechnology.Gate.IGate;
using Minoza.Model.Layout.Builders;
using Prism.Mvvm;
using Minoza.Model.Setup;
using GateEventType = Minoza.Model.UltrasoundTechnology.Gate.GateEventType;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    internal class VelocityCalibration : IVelocityCalibration, ILeavable
    {
        /// <summary>
        /// Increment tables shared with the A-scan window; the echo properties use them for the
        /// millimetre, inch and microsecond unit parameters.
        /// </summary>
        private static readonly double[] TimeIncrements = AScanWindow.TimeIncrements;
        private static readonly double[] MetricIncrements = AScanWindow.MetricIncrements;
        private static readonly double[] ImperialIncrements = AScanWindow.ImperialIncrements;

        /// <summary>
        /// Readings shown while echoes are measured as sound path; SetSoundPathEchoType and
        /// GetInitialReadingsList install copies of this array.
        /// </summary>
        private static readonly ReadingType[] SoundPathReadingTypes = { ReadingType.Gate1S, ReadingType.Gate2S };
        /// <summary>
        /// Readings shown while echoes are measured as true depth; SetDepthEchoType and
        /// GetInitialReadingsList install copies of this array.
        /// </summary>
        private static readonly ReadingType[] TrueDepthReadingTypes = { ReadingType.TimeAmplitude1A, ReadingType.TimeAmplitude2A };

        /// <summary>
        /// Default target depths in millimetres that SetDepthEchoType writes into the two echoes,
        /// converted first to the current distance unit.
        /// </summary>
        private const double DefaultFirstTargetDepth = 10.0;
        private const double DefaultSecondTargetDepth = 20.0;

        /// <summary>
        /// Default targets in millimetres that SetSoundPathEchoType writes into the two echoes when
        /// the echo type is sound path.
        /// </summary>
        private const double DefaultFirstTargetRadius = 50.0;
        private const double DefaultSecondTargetRadius = 100.0;

        /// <summary>
        /// Defaults for placing a gate around an echo. The gate starts this offset in millimetres
        /// before the echo and spans this width, so an echo at 25 mm gives a gate from 15 mm to 35
        /// mm with threshold 10.
        /// </summary>
        private const double DefaultMovingGateThreshold = 10.0;
        private const double DefaultMovingGateStartOffset = 10.0;
        private const double DefaultMovingGateWidth = 20.0;

        /// <summary>
        /// _targetGroup is read once from the selector and cast to Group; the calibration keeps
        /// working on that group even if the selection later changes.
        /// </summary>
        private readonly IChoiceProperty<IGroup> _groupSelector;
        private readonly Group _targetGroup;

        /// <summary>
        /// Context selector for the target group, created with CanUpdateSource set. Its current
        /// angle feeds both unit converters and the echo bounds.
        /// </summary>
        private readonly CalibrationContextSelector _contextSelector;

        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        /// <summary>
        /// Holds gate 1 and, when enabled, gate 2 under the acquisition controller's data lock.
        /// UpdateGates refills it and Leave disposes it.
        /// </summary>
        private readonly ConfigurationGatePositionsAccessor _configurationGatePositionsAccessor;
        private readonly ICalibrationService _businessCalibration;

        private readonly IMergedAxisUpdater _mergedAxisUpdater;

        /// <summary>
        /// Set by every computation in CalibrateVelocity, valid or not, and cleared by Reset.
        /// AcceptCalibration needs it to be non-null and valid.
        /// </summary>
        private IVelocityCalibrationResult _lastCalibrationResult;

        public event LeavedEventHandler Leaved;

        private readonly ICalibrationReadingConfigurator _readingsConfigurator;
        private readonly CalibrationReadingSetter _calibrationReadingSetter;

        /// <summary>
        /// Depth when the group had a zero-degree angle at construction, otherwise SoundPath. It
        /// picks the active converter, the gate geometry, the readings and how the echo bounds are
        /// computed.
        /// </summary>
        private EchoType _echoType;

        private readonly IInternalLayout _layoutDisplayed;
        private readonly IPalettes _palettes;

        /// <summary>
        /// Group total velocity taken at construction and retaken in millimetres per microsecond by
        /// Reset. Leave writes it back into the group when the group ends up not calibrated.
        /// </summary>
        private double _baseVelocityBeforeCalibration;

        #region Echo value Declarations

        /// <summary>
        /// Target echo distances stored in metres. Their bounds come from
        /// GetGroupFullPathDistanceStart and GetGroupFullPathDistanceEnd, so they follow the
        /// group's A-scan window and the current echo type.
        /// </summary>
        private readonly BoundedValue<double> _firstEchoValue;
        private readonly BoundedValue<double> _secondEchoValue;

        #endregion

        #region NumericProperty Declarations

        /// <summary>
        /// Current is a read-only view of the group's total velocity. Calibrated and material are
        /// built by InitializeCalibratedVelocity and InitializeMaterialVelocity.
        /// </summary>
        private readonly NumericProperty<double> _currentVelocityProperty;
        private readonly NumericProperty<double> _calibratedVelocityProperty;
        private readonly NumericProperty<double> _materialVelocityProperty;

        #endregion

        #region UnitConverter Declarations

        /// <summary>
        /// Only passed on to the scan configuration factory in CreateLayout.
        /// </summary>
        private readonly EmptyCyclePublisher _emptyCyclePublisher;

        /// <summary>
        /// Both converters take metres in the model to the current distance unit. They differ only
        /// in the output angle correction: Natural for half path, Refracted for depth. Velocity and
        /// angle are copied from current values at construction, and UpdateConvertersAngle later
        /// changes the angle.
        /// </summary>
        private readonly UltrasoundUnitConverter<double> _modelHalfPathToBusinessTimeConverter;
        private readonly UltrasoundUnitConverter<double> _modelDepthToBusinessTimeConverter;

        #endregion

        #region Echo Property declarations

        /// <summary>
        /// User-facing echo properties shown in the current distance unit. Their Value is what the
        /// gates are placed around, and their converter is swapped when the echo type or angle
        /// changes.
        /// </summary>
        private readonly NumericProperty<double> _firstEchoProperty;
        private readonly NumericProperty<double> _secondEchoProperty;

        #endregion

        #region ChoiceProperty Declarations

        /// <summary>
        /// Its getter reads _echoType and its setter runs SetEchoType, so choosing a new type
        /// applies the converters, readings and default echoes.
        /// </summary>
        private readonly ChoiceProperty<EchoType> _echoTypeProperty;

        #endregion

        #region BoundedValues Declarations

        /// <summary>
        /// Read-only bounded values in millimetres per microsecond with a minimum of 0. The
        /// calibrated one is rewritten by CalibrateVelocity and Reset.
        /// </summary>
        private readonly BoundedValue<double> _materialVelocity;
        private readonly BoundedValue<double> _calibratedVelocity;

        #endregion

        #region CalibrationGate Declarations

        /// <summary>
        /// Calibration wrappers around gates 1 and 2. Each one grabs an echo time, and
        /// CalibrateVelocity reads both.
        /// </summary>
        private readonly CalibrationGate _velocityCalibationGateA;
        private readonly CalibrationGate _velocityCalibationGateB;

        #endregion

        #region Property decorator declarations

        /// <summary>
        /// Decorators over the group's start, range and gain. UpdateAvailabilityAndReadOnly can
        /// force them read-only while the group is calibrated; Leave disposes them.
        /// </summary>
        private readonly NumericPropertyDecorator<double> _groupStart;
        private readonly NumericPropertyDecorator<double> _groupRange;
        private readonly NumericPropertyDecorator<double> _groupGain;

        #endregion

        private readonly IDisplaySettings _displaySettings;

        /// <summary>
        /// Triggers that run UpdateConvertersAngle when the context angle changes and
        /// UpdateAvailabilityAndReadOnly when the calibrated state changes. Leave disposes and
        /// nulls them.
        /// </summary>
        private PropertyChangeActionTrigger _converterAngleSynchronizer;
        private PropertyChangeActionTrigger _calibratedStatusSynchronizer;

        /// <summary>
        /// Set near the end of the constructor and cleared by Leave. Most public getters return
        /// null while it is false, and EnsureInitialized throws.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Guards the echo and angle handlers so that UpdateConvertersAngle can rewrite both echo
        /// values without a gate reset and gate move per value.
        /// </summary>
        private bool _isListeningToEchoAndAngleChanged;

        /// <summary>
        /// Gates offered by the formation's current C-scan gate selector. Gate 1 must be present;
        /// _gateB is the member with ID 2, and its event type at construction is put back by Leave.
        /// </summary>
        private readonly IObservableReadOnlyList<IGate> _gates;
        private IGate _gateB;
        private GateEventType _initialGateBEventType;

        #region Public interface implementation

        /// <summary>
        /// Like most members below, returns null until construction finishes and again after Leave.
        /// </summary>
        public INumericProperty<double> AScanRange
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _groupRange;
            }
        }

        public INumericProperty<double> AScanStart
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _groupStart;
            }
        }

        public INumericProperty<double> MaterialVelocity
        {
            get
            {
                return _materialVelocityProperty;
            }
        }

        public INumericProperty<double> CalibratedVelocity
        {
            get
            {
                return _calibratedVelocityProperty;
            }
        }

        public IContextSelector ContextSelector
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _contextSelector;
            }
        }

        public INumericProperty<double> CurrentVelocity
        {
            get
            {
                return _currentVelocityProperty;
            }
        }

        public IChoiceProperty<EchoType> EchoType
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _echoTypeProperty;
            }
        }

        public INumericProperty<double> FirstEcho
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _firstEchoProperty;
            }
        }

        public IBoundedValue<double> FirstEchoValue
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _firstEchoValue;
            }
        }

        public ICalibrationGate GateA
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _velocityCalibationGateA;
            }
        }

        public ICalibrationGate GateB
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _velocityCalibationGateB;
            }
        }

        public INumericProperty<double> GeneralGain
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _groupGain;
            }
        }

        /// <summary>
        /// The group's own velocity-calibrated state. UpdateAvailabilityAndReadOnly and Leave both
        /// decide what to do from it.
        /// </summary>
        public IValueProperty<bool> IsCalibrated
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _targetGroup.CalibrationStates.VelocityCalibrated;
            }
        }

        /// <summary>
        /// Same object as SecondEcho, exposed with its concrete type for internal callers.
        /// </summary>
        internal NumericProperty<double> InternalSecondEcho
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _secondEchoProperty;
            }
        }

        public INumericProperty<double> SecondEcho
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _secondEchoProperty;
            }
        }

        public IBoundedValue<double> SecondEchoValue
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _secondEchoValue;
            }
        }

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

        /// <summary>
        /// Read-only flag set once by InitializeFromFormationSettings; it picks the starting echo
        /// type.
        /// </summary>
        public IValueProperty<bool> HaveZeroDegreeAngle { get; private set; }

        /// <summary>
        /// Contents are the readings most recently passed to
        /// CalibrationReadingSetter.SetCurrentReadings.
        /// </summary>
        public IObservableReadOnlyList<IReading> Readings
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _readingsConfigurator.SelectedActiveReadings;
            }
        }

        public ILayout LayoutDisplayed
        {
            get
            {
                if (!_isInitialized)
                    return null;

                return _layoutDisplayed;
            }
        }

        #endregion

        #region Internalized interface

        /// <summary>
        /// Null when the group has no ultrasound formation or no unit-type settings, so every
        /// caller checks for null first.
        /// </summary>
        internal IObservableValue<Color> UnitColor
        {
            get
            {
                var scanWindow = _targetGroup.InternalFormationSettings.GetInternalUltrasoundFormation()?.InternalAScanWindow;

                return scanWindow?.UltrasoundUnitTypeSettings?.UnitColor; // get the echo color (from the ultrasonic unit-type)
            }
        }

        internal CalibrationReadingSetter CalibrationReadingSetter
        {
            get
            {
                return _calibrationReadingSetter;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The order of steps matters. The context selector must exist before
        /// InitializeFromFormationSettings. The current velocity must exist before the converters.
        /// The echo properties must exist before the velocity helpers and the layout.
        /// _isInitialized must be true before SetEchoType, the gate placement and CreateLayout,
        /// which read the public getters.
        /// </summary>
        public VelocityCalibration(IChoiceProperty<IGroup> groupSelector,
            ICalibrationAcquisitionController calibrationAcquisitionController,
            IBusinessPipelineConfigurator businessPipelineConfigurator,
            ICalibrationReadingConfiguratorFactory readingConfiguratorFactory,
            ICalibrationService businessCalibration,
            IDisplaySettings displaySettings,
            IReadingDescriptorFactory readingDescriptorFactory,
            IPalettes palettes, EmptyCyclePublisher emptyCyclePublisher, IMergedAxisUpdater mergedAxisUpdater)
        {
            // Each argument is checked for null before anything is stored.
            groupSelector.ThrowIfNull("groupSelector");
            calibrationAcquisitionController.ThrowIfNull("calibrationAcquisitionController");
            businessPipelineConfigurator.ThrowIfNull("businessPipelineConfigurator");
            readingConfiguratorFactory.ThrowIfNull("readingConfiguratorFactory");
            businessCalibration.ThrowIfNull("businessCalibration");
            displaySettings.ThrowIfNull("displaySettings");
            readingDescriptorFactory.ThrowIfNull("readingDescriptorFactory");
            palettes.ThrowIfNull("palettes");
            emptyCyclePublisher.ThrowIfNull("emptyCyclePublisher");
            mergedAxisUpdater.ThrowIfNull("mergedAxisUpdater");

            _groupSelector = groupSelector;
            // Throws InvalidCastException if the selected group is not a Group.
            _targetGroup = (Group)_groupSelector.Value;

            _businessPipelineConfigurator = businessPipelineConfigurator;
            _businessCalibration = businessCalibration;

            _displaySettings = displaySettings;
            // Taken before SetEchoType or any calibration can change the group's velocity.
            _baseVelocityBeforeCalibration = _targetGroup.PhasedArrayConventionalVelocity.TotalVelocityValue.Value;
            _palettes = palettes;
            _emptyCyclePublisher = emptyCyclePublisher;
            _mergedAxisUpdater = mergedAxisUpdater;
            // Does nothing until _isInitialized is set, because UpdateAvailabilityAndReadOnly
            // returns early before then.
            _calibratedStatusSynchronizer = PropertyChangeActionTriggerFactory.CreateValueActionTrigger<bool>(_targetGroup.CalibrationStates.VelocityCalibrated, value =>
            {
                UpdateAvailabilityAndReadOnly();
            });
            _contextSelector = new CalibrationContextSelector(_targetGroup.FormationSettings.Contexts.Value.ContextSelector, _businessPipelineConfigurator, _targetGroup.ID, false)
            {
                CanUpdateSource = true
            };

            // Registers the acquisition controller's WriteData on the group's C-scan pipeline,
            // hands the resulting accessor back to the controller, and feeds the pipeline from the
            // selector's current context.
            var cScanBusinessConfigurator = _businessPipelineConfigurator.SingleContextCScanData[5u, _targetGroup.ID];
            IGroupDataAccessor cScanGroupDataAccessor = cScanBusinessConfigurator.RegisterCycleDataHandler(calibrationAcquisitionController.WriteData);
            calibrationAcquisitionController.SetCScanGroupDataAccessor(cScanGroupDataAccessor);
            cScanBusinessConfigurator.SetContextSource(_contextSelector.Contexts.Value.ID);

            // Only for resource-synchronised A-scans: the gate window is set to fixed true-depth
            // correction before its gate IDs are swapped.
            if (_targetGroup.AScanSynchronization.Value == AScanSynchronizationType.Resource)
            {
                var businessGateWindowConfigurator = _businessPipelineConfigurator.GateWindows[5u, _targetGroup.ID];
                
                businessGateWindowConfigurator.SetUltrasoundCorrectionType(UltrasoundPositionCorrectionType.FixedTrueDepth);
                businessGateWindowConfigurator.SwapGateIds(new ushort[] { 1, 2 }); // Required for the current velocity calibration process
            }

            // Null when the group has no ultrasound formation, in which case the range decorator
            // wraps null.
            var unlockIfWidthLinked = _targetGroup.InternalFormationSettings.GetInternalUltrasoundFormation()?.InternalAScanWindow.Range;

            _groupStart = new NumericPropertyDecorator<double>(_targetGroup.AScanStart);
            _groupRange = new NumericPropertyDecorator<double>(unlockIfWidthLinked);
            _groupGain = new NumericPropertyDecorator<double>(_targetGroup.AmplitudeSettings.TotalGain);
            var boundedValueBuilderInstance = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);
            var numericPropertyBuilderInstance = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);

            // Creates HaveZeroDegreeAngle, which the next line reads, and may set the context
            // angle to 0 before the converters copy it.
            InitializeFromFormationSettings();

            _echoType = HaveZeroDegreeAngle.Value ? Calibration.EchoType.Depth : Calibration.EchoType.SoundPath;

            // Offers every EchoType value; writes go through SetEchoType.
            var echoTypeChoiceValue =
                ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<EchoType>(DiagnosticSingleton.HandlePropertyLogging)
                    .SetAvailableItemsLocal(Enum.GetValues(typeof(EchoType)).Cast<EchoType>())
                    .SetValue(() => _echoType, SetEchoType)
                    .BuildResult("EchoType_Value");

            var echoTypeChoiceProperty =            
            PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<EchoType>(DiagnosticSingleton.HandlePropertyLogging).
                    SetSourceValue(echoTypeChoiceValue)
                    .BuildResult("EchoType_Property");
            _echoTypeProperty = echoTypeChoiceProperty;
            _echoTypeProperty.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Must come before the converters, which copy this property's value and unit.
            InitializeCurrentVelocity(out _currentVelocityProperty);

            _modelDepthToBusinessTimeConverter = new UltrasoundUnitConverter<double>(UnitType.Metre,
                PathCorrectionType.Northern,
                AngleCorrectionType.Natural,
                Units.Instance.DistanceUnitType.ChoiceValue.Value,
                PathCorrectionType.Relative,
                AngleCorrectionType.Refracted,
                _currentVelocityProperty.Value,
                _currentVelocityProperty.Unit,
                _contextSelector.CurrentContextAngle.Value,
                _contextSelector.CurrentContextAngle.Unit);

            _modelHalfPathToBusinessTimeConverter = new UltrasoundUnitConverter<double>(UnitType.Metre,
                PathCorrectionType.Northern,
                AngleCorrectionType.Natural,
                Units.Instance.DistanceUnitType.ChoiceValue.Value,
                PathCorrectionType.Relative,
                AngleCorrectionType.Natural,
                _currentVelocityProperty.Value,
                _currentVelocityProperty.Unit,
                _contextSelector.CurrentContextAngle.Value,
                _contextSelector.CurrentContextAngle.Unit);

            _converterAngleSynchronizer = PropertyChangeActionTriggerFactory.CreateValueActionTrigger<double>(_contextSelector.CurrentContextAngle, UpdateConvertersAngle);

            // The first echo starts at the window start, in metres, and stays between the window
            // start and end.
            _firstEchoValue =
                boundedValueBuilderInstance.SetUnitType(UnitType.Metre).SetUnlimitedResolution()
                    .SetDelegatedBoundary(GetGroupFullPathDistanceStart, GetGroupFullPathDistanceEnd)
                    .SetValue(GetGroupFullPathDistanceStart())
                    .BuildResult("FirstEcho_FullPathDistanceValue");
            // Reuses the builder without Reset, changing only the value, so the second echo starts
            // equal to the first.
            _secondEchoValue = boundedValueBuilderInstance.SetValue(_firstEchoValue.Value)
                .BuildResult("SecondEcho_FullPathDistanceValue");

            // Built with the depth converter and the echo-type colour. SetEchoType and the unit
            // colour handler replace both later.
            _firstEchoProperty = numericPropertyBuilderInstance.Reset()
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue.Value, _modelDepthToBusinessTimeConverter)
                .SetColor(GetUltrasoundColorFromEchoType(_echoType))
                 .AddUnitParameters(UnitType.MilliMetre, MetricIncrements, 1, 2)
                .AddUnitParameters(UnitType.Inch, ImperialIncrements, 1, 3)
                .AddUnitParameters(UnitType.MicroSecond, TimeIncrements, 1, 2)
                .SetSourceValue(_firstEchoValue)
                .BuildResult("FirstEcho_Property");
            _firstEchoProperty.UpdateDebugInformation(GetType().FullName, ".ctor");
            _firstEchoProperty.IncrementsChoice.Value = 1d;

            // Reuses the property builder without Reset, changing only the source value.
            _secondEchoProperty = numericPropertyBuilderInstance.SetSourceValue(_secondEchoValue)
                .BuildResult("SecondEcho_Property");
            _secondEchoProperty.UpdateDebugInformation(GetType().FullName, ".ctor");

            // These must follow the echo properties, because both helpers set
            // _secondEchoProperty.IncrementsChoice. An out argument aliases its field, so each
            // helper can read the field right after assigning the parameter.
            InitializeMaterialVelocity(out _materialVelocityProperty, out _materialVelocity);
            InitializeCalibratedVelocity(out _calibratedVelocityProperty, out _calibratedVelocity);

            _readingsConfigurator = readingConfiguratorFactory.CreateCalibrationReadingConfigurator(_targetGroup);
            // Readings are seeded with the set that matches the starting echo type.
            _calibrationReadingSetter = new CalibrationReadingSetter(_readingsConfigurator, GetInitialReadingsList(_echoType));
            // Any change to the gate collection runs UpdateGates through OnGateCollectionChange.
            _gates = _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues;
            _gates.CollectionChanged += OnGateCollectionChange;

            // First throws InvalidOperationException when no gate has ID 1.
            var gateA = _gates.First(g => g.ID == 1);
            // Gate B is given gate A's event type, and its own event type is saved first so Leave
            // can restore it.
            InitializeGateB(gateA.EventType.Value);
            _configurationGatePositionsAccessor = new ConfigurationGatePositionsAccessor(calibrationAcquisitionController.DataLock);
            _configurationGatePositionsAccessor.AddGate(gateA);
            _configurationGatePositionsAccessor.AddGate(_gateB);

            // One property that is always true and one that is always false; both are passed to
            // each calibration gate.
            var gateValueTrue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().
                Reset().
                SetValue(true).
                BuildResult();

            var alwaysEnabledGateIsEnabled = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>()
                .Reset()
                .SetSourceValue(gateValueTrue)
                .BuildResult();

            var gateValueFalse = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().
                Reset().
                SetValue(false).
                BuildResult();

            var hasDetectionGateIsEnabled = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>()
                .Reset()
                .SetSourceValue(gateValueFalse)
                .BuildResult();
            // Gate geometry follows the echo type: true depth for Depth, path length for
            // SoundPath.
            GeometryType linearGeometry = _echoType == Calibration.EchoType.Depth ? GeometryType.TrueDepth : GeometryType.PathLength;
            // CalibrateVelocity is passed to each gate as a delegate.
            _velocityCalibationGateA = new CalibrationGate(gateA, false, cScanBusinessConfigurator, calibrationAcquisitionController, CalibrateVelocity, null, linearGeometry, alwaysEnabledGateIsEnabled, hasDetectionGateIsEnabled, _targetGroup.AScanSynchronization.Value);
            _velocityCalibationGateB = new CalibrationGate(_gateB, false, cScanBusinessConfigurator, calibrationAcquisitionController, CalibrateVelocity, null, linearGeometry, alwaysEnabledGateIsEnabled, hasDetectionGateIsEnabled, _targetGroup.AScanSynchronization.Value);

            // Set here because the calls below read the public getters, and
            // UpdateAvailabilityAndReadOnly returns early while this is false.
            _isInitialized = true;
            // Overwrites both echoes with the defaults for the type, e.g. 10 and 20 mm for Depth.
            // The echo listeners are not registered yet, so no gate is reset or moved.
            SetEchoType(_echoType);
            UpdateAvailabilityAndReadOnly();

            // Places each calibration gate around its echo's default value.
            SetGateToDefaultValues(_velocityCalibationGateA, _firstEchoProperty.Value);
            SetGateToDefaultValues(_velocityCalibationGateB, _secondEchoProperty.Value);
            // Any change to the general gain clears the A-scan envelope.
            _groupGain.PropertyChanged += OnGeneralGainPropertyChanged;
            // Registered only after the defaults are in place, so later echo or angle edits reset
            // grabbed positions.
            RegisterEchoAndAngleEvents();

            // Applies the unit-type colour to both echo properties now and on each change.
            var unitColorValue = UnitColor;
            if (unitColorValue != null)
            {
                unitColorValue.ValueChanged += OnUnitColorValueChanged;
                OnUnitColorValueChanged(unitColorValue, null);
            }
            // Built after the echo properties and _isInitialized, because its cursors are
            // FirstEcho and SecondEcho.
            _layoutDisplayed = CreateLayout();
            // Moves each gate to 10 mm before its echo with a 20 mm width and the default
            // threshold.
            UpdateGateDisplacement(GateA, FirstEcho);
            UpdateGateDisplacement(GateB, SecondEcho);

            // A change to the window start or range moves the echo bounds, so
            // OnAscanWindowPropertyChanged re-announces them.
            _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.StartInTime.PropertyChanged += OnAscanWindowPropertyChanged;
            _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.RangeInTime.PropertyChanged += OnAscanWindowPropertyChanged;
        }

        /// <summary>
        /// The bounds are computed on demand from the window. Raising the minimum and maximum
        /// notifications makes listeners read them again.
        /// </summary>
        private void OnAscanWindowPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;

            _firstEchoValue.NotifyMinimumPropertyChanged();
            _firstEchoValue.NotifyMaximumPropertyChanged();

            _secondEchoValue.NotifyMinimumPropertyChanged();
            _secondEchoValue.NotifyMaximumPropertyChanged();
        }

        #endregion

        #region Private routines

        /// <summary>
        /// Creates HaveZeroDegreeAngle as read-only false, then decides whether any beam of the
        /// group is at 0°. Sectorial and compound phased formations test whether the beam angle
        /// range spans zero. Linear, linear compound and raster phased formations, and conventional
        /// groups, test the refracted angle within 1e-6. Any other formation or technology stays
        /// false.
        /// </summary>
        private void InitializeFromFormationSettings()
        {
            var haveZeroDegreeAngle = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .SetReadOnly(true)
                .SetValue(false)
                .BuildResult("HaveZeroDegreeAngleValue");
            HaveZeroDegreeAngle = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(haveZeroDegreeAngle)
                .BuildResult("HaveZeroDegreeAngleProperty");

            bool hasZeroDegreeAngle = false;

            if (_groupSelector.Value.GroupTechnology.Value == Technology.Phased)
            {
                switch (_groupSelector.Value.FormationSettings.Type.Value)
                {
                    case FormationType.Sectorial:
                        var coupledFirstAngle = _groupSelector.Value.FormationSettings.Sectorial.Value.FirstBeamAngle.Value;
                        var coupledLastAngle = _groupSelector.Value.FormationSettings.Sectorial.Value.LastBeamAngle.Value;
                        hasZeroDegreeAngle = HasZeroDegreeAngle(coupledFirstAngle, coupledLastAngle);
                        break;

                    case FormationType.Compound:
                        var compoundFirstAngle = _groupSelector.Value.FormationSettings.Compound.Value.FirstBeamAngle.Value;
                        var compoundLastAngle = _groupSelector.Value.FormationSettings.Compound.Value.LastBeamAngle.Value;
                        hasZeroDegreeAngle = HasZeroDegreeAngle(compoundFirstAngle, compoundLastAngle);
                        break;

                    case FormationType.Linear:
                    case FormationType.LinearCompound:
                    case FormationType.RasterScan:
                        hasZeroDegreeAngle = Math.Abs(_groupSelector.Value.FormationSettings.Linear.Value.BeamRefractedAngle.Value) < 1e-06;
                        break;
                }
            }
            else if (_groupSelector.Value.GroupTechnology.Value == Technology.Conventional)
            {
                hasZeroDegreeAngle = Math.Abs(_groupSelector.Value.FormationSettings.Conventional.Value.RefractedAngle.Value) < 1e-06;
            }
            haveZeroDegreeAngle.SetValue(hasZeroDegreeAngle);
                         
            if (!HaveZeroDegreeAngle.Value)
                return;

            // With more than one context, the current context is moved to angle 0 when the angle
            // is writable, or otherwise to VPA 1 when that is writable.
            if (_contextSelector.Contexts.AvailableValues.Count > 1)
            {
                if (!_contextSelector.IsAngleReadOnly)
                    _contextSelector.CurrentContextAngle.Value = 0;
                else if (!_contextSelector.IsVpaReadOnly)
                    _contextSelector.CurrentContextVPA.Value = 1;
            } 
        }

        /// <summary>
        /// True when the range spans 0, meaning the first angle is at most 0 and the last is above
        /// 0. Either limit at double.MinValue or double.MaxValue gives false. For example, -30 to
        /// 30 and 0 to 45 are true, while -45 to 0 and 10 to 60 are false.
        /// </summary>
        private static bool HasZeroDegreeAngle(double firstBeamAngle, double lastBeamAngle)
        {
            return (double.MinValue.CompareTo(firstBeamAngle) != 0
                && double.MaxValue.CompareTo(lastBeamAngle) != 0
                && (firstBeamAngle <= 0d && lastBeamAngle > 0d));
        }

        #endregion

        #region IVelocityCalibration

        /// <summary>
        /// Commits the last valid computed result and refreshes the gates. It throws if the group
        /// is already calibrated, no result has been computed since the last Reset, or that result
        /// is invalid.
        /// </summary>
        public void AcceptCalibration()
        {
            EnsureInitialized();

            if (IsCalibrated.Value)
                throw new InvalidOperationException("Cannot accept calibration over a calibrated group. Reset first.");

            if (_lastCalibrationResult == null)
                throw new InvalidOperationException("Cannot accept calibration before grabbing all positions.");

            if (!_lastCalibrationResult.IsValid)
                throw new InvalidOperationException("Cannot accept invalid calibration.");

            // Applied with true here, whereas CalibrateVelocity and Reset apply with false.
            _lastCalibrationResult.Apply(null, true);
            UpdateGates();
        }

        public void ClearEnvelope()
        {
            EnsureInitialized();

            // Clears the envelope on the group's single-context A-scan pipeline.
            _businessPipelineConfigurator.SingleContextAScan[60u, _targetGroup.ID].ClearEnvelope();
        }

        public void LeaveCalibrationState()
        {
            Leave();
        }

        /// <summary>
        /// Runs inside one pipeline configuration scope. It applies the service's reset result,
        /// makes the calibrated velocity equal the current one, takes a new base velocity, forgets
        /// the last result and clears both gates' grabbed positions before refreshing the gates.
        /// </summary>
        public void Reset()
        {
            using (_businessPipelineConfigurator.GetPipelineConfigurationScope())
            {
                EnsureInitialized();
                var result = _businessCalibration.CreateResetCalibrationResult(_targetGroup.BusinessPhasedArrayConventionalGroup, Minoza.BusinessCore.Calibration.CalibrationType.VelocityCalibration);
                result.Apply(null, false);
                EnsureInitialized();
                // Recompute the value now that we don't use the dynamic formula of Group, 
                // so the calibrated velocity has the same value as the original one (the one the user sees when he can edit it).
                _calibratedVelocity.SetValue(CurrentVelocity.Value);

                // Some times we do not grab the same material velocity (when changing law configuration or so) so we 
                // need to store the velocity value (not the one in the group).
                _baseVelocityBeforeCalibration = UnitUtils.Convert(CurrentVelocity.Value, CurrentVelocity.Unit, UnitType.MilliMetrePerMicroSecond);
                // Without a result, AcceptCalibration throws until a new computation succeeds.
                _lastCalibrationResult = null;

                // Clears each gate's grabbed position, so CalibrateVelocity() returns
                // TooFewPositions until both are grabbed again.
                _velocityCalibationGateA.Reset();
                _velocityCalibationGateB.Reset();
                UpdateGates(); 
            }
        }

        #endregion

        #region ILeavable

        /// <summary>
        /// A second call throws from EnsureInitialized. Gate B's event type is restored before
        /// anything is disposed, and Leaved is raised while the layout and properties still exist.
        /// </summary>
        public void Leave() //Remove everything not constructed in this.
        {
            EnsureInitialized();

            UnInitializeGateB();

            Leaved?.Invoke();

            _layoutDisplayed.Dispose();

            _velocityCalibationGateA.Leave();
            _velocityCalibationGateB.Leave();

            // the user did a reset, but didn't validate the calibration, get back to the original velocity.
            var velocityCalibrationJustReset = !IsCalibrated.Value;

            // Empties the calibration readings.
            _calibrationReadingSetter.SetCurrentReadings(new List<ReadingType>());

            _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.StartInTime.PropertyChanged -= OnAscanWindowPropertyChanged;
            _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.RangeInTime.PropertyChanged -= OnAscanWindowPropertyChanged;

            _firstEchoProperty.Dispose();
            _secondEchoProperty.Dispose();

            _firstEchoValue.Dispose();
            _secondEchoValue.Dispose();

            _materialVelocityProperty?.Dispose();
            _currentVelocityProperty?.Dispose();
            _materialVelocity.Dispose();
            _calibratedVelocityProperty?.Dispose();
            _calibratedVelocity.Dispose();
            _readingsConfigurator.Dispose();
            _echoTypeProperty.Dispose();

            _groupStart.Dispose();
            _groupRange.Dispose();
            _groupGain.Dispose();

            // Must run before _isInitialized is cleared, because it reaches the angle through the
            // ContextSelector getter.
            UnregisterEchoAndAngleEvents();

            _isInitialized = false;
            _converterAngleSynchronizer?.Dispose();
            _converterAngleSynchronizer = null;

            _calibratedStatusSynchronizer?.Dispose();
            _calibratedStatusSynchronizer = null;
            _gates.CollectionChanged -= OnGateCollectionChange;
            _configurationGatePositionsAccessor.Dispose();
            _groupGain.PropertyChanged -= OnGeneralGainPropertyChanged;
            if (UnitColor != null)
            {
                UnitColor.ValueChanged -= OnUnitColorValueChanged;
            }
            // When the group is not calibrated, the velocity is put back to the base value
            // recorded at construction or at the last Reset.
            if (velocityCalibrationJustReset)
            {
                ResetToBaseVelocity();
            }
        }

        /// <summary>
        /// Puts back the event type gate B had when InitializeGateB first took it and stops
        /// following its enabled state.
        /// </summary>
        private void UnInitializeGateB()
        {
            SetEventTypeGateB(_initialGateBEventType);
            _gateB.IsEnabled.PropertyChanged -= OnGateBIsEnabledPropertyChanged;
        }

        #endregion

        #region Calibration Methods

        /// <summary>
        /// Always stores the service's result in _lastCalibrationResult. A valid result gives Ok,
        /// updates the calibrated velocity and is applied with false; an invalid one gives Error.
        /// An exception is recorded in LastError and classified by TryGetErrorType; if it cannot be
        /// classified it is rethrown.
        /// </summary>
        public VelocityCalibrationResult CalibrateVelocity(VelocityCalibrationInputs velocityCalibrationInputs)
        {
            VelocityCalibrationResult velocityCalibrationResult = new VelocityCalibrationResult();

            try
            {
                using (_businessPipelineConfigurator.GetPipelineConfigurationScope())
                {
                    _lastCalibrationResult = _businessCalibration.ComputeCalibration(velocityCalibrationInputs);

                    if (_lastCalibrationResult.IsValid)
                    {
                        velocityCalibrationResult.Type = VelocityCalibrationResult.ResultType.Ok;

                        _calibratedVelocity.SetValue(_lastCalibrationResult.Velocity);

                        _lastCalibrationResult.Apply(null, false);
                    }
                    else
                    {
                        velocityCalibrationResult.Type = VelocityCalibrationResult.ResultType.Error;
                    }
                }
            }
            catch (Exception ex)
            {
                velocityCalibrationResult.LastError = ex;

                VelocityCalibrationResult.ResultType type;

                // When ComputeCalibration itself throws, _lastCalibrationResult still holds the
                // previous result, and that result is what gets classified.
                if (!TryGetErrorType(velocityCalibrationInputs, _lastCalibrationResult, out type))
                    throw;

                velocityCalibrationResult.Type = type;
            }

            return velocityCalibrationResult;
        }

        /// <summary>
        /// Needs both calibration gates to have grabbed a position and returns TooFewPositions
        /// without calling the service otherwise. The grabbed positions are the measured echo
        /// times, and the echo values give the target full-path distances in metres.
        /// </summary>
        public VelocityCalibrationResult CalibrateVelocity()
        {
            VelocityCalibrationResult velocityCalibrationResult = new VelocityCalibrationResult();

            if (!_velocityCalibationGateA.PositionGrabbed.Value || !_velocityCalibationGateB.PositionGrabbed.Value)
            {
                velocityCalibrationResult.Type = VelocityCalibrationResult.ResultType.TooFewPositions;
                return velocityCalibrationResult;
            }

            VelocityCalibrationInputs inputs = new VelocityCalibrationInputs()
            {
                TargetContextGroup = _targetGroup.BusinessPhasedArrayConventionalGroup,
                FirstMeasuredEchoTime = _velocityCalibationGateA.GrabbedPosition.Value,
                SecondMeasuredEchoTime = _velocityCalibationGateB.GrabbedPosition.Value,
                FirstTargetEchoFullpathDistance = _firstEchoValue.Value,
                SecondTargetEchoFullpathDistance = _secondEchoValue.Value,
            };

            return CalibrateVelocity(inputs);
        }

        /// <summary>
        /// Start and width come from CalibrationUtils around the echo; the threshold is set to 10.
        /// </summary>
        public static void SetGateToDefaultValues(ICalibrationGate gate, double echo)
        {
            CalibrationUtils.SetGateToDefaultValues(gate.Start, gate.Width, echo);
            gate.Threshold.Value = DefaultMovingGateThreshold;
        }

        #endregion // CalibrationMethod

        #region ConstructorHelper

        /// <summary>
        /// Read-only view of the group's total velocity in the current velocity unit, with that
        /// unit's default decimal digits and a single increment of 1.
        /// </summary>
        private void InitializeCurrentVelocity(out NumericProperty<double> numericProperty)
        {
            IBoundedValue<double> source = _targetGroup.PhasedArrayConventionalVelocity.TotalVelocityValue;

            numericProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
            .SetSourceValue(source)
            .SetReadonly(true)
            .SetUnit(Units.Instance.VelocityUnitType.ChoiceValue.Value)
            .SetDecimalDigits(UnitProperties.GetDefaultDecimalDigitCount(Units.Instance.VelocityUnitType.ChoiceValue.Value))
            .SetIncrementPreDefined(new PredefinedStrategy<double>(new[] { 1.0 }, PropertyBuilderPool.Instance.NotificationLock))
            .BuildResult("CurrentVelocity_Property");
        }

        private void InitializeCalibratedVelocity(out NumericProperty<double> numericProperty, out BoundedValue<double> boundedValue)
        {
            // Read-only and at least 0 in millimetres per microsecond, starting at the current
            // velocity.
            boundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
            .SetUnitType(UnitType.MilliMetrePerMicroSecond)
            .SetReadOnly(true)
            .SetMinimumBoundary(0.0)
            .SetValue(CurrentVelocity.Value)
            .BuildResult("CalibratedVelocity_Value");

            // Sets the second echo's increment choice to 1, as InitializeMaterialVelocity also
            // does.
            _secondEchoProperty.IncrementsChoice.Value = 1.0;

            // Shown with 1 decimal in metric units and 4 otherwise, with a single increment of 1.
            numericProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
            .SetUnit(Units.Instance.VelocityUnitType.ChoiceValue.Value)
            .SetDecimalDigits(GetVelocityDecimalDigits())
            .SetSourceValue(_calibratedVelocity)
            .SetIncrementPreDefined(new PredefinedStrategy<double>(new[] { 1.0 }, PropertyBuilderPool.Instance.NotificationLock))
            .BuildResult("CalibratedVelocity_Property");
        }

        private void InitializeMaterialVelocity(out NumericProperty<double> numericProperty, out BoundedValue<double> boundedValue)
        {
            // Starts from the specimen material velocity that matches the group's wave type.
            boundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
            .SetUnitType(UnitType.MilliMetrePerMicroSecond)
            .SetReadOnly(true)
            .SetMinimumBoundary(0.0)
            .SetValue(GetSourceMaterialVelocity().Value)
            .BuildResult("MaterialVelocity_Value");

            _secondEchoProperty.IncrementsChoice.Value = 1.0;

            numericProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
            .SetUnit(Units.Instance.VelocityUnitType.ChoiceValue.Value)
            .SetDecimalDigits(GetVelocityDecimalDigits())
            .SetSourceValue(_materialVelocity)
            .SetIncrementPreDefined(new PredefinedStrategy<double>(new[] { 1.0 }, PropertyBuilderPool.Instance.NotificationLock))
            .BuildResult("MaterialVelocity_Property");
        }

        private int GetVelocityDecimalDigits()
        {
            return
                Units.Instance.CurrentUnitSystem.Value == UnitSystem.Metric
                ? 1
                : 4;
        }

        /// <summary>
        /// Does nothing when there are no gates. Otherwise it swaps the enabled handler onto the
        /// gate with ID 2, records that gate's event type for Leave and then applies the given
        /// event type. First throws when there is no gate 2.
        /// </summary>
        private void InitializeGateB(GateEventType eventType)
        {
            if (_gates == null || _gates.Count == 0)
                return;

            if (_gateB != null)
                _gateB.IsEnabled.PropertyChanged -= OnGateBIsEnabledPropertyChanged;

            _gateB = _gates.First(g => g.ID == 2);
            
            _gateB.IsEnabled.PropertyChanged += OnGateBIsEnabledPropertyChanged;
            _initialGateBEventType = _gateB.EventType.Value;
            SetGateB(eventType);
        }

        /// <summary>
        /// Same as InitializeGateB except that the recorded event type is kept, so Leave still
        /// restores the value from construction.
        /// </summary>
        private void UpdateGateB(GateEventType eventType)
        {
            if (_gates == null || _gates.Count == 0)
                return;

            if (_gateB != null)
                _gateB.IsEnabled.PropertyChanged -= OnGateBIsEnabledPropertyChanged;

            _gateB = _gates.First(g => g.ID == 2);

            _gateB.IsEnabled.PropertyChanged += OnGateBIsEnabledPropertyChanged;
            SetGateB(eventType);
        }

        /// <summary>
        /// Applies the event type, then updates the second cursor's visibility and the calibration
        /// gate.
        /// </summary>
        private void SetGateB(GateEventType eventType)
        {
            SetEventTypeGateB(eventType);
            UpdateSecondEchoVisibility();
            UpdateVelocityCalibrationGateB();
        }
        /// <summary>
        /// The event type is written while the gate is enabled, then the previous enabled state is
        /// put back. Each change of IsEnabled can also fire OnGateBIsEnabledPropertyChanged.
        /// </summary>
        private void SetEventTypeGateB(GateEventType gateEventType)
        {
            bool enabled = (_gateB.IsEnabled.Value);
            _gateB.IsEnabled.Value = true;
            _gateB.EventType.Value = gateEventType;
            _gateB.IsEnabled.Value = enabled;
        }

        /// <summary>
        /// Returns quietly while the layout does not exist yet, as during construction. Single
        /// throws unless the layout has exactly one A-scan. The second position indicator is shown
        /// only while gate B is enabled.
        /// </summary>
        private void UpdateSecondEchoVisibility()
        {
            IAscan ascan = _layoutDisplayed?.GetScansOfType<IAscan>().Single();
            ILineIndicator indicator = ascan?.PositionIndicators.ElementAtOrDefault(1);
            if (indicator == null)
                return;
            if (ascan.PositionIndicators.Count < 2)
                return;
            ascan.PositionIndicators[1].IsVisible.Value = _gateB.IsEnabled.Value;
        }

        /// <summary>
        /// The calibration gate B is pointed at the gate only while gate B is enabled.
        /// </summary>
        private void UpdateVelocityCalibrationGateB()
        {
            if (_gateB.IsEnabled.Value)
                _velocityCalibationGateB?.UpdateGate(_gateB);
        }

        /// <summary>
        /// Only Value changes count; they refresh the cursor visibility and the calibration gate.
        /// </summary>
        private void OnGateBIsEnabledPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("Value"))
                return;
            UpdateSecondEchoVisibility();
            UpdateVelocityCalibrationGateB();
        }

        private void ResetToBaseVelocity()
        {
            _targetGroup.PhasedArrayConventionalVelocity.TotalVelocityValue.Value = _baseVelocityBeforeCalibration;
        }

        /// <summary>
        /// Stores the type, then installs the matching converters, correction, geometry, readings
        /// and default echoes.
        /// </summary>
        private void SetEchoType(EchoType echoType)
        {
            _echoType = echoType;

            if (echoType == Calibration.EchoType.SoundPath)
                SetSoundPathEchoType();
            else
                SetDepthEchoType();

            UpdateSecondEchoVisibility();
        }

        /// <summary>
        /// Uses the half-path converter and relative unit-time correction. Each default is turned
        /// from millimetres into the current distance unit and then back into metres. Gate B's
        /// geometry and the second echo change only while gate B is enabled. After construction,
        /// the echo writes reset and move the gates through the listeners.
        /// </summary>
        private void SetSoundPathEchoType()
        {
            _firstEchoProperty.UnitConverter = _modelHalfPathToBusinessTimeConverter;
            _secondEchoProperty.UnitConverter = _modelHalfPathToBusinessTimeConverter;
            _targetGroup.UltrasoundCorrectionType.Value = UltrasoundCorrectionType.RelativeUnitTime;

            _velocityCalibationGateA.SetGeometry(GeometryType.PathLength);
            if (_gateB.IsEnabled.Value)
                _velocityCalibationGateB.SetGeometry(GeometryType.PathLength);

            _calibrationReadingSetter.SetCurrentReadings(new List<ReadingType>(SoundPathReadingTypes));

            _firstEchoValue.Value = _modelHalfPathToBusinessTimeConverter.ConvertBack(UnitUtils.Convert(DefaultFirstTargetRadius, UnitType.MilliMetre, Units.Instance.DistanceUnitType.ChoiceValue.Value));
            if (_gateB.IsEnabled.Value)
                _secondEchoValue.Value = _modelHalfPathToBusinessTimeConverter.ConvertBack(UnitUtils.Convert(DefaultSecondTargetRadius, UnitType.MilliMetre, Units.Instance.DistanceUnitType.ChoiceValue.Value));
        }

        /// <summary>
        /// The depth counterpart of SetSoundPathEchoType: depth converter, fixed true-depth
        /// correction, true-depth geometry and 10 and 20 mm defaults.
        /// </summary>
        private void SetDepthEchoType()
        {
            _echoType = Calibration.EchoType.Depth;
            _firstEchoProperty.UnitConverter = _modelDepthToBusinessTimeConverter;
            _secondEchoProperty.UnitConverter = _modelDepthToBusinessTimeConverter;
            _targetGroup.UltrasoundCorrectionType.Value = UltrasoundCorrectionType.FixedTrueDepth;

            _velocityCalibationGateA.SetGeometry(GeometryType.TrueDepth);
            if (_gateB.IsEnabled.Value)
                _velocityCalibationGateB.SetGeometry(GeometryType.TrueDepth);

            _calibrationReadingSetter.SetCurrentReadings(new List<ReadingType>(TrueDepthReadingTypes));

            _firstEchoValue.Value = _modelDepthToBusinessTimeConverter.ConvertBack(UnitUtils.Convert(DefaultFirstTargetDepth, UnitType.MilliMetre, Units.Instance.DistanceUnitType.ChoiceValue.Value));
            if (_gateB.IsEnabled.Value)
                _secondEchoValue.Value = _modelDepthToBusinessTimeConverter.ConvertBack(UnitUtils.Convert(DefaultSecondTargetDepth, UnitType.MilliMetre, Units.Instance.DistanceUnitType.ChoiceValue.Value));
        }

        /// <summary>
        /// Half-path ruler colour for SoundPath, true-depth ruler colour otherwise; the unit colour
        /// handler overwrites it when a unit colour exists.
        /// </summary>
        private Color GetUltrasoundColorFromEchoType(EchoType echoType)
        {
            return (echoType == Calibration.EchoType.SoundPath) ? UltrasoundColors.UltrasoundHalfPathRulerColor : UltrasoundColors.UltrasoundTrueDepthRulerColor;
        }

        /// <summary>
        /// Conventional groups use the UT velocity calibration disposition and others the standard
        /// one. FirstEcho and SecondEcho become the A-scan cursors, so _isInitialized must already
        /// be set or those getters would give null.
        /// </summary>
        private IInternalLayout CreateLayout()
        {
            // Create A-Scan configuration based on velocity calibration layout disposition.
            LayoutDisposition velocityCalibrationLayoutDisposition = _targetGroup.GroupTechnology.Value == Technology.Conventional ?
                LayoutDispositionDatabase.VelocityCalibrationUt : LayoutDispositionDatabase.VelocityCalibration;

            SetupLayoutDispositionConverter converter = new SetupLayoutDispositionConverter();
            LayoutRoot layoutRoot = converter.Convert(velocityCalibrationLayoutDisposition);

            List<INumericProperty<double>> cursorsValues = new List<INumericProperty<double>>() { FirstEcho, SecondEcho };

            LayoutBuilder builder = new LayoutBuilder(new CalibrationScanConfigurationFactory(_contextSelector, _groupSelector, cursorsValues, null, _displaySettings,
                                                        _palettes, _emptyCyclePublisher, null, null, false, false, null), _mergedAxisUpdater,
                                                        _businessPipelineConfigurator, null, null, new NullZoomCommand() { ThrowOnSet = true }, () => false);
            
            IInternalLayout layout = builder.Build(layoutRoot);

            return layout;
        }

        #endregion // ConstructorHelper

        #region Routines

        private void EnsureInitialized()
        {
            if (!_isInitialized)
                throw new InvalidOperationException("Uninitialized calibration cannot be used.");
        }

        /// <summary>
        /// While the group is calibrated, the echo type, echoes, calibration gates and wrapped
        /// group start, range and gain are all read-only; they are released again when it is not.
        /// </summary>
        private void UpdateAvailabilityAndReadOnly()
        {
            if (!_isInitialized)
                return;

            bool isReadOnly = IsCalibrated.Value;
            _echoTypeProperty.IsReadOnly = isReadOnly;
            _firstEchoProperty.IsReadOnly = isReadOnly;
            _secondEchoProperty.IsReadOnly = isReadOnly;
            _velocityCalibationGateA.IsReadOnly = isReadOnly;
            _velocityCalibationGateB.IsReadOnly = isReadOnly;
            _groupStart.OverrideReadOnly(isReadOnly);
            _groupRange.OverrideReadOnly(isReadOnly);
            _groupGain.OverrideReadOnly(isReadOnly);
        }

        /// <summary>
        /// Keeps the displayed echo values fixed across an angle change. Each echo is converted to
        /// display units with the old angle, the angle is updated, and the value is converted back,
        /// so only the stored metres change. Listeners are off meanwhile, so grabbed positions are
        /// reset once at the end, not per echo.
        /// </summary>
        private void UpdateConvertersAngle(double newAngle)
        {
            UnregisterEchoAndAngleEvents();

            var firstEchoValue = _firstEchoProperty.UnitConverter.Convert(_firstEchoValue.Value);
            var secondEchoValue = _secondEchoProperty.UnitConverter.Convert(_secondEchoValue.Value);

            _modelDepthToBusinessTimeConverter.Angle = newAngle;
            _modelHalfPathToBusinessTimeConverter.Angle = newAngle;
            // The active converter is assigned again so each echo property picks up the new angle.
            if (_echoType == Calibration.EchoType.SoundPath)
            {
                _firstEchoProperty.UnitConverter = _modelHalfPathToBusinessTimeConverter;
                _secondEchoProperty.UnitConverter = _modelHalfPathToBusinessTimeConverter;
            }
            else
            {
                _firstEchoProperty.UnitConverter = _modelDepthToBusinessTimeConverter;
                _secondEchoProperty.UnitConverter = _modelDepthToBusinessTimeConverter;
            }

            _firstEchoValue.Value = _firstEchoProperty.UnitConverter.ConvertBack(firstEchoValue);
            _secondEchoValue.Value = _secondEchoProperty.UnitConverter.ConvertBack(secondEchoValue);

            ResetCalibrationGates();

            RegisterEchoAndAngleEvents();
        }

        /// <summary>
        /// Lower echo bound in metres: the window start in depth for Depth or in time for
        /// SoundPath, converted with the current velocity and context angle. Depth input is
        /// refracted and output northern; sound path stays natural and relative.
        /// </summary>
        private double GetGroupFullPathDistanceStart()
        {
            double outValue = _echoType == Calibration.EchoType.Depth ? _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.StartInDepth.Value : _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.StartInTime.Value;
            UnitType originalUnit = _echoType == Calibration.EchoType.Depth ? _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.StartInDepth.Unit : _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow.StartInTime.Unit;

            var angle = _contextSelector.CurrentContextAngle;

            var inPathCorrectionType = (_echoType == Calibration.EchoType.SoundPath ? PathCorrectionType.Relative : PathCorrectionType.Northern);
            var inAngleCorrectionType = (_echoType == Calibration.EchoType.SoundPath ? AngleCorrectionType.Natural : AngleCorrectionType.Refracted);

            return ConversionUtils.Convert(outValue, originalUnit, PathCorrectionType.Relative, inAngleCorrectionType, UnitType.Metre, inPathCorrectionType, AngleCorrectionType.Natural, CurrentVelocity.Value, CurrentVelocity.Unit, angle.Value, angle.Unit);
        }

        /// <summary>
        /// Upper echo bound: the window start plus range, converted to metres in the same way as
        /// the start bound.
        /// </summary>
        private double GetGroupFullPathDistanceEnd()
        {
            var window = _targetGroup.BusinessPhasedArrayConventionalGroup.AScanWindow;
            double start = _echoType == Calibration.EchoType.Depth ? window.StartInDepth.Value : window.StartInTime.Value;
            double range = _echoType == Calibration.EchoType.Depth ? window.RangeInDepth.Value : window.RangeInTime.Value;
            UnitType unit = _echoType == Calibration.EchoType.Depth ? window.RangeInDepth.Unit : window.RangeInTime.Unit;

            double end = start + range;

            var angle = _contextSelector.CurrentContextAngle;

            var inPathCorrectionType = (_echoType == Calibration.EchoType.SoundPath ? PathCorrectionType.Relative : PathCorrectionType.Northern);
            var inAngleCorrectionType = (_echoType == Calibration.EchoType.SoundPath ? AngleCorrectionType.Natural : AngleCorrectionType.Refracted);

            return ConversionUtils.Convert(end, unit, PathCorrectionType.Relative, inAngleCorrectionType, UnitType.Metre, inPathCorrectionType, AngleCorrectionType.Natural, CurrentVelocity.Value, CurrentVelocity.Unit, angle.Value, angle.Unit);
        }

        /// <summary>
        /// Any property change of the gain clears the envelope, not only Value changes.
        /// </summary>
        private void OnGeneralGainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _isInitialized = true;
            ClearEnvelope();
        }

        /// <summary>
        /// The sender's colour is applied to both echo properties; any other sender type is
        /// ignored.
        /// </summary>
        private void OnUnitColorValueChanged(object sender, EventArgs e)
        {
            var colorSource = sender as IObservableValue<Color>;

            if (colorSource != null)
            {
                _firstEchoProperty.Color = colorSource.Value;
                _secondEchoProperty.Color = colorSource.Value;
            }
        }

        private void OnGateCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateGates();
        }

        /// <summary>
        /// Empties the position accessor, and with no gates leaves it empty. Otherwise gate 1 is
        /// added and re-wrapped, gate B is re-fetched with gate 1's event type, and gate B is added
        /// only while enabled.
        /// </summary>
        private void UpdateGates()
        {
            _configurationGatePositionsAccessor.ClearGates();

            if (!_gates.Any())
                return;

            if (_gates == null || _gates.Count == 0)
                return;

            var gate = _gates.First(g => g.ID == 1);
            _configurationGatePositionsAccessor.AddGate(gate);
            _velocityCalibationGateA.UpdateGate(gate);

            UpdateGateB(gate.EventType.Value);
            if (_gateB.IsEnabled.Value)
            {
                _configurationGatePositionsAccessor.AddGate(_gateB);
            }
        }

        /// <summary>
        /// Once the target echo changes, grabbed positions no longer match it. They are cleared and
        /// gate A is moved to surround the new value.
        /// </summary>
        private void OnFirstEchoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_isListeningToEchoAndAngleChanged || e.PropertyName != "Value")
                return;

            ResetCalibrationGates();

            UpdateGateDisplacement(GateA, FirstEcho);
        }

        /// <summary>
        /// Same as the first echo handler, but moves gate B around the second echo.
        /// </summary>
        private void OnSecondEchoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_isListeningToEchoAndAngleChanged || e.PropertyName != "Value")
                return;

            ResetCalibrationGates();

            UpdateGateDisplacement(GateB, SecondEcho);
        }

        /// <summary>
        /// A new angle changes how echoes map to metres, so grabbed positions are cleared.
        /// </summary>
        private void OnContextAnglePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_isListeningToEchoAndAngleChanged || e.PropertyName != "Value")
                return;

            ResetCalibrationGates();
        }

        /// <summary>
        /// Leaves both gates alone while either is grabbing, and resets only gates that hold a
        /// grabbed position.
        /// </summary>
        private void ResetCalibrationGates()
        {
            if (_velocityCalibationGateA.IsGrabbingPosition || _velocityCalibationGateB.IsGrabbingPosition)
                return;

            if (_velocityCalibationGateA.PositionGrabbed.Value)
                _velocityCalibationGateA.Reset();

            if (_velocityCalibationGateB.PositionGrabbed.Value)
                _velocityCalibationGateB.Reset();
        }

        /// <summary>
        /// Skipped while either gate is grabbing. With the gate in inches and an echo at 1.0 in,
        /// the gate starts at 1.0 - 0.3937 = 0.6063 in and is 0.7874 in wide.
        /// </summary>
        private void UpdateGateDisplacement(ICalibrationGate gate, INumericProperty<double> echoValue)
        {
            if (_velocityCalibationGateA.IsGrabbingPosition || _velocityCalibationGateB.IsGrabbingPosition)
                return;

            gate.Threshold.Value = DefaultMovingGateThreshold;
            gate.Start.Value = UnitUtils.Convert(echoValue.Value, echoValue.Unit, gate.Start.Unit) - UnitUtils.Convert(DefaultMovingGateStartOffset, UnitType.MilliMetre, gate.Start.Unit);
            gate.Width.Value = UnitUtils.Convert(DefaultMovingGateWidth, UnitType.MilliMetre, gate.Width.Unit);
        }

        /// <summary>
        /// Needs _isInitialized, because ContextSelector returns null otherwise.
        /// </summary>
        private void RegisterEchoAndAngleEvents()
        {
            _isListeningToEchoAndAngleChanged = true;

            _firstEchoValue.PropertyChanged += OnFirstEchoPropertyChanged;
            _secondEchoValue.PropertyChanged += OnSecondEchoPropertyChanged;
            ContextSelector.CurrentContextAngle.PropertyChanged += OnContextAnglePropertyChanged;
        }

        private void UnregisterEchoAndAngleEvents()
        {
            _isListeningToEchoAndAngleChanged = false;

            _firstEchoValue.PropertyChanged -= OnFirstEchoPropertyChanged;
            _secondEchoValue.PropertyChanged -= OnSecondEchoPropertyChanged;
            // The null check allows this to run when the calibration is not initialized.
            if (ContextSelector != null)
                ContextSelector.CurrentContextAngle.PropertyChanged -= OnContextAnglePropertyChanged;
        }

        /// <summary>
        /// Bar and pipe specimens use their own part; any other part type uses the plate.
        /// </summary>
        private IBoundedValue<double> GetSourceMaterialVelocity()
        {
            ISpecimen specimen = _targetGroup.BusinessPhasedArrayConventionalGroup.BeamGenerationParameters.Specimen;

            if (specimen.PartType.Value == PartType.Bar)
                return GetSourceMaterialVelocity(specimen.Bar);

            if (specimen.PartType.Value == PartType.Pipe)
                return GetSourceMaterialVelocity(specimen.Pipe);

            return GetSourceMaterialVelocity(specimen.Plate);
        }

        /// <summary>
        /// Any wave type other than longitudinal gets the shear wave velocity.
        /// </summary>
        private IBoundedValue<double> GetSourceMaterialVelocity(IPart part)
        {
            var materialClass = part.MaterialClass;

            if (_targetGroup.Velocity.WaveType.Value != WaveType.Longitudinal)
                return materialClass.ShearWaveVelocity;

            return materialClass.LongitudinalVelocity;
        }

        /// <summary>
        /// Equal target distances give Identical and equal measured times give Invalid, both
        /// reported without rethrowing. Otherwise the type is Ok and the return value is the given
        /// result's validity, so CalibrateVelocity rethrows when that result is not valid.
        /// </summary>
        private static bool TryGetErrorType(VelocityCalibrationInputs inputs, IVelocityCalibrationResult outputs, out VelocityCalibrationResult.ResultType type)
        {
            if (Comparison.AreApproximatelyEqual(inputs.FirstTargetEchoFullpathDistance, inputs.SecondTargetEchoFullpathDistance))
            {
                type = VelocityCalibrationResult.ResultType.Identical;
                return true;
            }

            if (Comparison.AreApproximatelyEqual(inputs.FirstMeasuredEchoTime, inputs.SecondMeasuredEchoTime))
            {
                type = VelocityCalibrationResult.ResultType.Invalid;
                return true;
            }

            // Should not happen...
            type = VelocityCalibrationResult.ResultType.Ok;
            return outputs.IsValid;
        }

        /// <summary>
        /// Any echo type other than Depth gets the sound-path readings.
        /// </summary>
        private List<ReadingType> GetInitialReadingsList(EchoType echoType)
        {
            if (echoType != Minoza.Model.UltrasoundTechnology.Calibration.EchoType.Depth)
            {
                return new List<ReadingType>(SoundPathReadingTypes);
            }
            else
            {
                return new List<ReadingType>(TrueDepthReadingTypes);
            }
        }

        #endregion Routines
    }
}
