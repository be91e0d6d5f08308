/*
 * Builds a BScan from a layout descriptor. The descriptor's axes configuration, palette settings
 * and rotation angle go to a display axis factory, and the axes configuration and
 * cursor-visibility callback go to a cursor factory. Both factories and the shared zoom command
 * are then passed to the BScan, along with group and palette flags copied from the descriptor.
 */
using System;
using System.Collections.Generic;

using Minoza.Model.Layout.Disposition.Configuration;
using Minoza.Model.Layout.Disposition.Descriptors;
using Minoza.Model.Layout.Scans;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Factories
{
    internal static class BScanFactory
    {
        public static BScan Create(Func<bool> showCursors, LayoutBScanDescriptor scanDescriptor, IZoomCommand zoomCommand)
        {
            // Only the descriptor is checked here; showCursors and zoomCommand are passed on to
            // the creators without a null check.
            if (scanDescriptor == null)
            {
                throw new ArgumentNullException("scanDescriptor");
            }

            LayoutScanGraphicConfiguration graphicConfiguration = scanDescriptor.GraphicConfiguration;
            IList<LayoutAxisConfiguration> axesConfiguration = graphicConfiguration.AxesConfiguration;

            IDisplayAxisFactory displayAxisFactory = DisplayAxisFactoryCreator.CreateDisplayAxisFactory(
                axesConfiguration, scanDescriptor.ShowPalette, scanDescriptor.PaletteType,
                graphicConfiguration.RotationAngle, zoomCommand);

            ICursorFactory cursorFactory = CursorFactoryCreator.CreateCursorFactory(showCursors, axesConfiguration);

            // The nested form GroupId = { Value = ... } assigns into the GroupId object the BScan
            // already holds instead of replacing that object.
            return new BScan(displayAxisFactory, cursorFactory, zoomCommand)
            {
                UseCurrentGroup = scanDescriptor.DataDescriptor.UseCurrentGroup,
                IsMultiGroup = scanDescriptor.DataDescriptor.IsMultiGroup,
                ShowPaletteRuler = scanDescriptor.ShowPalette,
                PaletteType = scanDescriptor.PaletteType,
                GroupId = { Value = (uint)scanDescriptor.DataDescriptor.GroupId }
            };
        }
    }
}
