/*
 * Builds a total-focusing-method scrolling view from its layout descriptor. A display-axis factory
 * and a cursor factory are derived from the descriptor's axes configuration as in the other scan
 * factories. The descriptor's Type then selects the class: the scrolling type builds a scrolling
 * scan and the side type builds a side scan. Either one receives the projection type, the palette
 * ruler flag and the group flags, and the group id is set after the switch.
 */
using System;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Disposition.Configuration;
using Minoza.Model.Layout.Disposition.Descriptors;
using Minoza.Model.Layout.Scans;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Factories
{
    internal static class TFMScrollingScanFactory
    {
        public static TotalFocusingMethodScrollingScan Create(Func<bool> showCursors, LayoutTotalFocusingMethodScrollingScanDescriptor scanDescriptor, IZoomCommand zoomCommand)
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

            // Starts as null so that the single GroupId assignment after the switch can serve both
            // branches.
            TotalFocusingMethodScrollingScan result = null;

            // Only the two listed scan types are handled; the switch has no default branch.
            switch (scanDescriptor.Type)
            {
                case ScanType.TotalFocusingMethodHalfSkipFullMatrixScrolling:
                    result = new TotalFocusingMethodScrollingScan(displayAxisFactory, cursorFactory, scanDescriptor.ProjectionType, zoomCommand)
                    {
                        ShowPaletteRuler = scanDescriptor.ShowPalette,
                        UseCurrentGroup = scanDescriptor.DataDescriptor.UseCurrentGroup,
                        IsMultiGroup = scanDescriptor.DataDescriptor.IsMultiGroup
                    };
                    break;
                case ScanType.TotalFocusingMethodHalfSkipFullMatrixSide:
                    // The side scan is stored in a TotalFocusingMethodScrollingScan variable, so
                    // it derives from that class and is returned under the same type.
                    result = new TotalFocusingMethodSideScan(displayAxisFactory, cursorFactory, scanDescriptor.ProjectionType, zoomCommand)
                    {
                        ShowPaletteRuler = scanDescriptor.ShowPalette,
                        UseCurrentGroup = scanDescriptor.DataDescriptor.UseCurrentGroup,
                        IsMultiGroup = scanDescriptor.DataDescriptor.IsMultiGroup
                    };
                    break;
            }

                        
            // Set once here for whichever scan was built, as a uint on the existing property
            // object. For any other descriptor Type, result is still null and this line throws
            // NullReferenceException.
            result.GroupId.Value = (uint)scanDescriptor.DataDescriptor.GroupId;

            return result;
        }

    }
}
