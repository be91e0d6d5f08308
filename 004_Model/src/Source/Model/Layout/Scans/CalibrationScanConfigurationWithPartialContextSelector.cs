/*
 * Builds a calibration scan configuration for one group and serves the A-scan, polyline, sectorial
 * and envelope scan interfaces from a single object. Group data is read through to the group
 * captured at construction, and most display toggles are read through to the shared display
 * settings. Weld, specimen, inspection, part and palette-state members return null. The current
 * context comes from a shared calibration selection. When that selection covers all contexts, the
 * context is taken from a tracking selector built over the group's whole context collection;
 * otherwise it comes from the partial selector at this scan's section index.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.DataComponent;
using Minoza.Model.Data;
using Minoza.Model.Display;
using Minoza.Model.Display.Colors;
using Minoza.Model.Display.Palette;
using Minoza.Model.Inspection;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Data;
using Minoza.Model.Position;
using Minoza.Model.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration;
using Minoza.Model.UltrasoundTechnology.Gate;
using Group = Minoza.Model.UltrasoundTechnology.Group;
using IContext = Minoza.Model.UltrasoundTechnology.IContext;
using UltrasoundCorrectionType = Minoza.Model.UltrasoundTechnology.UltrasoundCorrectionType;

namespace Minoza.Model.Layout.Scans
{
    internal class CalibrationScanConfigurationWithPartialContextSelector : IAScanConfiguration, IPolylineScanConfiguration, ISectorialScanConfiguration, IEnvelopeScanConfiguration
    {
        /// <summary>
        /// Shared selection holding the all-contexts flag and the per-section partial selectors; it
        /// is consulted again each time CurrentContext is read.
        /// </summary>
        private readonly ICalibrationContextSelection _partialContextSelector;
        /// <summary>
        /// Created once in the constructor over the group's context collection as it was then, and
        /// used only while all contexts are selected.
        /// </summary>
        private readonly IContextSelector _calibrationContextSelector;
        /// <summary>
        /// Taken from the group selector's value at construction; later changes to that value do
        /// not reach this field, although CurrentGroup still returns the selector itself.
        /// </summary>
        private readonly Group _currentGroupValue;
        private readonly IDisplaySettings _displaySettings;
        /// <summary>
        /// Position in the partial selector list that picks this scan's section when not all
        /// contexts are selected.
        /// </summary>
        private readonly int _sectionIndex;

        public IChoiceProperty<IGroup> CurrentGroup { get; }
        public IInternalGroup TargetGroup => _currentGroupValue;
        /// <summary>
        /// Walks the group's formation settings on every read, so it follows whatever ultrasound
        /// formation the group holds at that moment.
        /// </summary>
        public IChoiceProperty<UltrasoundCorrectionType> GroupUltrasoundCorrectionType => _currentGroupValue.FormationSettings.UltrasoundFormation.Value.AScanWindow.UltrasoundCorrectionType;
        public IBeamFormationPositioningProvider AngleCorrectedBeamFormationPositioningProvider => _currentGroupValue.FormationSettings.UltrasoundFormation.Value.AngleCorrectedBeamFormationPositioningProvider;
        /// <summary>
        /// The null-conditional operator makes this null when the group has no
        /// BusinessPhasedArrayConventionalGroup.
        /// </summary>
        public IAngleCorrectedBeamFormationPositioningProvider BusinessAngleCorrectedBeamFormationPositioningProvider => _currentGroupValue.BusinessPhasedArrayConventionalGroup?.AngleCorrectedBeamFormationPositioningProvider;
        public INumericProperty<double> ProgrammedAScanRange => _currentGroupValue.ProgrammedAScanRange;
        public INumericProperty<double> ProgrammedAScanStart => _currentGroupValue.ProgrammedAScanStart;
        public INumericProperty<double> AScanStart => _currentGroupValue.AScanStart;
        public INumericProperty<double> AScanRange => _currentGroupValue.AScanRange;
        public IValueProperty<double> PercentageMode => _displaySettings.PercentageMode;
        public INumericProperty<double> FirstAngle { get; }
        public INumericProperty<double> LastAngle { get; }
        /// <summary>
        /// Re-evaluated on every access, so it switches between the tracking selector and the
        /// section selector as the all-contexts flag changes; a caller that keeps the returned
        /// property keeps the old one.
        /// </summary>
        public IValueProperty<IContext> CurrentContext => GetCurrentContext();
        public IObservableReadOnlyDictionary<uint, IFormationVisualization> FormationVisualization { get; }
        public INumericProperty<double> ReferenceAmplitude => _currentGroupValue.AmplitudeSettings.ReferenceAmplitude;
        public INumericProperty<double> ReferenceAmplitudeTolerance { get; }
        public IReadOnlyList<INumericProperty<double>> EchoPositions { get; }
        public INumericProperty<double> EchoTolerance { get; }
        public IPalettes Palettes { get; }
        public GateID? TrackingGateId { get; }
        public ITransformableWeldSolid WeldSolid => null;
        public ICustomWeldOverlay CustomWeldOverlay => null;
        public IValueProperty<bool> ShowWeld => _displaySettings.ShowWeld;
        public IValueProperty<bool> ShowLegs => _displaySettings.ShowLegs;
        public IValueProperty<bool> ShowMultipleLegs => _displaySettings.ShowMultipleLegs;
        public IValueProperty<bool> ShowCenterLine => _displaySettings.ShowCenterLine;
        public IValueProperty<bool> ShowCursors => _displaySettings.ShowCursor;
        public IValueProperty<bool> ShowCursorValues => _displaySettings.ShowCursorValues;
        public IValueProperty<PartType> PartType => null;
        public IValueProperty<double> PlateThickness => null;
        public IValueProperty<bool> ShowGrid => _displaySettings.ShowAscanGrid;
        public IValueProperty<AscanGridColorType> GridColor => _displaySettings.AscanGridColor;
        public INumericProperty<int> AmplitudeCellQuantity => _displaySettings.AscanGridAmplitudeCellQuantity;
        public INumericProperty<int> UltrasoundCellQuantity => _displaySettings.AscanGridUltrasoundCellQuantity;
        /// <summary>
        /// Owned by this configuration and starts true, independent of the display settings.
        /// </summary>
        public IValueProperty<bool> ShowEnvelope { get; } = PropertiesUtils.CreateValueProperty(true);
        public IValueProperty<bool> ShowGates => _displaySettings.ShowGates;
        public IPalettesState PalettesState => null;
        public ISpecimen Specimen => null;

        /// <summary>
        /// Tell the current file is a tcg file for oscillogram
        /// </summary>
        public bool IsTCG { get { return false; } }

        /// <summary>
        /// If true, the TCG applied on this scan shall be linked to I crossing if in I mode
        /// </summary>
        public bool IsTimeCorrectedGainSynchronizedOnICrossing { get; }
        /// <summary>
        /// Checked for null in the constructor and exposed as given.
        /// </summary>
        public EmptyCyclePublisher EmptyCyclePublisher { get; }

        /// <summary>
        /// Inspection the scan is associated with. May be null in case the scan is not linked with any inspection.
        /// </summary>
        public IInternalInspection Inspection
        {
            get { return null; }
        }

        /// <summary>
        /// Local to this configuration and starts false.
        /// </summary>
        public IValueProperty<bool> ZoomingModeStatus { get; } = PropertiesUtils.CreateValueProperty(false);
        /// <summary>
        /// Read from the static GpuLayoutSource, so every instance returns the same destination.
        /// </summary>
        public IGpuDestination GpuDestination => GpuLayoutSource.GpuDestination;

        public CalibrationScanConfigurationWithPartialContextSelector(
            ICalibrationContextSelection partialContextSelector,
            IChoiceProperty<IGroup> groupSelector,
            IReadOnlyList<INumericProperty<double>> echoPositions,
            INumericProperty<double> echoTolerance,
            IDisplaySettings displaySettings,
            GateID? trackingGateId,
            IBusinessPipelineConfigurator businessPipelineConfigurator,
            IPalettes palettes,
            EmptyCyclePublisher emptyCyclePublisher,
            int sectionIndex,
            INumericProperty<double> referenceAmplitudeTolerance = null,
            bool isTCGSynchroWithGateI = false,
            INumericProperty<double> firstAngle = null,
            INumericProperty<double> lastAngle = null)
        {
            // Only these five arguments are checked. The remaining arguments, including
            // displaySettings, echoTolerance and the optional ones, are stored exactly as passed.
            partialContextSelector.ThrowIfNull(nameof(partialContextSelector));
            groupSelector.ThrowIfNull(nameof(groupSelector));
            echoPositions.ThrowIfNull(nameof(echoPositions));
            palettes.ThrowIfNull(nameof(palettes));
            emptyCyclePublisher.ThrowIfNull(nameof(emptyCyclePublisher));

            _partialContextSelector = partialContextSelector;
            // The explicit cast throws InvalidCastException if the selected group is not the
            // concrete Group type.
            _currentGroupValue = (Group)groupSelector.Value;
            // Reads groupSelector.Value again, which is the same object as _currentGroupValue. The
            // group's ID is passed so that the tracking selector is tied to this group.
            _calibrationContextSelector = new TrackingContextSelector(GetContexts(groupSelector.Value.FormationSettings), businessPipelineConfigurator, _currentGroupValue.ID);

            _displaySettings = displaySettings;
            _sectionIndex = sectionIndex;
            CurrentGroup = groupSelector;
            ReferenceAmplitudeTolerance = referenceAmplitudeTolerance;
            EchoPositions = echoPositions;
            EchoTolerance = echoTolerance;
            TrackingGateId = trackingGateId;
            Palettes = palettes;
            EmptyCyclePublisher = emptyCyclePublisher;
            IsTimeCorrectedGainSynchronizedOnICrossing = isTCGSynchroWithGateI;
            FirstAngle = firstAngle;
            LastAngle = lastAngle;

            // Starts empty, and nothing in this class adds entries to it.
            FormationVisualization = new ObservableDictionary<uint, IFormationVisualization>(null);
        }

        /// <summary>
        /// Used to Initialize Axis <see cref="IInternalAxis"/>
        /// </summary>
        /// <param name="axisType">Type of the axis <see cref="AxisType"/></param>
        /// <param name="positionPair">Output position pair <see cref="IPositionPairWithDelta"/></param>
        /// <returns>True if position pair was created</returns>
        public bool TryCreateCursorPositionPair(AxisType axisType, out IPositionPairWithDelta positionPair)
        {
            // Always reports failure with a null pair, so no axis type gets a cursor position pair
            // from this configuration.
            positionPair = null;
            return false;
        }

        /// <summary>
        /// Used to Initialize Axis <see cref="IInternalAxis"/>
        /// </summary>
        /// <param name="axisType">Type of the axis <see cref="AxisType"/></param>
        /// <param name="positionAccessor">position accessor <see cref="IPositionAccessor"/></param>
        /// <returns>True if data cursor position was created</returns>
        public bool TryCreateDataCursorPosition(AxisType axisType, out IPositionAccessor positionAccessor)
        {
            // Always reports failure with a null accessor, for every axis type.
            positionAccessor = null;
            return false;
        }

        /// <summary>
        /// Chooses the source by the shared flag. For example, when AllContexts is false and
        /// _sectionIndex is 2, the result is PartialContextSelector[2].Contexts.
        /// </summary>
        private IChoiceProperty<IContext> GetCurrentContext()
        {
            return _partialContextSelector.AllContexts.Value
                ? _calibrationContextSelector.Contexts
                : _partialContextSelector.PartialContextSelector[_sectionIndex].Contexts;
        }

        /// <summary>
        /// Returns the collection held by the formation settings' Contexts property at the time of
        /// the call.
        /// </summary>
        private static IContextCollection GetContexts(IFormationSettings formationSettings)
        {
            return formationSettings.Contexts.Value;
        }
    }
}
