/*
 * Builds a total-focusing-method end-scan view from its layout descriptor. The descriptor's axes
 * configuration drives both a display-axis factory, which also takes palette visibility, palette
 * type, rotation angle and zoom command, and a cursor factory, which also takes the showCursors
 * delegate. These are passed to the scan constructor together with the zoom command and the
 * descriptor's legacy-pipeline flag. Palette ruler visibility and the data group settings are then
 * copied from the descriptor.
 */
using System;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Disposition.Configuration;
using Minoza.Model.Layout.Disposition.Descriptors;
using Minoza.Model.Layout.Scans;
using Minoza.Model.UltrasoundTechnology.Zoom;

// ReSharper disable once CheckNamespace

namespace Minoza.Model.Layout.Factories
{
    internal static class TFMEndScanFactory
    {
        public static TotalFocusingMethodEndScan Create(Func<bool> showCursors, LayoutTotalFocusingMethodEndScanDescriptor scanDescriptor,
                                     IZoomCommand zoomCommand)
        {
            if (scanDescriptor == null)
            {
                throw new ArgumentNullException("scanDescriptor");
            }

            LayoutScanGraphicConfiguration configuration = scanDescriptor.GraphicConfiguration;
            var axisConfigureation = configuration.AxesConfiguration;
            IDisplayAxisFactory displayAxisFactory =
                DisplayAxisFactoryCreator.CreateDisplayAxisFactory(axisConfigureation, scanDescriptor.ShowPalette,
                                                                   scanDescriptor.PaletteType,
                                                                   configuration.RotationAngle, zoomCommand);

            var cursorFactory = CursorFactoryCreator.CreateCursorFactory(showCursors, axisConfigureation);


            // UseLegacyPipeline is a constructor argument, so the scan has it from construction
            // on; the other settings are applied afterwards by the initializer, with GroupId set
            // on the existing property object using a uint cast.
            var result = new TotalFocusingMethodEndScan(displayAxisFactory, cursorFactory, zoomCommand, scanDescriptor.UseLegacyPipeline)
                         {
                             ShowPaletteRuler = scanDescriptor.ShowPalette,
                             UseCurrentGroup = scanDescriptor.DataDescriptor.UseCurrentGroup,
                             IsMultiGroup = scanDescriptor.DataDescriptor.IsMultiGroup,
                             GroupId = {Value = (uint)scanDescriptor.DataDescriptor.GroupId}
                         };

            return result;
        }
    }
}
