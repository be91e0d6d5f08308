using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Extensions;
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
using Minoza.Model.UltrasoundTechnology.Sizing;
using Minoza.Model.UltrasoundTechnology.Zoom;
using UltrasoundFoundation;
using AScanSynchronizationType = Minoza.Model.UltrasoundTechnology.AScanSynchronizationType;
using ICScanDataAccessor = Minoza.Model.UltrasoundTechnology.ICScanDataAccessor;
using DataType = Minoza.Model.Layout.Configuration.PipelineId;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    using IContext = Minoza.BusinessCore.IContext;
    using GateConfigurationType = Minoza.Model.UltrasoundTechnology.Gate.GateConfigurationType;
    /// <summary>
    /// Model of time-corrected-gain-calibration.
    /// </summary>
    internal class TimeCorrectedGainCurveEditor : ISignalCorrectionByPositionCurveEditor, ILeavable
    {
        /// <summary>
        /// These are the readings selected through the reading setter while the calibration runs.
        /// </summary>
        private static readonly ReadingType[] ReadingTypes = { ReadingType.UT_TCG_CUR_A_AVG, ReadingType.UT_TCG_CUR_A_MIN, ReadingType.UT_TCG_CUR_A_MAX };

        private readonly CalibrationContextSelector _contextSelector;
        /// <summary>
        /// One model curve per context, stored at the index equal to the context ID.
        /// </summary>
        private List<TimeCorrectedGainCurve> _curvesList;

        private readonly IChoiceProperty<IGroup> _groupSelector;
        private readonly Group _targetGroup;
        private readonly ICalibrationAcquisitionController _calibrationAcquisitionController;
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private readonly ITimeCorrectedGain _businessTimeCorrectedGain;
        private readonly ICalibrationReadingConfigurator _readingsConfigurator;
        private readonly CalibrationReadingSetter _calibrationReadingSetter;

        private readonly ConfigurationGatePositionsAccessor _configurationGatePositionsAccessor;

        private readonly ITimeCorrectedGainFactory _businessTimeCorrectedGainFactory;

        private readonly IDisplaySettings _displaySesttings;
        private readonly IPalettes _palettes;

        private readonly ObservableValue<bool> _isAddPointAvailableValue;

        private IGate _gateA;
        private TimeCorrectedGainCurve _curveData;
        private bool _isInitialized;
        private ITimeCorrectedGainCalibrationSubprocess _subProcessBusinessCalibration;
        /// <summary>
        /// Business TCG editors keyed by context ID.
        /// </summary>
        private Dictionary<uint, ITimeCorrectedGainCurveEditor> _businessCurveEditors;
        private readonly ICalibrationService _businessCalibration;
        private double _specimenAttenuationFactor;
        private readonly bool _isPositionGateSynchroOnGateI;
        private readonly bool _isAScanSynchroOnGateI;
        private ModelUltrasoundUnitConverter _positionModelToBusinessConverter;
        private ModelUltrasoundUnitConverter _trueDepthToSoundPathConverter;
        private readonly NumericPropertyDecorator<double> _referenceAmplitude;
        private readonly BoundedValue<double> _amplitudeTolerance;
        private readonly NumericPropertyDecorator<double> _referenceAmplitudeTolerance;

        private readonly CalibrationContextSelection _partialContextSelector;
        private readonly bool _isManual;

        private readonly ObservableValue<bool> _isAcceptCalibrationAvailableValue;

        private readonly EmptyCyclePublisher _emptyCyclePublisher;

        private NumericProperty<double> _gainOffset;
        private NumericProperty<double> _gain;
        private readonly ChoiceValue<UltrasoundCorrectionType> _ultrasoundCorrectionTypeValue;

        private IMergedAxisUpdater _mergedAxisUpdater;

        private readonly IContextSelector _firstContextSelector;

        private readonly IContextSelector _lastContextSelector;

        /// <summary>
        /// This is null until the first Reset captures the group's reference gain activation.
        /// </summary>
        private bool? _wasReferenceGainActivatedBeforeReset;

        /// <inheritdoc/>
        public event LeavedEventHandler Leaved;

        /// <summary>
        /// Occurs when the displayed curve data changes.
        /// </summary>
        public event EventHandler CurveDataChanged;

        /// <summary>
        /// Gets context selector.
        /// </summary>
        public IContextSelector ContextSelector => _isInitialized ? _contextSelector : null;

        /// <summary>
        /// Gets Partiel Context selector.
        /// </summary>
        public ICalibrationContextSelection PartielContextSelector => _isInitialized ? _partialContextSelector : null;

        /// <summary>
        /// Gets the first context selected.
        /// </summary>
        public IContextSelector FirstContext => _firstContextSelector;

        /// <summary>
        /// Gets the last context selected.
        /// </summary>
        public IContextSelector LastContext => _lastContextSelector;

        /// <summary>
        /// Gets curve data.
        /// </summary>
        public ISignalCorrectionByPositionCurve CurveData
        {
            get
            {
                // Before initialization and after Leave, no curve is exposed.
                if (!_isInitialized)
                {
                    return null;
                }

                return _curveData;
            }
        }

        /// <summary>
        /// Gets A-Scan start.
        /// </summary>
        public INumericProperty<double> AScanStart => _targetGroup.AScanStart;

        /// <summary>
        /// Gets A-Scan range.
        /// </summary>
        public INumericProperty<double> AScanRange => _targetGroup.AScanRange;

        /// <summary>
        /// Gets the general gain.
        /// </summary>
        public INumericProperty<double> GeneralGain => _gain;

        /// <summary>
        /// Gets the gain offset.
        /// </summary>
        public INumericProperty<double> GainOffset => _gainOffset;

        /// <summary>
        /// Gets gate start.
        /// </summary>
        public INumericProperty<double> GateAStart { get; }

        /// <summary>
        /// Gets gate width.
        /// </summary>
        public INumericProperty<double> GateAWidth { get; }

        /// <summary>
        /// Gets gate threshold.
        /// </summary>
        public INumericProperty<double> GateAThreshold { get; }

        /// <summary>
        /// Gets the reference amplitude.
        /// </summary>
        public INumericProperty<double> ReferenceAmplitude => _targetGroup.ReferenceAmplitude;

        /// <summary>
        /// Gets the amplitude tolerance in percentage.
        /// </summary>
        public INumericProperty<double> AmplitudeTolerance => _isInitialized ? _referenceAmplitudeTolerance : null;

        /// <summary>
        /// Gets the calibrated TCG calibration flag.
        /// </summary>
        public IValueProperty<bool> IsCalibrated { get; }

        /// <inheritdoc/>
        public IValueProperty<bool> IsAcceptCalibrationAvailable { get; set; }

        /// <summary>
        /// Gets the remove point available flag.
        /// </summary>
        public IValueProperty<bool> IsRemoveSelectedAvailable { get; }

        /// <summary>
        /// Gets the add point available flag.
        /// </summary>
        public IValueProperty<bool> IsAddPointAvailable { get; }

        /// <summary>
        /// Gets the editor is modification by context.
        /// </summary>
        public IValueProperty<bool> IsModificationByContext { get; }

        /// <summary>
        /// Gets the id of the source group.
        /// </summary>
        public uint SourceGroupId => _targetGroup.ID;

        /// <summary>
        /// Gets the user name of the source group.
        /// </summary>
        public string SourceGroupUserName => _targetGroup.UserName.Value;

        /// <inheritdoc/>
        public IReadingSelection OldReadings
        {
            get
            {
                // This member always throws.
                throw new InvalidOperationException("Obsolete, use Readings.");
            }
        }

        /// <summary>
        /// Gets the readings configuration status.
        /// </summary>
        public IObservableReadOnlyList<IReading> Readings => _isInitialized ? _readingsConfigurator.SelectedActiveReadings : null;

        /// <inheritdoc/>
        public ILayout LayoutDisplayed => _layoutDisplayed;

        protected int InitialContextId { get; }

        internal CalibrationReadingSetter CalibrationReadingSetter => _calibrationReadingSetter;

        public ObservableList<Tuple<double, double, double>> LastContextAveragePoints { get; } =
            new LocalObservableList<Tuple<double, double, double>>();

        #region Private fields

        private bool _isRemoveSelectedAvailable = true;
        private bool _isAddPointAvailable = true;
        #endregion

        private readonly bool _isAcquisitionPipelineConfigurator;
        private readonly IInternalLayout _layoutDisplayed;

        /// <summary>
        /// Initializes an instance of TimeCorrectedGainCurveEditor.
        /// </summary>
        /// <param name="groupSelector">The source Group selector</param>
        /// <param name="calibrationAcquisitionController">The Calibration Acquisition Controller</param>
        /// <param name="businessPipelineConfigurator">The business PipelineConfigurator.</param>
        /// <param name="readingConfiguratorFactory">The reading configurator factory.</param>
        /// <param name="businessTimeCorrectedGain">the business time-corrected-gain.</param>
        /// <param name="businessCalibration">the business calibration.</param>
        /// <param name="displaySettings">the Display Settings (for display threshold value)</param>
        /// <param name="isManual">the manual mode toggle</param>
        /// <param name="palettes">The palettes.</param>
        /// <param name="emptyCyclePublisher">The emmpty cycle publisher</param>
        /// <param name="mergedAxisUpdater">The axis updater.</param>
        /// <param name="isNeedLayout">the need for a layout.</param>
        /// <param name="isNeedUpdateGate">the need for updating the gate definition.</param>
        /// <param name="isPositionGateSynchro">the flag to indicate if position gate flag synchronization is needed</param>
        /// <param name="isAScanSynchro">the flag to indicate the synchronization is A-Scan</param>
        /// <param name="isAcquisitionPipelineConfigurator">The flag to the pipeline configurator is a pipeline acquisition</param>
        /// <param name="isEditableContextSelector">context selector is editable</param>
        public TimeCorrectedGainCurveEditor(
            IChoiceProperty<IGroup> groupSelector,
            ICalibrationAcquisitionController calibrationAcquisitionController,
            IBusinessPipelineConfigurator businessPipelineConfigurator,
            ICalibrationReadingConfiguratorFactory readingConfiguratorFactory,
            ITimeCorrectedGain businessTimeCorrectedGain,
            ICalibrationService businessCalibration,
            IDisplaySettings displaySettings,
            bool isManual,
            IPalettes palettes,
            EmptyCyclePublisher emptyCyclePublisher,
            IMergedAxisUpdater mergedAxisUpdater,
            bool isPositionGateSynchro,
            bool isAScanSynchro,
            bool isNeedLayout = true,
            bool isNeedUpdateGate = true,
            bool isAcquisitionPipelineConfigurator = false,
            bool isEditableContextSelector = true)
        {
            groupSelector.ThrowIfNull("groupSelector");
            calibrationAcquisitionController.ThrowIfNull("calibrationAcquisitionController");
            businessPipelineConfigurator.ThrowIfNull("businessPipelineConfigurator");
            businessTimeCorrectedGain.ThrowIfNull("businessTimeCorrectedGain");
            businessCalibration.ThrowIfNull("businessCalibration");

            _groupSelector = groupSelector;
            _targetGroup = (Group)groupSelector.Value;
            _calibrationAcquisitionController = calibrationAcquisitionController;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _businessTimeCorrectedGain = businessTimeCorrectedGain;
            _businessCalibration = businessCalibration;
            _displaySesttings = displaySettings;
            _isManual = isManual;
            _palettes = palettes;
            _emptyCyclePublisher = emptyCyclePublisher;
            _mergedAxisUpdater = mergedAxisUpdater;
            _isAcquisitionPipelineConfigurator = isAcquisitionPipelineConfigurator;

            IPhasedArrayConventionalContextGroup group = _targetGroup.BusinessPhasedArrayConventionalGroup;
            
            // TCG
            IsModificationByContext = _targetGroup.TimeCorrectedGainIsModificationByContext;

            ObservableValue<bool> isRemoveSelectedAvailableValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>()
                .Reset()
                .SetValue(() => _isRemoveSelectedAvailable, v => { })
                .BuildResult($"{IsRemoveSelectedAvailable}_Value");
            IsRemoveSelectedAvailable = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>()
                .SetSourceValue(isRemoveSelectedAvailableValue)
                .SetReadOnly(true)
                .BuildResult("IsRemoveSelectedAvailable_Property");

            _isAddPointAvailableValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>()
                                    .Reset()
                                    .SetValue(() => _isAddPointAvailable, v => _isAddPointAvailable = v)
                                    .BuildResult($"{IsAddPointAvailable}_Value");
            IsAddPointAvailable = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>()
                .SetSourceValue(_isAddPointAvailableValue)
                .SetReadOnly(true)
                .BuildResult("IsAddPointAvailable_Property");

            _isAcceptCalibrationAvailableValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>()
                .Reset()
                .SetValue(false)
                .BuildResult($"{IsAcceptCalibrationAvailable}_Value");
            IsAcceptCalibrationAvailable = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>()
                .SetSourceValue(_isAcceptCalibrationAvailableValue)
                .SetReadOnly(true)
                .BuildResult("IsAcceptCalibrationAvailable_Property");

            IObservableValue<bool> calibratedValue = group.CalibrationState.TimeCorrectedGainCalibrated;
            IsCalibrated = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>()
                .SetSourceValue(calibratedValue)
                .SetReadOnly(true)
                .BuildResult(nameof(IsCalibrated));

            INumericProperty<double> amplitudeReference = _targetGroup.AmplitudeSettings.ReferenceAmplitude;
            amplitudeReference.PropertyChanged += OnReferenceAmplitudeChanged;
            _referenceAmplitude = new NumericPropertyDecorator<double>(amplitudeReference);
            // The reference amplitude and its tolerance can be edited only while the group is not
            // calibrated.
            _referenceAmplitude.OverrideAvailability(!IsCalibrated.Value);

            _targetGroup.TotalGain.PropertyChanged += OnGainPropertyChanged;

            // The tolerance ranges from 0 to the distance allowed by the reference amplitude. It
            // starts at 5 % and uses the reference amplitude's resolution.
            _amplitudeTolerance = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetUnitType(UnitType.Percentage)
                .SetFullBoundary(0, CalculateToleranceMaximum())
                .SetFixedResolution(group.ReferenceAmplitude.Resolution)
                .SetValue(5.0)
                .BuildResult($"{nameof(AmplitudeTolerance)}_Value");
            NumericProperty<double> amplitudeToleranceGroupProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(_amplitudeTolerance)
                .SetUnit(UnitType.Percentage)
                .AddUnitParameters(UnitType.Percentage, new[] { 0.1, 1.0, 10.0 }, 1.0, 0)
                .BuildResult($"{nameof(AmplitudeTolerance)}_GroupProperty");
            _referenceAmplitudeTolerance = new NumericPropertyDecorator<double>(amplitudeToleranceGroupProperty);
            _referenceAmplitudeTolerance.OverrideAvailability(!IsCalibrated.Value);

            _referenceAmplitudeTolerance.IncrementsChoice.Value = 1.0;

            InitialContextId = (int)_targetGroup.FormationSettings.Contexts.Value.ContextSelector.Contexts.Value.ID;
            _contextSelector = new CalibrationContextSelector(_targetGroup.FormationSettings.Contexts.Value.ContextSelector, _businessPipelineConfigurator, _targetGroup.ID) { CanUpdateSource = isEditableContextSelector };
            _contextSelector.SelectedContextID.PropertyChanged += OnSelectedContextIdPropertyChanged; // please put this line after _contextSelector is created

            _firstContextSelector = new CalibrationContextSelector(_targetGroup.FormationSettings.Contexts.Value.ContextSelector, businessPipelineConfigurator, _targetGroup.ID);
            // By default the first and last selectors cover the whole context list, so
            // GetContextIds returns every context until they are moved.
            _firstContextSelector.Contexts.SelectFirst();

            _lastContextSelector = new CalibrationContextSelector(_targetGroup.FormationSettings.Contexts.Value.ContextSelector, businessPipelineConfigurator, _targetGroup.ID);
            _lastContextSelector.Contexts.SelectLast();

            _partialContextSelector = new CalibrationContextSelection(_targetGroup.FormationSettings.Contexts.Value, businessPipelineConfigurator, _targetGroup.ID);
            // The partial selection is read-only once the group is calibrated.
            _partialContextSelector.SetReadOnly(IsCalibrated.Value);

            if (isNeedUpdateGate)
            {
                IObservableReadOnlyList<IGate> gates = _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues;
                _gateA = gates.First(gate => gate.ID == (uint)GateID.I);
                CalibrationUtils.SetThresholdToDefaultValue(_gateA.Threshold);
                _configurationGatePositionsAccessor = new ConfigurationGatePositionsAccessor(_calibrationAcquisitionController.DataLock);
                _configurationGatePositionsAccessor.AddGate(_gateA);
                _gateA.ConfigurationType.Value = isManual ? GateConfigurationType.TwoPoints : GateConfigurationType.Pointed; // For automatic calibration, configuration must be pointed because the width is not known.

                GateAStart = _gateA.Start;
                GateAWidth = _gateA.Width;
                GateAThreshold = _gateA.Threshold;
            }

            _isPositionGateSynchroOnGateI = isPositionGateSynchro;
            _isAScanSynchroOnGateI = isAScanSynchro;

            // Without a factory, there is no readings configurator or reading setter. Leave
            // handles that case with null-conditional calls.
            if (readingConfiguratorFactory != null)
            {
                _readingsConfigurator = readingConfiguratorFactory.CreateCalibrationReadingConfigurator(_targetGroup);
                _calibrationReadingSetter = new CalibrationReadingSetter(_readingsConfigurator, new List<ReadingType>(ReadingTypes));
            }

            ConfigurePipeline(isManual);

            // Only the first capability set is used, both here and in every later Caps[0] access.
            _businessTimeCorrectedGainFactory = _businessTimeCorrectedGain.CreateFactory(_businessTimeCorrectedGain.Caps[0]);

            InitializeBusinessCurveEditors();

            _ultrasoundCorrectionTypeValue = ValueBuilderPool.Instance
                        .GetChoiceValueBuilderInstance<UltrasoundCorrectionType>(DiagnosticSingleton.HandlePropertyLogging)
                        .SetValue(() => _targetGroup.UltrasoundCorrectionType?.Value ?? UltrasoundCorrectionType.UncorrectedPath)
                        .SetAvailableItemsExternal(new LocalObservableList<UltrasoundCorrectionType>(_targetGroup.UltrasoundCorrectionType.AvailableValues))
                        .SetReadOnly(true)
                        .BuildResult();
            // InitializeUnitConverter must run before UpdateModelCurves, because each model curve
            // is bound to _positionModelToBusinessConverter. The business editors created above
            // must also exist, because the curves are built from them.
            InitializeUnitConverter();
            UpdateModelCurves(true);
            ClearLastAddedPointByContextRange();
            // This needs _curvesList to be filled. It turns modification by context on when the
            // contexts hold different numbers of points.
            UpdateIsModificationByContext();

            if (isManual)
            {
                UpdateGateDisplacement(_curveData.CurrentSelection.Value);
            }

            // This is a snapshot of the business curves per context ID, handed to the subprocess
            // at start.
            Dictionary<uint, IReadOnlySizingCurve> businessCurveDictionary = _businessCurveEditors.ToDictionary(c => c.Key, c => c.Value.Curve);

            BeginTimeCorrectedGainCalibration(businessCalibration, businessCurveDictionary);
            // This flag is set only after the calibration subprocess exists. Until then, every
            // member guarded by _isInitialized returns null or throws. GetContextIds also sees a
            // null ContextSelector here, so during construction it always uses the first-to-last
            // range.
            _isInitialized = true;

            if (isNeedLayout)
            {
                // The layout is built after _isInitialized is set because the automatic,
                // non-ultrasound factory reads AmplitudeTolerance, which is null before
                // initialization.
                _layoutDisplayed = CreateLayout();
            }
        }

        private void ConfigurePipeline(bool isManual)
        {
            // The gate synchronization window is added even for an acquisition pipeline
            // configurator. Only the envelope and tracking setup below is skipped for it.
            AddGateSynchronizationPipelineConfigurationIfRequired();

            if (_isAcquisitionPipelineConfigurator)
            {
                return;
            }

            IReadOnlyList<uint> contextIds = GetContextIds();
            PipelineConfigurationKey pipelineConfigurationKeySecond = PipelineConfigurationKey.Create(DataType.TRIE_MCSURFACE, _targetGroup.ID, (uint)GateID.I);

            IMultiContextCScanEnvelopeConfigurator contextCScanEnvelopeConfiguratorSecond = _businessPipelineConfigurator.MultiContextEnvelopeCScanData[pipelineConfigurationKeySecond];
            contextCScanEnvelopeConfiguratorSecond.SetDataType(Model.Data.DataType.AmplitudeVsDistance, EchoType.Rf);
            contextCScanEnvelopeConfiguratorSecond.SetSourceGate(GateID.I);
            contextCScanEnvelopeConfiguratorSecond.SetGateEventType(Gate.GateEventType.Maximum);
            contextCScanEnvelopeConfiguratorSecond.SetContexts(contextIds);
            contextCScanEnvelopeConfiguratorSecond.SetAScanSynchronization(_targetGroup.AScanSynchronization.Value);

            IGroupDataAccessor accessorSecond = contextCScanEnvelopeConfiguratorSecond.RegisterCycleDataHandler(_calibrationAcquisitionController.WriteData);
            _calibrationAcquisitionController.SetSecondEnvelopeGroupDataAccessor(accessorSecond);

            ISingleContextCScanDataConfigurator cScanDataConfigurator = _businessPipelineConfigurator.SingleContextCScanData[DataType.TRANSMISSIONREFLEXION_TRACKING, _targetGroup.ID];
            cScanDataConfigurator.SetContextSource(_contextSelector.Contexts.Value.ID);

            IGroupDataAccessor accessor;
            if (isManual)
            {
                cScanDataConfigurator.SetContextSourceNormal(_targetGroup.FormationSettings.Contexts.Value.ContextSelector.Contexts.Value.ID);
            }
            else
            {
                cScanDataConfigurator.SetAmplitudeContextTracking(GateID.I, SourceContextConfiguration.SourceCondition.Maximum);
                PipelineConfigurationKey pipelineConfigurationKeyFirst = PipelineConfigurationKey.Create(DataType.TRIE_MCSURFACE, _targetGroup.ID);
                IMultiContextCScanEnvelopeConfigurator contextCScanEnvelopeConfiguratorFirst = _businessPipelineConfigurator.MultiContextEnvelopeCScanData[pipelineConfigurationKeyFirst];
                contextCScanEnvelopeConfiguratorFirst.SetDataType(Model.Data.DataType.AttenuationCorrection);
                contextCScanEnvelopeConfiguratorFirst.SetSourceGate(GateID.I);
                contextCScanEnvelopeConfiguratorFirst.SetGateEventType(Gate.GateEventType.Maximum);
                contextCScanEnvelopeConfiguratorFirst.SetContexts(contextIds);
                contextCScanEnvelopeConfiguratorFirst.SetAScanSynchronization(_targetGroup.AScanSynchronization.Value);

                IGroupDataAccessor accessorFirst = contextCScanEnvelopeConfiguratorFirst.RegisterCycleDataHandler(_calibrationAcquisitionController.WriteData);
                _calibrationAcquisitionController.SetFirstEnvelopeGroupDataAccessor(accessorFirst);
            }

            accessor = cScanDataConfigurator.RegisterCycleDataHandler(_calibrationAcquisitionController.WriteData);
            _calibrationAcquisitionController.SetCScanGroupDataAccessor(accessor);
        }

        private void AddGateSynchronizationPipelineConfigurationIfRequired()
        {
            if (!_isPositionGateSynchroOnGateI || _isAScanSynchroOnGateI)
            {
                return;
            }

            // An acquisition configurator has its read-only flags cleared before the change and
            // its configuration applied again afterwards.
            if (_isAcquisitionPipelineConfigurator)
            {
                _businessPipelineConfigurator.ClearReadOnlyFlags();
            }

            IGateWindowConfigurator configurator = _businessPipelineConfigurator.GateWindows[DataType.TRANSMISSIONREFLEXION_TRACKING, _targetGroup.ID];
            configurator.SwapGateIds(new ushort[] { (ushort)GateID.I });
            configurator.SetUltrasoundCorrectionType(UltrasoundPositionCorrectionType.BeamPathRefracted);

            IGroupDataAccessor accessor = configurator.RegisterCycleDataHandler(_calibrationAcquisitionController.WriteData);
            _calibrationAcquisitionController.SetGateSynchronizationGroupDataAccessor(accessor);

            if (_isAcquisitionPipelineConfigurator)
            {
                _businessPipelineConfigurator.ApplyConfiguration();
            }
        }

        private void RemoveGateSynchronizationPipelineConfiguration()
        {
            // The configuration is applied again only if it was applied before the removal.
            bool wasConfigurationApplied = _businessPipelineConfigurator.IsConfigurationApplied;
            if (wasConfigurationApplied)
            {
                _businessPipelineConfigurator.ClearReadOnlyFlags();
            }

            PipelineConfigurationKey key = PipelineConfigurationKey.Create(DataType.TRANSMISSIONREFLEXION_TRACKING, _targetGroup.ID);
            _businessPipelineConfigurator.GateWindows.Remove(key);

            if (wasConfigurationApplied)
            {
                _businessPipelineConfigurator.ApplyConfiguration();
            }
        }

        private UltrasoundCorrectionType GetGateAUltrasoundCorrectionType()
        {
            IGate gateA = _gateA;
            // A pointed gate, which automatic mode always uses, works in uncorrected path.
            // Otherwise the corrected path model is used.
            UltrasoundCorrectionType ultrasoundCorrectionType = gateA != null && gateA.ConfigurationType.Value == GateConfigurationType.Pointed
                    ? UltrasoundCorrectionType.UncorrectedPath
                    : UltrasoundCorrectionType.CorrectedPathBeamInColumnSpecimenModel313232;
            return ultrasoundCorrectionType;
        }

        private void InitializeUnitConverter()
        {
            // The converters start on the refracted angle of context 0.
            // OnSelectedContextIdPropertyChanged moves them to the selected context.
            IBoundedValue<double> refractedAngleValue = _targetGroup.BusinessPhasedArrayConventionalGroup.Contexts[0].BeamPositioning.RefractedAngle;
            IBoundedValue<double> soundSpeedValue = _targetGroup.BusinessPhasedArrayConventionalGroup.Velocity.TotalVelocity;

            // This stays null when no gate was set up, which happens when isNeedUpdateGate is
            // false.
            _trueDepthToSoundPathConverter = null;

            if (_gateA != null)
            {
                UltrasoundCorrectionType ultraSoundCorrectionType = GetGateAUltrasoundCorrectionType();

                // The correction type is captured once as a fixed value. Later changes to the gate
                // configuration type do not update this converter.
                IObservableValue<UltrasoundCorrectionType> gateAUltrasoundCorrectionTypeValue =
                    ValueBuilderPool.Instance.GetObservableValueBuilderInstance<UltrasoundCorrectionType>()
                        .SetValue(ultraSoundCorrectionType).BuildResult();

                // Model gate properties are in path to aim at a better Ascan range estimation by default
                _trueDepthToSoundPathConverter = new ModelUltrasoundUnitConverter(
                    gateAUltrasoundCorrectionTypeValue,
                    soundSpeedValue,
                    Units.Instance.DistanceUnitType.Value,
                    PathCorrectionType.Uncorrected,
                    AngleCorrectionType.AxisRefracted,
                    refractedAngleValue);
            }

            _positionModelToBusinessConverter = new ModelUltrasoundUnitConverter(
                _ultrasoundCorrectionTypeValue,
                soundSpeedValue,
                UnitType.Second,
                PathCorrectionType.Corrected,
                AngleCorrectionType.Uncorrected,
                refractedAngleValue);
        }

        private void BeginTimeCorrectedGainCalibration(ICalibrationService businessCalibration, Dictionary<uint, IReadOnlySizingCurve> businessCurveDictionary)
        {
            _subProcessBusinessCalibration = businessCalibration.BeginTimeCorrectedGainCalibration(
                _businessTimeCorrectedGain.Caps[0],
                _targetGroup.BusinessPhasedArrayConventionalGroup,
                _targetGroup.FormationSettings.Contexts.Value.ExtractIds(),
                _isPositionGateSynchroOnGateI,
                businessCurveDictionary,
                _specimenAttenuationFactor);

            NumericPropertyBuilder<double> numericPropertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);

            // The predefined gain steps are 0.1, 0.5, 1, 2 and 6 dB. Both properties start on the
            // 1 dB step.
            PredefinedStrategy<double> increment = new PredefinedStrategy<double>(new double[] { 0.1, 0.5, 1, 2, 6 }, numericPropertyBuilder.NotificationLock);

            // On the first call, the gain properties are built. On a restart, the existing
            // properties are rebound to the new subprocess values, so holders of GeneralGain and
            // GainOffset keep the same objects.
            if (_gainOffset == null)
            {
                _gainOffset = numericPropertyBuilder.Reset()
                    .SetUnit(UnitType.Decibel)
                    .SetSourceValue(_subProcessBusinessCalibration.TCGGain)
                    .SetIncrementPreDefined(increment)
                    .SetDecimalDigits(1)
                    .BuildResult(nameof(GainOffset));
                _gainOffset.UpdateDebugInformation(GetType().FullName, "BeginTimeCorrectedGainCalibration");

                _gainOffset.IncrementsChoice.Value = 1.0;
            }
            else
            {
                _gainOffset.BoundedValue = _subProcessBusinessCalibration.TCGGain;
            }

            if (_gain == null)
            {
                _gain = numericPropertyBuilder.Reset()
                    .SetUnit(UnitType.Decibel)
                    .SetSourceValue(_subProcessBusinessCalibration.BaseGain)
                    .SetIncrementPreDefined(increment)
                    .SetDecimalDigits(1)
                    .BuildResult("Gain");

                _gain.UpdateDebugInformation(GetType().FullName, "BeginTimeCorrectedGainCalibration");

                _gain.IncrementsChoice.Value = 1.0;
            }
            else
            {
                _gain.BoundedValue = _subProcessBusinessCalibration.BaseGain;
            }
        }

        private void OnGainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(_targetGroup.TotalGain.Value))
            {
                return;
            }

            // This keeps base gain plus TCG gain equal to the total gain. For example, a total of
            // 40 dB and a TCG of 12 dB give a base of 28 dB.
            _subProcessBusinessCalibration.BaseGain.Value = _targetGroup.TotalGain.Value - _subProcessBusinessCalibration.TCGGain.Value;

            // The acquired envelopes are cleared after each total gain change.
            ClearEnvelope();
        }

        private void UpdateIsModificationByContext()
        {
            // With an empty list, count is -1 and Any finds nothing, so modification by context is
            // set to false.
            int count = _curvesList.Any() ? _curvesList.First().Count : -1;
            bool isInGain = _curvesList.Any(x => x.Count != count);
            _targetGroup.SafeUpdateIsModificationByContext(isInGain);
        }

        private void InitializeBusinessCurveEditors()
        {
            if (!IsCalibrated.Value)
            {
                CreateNewBusinessEditors();
            }
            else
            {
                UpdateBusinessCurveEditorsFromBusinessContexts();
            }
        }

        private void CreateNewBusinessEditors()
        {
            _businessCurveEditors = new Dictionary<uint, ITimeCorrectedGainCurveEditor>();

            foreach (IContext context in _targetGroup.BusinessPhasedArrayConventionalGroup.Contexts)
            {
                ITimeCorrectedGainCurve curve = _businessTimeCorrectedGainFactory.CreateDefaultCurve(_isPositionGateSynchroOnGateI);
                var timeCorrectedGainCurveEditor = _businessTimeCorrectedGainFactory.CreateEditor(curve, _targetGroup.ID, context.ID, _specimenAttenuationFactor);
                _businessCurveEditors.Add(context.ID, timeCorrectedGainCurveEditor);
            }
        }

        private void UpdateBusinessCurveEditorsFromBusinessContexts()
        {
            _businessCurveEditors = _businessTimeCorrectedGainFactory.CreateEditors(
                _targetGroup.BusinessPhasedArrayConventionalGroup.Contexts,
                _targetGroup.ID,
                _specimenAttenuationFactor);
        }

        /// <summary>
        /// This rebuilds the editors only for the concerned contexts, from the subprocess's current
        /// result. Editors for all other contexts are dropped from the dictionary until the next
        /// full rebuild. The resulting curves are then handed back to the subprocess.
        /// </summary>
        private void SynchronizeBusinessCurveEditorsWithSubProcessCalibrationCurves()
        {
            if (_businessCurveEditors == null)
            {
                _businessCurveEditors = new Dictionary<uint, ITimeCorrectedGainCurveEditor>();
            }
            else
            {
                _businessCurveEditors.Clear();
            }

            IReadOnlyList<uint> targetGroupConcernedContextIds = GetContextIds();
            IEnumerable<IContext> contexts = targetGroupConcernedContextIds?.Select(
                contextId => _targetGroup.BusinessPhasedArrayConventionalGroup.Contexts[(int)contextId])
                .ToList();

            foreach (IContext context in contexts ?? _targetGroup.BusinessPhasedArrayConventionalGroup.Contexts)
            {
                ITimeCorrectedGainCurveEditor timeCorrectedGainCurveEditor = _businessTimeCorrectedGainFactory.CreateEditor(
                    _subProcessBusinessCalibration.CurrentResult.Value.Curves[context.ID],
                    _targetGroup.ID,
                    context.ID,
                    _specimenAttenuationFactor);
                _businessCurveEditors.Add(context.ID, timeCorrectedGainCurveEditor);
            }

            Dictionary<uint, IReadOnlySizingCurve> businessCurveDictionary = _businessCurveEditors.ToDictionary(c => c.Key, c => c.Value.Curve);
            _subProcessBusinessCalibration.SetCurves(businessCurveDictionary);
        }

        private void UpdateModelCurves(bool isInitOrReset)
        {
            List<IContext> ctxs;
            if (isInitOrReset)
            {
                ctxs = _targetGroup.BusinessPhasedArrayConventionalGroup.Contexts.ToList();

                // This creates one null slot per context. Curves are stored at the index equal to
                // their context ID, so context IDs must fall in 0..Count-1. Without the reset
                // flag, only the slots of the concerned contexts are replaced.
                _curvesList = new List<TimeCorrectedGainCurve>(new TimeCorrectedGainCurve[ctxs.Count]);
            }
            else
            {
                IReadOnlyList<uint> targetGroupConcernedContextIds = GetContextIds();
                ctxs = targetGroupConcernedContextIds?.Select(contextId => _targetGroup.BusinessPhasedArrayConventionalGroup.Contexts[(int)contextId]).ToList();
            }

            if (ctxs == null)
            {
                return;
            }

            foreach (IContext context in ctxs)
            {
                ITimeCorrectedGainCurveEditor businessCurveEditor = _businessCurveEditors[context.ID];
                TimeCorrectedGainCurve newCurvesData = new TimeCorrectedGainCurve(businessCurveEditor.Curve.Points.Count);
                newCurvesData.InitializeContextSource(businessCurveEditor, _positionModelToBusinessConverter.UltrasoundUnitConverter);

                _curvesList[(int)context.ID] = newCurvesData;
            }

            // Handlers are detached from the curve that was displayed before. They are attached
            // again only after _curveData points at the new curve, so the old curve stops
            // notifying this editor.
            RemoveCurveDataNotifications();

            UpdateCurveData();

            AddCurveDataNotifications();
        }

        /// <summary>
        /// This records the mean position of the point at insertIndex across the concerned
        /// contexts, together with the first and last context angles. For example, positions 10, 12
        /// and 14 give 12. An empty range gives 0 / 0, which is NaN.
        /// </summary>
        private void AddLastAddedPointByContextRange(int insertIndex)
        {
            IReadOnlyList<uint> ctxIds = GetContextIds();

            double firstAngle = _firstContextSelector.CurrentContextAngle.Value;
            double lastAngle = _lastContextSelector.CurrentContextAngle.Value;

            // GetPositionByAngle changes the shared converter's angle for each context, so the
            // original angle is saved here and restored afterwards.
            double savedAngle = _positionModelToBusinessConverter.UltrasoundUnitConverter.Angle;

            uint beamCount = (uint)ctxIds.Count;
            double position = ctxIds.Sum(ctxId =>
                                    GetPositionByAngle(_curvesList[(int)ctxId].InternalPointsList[insertIndex].Position, (int)ctxId)) / beamCount;

            _positionModelToBusinessConverter.UltrasoundUnitConverter.Angle = savedAngle;

            LastContextAveragePoints.Add(Tuple.Create(firstAngle, lastAngle, position));
        }

        private double GetPositionByAngle(INumericProperty<double> position, int contextId)
        {
            IBoundedValue<double> refractedAngleValue = _targetGroup.BusinessPhasedArrayConventionalGroup.Contexts[contextId].BeamPositioning.RefractedAngle;
            // The curves were built with this shared converter. Its angle is set to this context's
            // refracted angle before the position is read.
            _positionModelToBusinessConverter.UltrasoundUnitConverter.Angle = refractedAngleValue.Value;

            double pointPosition = position.Value;
            return pointPosition;
        }

        private void ClearLastAddedPointByContextRange()
        {
            LastContextAveragePoints.Clear();
        }

        private void AddCurveDataNotifications()
        {
            foreach (TimeCorrectedGainPoint sizingPointEditor in _curveData.InternalPointsList)
            {
                sizingPointEditor.PointPropertiesChanged += OnPointPropertyChanged;
            }

            // Collection and selection changes are followed only in manual mode.
            // RemoveCurveDataNotifications mirrors this.
            if (!_isManual)
            {
                return;
            }

            _curveData.CollectionChanged += OnCurveDataCollectionChanged;
            _curveData.CurrentSelection.PropertyChanged += OnCurrentPointChanged;
        }

        private void RemoveCurveDataNotifications()
        {
            if (_curveData == null)
            {
                return;
            }

            if (_isManual)
            {
                _curveData.CurrentSelection.PropertyChanged -= OnCurrentPointChanged;
                _curveData.CollectionChanged -= OnCurveDataCollectionChanged;
            }

            foreach (TimeCorrectedGainPoint sizingPointEditor in _curveData.InternalPointsList)
            {
                sizingPointEditor.PointPropertiesChanged -= OnPointPropertyChanged;
            }
        }

        private void OnCurrentPointChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the selected point itself move the gate.
            if (!e.PropertyName.Equals("Value"))
            {
                return;
            }

            SetCurrentPointInContextCurve();
            UpdateGateDisplacement(_curveData.CurrentSelection.Value);
        }

        private void SetCurrentPointInContextCurve()
        {
            // The selection is copied by index into the selected context's model curve. It is
            // skipped when the point counts differ, because the indexes would not match.
            if (_contextSelector.Contexts.Value.TimeCorrectedGainCurve.Value.CurrentSelection.AvailableValues.Count != _curveData.CurrentSelection.AvailableValues.Count)
            {
                return;
            }

            ISignalCorrectionByPositionCurve modelCurrentCurve = _contextSelector.Contexts.Value.TimeCorrectedGainCurve.Value;
            int index = _curveData.CurrentSelection.AvailableValues.ToList().IndexOf(_curveData.CurrentSelection.Value);
            ISizingPointEditor businessPoint = _contextSelector.Contexts.Value.TimeCorrectedGainCurve.Value.CurrentSelection.AvailableValues[index];
            modelCurrentCurve.CurrentSelection.Value = businessPoint;
        }

        /// <summary>
        /// Update gate displacement.
        /// </summary>
        /// <param name="point">the point to position to.</param>
        protected virtual void UpdateGateDisplacement(ISizingPointEditor point)
        {
            if (point == null)
            {
                return;
            }

            double gateWidth = UnitUtils.Convert(DefaultValues.GateAWidthInMillimeter, UnitType.Millimeter, Units.Instance.DistanceUnitType.Value);

            double synchronizedPositionOffset = GetSynchronizedPositionOffset();

            // The gate is centred on the point with the default width, shifted by the
            // synchronization offset, then converted to sound path. For example, a point at 30
            // with a width of 4 and no offset gives a start of 28 before conversion.
            _gateA.Start.Value = _trueDepthToSoundPathConverter.UltrasoundUnitConverter.Convert(point.Position.Value - gateWidth / 2 + synchronizedPositionOffset);
            _gateA.Width.Value = _trueDepthToSoundPathConverter.UltrasoundUnitConverter.Convert(gateWidth);
        }

        private void OnCurveDataCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _isAddPointAvailableValue.Value = CanAddPoint();
            // The add-point flag is refreshed first. Only Add and Remove actions are handled;
            // Reset, Replace and Move throw.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (TimeCorrectedGainPoint v in e.OldItems)
                        {
                            v.PointPropertiesChanged -= OnPointPropertyChanged;
                        }

                        break;
                    }

                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (TimeCorrectedGainPoint v in e.NewItems)
                        {
                            v.PointPropertiesChanged += OnPointPropertyChanged;
                        }

                        break;
                    }

                default:
                    throw new NotImplementedException();
            }
        }

        private bool CanAddPoint()
        {
            // Whether a point can be added is decided by the business editor of the selected
            // context.
            return _businessCurveEditors[_contextSelector.Contexts.Value.ID].CanAddPoint();
        }

        internal void OnPointPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is ISizingPointEditor changedPoint))
            {
                return;
            }

            // In modification by context, only the edited curve is re-sorted. Otherwise the edit
            // is copied to the same point index on every context curve.
            if (IsModificationByContext.Value)
            {
                _isAcceptCalibrationAvailableValue.Value = true;

                if (e.PropertyName == nameof(changedPoint.Position))
                {
                    // Handlers are detached while the curve is re-sorted, so events raised by the
                    // reordering do not re-enter this handler.
                    RemoveCurveDataNotifications();
                    _curveData.UpdateOrder();
                    AddCurveDataNotifications();
                }
            }
            else
            {
                switch (e.PropertyName)
                {
                    case nameof(changedPoint.Value):
                        _isAcceptCalibrationAvailableValue.Value = true;
                        UpdateGain(changedPoint);

                        break;
                    case nameof(changedPoint.Position):
                        _isAcceptCalibrationAvailableValue.Value = true;
                        UpdatePosition(changedPoint);
                        UpdateGateDisplacement(_curveData.CurrentSelection.Value);

                        break;
                    case nameof(changedPoint.IsSelectedForDeletion):
                        UpdateIsSelectedForDeletion(changedPoint);

                        break;
                    // Only Value, Position and IsSelectedForDeletion changes are expected. Any
                    // other property throws.
                    default:
                        throw new NotImplementedException();
                }
            }

            // The current result is applied after every point edit, so the business side follows
            // the model.
            _subProcessBusinessCalibration.CurrentResult.Value.Apply();
            SetCurrentPointInContextCurve();
        }

        private void UpdateGain(ISizingPointEditor changedPoint)
        {
            int index = _curveData.ToList().IndexOf(changedPoint);
            double newGain = changedPoint.Value.Value;
            foreach (TimeCorrectedGainCurve curve in _curvesList)
            {
                // Curves with fewer points than the edited index are skipped.
                if (index < curve.Count)
                {
                    curve.CurrentSelection.Value = curve[index];
                    curve[index].Value.Value = newGain;
                }
            }
        }

        private void UpdatePosition(ISizingPointEditor changedPoint)
        {
            int index = _curveData.ToList().IndexOf(changedPoint);
            double newPosition = changedPoint.Position.Value;
            RemoveCurveDataNotifications();

            foreach (TimeCorrectedGainCurve curve in _curvesList)
            {
                // The displayed curve already holds the new position. The other curves are updated
                // and then every curve is re-sorted.
                if (!curve.Equals(_curveData) && index < curve.Count)
                {
                    curve.CurrentSelection.Value = curve[index];
                    curve[index].Position.Value = newPosition;
                }

                curve.UpdateOrder();
            }

            // _curveData is fetched again from the selected context's slot, and listeners are told
            // that the displayed curve changed.
            _curveData = _curvesList.ElementAt(_contextSelector.SelectedContextID.Value);
            CurveDataChanged?.Invoke(this, EventArgs.Empty);

            AddCurveDataNotifications();
        }

        private void UpdateIsSelectedForDeletion(ISizingPointEditor changedPoint)
        {
            int index = _curveData.ToList().IndexOf(changedPoint);
            bool isSelectedForDeletion = changedPoint.IsSelectedForDeletion.Value;
            foreach (TimeCorrectedGainCurve curve in _curvesList)
            {
                // Every curve must have a point at this index, because there is no length check
                // here.
                curve[index].IsSelectedForDeletion.Value = isSelectedForDeletion;
            }
        }

        private void OnSelectedContextIdPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RemoveCurveDataNotifications();

            // Both converters take the new context's refracted angle before the displayed curve is
            // switched.
            _positionModelToBusinessConverter.UltrasoundUnitConverter.Angle = _contextSelector.CurrentContextAngle.Value;
            if (_trueDepthToSoundPathConverter != null)
            {
                _trueDepthToSoundPathConverter.UltrasoundUnitConverter.Angle = _contextSelector.CurrentContextAngle.Value;
            }

            UpdateCurveData();
            SetCurrentPointInContextCurve();
            AddCurveDataNotifications();
            // The gate is not moved when the formation is TOFD by beam.
            if (_isManual && _targetGroup.FormationSettings?.Type?.Value != FormationType.TOFDByBeam)
            {
                UpdateGateDisplacement(_curveData.CurrentSelection.Value);
            }
        }

        private void UpdateCurveData()
        {
            // The selected context ID is used directly as the index into _curvesList.
            _curveData = _curvesList.ElementAt(_contextSelector.SelectedContextID.Value);
            CurveDataChanged?.Invoke(this, EventArgs.Empty);
        }

        private IInternalLayout CreateLayout()
        {
            SetupLayoutDispositionConverter layoutDispositionConverter = new SetupLayoutDispositionConverter();

            // Manual and automatic modes use different dispositions. An ultrasound group uses the
            // DAC/TCG UT disposition in either mode.
            LayoutRoot roots = _isManual ?
                layoutDispositionConverter.Convert(LayoutDispositionDatabase.TcgCalibration) :
                layoutDispositionConverter.Convert(LayoutDispositionDatabase.TcgAutomaticCalibration);

            bool isUltrasound = _targetGroup.GroupTechnology.Value == Technology.Ultrasound;
            LayoutRoot utRoots = isUltrasound ?
                layoutDispositionConverter.Convert(LayoutDispositionDatabase.CreateDacTcgCalibrationUt(true)) :
                roots;
            
            // In manual mode or for an ultrasound group, the factory uses the single-context
            // selector. Otherwise it uses the partial selection together with the amplitude
            // tolerance.
            IScanConfigurationFactory configurationProvider = _isManual || isUltrasound
                ? new CalibrationScanConfigurationFactory(_contextSelector, _groupSelector, _displaySesttings, _palettes, _emptyCyclePublisher, FirstContext.CurrentContextAngle, LastContext.CurrentContextAngle, true, _isPositionGateSynchroOnGateI)
                : new CalibrationScanConfigurationFactory(_partialContextSelector, _groupSelector, new List<INumericProperty<double>>(), null, AmplitudeTolerance, _displaySesttings, _businessPipelineConfigurator, GateID.I, _palettes, _emptyCyclePublisher, 0, FirstContext.CurrentContextAngle, LastContext.CurrentContextAngle, true, _isPositionGateSynchroOnGateI);
            // The zoom command throws if a zoom is set.
            LayoutBuilder builder = new LayoutBuilder(configurationProvider, _mergedAxisUpdater, _businessPipelineConfigurator, null, null, new NullZoomCommand{ThrowOnSet = true}, () => false);
            return builder.Build(utRoots);
        }

        private void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("Uninitialized calibration cannot be used.");
            }
        }

        /// <summary>
        /// Accepts the calibration of the curve.
        /// </summary>
        public void AcceptCalibration()
        {
            EnsureInitialized();
            SetTargetGroupContextCurvesToBusinessSubProcess();

            // The model curves of the concerned contexts are pushed to the subprocess before its
            // result is applied. Acceptance is then disabled until the next edit.
            _subProcessBusinessCalibration.CurrentResult.Value.Apply(null, true);

            SetCurrentPointInContextCurve();

            if (_isManual)
            {
                UpdateGateDisplacement(_curveData.CurrentSelection.Value);
            }

            _isAcceptCalibrationAvailableValue.Value = false;
        }

        private void SetTargetGroupContextCurvesToBusinessSubProcess()
        {
            Dictionary<uint, IReadOnlySizingCurve> modifiedCurves = new Dictionary<uint, IReadOnlySizingCurve>();
            IReadOnlyList<uint> targetGroupConcernedContextIds = GetContextIds();
            IEnumerable<IContext> contexts = targetGroupConcernedContextIds?.Select(
                contextId => _targetGroup.BusinessPhasedArrayConventionalGroup.Contexts[(int)contextId]).ToList();

            foreach (IContext context in contexts ?? _targetGroup.BusinessPhasedArrayConventionalGroup.Contexts)
            {
                modifiedCurves.Add(context.ID, _businessCurveEditors[context.ID].Curve);
            }

            _subProcessBusinessCalibration.SetCurves(modifiedCurves);
        }

        /// <summary>
        /// Leaves calibration state.
        /// </summary>
        public void LeaveCalibrationState()
        {
            Leave();
        }

        /// <summary>
        /// Removes Selected ponits from curve.
        /// </summary>
        public void RemoveSelected()
        {
            if (!IsRemoveSelectedAvailable.Value)
            {
                throw new ArgumentException("Remove point is not available");
            }

            List<int> pointIndexes = new List<int>();

            // In manual mode, every point flagged for deletion is removed, using its index in the
            // selection's available values. In automatic mode, only the currently selected point
            // is removed.
            if (_isManual)
            {
                List<ISizingPointEditor> availablePoints = _curveData.CurrentSelection.AvailableValues.ToList();
                pointIndexes = _curveData
                           .Where(x => x.IsSelectedForDeletion.Value)
                           .Select(p => availablePoints.IndexOf(p)).ToList();
            }
            else if (_curveData.CurrentSelection?.Value != null)
            {
                int index = _curveData.ToList().IndexOf(_curveData.CurrentSelection.Value);
                if (index != -1)
                {
                    pointIndexes.Add(index);
                }
            }

            if (pointIndexes.Any())
            {
                foreach (uint contextId in GetContextIds())
                {
                    _curvesList[(int)contextId].RemovePoint(pointIndexes);
                }

                // Each removal drops the most recent average marker, if one exists.
                if (LastContextAveragePoints.Any())
                {
                    LastContextAveragePoints.Remove(LastContextAveragePoints.Last());
                }
            }

            // In automatic mode, only one removal is allowed between envelope adds.
            // TryAddPointUsingEnvelope turns removal back on.
            if (!_isManual)
            {
                _isRemoveSelectedAvailable = false;
            }

            _isAddPointAvailableValue.Value = CanAddPoint();
            // In automatic mode, acceptance stays possible only while at least one average marker
            // remains.
            _isAcceptCalibrationAvailableValue.Value = _isManual || LastContextAveragePoints.Any();
            _subProcessBusinessCalibration.CurrentResult.Value.Apply();
        }

        /// <summary>
        /// Clears envelope.
        /// </summary>
        public void ClearEnvelope()
        {
            EnsureInitialized();

            // Only envelopes whose configurators exist for this group are cleared.
            IConfiguratorSelector<ISingleContextAScanConfigurator> dicASinglescan = _businessPipelineConfigurator.SingleContextAScan;
            if (dicASinglescan.ContainsKey(DataType.RF_COLLECTION, _targetGroup.ID))
            {
                dicASinglescan[DataType.RF_COLLECTION, _targetGroup.ID].ClearEnvelope();
            }

            IConfiguratorSelector<IMultiContextCScanEnvelopeConfigurator> dicEnvelopCScan = _businessPipelineConfigurator.MultiContextEnvelopeCScanData;
            if (dicEnvelopCScan.ContainsKey(DataType.TRIE_MCSURFACE, _targetGroup.ID))
            {
                dicEnvelopCScan[DataType.TRIE_MCSURFACE, _targetGroup.ID].ClearEnvelope();
            }
        }

        /// <summary>
        /// Resets calibration.
        /// </summary>
        public void Reset()
        {
            EnsureInitialized();

            // The activation state is captured only on the first reset. A later reset would
            // otherwise record the false value set just below. Leave restores the captured state
            // when the group is calibrated.
            if (!_wasReferenceGainActivatedBeforeReset.HasValue)
            {
                _wasReferenceGainActivatedBeforeReset = _targetGroup.InternalAmplitudeSettings.IsReferenceGainActivated.Value;
            }

            _targetGroup.InternalAmplitudeSettings.IsReferenceGainActivated.Value = false;

            // The business TCG is reset first. The subprocess is then restarted with an empty
            // curve set, and only after that are the editors rebuilt. When the group is no longer
            // calibrated, the rebuild yields default curves.
            ResetBusinessTimeCorrectedGain();
            RestartCalibrationSubprocess();

            InitializeBusinessCurveEditors();
            // The old model curves are disposed before the list is rebuilt with one slot per
            // context.
            ClearAndDisposeCurveListContent();

            UpdateModelCurves(true);
            ClearLastAddedPointByContextRange();
            SetTargetGroupContextCurvesToBusinessSubProcess();

            _subProcessBusinessCalibration.CurrentResult.Value.Apply();

            _isAcceptCalibrationAvailableValue.Value = false;
            if (_isManual)
            {
                UpdateGateDisplacement(_curveData.CurrentSelection.Value);
            }
        }

        private void ClearAndDisposeCurveListContent()
        {
            foreach (TimeCorrectedGainCurve timeCorrectedGainCurve in _curvesList)
            {
                timeCorrectedGainCurve.Dispose();
            }
            // The list is empty after this until UpdateModelCurves refills it.
            _curvesList.Clear();
        }

        /// <summary>
        /// When leaving an uncalibrated group, its changes are discarded through Reset. When
        /// leaving a calibrated group, the reference gain activation captured by Reset is restored.
        /// </summary>
        public void Leave()
        {
            EnsureInitialized();

            if (!IsCalibrated.Value)
            {
                Reset();
            }
            else
            {
                if (_wasReferenceGainActivatedBeforeReset.HasValue)
                {
                    _targetGroup.InternalAmplitudeSettings.IsReferenceGainActivated.Value = _wasReferenceGainActivatedBeforeReset.Value;
                }
            }

            if (_isAcquisitionPipelineConfigurator)
            {
                RemoveGateSynchronizationPipelineConfiguration();
            }

            // Leaved is raised before teardown, so its handlers still see an initialized editor.
            // After teardown, a second call to Leave throws.
            Leaved?.Invoke();

            _targetGroup.TotalGain.PropertyChanged -= OnGainPropertyChanged;
            _contextSelector.SelectedContextID.PropertyChanged -= OnSelectedContextIdPropertyChanged;
            _layoutDisplayed?.Dispose();
            _calibrationReadingSetter?.SetCurrentReadings(new List<ReadingType>());
            _isInitialized = false;
            _referenceAmplitude?.Dispose();
            _subProcessBusinessCalibration = null;
            _gain?.Dispose();
            _gainOffset?.Dispose();
            _gain = null;
            _gainOffset = null;
            _configurationGatePositionsAccessor?.Dispose();
            _partialContextSelector.Dispose();
            _readingsConfigurator?.Dispose();
            _positionModelToBusinessConverter?.Dispose();
            _trueDepthToSoundPathConverter?.Dispose();
        }

        /// <summary>
        /// Tries to add point.
        /// </summary>
        /// <returns/>
        public SignalCorrectionByPositionAddPointResult TryAddPoint()
        {
            SignalCorrectionByPositionAddPointResult result = new SignalCorrectionByPositionAddPointResult(SignalCorrectionByPositionAddPointResult.ResultType.Success, null);

            // The step between points is the hardware minimum time step, converted into the
            // position unit of the first point.
            double increment = ((IConverter<double, double>)((NumericProperty<double>)_curveData[0].Position).UnitConverter).Convert(_businessTimeCorrectedGain.Caps[0].MinimumTimeStep);

            // Validation failures are raised as exceptions after the result type is set. The catch
            // block keeps that type and attaches the exception.
            try
            {
                ICalibrationResult calibrationResult = _subProcessBusinessCalibration.CurrentResult.Value;

                if (calibrationResult.IsValid)
                {
                    if (!IsAddPointAvailable.Value)
                    {
                        result = new SignalCorrectionByPositionAddPointResult(SignalCorrectionByPositionAddPointResult.ResultType.CannotAddPointsBecauseOverSaturation, null);
                        throw new ArgumentException("Add point is not available");
                    }

                    double synchronizedPositionOffset = GetSynchronizedPositionOffset();
                    double synchronizedPositionOffsetInModelUnit = _positionModelToBusinessConverter.UltrasoundUnitConverter.ConvertBack(synchronizedPositionOffset);

                    IReadOnlyList<uint> targetGroupConcernedContextIds = GetContextIds();
                    // checks
                    foreach (uint contextIndex in targetGroupConcernedContextIds)
                    {
                        TimeCorrectedGainCurve curve = _curvesList[(int)contextIndex];

                        int index = curve.Count - 1;
                        double newPosition = curve[index].Position.Value + increment - synchronizedPositionOffsetInModelUnit;
                        double newGain = curve[index].Value.Value;

                        if (IsPositionConflicted(curve, newPosition))
                        {
                            result = new SignalCorrectionByPositionAddPointResult(SignalCorrectionByPositionAddPointResult.ResultType.UnableToAddPointPositionToConflicted, null);
                            throw new ArgumentException("Conflicted position");
                        }

                        if (IsSlopeInvalid(curve, newGain, curve.Count, _businessTimeCorrectedGain.Caps[0]))
                        {
                            result = new SignalCorrectionByPositionAddPointResult(SignalCorrectionByPositionAddPointResult.ResultType.GainSlope, null);
                            throw new Exception("Slope is not valid");
                        }
                    }

                    foreach (uint contextId in targetGroupConcernedContextIds)
                    {
                        TimeCorrectedGainCurve curve = _curvesList[(int)contextId];

                        int index = curve.Count - 1;
                        // The new point repeats the last gain, one step further. For example, a
                        // last point at 20 with a step of 0.5 gives a new point at 20.5.
                        double position = curve[index].Position.Value + increment;
                        double gain = curve[index].Value.Value;

                        curve.Add(position, gain);
                    }

                    _subProcessBusinessCalibration.CurrentResult.Value.Apply();

                    // The newly added last point becomes the selection of the selected context's
                    // curve.
                    _contextSelector.Contexts.Value.TimeCorrectedGainCurve.Value.CurrentSelection.SelectLast();
                    _isAcceptCalibrationAvailableValue.Value = true;
                }
                else
                {
                    // An invalid calibration result adds nothing and reports that a calibration is
                    // required.
                    result = new SignalCorrectionByPositionAddPointResult(SignalCorrectionByPositionAddPointResult.ResultType.RequiredCaliberationMessage, null);
                }
            }
            catch (Exception e)
            {
                result = new SignalCorrectionByPositionAddPointResult(result.Type, e);
            }

            return result;
        }

        /// <summary>
        /// Tries to add point using envelope.
        /// </summary>
        /// <param name="isPointsAdded">output flag if points has been added</param>
        /// <returns/>
        public SignalCorrectionByPositionAddPointResult TryAddPointUsingEnvelope(out bool isPointsAdded)
        {
            SignalCorrectionByPositionAddPointResult result = new SignalCorrectionByPositionAddPointResult(SignalCorrectionByPositionAddPointResult.ResultType.Success, null);
            isPointsAdded = false;
            try
            {
                ICalibrationResult calibrationResult = _subProcessBusinessCalibration.CurrentResult.Value;

                if (calibrationResult.IsValid)
                {
                    if (!IsAddPointAvailable.Value)
                    {
                        result = new SignalCorrectionByPositionAddPointResult(SignalCorrectionByPositionAddPointResult.ResultType.CannotAddPointsBecauseOverSaturation, null);
                        throw new ArgumentException("Add point is not available");
                    }

                    ICScanDataCollectionByContext secondEnvelope = _calibrationAcquisitionController.GrabEnvelope();
                    ICScanDataCollectionByContext firstEnvelope = _calibrationAcquisitionController.GrabSecondEnvelope();

                    double synchronizedPositionOffset = GetSynchronizedPositionOffsetInSeconds();
                    int closestPointIndex;
                    TimeCorrectedGainAddPointStatus addPointStatus = _subProcessBusinessCalibration.AddPoint(
                        firstEnvelope,
                        secondEnvelope,
                        out closestPointIndex,
                        GetContextIds(),
                        synchronizedPositionOffset);
                    isPointsAdded = addPointStatus == TimeCorrectedGainAddPointStatus.Success;

                    // Updating model with business data
                    SynchronizeBusinessCurveEditorsWithSubProcessCalibrationCurves();
                    // The remove flag is set directly through its field.
                    _isRemoveSelectedAvailable = true;
                    UpdateModelCurves(false);

                    if (isPointsAdded)
                    {
                        AddLastAddedPointByContextRange(closestPointIndex);
                    }

                    // closestPointIndex is used only when it falls inside the displayed curve. A
                    // negative value leaves the selection unchanged.
                    if (closestPointIndex >= 0 && closestPointIndex < _curveData.InternalPointsList.Count)
                    {
                        _curveData.CurrentSelection.Value = _curveData.InternalPointsList[closestPointIndex];
                    }

                    // The result is applied only to the concerned contexts.
                    _subProcessBusinessCalibration.CurrentResult.Value.Apply(GetContextIds());
                    _isAcceptCalibrationAvailableValue.Value = true;
                }
                else
                {
                    result = new SignalCorrectionByPositionAddPointResult(SignalCorrectionByPositionAddPointResult.ResultType.RequiredCaliberationMessage, null);
                }
            }
            catch (Exception e)
            {
                result = new SignalCorrectionByPositionAddPointResult(result.Type, e);
            }
            finally
            {
                // This runs on success and on failure alike. It rebuilds the editors for every
                // context from the business contexts, because the synchronization step above keeps
                // only the concerned contexts.
                UpdateBusinessCurveEditorsFromBusinessContexts();
            }

            return result;
        }

        private double GetSynchronizedPositionOffset()
        {
            if (!_isPositionGateSynchroOnGateI || _isAScanSynchroOnGateI)
            {
                return 0.0;
            }

            // The crossing position is converted from metres to millimetres. For example, 0.0125 m
            // gives 12.5 mm.
            double offsetPosition = _calibrationAcquisitionController.GetAbsoluteICrossingPosition();
            return UnitUtils.Convert(offsetPosition, UnitType.Meter, UnitType.Millimeter);
        }

        private double GetSynchronizedPositionOffsetInSeconds()
        {
            if (!_isPositionGateSynchroOnGateI || _isAScanSynchroOnGateI)
            {
                return 0.0;
            }

            double offsetPosition = _calibrationAcquisitionController.GetAbsoluteICrossingPositionInSeconds();
            return offsetPosition;
        }

        /// <summary>
        /// The allowed gain change from the previous point is |step| × maximum slope. For example,
        /// a step of 2 and a slope of 3 allow the gain to move 6 up or down.
        /// </summary>
        private static bool IsSlopeInvalid(TimeCorrectedGainCurve curve, double newGain, int index, ITimeCorrectedGainCapabilities caps)
        {
            double curveGain = curve[index - 1].Value.Value;

            double currentTimeStep = caps.MinimumTimeStep;
            double gainVariationInOneStep = Math.Abs(currentTimeStep) * caps.MaximumSlope;
            double minimum = curveGain - gainVariationInOneStep;
            double maximum = curveGain + gainVariationInOneStep;
            return BaseUtil.Net.Math.Comparison.IsSmallerThan(currentTimeStep, caps.MinimumTimeStep)
                || BaseUtil.Net.Math.Comparison.IsGreaterThan(newGain, maximum)
                || BaseUtil.Net.Math.Comparison.IsSmallerThan(newGain, minimum);
        }

        private void OnReferenceAmplitudeChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // The maximum is recomputed whenever the reference amplitude's value, minimum or
            // maximum changes. The property name is compared without regard to case.
            if (string.Equals(nameof(_targetGroup.AmplitudeSettings.ReferenceAmplitude.Value), eventArgs.PropertyName, StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(nameof(_targetGroup.AmplitudeSettings.ReferenceAmplitude.Maximum), eventArgs.PropertyName, StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(nameof(_targetGroup.AmplitudeSettings.ReferenceAmplitude.Minimum), eventArgs.PropertyName, StringComparison.InvariantCultureIgnoreCase))
            {
                _amplitudeTolerance.Maximum = CalculateToleranceMaximum();
            }
        }

        /// <summary>
        /// The tolerance maximum is the smaller distance from the reference amplitude to its
        /// bounds. For example, a value of 80 with bounds 0 and 100 gives min(80, 20) = 20.
        /// </summary>
        private double CalculateToleranceMaximum()
        {
            INumericProperty<double> amplitudeReference = _targetGroup.AmplitudeSettings.ReferenceAmplitude;
            double upperLimit = amplitudeReference.Value - amplitudeReference.Minimum;
            double lowerLimit = amplitudeReference.Maximum - amplitudeReference.Value;
            return Math.Min(upperLimit, lowerLimit);
        }

        private static bool IsPositionConflicted(TimeCorrectedGainCurve curve, double position)
        {
            // Only positions equal to within double.Epsilon count as a conflict, which is
            // effectively exact equality.
            return curve.FirstOrDefault(r => Math.Abs(r.Position.Value - position) < double.Epsilon) != null;
        }

        private void ResetBusinessTimeCorrectedGain()
        {
            _businessCalibration.CreateResetCalibrationResult(_targetGroup.BusinessPhasedArrayConventionalGroup, Minoza.BusinessCore.Calibration.CalibrationType.TimeCorrectedGain).Apply(null, true);
        }

        private void RestartCalibrationSubprocess()
        {
            _businessCurveEditors.Clear();
            // The dictionary was just cleared, so the subprocess restarts with an empty curve
            // dictionary.
            var modifiedCurves = _businessCurveEditors.ToDictionary(c => c.Key, c => c.Value.Curve);
            BeginTimeCorrectedGainCalibration(_businessCalibration, modifiedCurves);
        }

        /// <summary>
        /// In manual mode with modification by context, this returns only the selected context.
        /// Otherwise it returns the inclusive range from the first selector to the last selector.
        /// For example, first 2 and last 5 give 2, 3, 4, 5. If last is below first, the list is
        /// empty.
        /// </summary>
        protected IReadOnlyList<uint> GetContextIds()
        {
            // During construction and after Leave, ContextSelector is null, so the range branch is
            // taken.
            if (_isManual && IsModificationByContext.Value && ContextSelector != null)
            {
                return new List<uint> { ContextSelector.Contexts.Value.ID };
            }
            else
            {
                int min = _firstContextSelector.SelectedContextID.Value;
                int max = _lastContextSelector.SelectedContextID.Value;

                return Enumerable.Range(min, Math.Max(0, max - min + 1)).Select(i => (uint)i).ToList();
            }
        }
    }
}
