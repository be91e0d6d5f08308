/*
 * The shared base of IAScanConfiguration and IEnvelopeScanConfiguration, giving the target group
 * and the cursor and cursor-value visibility flags.
 */
using BtColor = BaseUtil.Net.Value.Presentation.Color;
using BtPresentation = BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Scans
{
    internal interface IPolylineScanConfiguration : IScanConfiguration
    {
        UltrasoundTechnology.IInternalGroup TargetGroup { get; }

        BtPresentation.IValueProperty<bool> ShowCursors { get; }
        BtPresentation.IValueProperty<bool> ShowCursorValues { get; }
    }
}
