using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Display;
using Minoza.Model.Display.Colors;
using Minoza.Model.Display.Palette;
using Minoza.Model.Inspection;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Data;
using Minoza.Model.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration;
using Minoza.Model.UltrasoundTechnology.Gate;
using System.Collections.Generic;
using Minoza.DataComponent;
using BaseUtil.Net.Extensions;
using Minoza.Model.Position;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// ChannelLayout's configuration when used for a calibration
    /// </summary>
    internal class CalibrationScanConfiguration : IAScanConfiguration, IPolylineScanConfiguration, ISectorialScanConfiguration
    {
        /// <summary>
        /// The group is read once, in the constructor. TargetGroup and every property derived from
        /// it keep that group even if the selector later changes, while CurrentGroup returns the
        /// live selector.
        /// </summary>
        private readonly IContextSelector _calibrationContextSelector;
        private readonly Model.UltrasoundTechnology.Group _currentGroupValue;
        private readonly IDisplaySettings _displaySettings;

        /// <summary>
        /// Both TCG flags are fixed at construction.
        /// </summary>
        public bool IsTCG { get; }

        public bool IsTimeCorrectedGainSynchronizedOnICrossing { get; }

        /// <inheritdoc />
        public IChoiceProperty<IGroup> CurrentGroup { get; }

        /// <inheritdoc />
        public IInternalGroup TargetGroup => _currentGroupValue;

        /// <inheritdoc />
        public IChoiceProperty<UltrasoundCorrectionType> GroupUltrasoundCorrectionType =>
            _currentGroupValue.FormationSettings.UltrasoundFormation.Value.AScanWindow.UltrasoundCorrectionType;

        /// <inheritdoc />
        public IBeamFormationPositioningProvider AngleCorrectedBeamFormationPositioningProvider =>
            _currentGroupValue.FormationSettings.UltrasoundFormation.Value.AngleCorrectedBeamFormationPositioningProvider;

        /// <inheritdoc />
        public BusinessCore.IAngleCorrectedBeamFormationPositioningProvider BusinessAngleCorrectedBeamFormationPositioningProvider =>
            _currentGroupValue.BusinessPhasedArrayConventionalGroup?.AngleCorrectedBeamFormationPositioningProvider;

        /// <inheritdoc />
        public INumericProperty<double> ProgrammedAScanRange => _currentGroupValue.ProgrammedAScanRange;

        /// <inheritdoc />
        public INumericProperty<double> ProgrammedAScanStart => _currentGroupValue.ProgrammedAScanStart;

        /// <inheritdoc />
        public INumericProperty<double> AScanStart => _currentGroupValue.AScanStart;

        /// <inheritdoc />
        public INumericProperty<double> AScanRange => _currentGroupValue.AScanRange;

        /// <inheritdoc />
        public IValueProperty<bool> ShowEnvelope { get; } = PropertiesUtils.CreateValueProperty(true);

        /// <inheritdoc />
        public IValueProperty<double> PercentageMode => _displaySettings.PercentageMode;

        /// <inheritdoc />
        public IValueProperty<bool> ZoomingModeStatus { get; } = PropertiesUtils.CreateValueProperty(false);

        /// <inheritdoc />
        public IValueProperty<IContext> CurrentContext => _calibrationContextSelector.Contexts;

        /// <summary>
        /// Each instance gets its own empty dictionary.
        /// </summary>
        public IObservableReadOnlyDictionary<uint, IFormationVisualization> FormationVisualization { get; }

        /// <inheritdoc />
        public INumericProperty<double> ReferenceAmplitude => _currentGroupValue.AmplitudeSettings.ReferenceAmplitude;

        /// <summary>
        /// Monitored amplitude tolerance for this scan.
        /// </summary>
        public INumericProperty<double> ReferenceAmplitudeTolerance { get; }

        /// <inheritdoc />
        public IReadOnlyList<INumericProperty<double>> EchoPositions { get; }

        /// <inheritdoc />
        public IPalettes Palettes { get; }

        /// <inheritdoc />
        public GateID? TrackingGateId { get; }

        /// <inheritdoc />
        public ITransformableWeldSolid WeldSolid => null;

        /// <inheritdoc />
        public ICustomWeldOverlay CustomWeldOverlay => null;

        /// <inheritdoc />
        public IValueProperty<bool> ShowWeld => _displaySettings.ShowWeld;

        /// <inheritdoc />
        public IValueProperty<bool> ShowLegs => _displaySettings.ShowLegs;

        /// <inheritdoc />
        public IValueProperty<bool> ShowMultipleLegs => _displaySettings.ShowMultipleLegs;

        /// <inheritdoc />
        public IValueProperty<bool> ShowCenterLine => _displaySettings.ShowCenterLine;

        /// <inheritdoc />
        public IValueProperty<bool> ShowCursors => _displaySettings.ShowCursor;

        /// <inheritdoc />
        public IValueProperty<bool> ShowCursorValues => _displaySettings.ShowCursorValues;

        /// <inheritdoc />
        public IValueProperty<PartType> PartType => null;

        /// <inheritdoc />
        public IValueProperty<double> PlateThickness => null;

        /// <inheritdoc />
        public IValueProperty<bool> ShowGrid => _displaySettings.ShowAscanGrid;

        /// <inheritdoc />
        public IValueProperty<AscanGridColorType> GridColor => _displaySettings.AscanGridColor;

        /// <inheritdoc />
        public INumericProperty<int> AmplitudeCellQuantity => _displaySettings.AscanGridAmplitudeCellQuantity;

        /// <inheritdoc />
        public INumericProperty<int> UltrasoundCellQuantity => _displaySettings.AscanGridUltrasoundCellQuantity;

        /// <inheritdoc />
        public IValueProperty<bool> ShowGates => _displaySettings.ShowGates;

        /// <inheritdoc />
        public IPalettesState PalettesState => null;

        /// <inheritdoc />
        public ISpecimen Specimen => null;

        /// <inheritdoc />
        public EmptyCyclePublisher EmptyCyclePublisher { get; }

        /// <inheritdoc />
        public IInternalInspection Inspection => null;

        /// <inheritdoc />
        public IGpuDestination GpuDestination => GpuLayoutSource.GpuDestination;

        /// <summary>
        /// A calibration scan never offers cursor pairs, so callers must check the return value
        /// before using the out value.
        /// </summary>
        public bool TryCreateCursorPositionPair(AxisType axisType, out IPositionPairWithDelta positionPair)
        {
            positionPair = null;
            return false;
        }

        /// <summary>
        /// There is never a data cursor here either, and positionAccessor is always null.
        /// </summary>
        public bool TryCreateDataCursorPosition(AxisType axisType, out IPositionAccessor positionAccessor)
        {
            positionAccessor = null;
            return false;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="calibrationContextSelector">Calibration context selector used for scans</param>
        /// <param name="groupSelector">Group the channel layout will interrogate and monitor</param>
        /// <param name="echoPositions">Echo positions monitored by this scan</param>
        /// <param name="displaySettings">Display settings</param>
        /// <param name="palettes">Palettes containing the colors to use</param>
        /// <param name="referenceAmplitudeTolerance">Amplitude tolerance monitored by this scan</param>
        /// <param name="emptyCyclePublisher">Empty cycle publisher</param>
        /// <param name="isTcg">True if this scan is a TCG one</param>
        /// <param name="isTCGSynchroWithGateI">True if this scan is driven by an I-Crossing TCG synchro mode, false otherwise</param>
        public CalibrationScanConfiguration(
            IContextSelector calibrationContextSelector,
            IChoiceProperty<IGroup> groupSelector,
            IReadOnlyList<INumericProperty<double>> echoPositions,
            IDisplaySettings displaySettings,
            GateID? trackingGateId,
            IPalettes palettes,
            EmptyCyclePublisher emptyCyclePublisher,
            bool isTcg = false,
            bool isTCGSynchroWithGateI = false,
            INumericProperty<double> referenceAmplitudeTolerance = null)
        {
            // trackingGateId and referenceAmplitudeTolerance are not checked and may be null.
            calibrationContextSelector.ThrowIfNull(nameof(calibrationContextSelector));
            groupSelector.ThrowIfNull(nameof(groupSelector));
            echoPositions.ThrowIfNull(nameof(echoPositions));
            displaySettings.ThrowIfNull(nameof(displaySettings));
            palettes.ThrowIfNull(nameof(palettes));
            emptyCyclePublisher.ThrowIfNull(nameof(emptyCyclePublisher));

            _calibrationContextSelector = calibrationContextSelector;
            // This cast throws InvalidCastException if the selected group is another IGroup
            // implementation. A null Value gives a null field, and the group-derived properties
            // then fail when read.
            _currentGroupValue = (Model.UltrasoundTechnology.Group)groupSelector.Value;
            CurrentGroup = groupSelector;
            EchoPositions = echoPositions;
            TrackingGateId = trackingGateId;
            _displaySettings = displaySettings;
            Palettes = palettes;
            EmptyCyclePublisher = emptyCyclePublisher;
            IsTCG = isTcg;
            IsTimeCorrectedGainSynchronizedOnICrossing = isTCGSynchroWithGateI;
            ReferenceAmplitudeTolerance = referenceAmplitudeTolerance;
            // A new, empty dictionary is created per configuration, so no entries are shared
            // between instances.
            FormationVisualization = new ObservableDictionary<uint, IFormationVisualization>();
        }
    }

    /// <summary>
    /// Class to create ScanConfiguration objects for a calibration
    /// </summary>
    internal sealed class CalibrationScanConfigurationFactory : IScanConfigurationFactory
    {
        /// <summary>
        /// Only the constructor that takes an ICalibrationContextSelection sets this flag. It
        /// decides which configuration type CreateForCurrentGroup builds.
        /// </summary>
        private readonly bool _hasPartialContextSelector;
        private readonly bool _isTcg;
        private readonly bool _isTCGSynchroWithGateI;
        private readonly int _sectionIndex;
        private readonly IContextSelector _contextSelector;
        private readonly ICalibrationContextSelection _partialContextSelector;

        private readonly IChoiceProperty<IGroup> _groupSelector;
        private readonly INumericProperty<double> _referenceAmplitudeTolerance;
        private readonly IReadOnlyList<INumericProperty<double>> _echoPositions;
        private readonly INumericProperty<double> _echoTolerance;
        private readonly IDisplaySettings _displaySettings;
        private readonly GateID? _trackingGateId;
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private readonly IPalettes _palettes;
        private readonly EmptyCyclePublisher _emptyCyclePublisher;
        private readonly INumericProperty<double> _firstAngle;
        private readonly INumericProperty<double> _lastAngle;

        /// <summary>
        /// Constructor without echos nor amplitude monitoring.
        /// </summary>
        /// <param name="calibrationContextSelector">Context selector that will be used by the scans</param>
        /// <param name="groupSelector">Group the channel layout will interrogate and monitor</param>
        /// <param name="displaySettings">Display settings</param>
        /// <param name="palettes">Palettes containing the colors to use</param>
        /// <param name="emptyCyclePublisher">Empty cycle publisher</param>
        /// <param name="firstAngle">First angle of the related ChannelLayout</param>
        /// <param name="lastAngle">Last angle of the related ChannelLayout</param>
        /// <param name="isTcg">True if this scan is a TCG one</param>
        /// <param name="isTCGSynchroWithGateI">True if this scan is driven by an I-Crossing TCG synchro mode, false otherwise</param>
        public CalibrationScanConfigurationFactory(
            IContextSelector calibrationContextSelector,
            IChoiceProperty<IGroup> groupSelector,
            IDisplaySettings displaySettings,
            IPalettes palettes,
            EmptyCyclePublisher emptyCyclePublisher,
            INumericProperty<double> firstAngle,
            INumericProperty<double> lastAngle,
            bool isTcg = false,
            bool isTCGSynchroWithGateI = false,
            INumericProperty<double> referenceAmplitudeTolerance = null)
            : this(calibrationContextSelector, groupSelector, new List<INumericProperty<double>>(), null, displaySettings, palettes, emptyCyclePublisher, firstAngle, lastAngle, isTcg, isTCGSynchroWithGateI, referenceAmplitudeTolerance)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="calibrationContextSelector">Context selector that will be used by the scans</param>
        /// <param name="groupSelector">Group the channel layout will interrogate and monitor</param>
        /// <param name="echoPositions">Echo positions monitored by this scan</param>
        /// <param name="echoTolerance">Reference echo tolerance monitored by the scan</param>
        /// <param name="displaySettings">Display settings</param>
        /// <param name="palettes">Palettes containing the colors to use</param>
        /// <param name="emptyCyclePublisher">Empty cycle publisher</param>
        /// <param name="firstAngle">First angle of the related ChannelLayout</param>
        /// <param name="lastAngle">Last angle of the related ChannelLayout</param>
        /// <param name="isTcg">True if this scan is a TCG one</param>
        /// <param name="isTCGSynchroWithGateI">True if this scan is driven by an I-Crossing TCG synchro mode, false otherwise</param>
        public CalibrationScanConfigurationFactory(
            IContextSelector calibrationContextSelector,
            IChoiceProperty<IGroup> groupSelector,
            IReadOnlyList<INumericProperty<double>> echoPositions,
            INumericProperty<double> echoTolerance,
            IDisplaySettings displaySettings,
            IPalettes palettes,
            EmptyCyclePublisher emptyCyclePublisher,
            INumericProperty<double> firstAngle,
            INumericProperty<double> lastAngle,
            bool isTcg = false,
            bool isTCGSynchroWithGateI = false,
            INumericProperty<double> referenceAmplitudeTolerance = null)
        {
            // The echo-less constructor chains here with an empty echo list and a null
            // echoTolerance. echoTolerance and the two angles are not checked.
            // _partialContextSelector, _businessPipelineConfigurator, _trackingGateId and
            // _sectionIndex keep their defaults (null or 0).
            calibrationContextSelector.ThrowIfNull(nameof(calibrationContextSelector));
            groupSelector.ThrowIfNull(nameof(groupSelector));
            echoPositions.ThrowIfNull(nameof(echoPositions));
            displaySettings.ThrowIfNull(nameof(displaySettings));
            palettes.ThrowIfNull(nameof(palettes));
            emptyCyclePublisher.ThrowIfNull(nameof(emptyCyclePublisher));

            _contextSelector = calibrationContextSelector;
            _groupSelector = groupSelector;
            _echoPositions = echoPositions;
            _echoTolerance = echoTolerance;
            _referenceAmplitudeTolerance = referenceAmplitudeTolerance;
            _displaySettings = displaySettings;
            _palettes = palettes;
            _emptyCyclePublisher = emptyCyclePublisher;
            _isTcg = isTcg;
            _isTCGSynchroWithGateI = isTCGSynchroWithGateI;
            _firstAngle = firstAngle;
            _lastAngle = lastAngle;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="partialContextSelector">Context selector for beam selection to use for the scan</param>
        /// <param name="groupSelector">Group the channel layout will interrogate and monitor</param>
        /// <param name="echoPositions">Echo positions monitored by this scan</param>
        /// <param name="referenceAmplitudeTolerance">Reference amplitude tolerance monitored by the scan</param>
        /// <param name="echoTolerance">Reference echo tolerance monitored by the scan</param>
        /// <param name="displaySettings">Display settings</param>
        /// <param name="businessPipelineConfigurator">Data pipeline configurator to use</param>
        /// <param name="trackingGateId">Tracking gate nodal point and amplitude</param>
        /// <param name="palettes">Palettes containing the colors to use</param>
        /// <param name="emptyCyclePublisher">Empty cycle publisher</param>
        /// <param name="sectionIndex">Index of the section</param>
        /// <param name="firstAngle">First angle of the related ChannelLayout</param>
        /// <param name="lastAngle">Last angle of the related ChannelLayout</param>
        /// <param name="isTcg">True if this scan is a TCG one</param>
        /// <param name="isTCGSynchroWithGateI">True if this scan is driven by an I-Crossing TCG synchro mode, false otherwise</param>
        public CalibrationScanConfigurationFactory(
            ICalibrationContextSelection partialContextSelector,
            IChoiceProperty<IGroup> groupSelector,
            IReadOnlyList<INumericProperty<double>> echoPositions,
            INumericProperty<double> echoTolerance,
            INumericProperty<double> referenceAmplitudeTolerance,
            IDisplaySettings displaySettings,
            IBusinessPipelineConfigurator businessPipelineConfigurator,
            GateID? trackingGateId,
            IPalettes palettes,
            EmptyCyclePublisher emptyCyclePublisher,
            int sectionIndex,
            INumericProperty<double> firstAngle,
            INumericProperty<double> lastAngle,
            bool isTcg = false,
            bool isTCGSynchroWithGateI = false)
        {
            // Unlike the other constructors, this one requires referenceAmplitudeTolerance.
            // echoTolerance, businessPipelineConfigurator, trackingGateId and the angles may still
            // be null, and _contextSelector stays null.
            partialContextSelector.ThrowIfNull(nameof(partialContextSelector));
            groupSelector.ThrowIfNull(nameof(groupSelector));
            echoPositions.ThrowIfNull(nameof(echoPositions));
            referenceAmplitudeTolerance.ThrowIfNull(nameof(referenceAmplitudeTolerance));
            displaySettings.ThrowIfNull(nameof(displaySettings));
            palettes.ThrowIfNull(nameof(palettes));
            emptyCyclePublisher.ThrowIfNull(nameof(emptyCyclePublisher));

            _sectionIndex = sectionIndex;
            _partialContextSelector = partialContextSelector;
            _groupSelector = groupSelector;
            _echoPositions = echoPositions;
            _echoTolerance = echoTolerance;
            _referenceAmplitudeTolerance = referenceAmplitudeTolerance;
            _displaySettings = displaySettings;
            _trackingGateId = trackingGateId;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _palettes = palettes;
            // Setting this flag sends every CreateForCurrentGroup call down the partial-selector
            // path.
            _hasPartialContextSelector = true;
            _emptyCyclePublisher = emptyCyclePublisher;
            _isTcg = isTcg;
            _isTCGSynchroWithGateI = isTCGSynchroWithGateI;
            _firstAngle = firstAngle;
            _lastAngle = lastAngle;
        }

        /// <inheritdoc/>
        public T CreateNoGroup<T>() where T : IScanConfiguration =>
            throw new System.InvalidOperationException("This factory can only create configurations that target the current group.");

        /// <inheritdoc/>
        public T Create<T>(uint targetGroupId) where T : IScanConfiguration =>
            throw new System.InvalidOperationException("This factory can only create configurations that target the current group.");

        /// <inheritdoc/>
        public T CreateForCurrentGroup<T>(out uint currentGroupId) where T : IScanConfiguration
        {
            // This is the only creation method that works here, because CreateNoGroup and Create
            // always throw. Each call builds a new configuration that shares the same selector,
            // echo list and settings objects. The cast through object throws InvalidCastException
            // when the created type does not implement T.
            if (_hasPartialContextSelector)
            {
                var partialConfiguration = CreateWithPartialContextSelector();
                // The ID is read after creation, so it reflects the group selected at the time of
                // this call.
                currentGroupId = partialConfiguration.CurrentGroup.Value.ID;
                return (T)(object)partialConfiguration;
            }

            // This path is reached only through the two constructors that take an
            // IContextSelector.
            var createdConfiguration = CreateWithContextSelector();

            currentGroupId = createdConfiguration.CurrentGroup.Value.ID;

            return (T)(object)createdConfiguration;
        }

        /// <summary>
        /// The echo tolerance, pipeline configurator, section index and angles are not passed on.
        /// Only the partial-selector path uses those fields.
        /// </summary>
        private CalibrationScanConfiguration CreateWithContextSelector() =>
            new CalibrationScanConfiguration(
                _contextSelector,
                _groupSelector,
                _echoPositions,
                _displaySettings,
                _trackingGateId,
                _palettes,
                _emptyCyclePublisher,
                _isTcg,
                _isTCGSynchroWithGateI,
                _referenceAmplitudeTolerance);

        /// <summary>
        /// _partialContextSelector is set only when _hasPartialContextSelector is true, so this
        /// method is reached only after the third constructor.
        /// </summary>
        private CalibrationScanConfigurationWithPartialContextSelector CreateWithPartialContextSelector() =>
            new CalibrationScanConfigurationWithPartialContextSelector(
                _partialContextSelector,
                _groupSelector,
                _echoPositions,
                _echoTolerance,
                _displaySettings,
                _trackingGateId,
                _businessPipelineConfigurator,
                _palettes,
                _emptyCyclePublisher,
                _sectionIndex,
                _referenceAmplitudeTolerance,
                _isTCGSynchroWithGateI,
                _firstAngle,
                _lastAngle);
    }
}
