/*
 * A group-bound configuration carrying the inspection, the state machine, the palettes state,
 * patch axes, a GPU destination and both index and scan position. Cursor position objects are
 * created directly for each axis type.
 */
using BtPresentation = BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Inspection;
using Minoza.Model.Position;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.Layout.Scans
{
    internal interface ICScanConfiguration : IScanConfiguration
    {
        IInternalInspection Inspection { get; }
        Model.IStateMachine StateMachine { get; }

        UltrasoundTechnology.IInternalGroup TargetGroup { get; }
        BtPresentation.IChoiceProperty<UltrasoundTechnology.IGroup> CurrentGroup { get; }

        BtPresentation.IValueProperty<bool> ZoomingModeStatus { get; }

        BtPresentation.IValueProperty<bool> ShowCursors { get; }
        BtPresentation.IValueProperty<bool> ShowCursorValues { get; }
        BtPresentation.IValueProperty<double> PercentageMode { get; }

        IPalettesState PalettesState { get; }

        IPatchAxisContainer PatchAxisContainer { get; }

        DataComponent.IGpuDestination GpuDestination { get; }

        /// <summary>
        /// It carries an index position as well as a scan position, while IBScanConfiguration
        /// exposes only ScanPosition.
        /// </summary>
        BtPresentation.INumericProperty<double> IndexPosition { get; }
        BtPresentation.INumericProperty<double> ScanPosition { get; }

        IPositionPairWithDelta CreateCursorPositionPair(AxisType axisType);
        IPositionAccessor CreateDataCursorPosition(AxisType axisType);
    }
}
