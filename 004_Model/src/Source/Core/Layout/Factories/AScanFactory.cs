/*
 * Builds an A-scan view from its layout descriptor. The descriptor's axes configuration drives
 * both a display-axis factory, which also takes the palette, rotation angle and zoom command, and
 * a cursor factory, which also takes the showCursors delegate. Both factories go into the AScan
 * constructor together with the projection flag and the zoom command. The descriptor's envelope,
 * group, palette, amplitude-range and overlay settings are then copied onto the new scan.
 */
using System;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Disposition.Configuration;
using Minoza.Model.Layout.Disposition.Descriptors;
using Minoza.Model.Layout.Scans;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Factories
{
    internal static class AScanFactory
    {
        public static AScan Create(Func<bool> showCursors, LayoutAScanDescriptor scanDescriptor,
                                   IZoomCommand zoomCommand)
        {
            // Only the descriptor itself is checked here; showCursors and zoomCommand are passed
            // on as given.
            if (scanDescriptor == null)
            {
                throw new ArgumentNullException("scanDescriptor");
            }

            LayoutScanGraphicConfiguration configuration = scanDescriptor.GraphicConfiguration;
            var axisConfigureation = configuration.AxesConfiguration;
            // The same axes configuration is read once and given to both factories, so display
            // axes and cursors are built from one axis description.
            IDisplayAxisFactory displayAxisFactory =
                DisplayAxisFactoryCreator.CreateDisplayAxisFactory(axisConfigureation, scanDescriptor.ShowPalette,
                                                                   scanDescriptor.PaletteType,
                                                                   configuration.RotationAngle, zoomCommand);

            var cursorFactory = CursorFactoryCreator.CreateCursorFactory(showCursors, axisConfigureation);


            // Only Projected and the two factories go through the constructor; the object
            // initializer runs after construction, so the constructor sees default values for the
            // other settings. GroupId and the four visibility members are nested initializers:
            // each sets Value on the property object the scan already holds instead of assigning a
            // new object. The group id is cast to uint.
            var result = new AScan(scanDescriptor.Projected, displayAxisFactory,
                                              cursorFactory, zoomCommand)
                         {
                            AllowEnvelope = scanDescriptor.AllowEnvelope, 
                            UseCurrentGroup = scanDescriptor.DataDescriptor.UseCurrentGroup,
                            ShowCurrentContext = scanDescriptor.ShowCurrentContext,
                            IsMultiGroup = scanDescriptor.DataDescriptor.IsMultiGroup,
                            ShowPalette = scanDescriptor.ShowPalette,
                            AmplitudeAxisRange = scanDescriptor.AmplitudeAxisRange,
                            ShowGainReferenceOverlay = scanDescriptor.ShowGainReferenceOverlay,
                            GroupId = { Value = (uint)scanDescriptor.DataDescriptor.GroupId },
                            AreScanReadingsVisible = { Value = scanDescriptor.ShowScanReadings },
                            AreReferenceAmplitudeIndicatorsVisible = { Value = scanDescriptor.ShowReferenceAmplitudeIndicators },
                            ArePositionIndicatorsVisible = { Value = scanDescriptor.ShowPositionIndicators },
                            IsTimeCorrectedGainCurveVisible = { Value = scanDescriptor.ShowTimeCorrectedGainCurve }
                         };

            return result;
        }
    }
}
