/*
 * Defines what a scrolling TFM scan view reads: the inspection and a state machine, the target and
 * current group, zoom and cursor toggles, and a percentage mode. It also carries palettes, a
 * patch-axis container, the specimen and a scan position property. Weld and centre-line overlays
 * come with their own display toggles. As in the other TFM views, cursor objects are created
 * directly for a given axis.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.DataComponent;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;
using Minoza.Model.Inspection;
using Minoza.Model.Position;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Scans
{
    internal interface ITotalFocusingMethodScrollingScanConfiguration : IScanConfiguration
    {
        IInternalInspection Inspection { get; }

        IStateMachine StateMachine { get; }

        IInternalGroup TargetGroup { get; }

        IChoiceProperty<IGroup> CurrentGroup { get; }

        IValueProperty<bool> ZoomingModeStatus { get; }

        IValueProperty<bool> ShowCursors { get; }

        IValueProperty<bool> ShowCursorValues { get; }

        IValueProperty<double> PercentageMode { get; }

        IPalettesState PalettesState { get; }

        IPatchAxisContainer PatchAxisContainer { get; }

        IInternalSpecimen InternalSpecimen { get; }

        IPositionPairWithDelta CreateCursorPositionPair(AxisType axisType);

        IPositionAccessor CreateDataCursorPosition(AxisType axisType);

        IGpuDestination GpuDestination { get; }

        /// <summary>
        /// Scan position is a numeric property, so the view can both read and observe the scroll
        /// location through it.
        /// </summary>
        INumericProperty<double> ScanPosition { get; }

        ITransformableWeldSolid WeldSolid { get; }

        ICustomWeldOverlay CustomWeldOverlay { get; }

        IValueProperty<bool> ShowWeld { get; }

        IValueProperty<bool> ShowCenterLine { get; }
    }
}
