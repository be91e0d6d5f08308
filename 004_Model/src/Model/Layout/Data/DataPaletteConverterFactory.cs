/*
 * Builds the palette converter that matches a data type and wires it to the shared palette state
 * and to the zoom/pan pair for that palette kind. Amplitude data gets an amplitude converter,
 * driven by the amplitude start, end and zoom/pan together with the caller's percentage mode.
 * Every other data type gets a position converter, fed by the distance palette mode, start and
 * end, the current distance unit and the position zoom/pan.
 */
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Display.Palette;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Data
{
    internal class DataPaletteConverterFactory : IDataPaletteConverterFactory
    {
        #region Fields

        private readonly IPalettesState _paletteState;
        private readonly IZooms _zooms;

        #endregion

        #region Constructors

        public DataPaletteConverterFactory(IPalettesState paletteState, IZooms zooms)
        {
            paletteState.ThrowIfNull(nameof(paletteState));
            zooms.ThrowIfNull(nameof(zooms));

            _paletteState = paletteState;
            _zooms = zooms;
        }

        #endregion

        #region IDataPaletteConverterFactory

        public IDataPaletteConverter Create(DataType dataType, IValueProperty<double> percentageMode)
        {
            // The percentage mode is required for every data type, though only the amplitude
            // branch hands it on.
            percentageMode.ThrowIfNull(nameof(percentageMode));

            if (dataType == DataType.Amplitude)
            {
                var paletteStart = _paletteState.AmplitudePaletteStart;
                var paletteEnd = _paletteState.AmplitudePaletteEnd;
                var amplitudeZoomPan = _zooms.GetZoomPan(PaletteType.Amplitude);
                var paletteZoom = amplitudeZoomPan.ZoomFactor;
                var palettePan = amplitudeZoomPan.PanFactor;

                // With 256 slots, the amplitude converter's cap of 255 is exactly the last slot.
                return new DataAmplitudePaletteConverter(256, paletteStart, paletteEnd, paletteZoom, palettePan, percentageMode);
            }
            else
            {
                // Every data type other than Amplitude takes this branch.
                var paletteMode = _paletteState.DistancePaletteMode;
                var paletteStart = _paletteState.DistancePaletteStart;
                var paletteEnd = _paletteState.DistancePaletteEnd;
                // The distance unit is read once, from the Units singleton, when the converter is
                // built.
                var paletteUnitType = Units.Instance.DistanceUnitType;
                var positionZoomPan = _zooms.GetZoomPan(PaletteType.Position);
                var paletteZoom = positionZoomPan.ZoomFactor;
                var palettePan = positionZoomPan.PanFactor;
                return new DataPositionPaletteConverter(256, paletteStart, paletteEnd, paletteZoom, palettePan, paletteMode, paletteUnitType);
            }
        }

        #endregion
    }
}
