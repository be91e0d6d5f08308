/*
 * Builds display axis factories for a layout. Each overload creates a factory around the zoom
 * command and registers every axis configuration with the scan rotation angle. When palettes are
 * requested, it then appends one or two horizontal palette configurations after the axes. The
 * palette-free overload delegates to the single-palette overload with palettes switched off.
 */
namespace Minoza.Model.Layout.Factories
{
    using System.Collections.Generic;
    using Minoza.Model.Display.Palette;
    using Minoza.Model.Layout.Disposition.Configuration;
    using Minoza.Model.UltrasoundTechnology.Zoom;

    internal class DisplayAxisFactoryCreator
    {
        public static IDisplayAxisFactory CreateDisplayAxisFactory(IEnumerable<LayoutAxisConfiguration> axisConfigurations, bool showPalette, PaletteType paletteType, double scanRotationAngle, IZoomCommand zoomCommand)
        {
            var factory = new DisplayAxisFactory(zoomCommand);

            foreach (var axisConfiguration in axisConfigurations)
            {
                factory.AddAxisConfiguration(axisConfiguration, scanRotationAngle);
            }

            if (showPalette)
            {
                // The palette gets the same rotation angle as the axes, and every overload passes
                // the same true flag.
                factory.AddPaletteConfiguration(paletteType, Orientation.Horizontal, true, scanRotationAngle);
            }

            return factory;
        }

        public static IDisplayAxisFactory CreateDisplayAxisFactory(IEnumerable<LayoutAxisConfiguration> axisConfigurations, bool showPalette, PaletteType paletteType1, PaletteType paletteType2, double scanRotationAngle, IZoomCommand zoomCommand)
        {
            var factory = new DisplayAxisFactory(zoomCommand);

            foreach (var axisConfiguration in axisConfigurations)
            {
                factory.AddAxisConfiguration(axisConfiguration, scanRotationAngle);
            }

            if (showPalette)
            {
                factory.AddPaletteConfiguration(paletteType1, Orientation.Horizontal, true, scanRotationAngle);
                // With two palettes, both are registered in argument order with the same
                // orientation, flag and angle.
                factory.AddPaletteConfiguration(paletteType2, Orientation.Horizontal, true, scanRotationAngle);
            }

            return factory;
        }

        public static IDisplayAxisFactory CreateDisplayAxisFactory(IEnumerable<LayoutAxisConfiguration> axisConfigurations, double scanRotationAngle, IZoomCommand zoomCommand)
        {
            // PaletteType.None is never applied here, because showPalette is false.
            return CreateDisplayAxisFactory(axisConfigurations, false, PaletteType.None, scanRotationAngle, zoomCommand);
        }
    }
}
