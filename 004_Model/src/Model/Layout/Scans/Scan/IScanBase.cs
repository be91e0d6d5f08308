/*
 * The public base of scans, with an observable group id, a zoomable-axis flag and checks for which
 * axis or palette types the scan uses.
 */
using BaseUtil.Net.Value;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.Layout.Scans
{
    public interface IScanBase
    {
        IObservableValue<uint> GroupId { get; }

        bool ContainZoomableAxis { get; }

        bool IsUsing(AxisType type);
        bool IsUsing(PaletteType type);
    }
}
