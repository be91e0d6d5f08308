/*
 * Gives scan views one configuration object that reads its settings from an ultrasound controller
 * and one group of that controller. A single instance implements many scan configuration
 * interfaces, so A-scan, sectorial, C-scan, B-scan, end-scan and TFM views can share it. Most
 * properties are read-through getters that look up the controller's display settings, specimen or
 * the target group on every call, so they always return the objects that are current at the time
 * of the call. The constructor picks the target group once, and cursor accessors are created for
 * that group's ID.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Data;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.Display.Palette;
using Minoza.Model.Inspection;
using Minoza.Model.Position;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;
using Minoza.BusinessCore;
using PartType = Minoza.Model.Specimen.PartType;
using Minoza.DataComponent;
using Minoza.Model.Layout.Data;
using Group = Minoza.Model.UltrasoundTechnology.Group;
using IContext = Minoza.Model.UltrasoundTechnology.IContext;
using UltrasoundCorrectionType = Minoza.Model.UltrasoundTechnology.UltrasoundCorrectionType;
using TotalFocusingMethod = Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

namespace Minoza.Model.Layout.Scans
{
    internal class UltrasoundControllerBoundScanConfiguration : IAScanConfiguration, IPolylineScanConfiguration, IScanConfiguration, IEnvelopeScanConfiguration, ISectorialScanConfiguration,
        ICScanConfiguration, IEndScanConfiguration, ITotalFocusingMethodEndScanConfiguration, ITotalFocusingMethodScrollingScanConfiguration, IBScanConfiguration, ITFMAscanConfiguration
    {
        /// <summary>
        /// The source that almost every property getter reads from.
        /// </summary>
        private readonly IInternalUltrasoundController m_ultrasoundController;
        /// <summary>
        /// Fixed at construction. Later changes to the controller's group selection do not change
        /// it, while CurrentGroup still follows the live selection.
        /// </summary>
        private readonly Group _targetGroup;

        public Minoza.Model.Inspection.IInternalInspection Inspection { get { return m_ultrasoundController.InternalInspection; } }
        public Minoza.Model.IStateMachine StateMachine { get { return m_ultrasoundController.StateMachine; } }

        /// <summary>
        /// The programmed and actual A-scan start and range come from the target group, not from
        /// the current selection.
        /// </summary>
        public INumericProperty<double> ProgrammedAScanStart { get { return _targetGroup.ProgrammedAScanStart; } }
        public INumericProperty<double> ProgrammedAScanRange { get { return _targetGroup.ProgrammedAScanRange; } }

        public INumericProperty<double> AScanStart { get { return _targetGroup.AScanStart; } }
        public INumericProperty<double> AScanRange { get { return _targetGroup.AScanRange; } }
        public IValueProperty<double> PercentageMode { get { return m_ultrasoundController.DisplaySettings.PercentageMode; } }
        public IValueProperty<bool> ShowEnvelope { get { return m_ultrasoundController.DisplaySettings.ShowEnvelope; } }
        public IValueProperty<bool> ZoomingModeStatus { get { return m_ultrasoundController.DisplaySettings.ZoomingMode; } }

        public INumericProperty<double> FirstAngle { get; }
        public INumericProperty<double> LastAngle { get; }
        public INumericProperty<double> ReferenceAmplitude { get { return _targetGroup.AmplitudeSettings.ReferenceAmplitude; } }
        public INumericProperty<double> ReferenceAmplitudeTolerance { get { return null; } }
        public INumericProperty<double> EchoTolerance { get { return null; } }
        public IValueProperty<IContext> CurrentContext { get { return _targetGroup.FormationSettings.Contexts.Value.ContextSelector.Contexts; } }
        /// <summary>
        /// The null-conditional operator returns null when the group's TotalFocusingMethod has no
        /// value.
        /// </summary>
        public IChoiceProperty<TotalFocusingMethod.IColumn> CurrentColumn { get { return _targetGroup.FormationSettings.TotalFocusingMethod.Value?.Columns.ColumnSelector.Column; } }
        /// <summary>
        /// An empty list created once per instance and shared by every caller.
        /// </summary>
        public IReadOnlyList<INumericProperty<double>> EchoPositions { get; } = new List<INumericProperty<double>>();
        public IChoiceProperty<IGroup> CurrentGroup { get { return m_ultrasoundController.Groups.CurrentSelection; } }
        public IInternalGroup TargetGroup { get { return _targetGroup; } }
        public IChoiceProperty<UltrasoundCorrectionType> GroupUltrasoundCorrectionType { get { return _targetGroup.FormationSettings.UltrasoundFormation.Value.AScanWindow.UltrasoundCorrectionType; } }
        /// <summary>
        /// The null-conditional operator covers only a null FormationSettings, for which this
        /// property and the two after it return null.
        /// </summary>
        public IBeamFormationPositioningProvider AngleCorrectedBeamFormationPositioningProvider => _targetGroup.FormationSettings?.UltrasoundFormation.Value.AngleCorrectedBeamFormationPositioningProvider;
        public IContextGatePositioningProvider SoundPathBeamFormationPositioningProvider => _targetGroup.FormationSettings?.UltrasoundFormation.Value.SoundPathBeamFormationPositioningProvider;
        public IBeamFormationPositioningProvider VolumeCorrectedBeamFormationPositioningProvider => _targetGroup.FormationSettings?.UltrasoundFormation.Value.VolumeCorrectedBeamFormationPositioningProvider;
        /// <summary>
        /// Null when the target group has no BusinessPhasedArrayConventionalGroup.
        /// </summary>
        public IAngleCorrectedBeamFormationPositioningProvider BusinessAngleCorrectedBeamFormationPositioningProvider => _targetGroup.BusinessPhasedArrayConventionalGroup?.AngleCorrectedBeamFormationPositioningProvider;

        public IPalettes Palettes { get; }
        public UltrasoundTechnology.Gate.GateID? TrackingGateId { get; }
        public ITransformableWeldSolid WeldSolid { get; }
        public ICustomWeldOverlay CustomWeldOverlay { get; }

        public IValueProperty<bool> ShowWeld { get { return m_ultrasoundController.DisplaySettings.ShowWeld; } }
        public IValueProperty<bool> ShowLegs { get { return m_ultrasoundController.DisplaySettings.ShowLegs; } }
        public IValueProperty<bool> ShowMultipleLegs { get { return m_ultrasoundController.DisplaySettings.ShowMultipleLegs; } }
        public IValueProperty<bool> ShowCenterLine { get { return m_ultrasoundController.DisplaySettings.ShowCenterLine; } }
        public IValueProperty<bool> ShowCursors { get { return m_ultrasoundController.DisplaySettings.ShowCursor; } }
        public IValueProperty<bool> ShowCursorValues { get { return m_ultrasoundController.DisplaySettings.ShowCursorValues; } }
        public IValueProperty<PartType> PartType { get { return m_ultrasoundController.Specimen.PartType; } }
        public IValueProperty<double> PlateThickness { get { return m_ultrasoundController.Specimen.Plate.Thickness; } }
        public ISpecimen Specimen { get { return m_ultrasoundController.Specimen; } }
        public IInternalSpecimen InternalSpecimen { get { return m_ultrasoundController.InternalSpecimen; } }
        public IValueProperty<bool> ShowGrid { get { return m_ultrasoundController.DisplaySettings.ShowAscanGrid; } }
        public IValueProperty<AscanGridColorType> GridColor { get { return m_ultrasoundController.DisplaySettings.AscanGridColor; } }
        public INumericProperty<int> AmplitudeCellQuantity { get { return m_ultrasoundController.DisplaySettings.AscanGridAmplitudeCellQuantity; } }
        public INumericProperty<int> UltrasoundCellQuantity { get { return m_ultrasoundController.DisplaySettings.AscanGridUltrasoundCellQuantity; } }
        /// <summary>
        /// Returns the same property object as UltrasoundCellQuantity, so both stay equal and
        /// changing one changes the other.
        /// </summary>
        public INumericProperty<int> VolumetricCellQuantity { get { return UltrasoundCellQuantity; } }

        public IValueProperty<bool> ShowGates { get { return m_ultrasoundController.DisplaySettings.ShowGates; } }

        public IPalettesState PalettesState => _targetGroup.PalettesState;
        public EmptyCyclePublisher EmptyCyclePublisher => m_ultrasoundController.EmptyCyclePublisher;
        /// <summary>
        /// This configuration always reports false for IsTCG.
        /// </summary>
        public bool IsTCG { get { return false; } }
        public IPatchAxisContainer PatchAxisContainer { get; }
        public ICursorPositions CursorPositions { get { return m_ultrasoundController.CursorPositions; } }
        public IGpuDestination GpuDestination { get { return m_ultrasoundController.GpuDestination; } }

        /// <summary>
        /// Both positions are null when the controller has no Inspection.
        /// </summary>
        public INumericProperty<double> IndexPosition => m_ultrasoundController.Inspection?.IndexPosition;
        public INumericProperty<double> ScanPosition => m_ultrasoundController.Inspection?.ScanPosition;

        /// <summary>
        /// When groupId is null, the controller's currently selected group is used. When it is
        /// given, that group must exist or InvalidOperationException is thrown. In both cases the
        /// group is cast to Group, which throws InvalidCastException for any other IGroup
        /// implementation.
        /// </summary>
        public UltrasoundControllerBoundScanConfiguration(IInternalUltrasoundController ultrasoundController, IPatchAxisContainer patchAxisContainer, uint? groupId)
        {
            patchAxisContainer.ThrowIfNull(nameof(patchAxisContainer));

            m_ultrasoundController = ultrasoundController;
            PatchAxisContainer = patchAxisContainer;

            if (groupId.HasValue)
            {
                if (!m_ultrasoundController.Groups.TryGetById(groupId.Value, out IGroup group))
                {
                    throw new InvalidOperationException($"Group id {groupId} not found.");
                }

                _targetGroup = (Group)group;
            }
            else
            {
                // Captures the group that is selected now; a later selection change is not
                // followed.
                _targetGroup = (Group)m_ultrasoundController.Groups.CurrentSelection.Value;
            }

            // Unlike the read-through properties, these three values are read once, here, and keep
            // the objects that were current at construction.
            this.Palettes = m_ultrasoundController.Palettes;
            this.WeldSolid = ultrasoundController.Specimen.WeldGeometry;
            this.CustomWeldOverlay = ultrasoundController.Specimen.CustomWeldOverlay;
        }

        /// <summary>
        /// The accessor pair is made by the controller's CursorPositions for the target group's ID,
        /// and the method returns true after the call.
        /// </summary>
        public bool TryCreateCursorPositionPair(AxisType axisType, out IPositionPairWithDelta positionPair)
        {
            ICursorPositions cursorPositions = m_ultrasoundController.CursorPositions;

            positionPair = cursorPositions.CreateAccessorPair(axisType, _targetGroup.ID);
            return true;
        }

        /// <summary>
        /// Wraps the Try variant and turns a false result into an InvalidOperationException that
        /// names the axis.
        /// </summary>
        public IPositionPairWithDelta CreateCursorPositionPair(AxisType axisType)
        {
            if (!TryCreateCursorPositionPair(axisType, out IPositionPairWithDelta positionPair))
            {
                throw new InvalidOperationException($"Cannot get cursor positions for {axisType} axis.");
            }

            return positionPair;
        }

        /// <summary>
        /// Works the same way as the pair variant, but creates a single data cursor accessor for
        /// the target group.
        /// </summary>
        public bool TryCreateDataCursorPosition(AxisType axisType, out IPositionAccessor positionAccessor)
        {
            ICursorPositions cursorPositions = m_ultrasoundController.CursorPositions;

            positionAccessor = cursorPositions.CreateDataAccessor(axisType, _targetGroup.ID);
            return true;
        }

        /// <summary>
        /// Wraps the Try variant and throws InvalidOperationException, naming the axis, when it
        /// reports false.
        /// </summary>
        public IPositionAccessor CreateDataCursorPosition(AxisType axisType)
        {
            if (!TryCreateDataCursorPosition(axisType, out IPositionAccessor positionAccessor))
            {
                throw new InvalidOperationException($"Cannot get data cursor position for {axisType} axis.");
            }

            return positionAccessor;
        }
    }
}
