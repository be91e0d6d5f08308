/*
 * A group-bound configuration that adds weld geometry, weld and center-line visibility, and a
 * volume-corrected positioning provider to the current group, context, cursor and palette
 * settings. It also gives out the concrete empty-cycle publisher and creates cursor position
 * objects for each axis type.
 */
using Minoza.Model.Display;
using Minoza.Model.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using BtColor = BaseUtil.Net.Value.Presentation.Color;
using BtPresentation = BaseUtil.Net.Value.Presentation;
using Minoza.Model.Position;
using Minoza.Model.Specimen;
using Minoza.Model.Inspection;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.Layout.Scans
{
    internal interface IEndScanConfiguration : IScanConfiguration
    {

        // ultrasound
        UltrasoundTechnology.IInternalGroup TargetGroup { get; }
        BtPresentation.IChoiceProperty<UltrasoundTechnology.IGroup> CurrentGroup { get; }

        BtPresentation.IValueProperty<UltrasoundTechnology.IContext> CurrentContext { get; }
        BtPresentation.IValueProperty<double> PercentageMode { get; }

        // specimen
        ITransformableWeldSolid WeldSolid { get; }
        ICustomWeldOverlay CustomWeldOverlay { get; }

        BtPresentation.IValueProperty<bool> ShowWeld { get; }
        BtPresentation.IValueProperty<bool> ShowCenterLine { get; }

        BtPresentation.IValueProperty<bool> ShowCursors { get; }
        BtPresentation.IValueProperty<bool> ShowCursorValues { get; }

        BtPresentation.IValueProperty<bool> ZoomingModeStatus { get; }

        Model.Specimen.ISpecimen Specimen { get; }

        /// <summary>
        /// This provider is volume-corrected, whereas IAScanConfiguration and IBScanConfiguration
        /// expose angle-corrected providers.
        /// </summary>
        UltrasoundTechnology.IBeamFormationPositioningProvider VolumeCorrectedBeamFormationPositioningProvider { get; }

        IPalettesState PalettesState { get; }
        EmptyCyclePublisher EmptyCyclePublisher { get; }

        IPositionPairWithDelta CreateCursorPositionPair(AxisType axisType);
        IPositionAccessor CreateDataCursorPosition(AxisType axisType);
    }
}
