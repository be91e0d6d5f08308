/*
 * Builds a scan-plan view from its layout descriptor and the given height and width. The
 * display-axis factory takes the descriptor's formations-visualization flag as its palette flag,
 * with the Visualization palette type. The ScanPlan constructor receives the descriptor's probe,
 * time-of-flight-diffraction and formation display flags. No cursor factory is built, and the
 * perspective is set to 3D after construction.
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
    internal static class ScanPlanFactory
    {
        public static ScanPlan Create(LayoutScanPlanDescriptor scanDescriptor, IDimension height, IDimension width, IZoomCommand zoomCommand)
        {
            if (scanDescriptor == null)
            {
                throw new ArgumentNullException("scanDescriptor");
            }
            // Height and width are checked as well because this factory, unlike the other scan
            // factories, passes them straight into the view; zoomCommand is not checked.
            if(height == null)
            {
                throw new ArgumentNullException("height");
            }
            if (width == null)
            {
                throw new ArgumentNullException("width");
            }

            LayoutScanGraphicConfiguration configuration = scanDescriptor.GraphicConfiguration;
            // DisplayFormationsVisualizations fills the palette-visibility argument, so the
            // Visualization palette axis follows the formations display setting.
            IDisplayAxisFactory displayAxisFactory =
                DisplayAxisFactoryCreator.CreateDisplayAxisFactory(configuration.AxesConfiguration,
                                                                   scanDescriptor.DisplayFormationsVisualizations,
                                                                   Display.Palette.PaletteType.Visualization,
                                                                   configuration.RotationAngle, zoomCommand);

            
            // The initializer runs after construction, so the scan plan starts with its
            // constructor's default perspective and then switches to 3D through Value on its
            // Perspective property object.
            var result =
                new ScanPlan(height, width, scanDescriptor.DisplayProbesAndWedges,
                             scanDescriptor.DisplayTimeOfFlightDiffractionVisualization,
                             scanDescriptor.DisplayFormationsVisualizations, displayAxisFactory, zoomCommand)
                {
                    Perspective = {Value = Perspective.Perspective3D}
                };


            return result;
        }
    }
}
