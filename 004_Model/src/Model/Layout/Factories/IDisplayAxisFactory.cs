/*
 * Builds internal display axes from an axis type or a palette type. The connected overloads take a
 * reference group id and a zoom-pan, and optionally an orientation or a scaling axis. Palette axes
 * also take the palettes state. The disconnected overloads take only the type.
 */
namespace Minoza.Model.Layout.Factories
{
    interface IDisplayAxisFactory
    {
        Axes.IInternalDisplayAxis Create(Model.Data.AxisType type, uint referenceGroupId, UltrasoundTechnology.Zoom.IReadOnlyZoomPan referenceZoomPan);
        Axes.IInternalDisplayAxis Create(Model.Data.AxisType type, uint referenceGroupId, UltrasoundTechnology.Zoom.IReadOnlyZoomPan referenceZoomPan, Orientation orientation);

        Axes.IInternalDisplayAxis CreateDisconnected(Model.Data.AxisType type); // no supplied record

        Axes.IInternalDisplayAxis CreateScalable(Model.Data.AxisType axisType, uint referenceGroupId, UltrasoundTechnology.Zoom.IReadOnlyZoomPan referenceZoomPan,
            Axes.IAxis scalingAxisSource);

        Axes.IInternalDisplayAxis Create(Display.Palette.PaletteType type, uint referenceGroupId, Display.Palette.IPalettesState referencePaletteState, UltrasoundTechnology.Zoom.IReadOnlyZoomPan referenceZoomPan);
        Axes.IInternalDisplayAxis CreateDisconnected(Display.Palette.PaletteType type); // no supplied record
    }
}
