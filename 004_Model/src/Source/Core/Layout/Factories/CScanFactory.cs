/*
 * Builds a C-scan view from its layout descriptor. A display-axis factory and a cursor factory are
 * derived from the descriptor's axes configuration, and the scan also receives the playback
 * command manager. Palette handling differs from the other scan factories: the axis factory always
 * gets the fixed Positive and Negative palette types, while the descriptor's own palette type goes
 * straight to the CScan constructor. Ruler visibility, data source, group and orientation settings
 * are applied after construction.
 */
using System;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Disposition.Configuration;
using Minoza.Model.Layout.Disposition.Descriptors;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Playback;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Factories
{
    internal static class CScanFactory
    {
        public static CScan Create(Func<bool> showCursors, LayoutCScanDescriptor scanDescriptor,
                                   IZoomCommand zoomCommand, IPlaybackCommandManager playbackCommandManager)
        {
            if (scanDescriptor == null)
            {
                throw new ArgumentNullException("scanDescriptor");
            }

            LayoutScanGraphicConfiguration configuration = scanDescriptor.GraphicConfiguration;
            var axisConfigureation = configuration.AxesConfiguration;
            // Both fixed palette types are passed, not the descriptor's PaletteType; ShowPalette
            // still decides whether the palette axis is requested.
            IDisplayAxisFactory displayAxisFactory =
                DisplayAxisFactoryCreator.CreateDisplayAxisFactory(axisConfigureation, scanDescriptor.ShowPalette,
                                                                   Display.Palette.PaletteType.Positive, Display.Palette.PaletteType.Negative,
                                                                   configuration.RotationAngle, zoomCommand);

            var cursorFactory = CursorFactoryCreator.CreateCursorFactory(showCursors, axisConfigureation);


            // The initializer runs after the constructor. DataSourceId becomes DataSourceIndex,
            // IsVertical picks the scan's orientation flag, and GroupId sets Value on the existing
            // property object using a uint cast.
            var result = new CScan(displayAxisFactory, cursorFactory, zoomCommand, playbackCommandManager, scanDescriptor.PaletteType)
                         {
                             ShowPaletteRuler = scanDescriptor.ShowPalette,
                             DataSourceIndex = scanDescriptor.DataSourceId,
                             UseCurrentGroup = scanDescriptor.DataDescriptor.UseCurrentGroup,                             
                             IsMultiGroup = scanDescriptor.DataDescriptor.IsMultiGroup,
                             IsVertical = scanDescriptor.IsVertical,
                             GroupId = { Value = (uint)scanDescriptor.DataDescriptor.GroupId },
                         };

            return result;
        }
    }
}
