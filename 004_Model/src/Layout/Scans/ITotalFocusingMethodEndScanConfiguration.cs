/*
 * Defines what a TFM end-scan view reads: a target group, a choice of current group and of current
 * column, and a zoom status. It also gives weld and centre-line overlays, cursor toggles,
 * palettes, the specimen, a shared cursor-position store and the inspection. Cursor pairs and
 * data-cursor positions are created directly for a given axis, and drawing goes to a GPU
 * destination.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.DataComponent;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;
using Minoza.Model.Inspection;
using Minoza.Model.Layout.Data;
using Minoza.Model.Position;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

namespace Minoza.Model.Layout.Scans
{
    internal interface ITotalFocusingMethodEndScanConfiguration : IScanConfiguration
    {
        IInternalGroup TargetGroup { get; }

        IChoiceProperty<IGroup> CurrentGroup { get; }

        /// <summary>
        /// Extra choice not found in the sectorial configuration, so this view is tied to one
        /// selected column as well as a group.
        /// </summary>
        IChoiceProperty<IColumn> CurrentColumn { get; }

        IValueProperty<bool> ZoomingModeStatus { get; }

        ITransformableWeldSolid WeldSolid { get; }

        ICustomWeldOverlay CustomWeldOverlay { get; }

        IValueProperty<bool> ShowWeld { get; }

        IValueProperty<bool> ShowCenterLine { get; }

        IValueProperty<bool> ShowCursors { get; }

        IValueProperty<bool> ShowCursorValues { get; }

        IPalettesState PalettesState { get; }

        EmptyCyclePublisher EmptyCyclePublisher { get; }

        IInternalSpecimen InternalSpecimen { get; }

        /// <summary>
        /// Cursor positions are exposed as a ready collection, alongside the per-axis factory
        /// methods below.
        /// </summary>
        ICursorPositions CursorPositions { get; }

        IInternalInspection Inspection { get; }

        IPositionPairWithDelta CreateCursorPositionPair(AxisType axisType);

        IPositionAccessor CreateDataCursorPosition(AxisType axisType);

        IGpuDestination GpuDestination { get; }
    }
}
