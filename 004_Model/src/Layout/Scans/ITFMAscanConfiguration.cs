/*
 * Adds TFM A-scan settings on top of the polyline and general scan configuration: a grid toggle
 * and colour, and amplitude and volumetric cell counts. Cursor factories here return their object
 * directly instead of using the Try form.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.Position;
using Minoza.Model.Specimen;

namespace Minoza.Model.Layout.Scans
{
    internal interface ITFMAscanConfiguration : IPolylineScanConfiguration, IScanConfiguration
    {
        IPositionPairWithDelta CreateCursorPositionPair(AxisType axisType);

        IPositionAccessor CreateDataCursorPosition(AxisType axisType);

        IInternalSpecimen InternalSpecimen { get; }

        IValueProperty<bool> ShowGrid { get; }

        IValueProperty<AscanGridColorType> GridColor { get; }

        INumericProperty<int> AmplitudeCellQuantity { get; }

        INumericProperty<int> VolumetricCellQuantity { get; }

        IValueProperty<bool> ZoomingModeStatus { get; }
    }
}
