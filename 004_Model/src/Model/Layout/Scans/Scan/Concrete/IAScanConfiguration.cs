/*
 * The configuration behind IAScanConfiguration inherits the target group and cursor flags from the
 * polyline configuration. It adds the current context and group, the programmed A-scan start and
 * range, reference amplitude, echo tracking, grid and specimen settings. The two Try methods
 * create cursor position objects for an axis type and report through a bool whether creation
 * worked.
 */
using System.Collections.Generic;
using Minoza.Model.Display;
using Minoza.Model.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using BtColor = BaseUtil.Net.Value.Presentation.Color;
using BtPresentation = BaseUtil.Net.Value.Presentation;
using Minoza.Model.Position;

namespace Minoza.Model.Layout.Scans
{
    internal interface IAScanConfiguration : IPolylineScanConfiguration, IScanConfiguration
    {
        BtPresentation.IValueProperty<UltrasoundTechnology.IContext> CurrentContext { get; }
        BtPresentation.IChoiceProperty<UltrasoundTechnology.IGroup> CurrentGroup { get; }
        BtPresentation.IChoiceProperty<UltrasoundTechnology.UltrasoundCorrectionType> GroupUltrasoundCorrectionType { get; }

        UltrasoundTechnology.IBeamFormationPositioningProvider AngleCorrectedBeamFormationPositioningProvider { get; }

        BtPresentation.INumericProperty<double> ProgrammedAScanStart { get; }
        BtPresentation.INumericProperty<double> ProgrammedAScanRange { get; }

        BtPresentation.INumericProperty<double> ReferenceAmplitude { get; }
        BtPresentation.INumericProperty<double> ReferenceAmplitudeTolerance { get; }
        BtPresentation.IValueProperty<double> PercentageMode { get; }

        BtPresentation.IValueProperty<bool> ShowEnvelope { get; }
        BtPresentation.IValueProperty<bool> ZoomingModeStatus { get; }

        // echo tracking
        IReadOnlyList<BtPresentation.INumericProperty<double>> EchoPositions { get; }
        /// <summary>
        /// The type is nullable, so a null value means no tracking gate is set.
        /// </summary>
        UltrasoundTechnology.Gate.GateID? TrackingGateId { get; }

        // grids
        BtPresentation.IValueProperty<bool> ShowGrid { get; }
        BtPresentation.IValueProperty<bool> ShowGates { get; }

        BtPresentation.IValueProperty<AscanGridColorType> GridColor { get; }

        BtPresentation.INumericProperty<int> AmplitudeCellQuantity { get; }
        BtPresentation.INumericProperty<int> UltrasoundCellQuantity { get; }

        // specimen

        BtPresentation.IValueProperty<bool> ShowLegs { get; }
        BtPresentation.IValueProperty<bool> ShowMultipleLegs { get; }
        BtPresentation.IValueProperty<Model.Specimen.PartType> PartType { get; }
        BtPresentation.IValueProperty<double> PlateThickness { get; }

        Model.Display.Palette.IPalettesState PalettesState{ get; }


        Model.Specimen.ISpecimen Specimen { get; }

        /// <summary>
        /// This exposes the concrete EmptyCyclePublisher type, not the IEmptyCyclePublisher
        /// interface.
        /// </summary>
        EmptyCyclePublisher EmptyCyclePublisher { get; }

        /// <summary>
        /// Creation here is Try-style and can report failure through the bool result. The B-scan
        /// and C-scan configurations instead return the object directly.
        /// </summary>
        bool TryCreateCursorPositionPair(AxisType axisType, out IPositionPairWithDelta positionPair);

        bool TryCreateDataCursorPosition(AxisType axisType, out IPositionAccessor positionAccessor);
    }
}
