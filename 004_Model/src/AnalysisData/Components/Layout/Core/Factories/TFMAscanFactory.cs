/*
 * Builds a TFMAscan from a layout descriptor. The graphic configuration's axes feed both a display
 * axis factory, which gets the rotation angle and no palette, and a cursor factory. The
 * descriptor's data settings decide which group the scan uses.
 */
namespace Minoza.Model.Layout.Factories
{
    using System;
    using Minoza.Model.Layout.Disposition.Descriptors;
    using Minoza.Model.Layout.Scans;
    using Minoza.Model.UltrasoundTechnology.Zoom;

    internal static class TFMAscanFactory
    {
        public static TFMAscan Create(Func<bool> showCursors, LayoutTotalFocusingMethodAScanDescriptor scanDescriptor, IZoomCommand zoomCommand)
        {
            if (scanDescriptor == null)
            {
                throw new ArgumentNullException("scanDescriptor");
            }

            var axisConfiguration = scanDescriptor.GraphicConfiguration;
            var axesConfiguration = axisConfiguration.AxesConfiguration;
            // The same axis sequence is enumerated twice, once for each factory, so it must be
            // re-enumerable.
            var displayAxisFactory = DisplayAxisFactoryCreator.CreateDisplayAxisFactory(axesConfiguration, axisConfiguration.RotationAngle, zoomCommand);
            var cursorFactory = CursorFactoryCreator.CreateCursorFactory(showCursors, axesConfiguration);

            var scan = new TFMAscan(displayAxisFactory, cursorFactory, zoomCommand)
                       {
                           UseCurrentGroup = scanDescriptor.DataDescriptor.UseCurrentGroup,
                           IsMultiGroup = scanDescriptor.DataDescriptor.IsMultiGroup,
                           GroupId = {Value = (uint)scanDescriptor.DataDescriptor.GroupId}
                       };

            return scan;
        }
    }
}
