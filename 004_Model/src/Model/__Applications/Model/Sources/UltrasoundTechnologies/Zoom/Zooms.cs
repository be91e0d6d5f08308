/*
 * Per-group store that creates one ZoomPan for every axis type and every palette type. Each zoom's
 * flag comes from the availability rules at construction, and the factors start at 1 and 0.5.
 * Lookups index the dictionaries directly, so an enum value without an entry throws
 * KeyNotFoundException. Palette zooms can be exported to setup records and applied back from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;
using Minoza.Model.File;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using SetupPaletteType = Minoza.Model.Setup.Layout.Scan.Descriptors.PaletteType;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    internal class Zooms : IZooms
    {
        private readonly Dictionary<AxisType, IZoomPan> _zoomPans;
        private readonly Dictionary<PaletteType, IZoomPan> _paletteZoomPans;

        public Zooms(IZoomAvailabilityRules zoomAvailabilityRules)
        {
            if (zoomAvailabilityRules == null)
            {
                throw new ArgumentNullException(nameof(zoomAvailabilityRules));
            }

            // Both dictionaries are filled once. Later availability changes flip flags on these
            // same objects, as ZoomAvailabilityUpdater does, instead of replacing them.
            _zoomPans = CreateZoomPanDictionary(zoomAvailabilityRules);
            _paletteZoomPans = CreatePaletteZoomPanDictionary(zoomAvailabilityRules);
        }

        public IZoomPan GetZoomPan(AxisType axisType)
        {
            return _zoomPans[axisType];
        }

        public IZoomPan GetZoomPan(PaletteType paletteType)
        {
            return _paletteZoomPans[paletteType];
        }

        private static Dictionary<AxisType, IZoomPan> CreateZoomPanDictionary(IZoomAvailabilityRules zoomAvailabilityRules)
        {
            var dictionary = new Dictionary<AxisType, IZoomPan>();
            // Scan too: the scan plan takes its scan axis' zoom from the group (the scans of data take the patch's, through ZoomPanProvider).
            foreach (AxisType axisType in EnumUtils.GetAllValues<AxisType>())
            {
                bool zoomable = zoomAvailabilityRules.IsAvailable(axisType);
                dictionary.Add(axisType, new ZoomPan(isZoomable: zoomable));
            }

            return dictionary;
        }

        private static Dictionary<PaletteType, IZoomPan> CreatePaletteZoomPanDictionary(IZoomAvailabilityRules zoomAvailabilityRules)
        {
            var dictionary = new Dictionary<PaletteType, IZoomPan>();
            foreach (PaletteType paletteType in EnumUtils.GetAllValues<PaletteType>())
            {
                bool zoomable = zoomAvailabilityRules.IsAvailable(paletteType);
                dictionary.Add(paletteType, new ZoomPan(isZoomable: zoomable));
            }

            return dictionary;
        }

        /// <summary>
        /// One record per palette type, including non-zoomable ones, carrying their current
        /// factors.
        /// </summary>
        public List<PaletteZoomSetup> ExtractPaletteZoomSetup()
        {
            var paletteZoomSetups = new List<PaletteZoomSetup>();
            foreach (PaletteType paletteType in _paletteZoomPans.Keys)
            {
                // SetupEnumsConverter maps the model's palette type to the setup layout's palette
                // type used in the records.
                SetupPaletteType setupPaletteType = SetupEnumsConverter.Convert(paletteType);
                paletteZoomSetups.Add(new PaletteZoomSetup
                {
                    PaletteType = setupPaletteType,
                    Zoom = _paletteZoomPans[paletteType].ZoomFactor.Value,
                    Pan = _paletteZoomPans[paletteType].PanFactor.Value
                });
            }
            return paletteZoomSetups;
        }

        public void ApplyPaletteZoomSetup(List<PaletteZoomSetup> newSetupPaletteZoomSetups)
        {
            // A null list leaves every palette zoom unchanged.
            if(newSetupPaletteZoomSetups == null)
                return;
            foreach (PaletteType paletteType in _paletteZoomPans.Keys)
            {
                // Non-zoomable palettes are skipped because SetZoomAndPanFactors throws for them,
                // so they keep their current factors.
                if (_paletteZoomPans[paletteType].IsZoomable.Value)
                {
                    SetupPaletteType paletteTypeForZoom = SetupEnumsConverter.Convert(paletteType);
                    // Palettes with no matching record stay unchanged. If several records match,
                    // First picks the earliest one.
                    if (newSetupPaletteZoomSetups.Any(z => z.PaletteType == paletteTypeForZoom))
                    {
                        PaletteZoomSetup setupZoom = newSetupPaletteZoomSetups.First(z => z.PaletteType == paletteTypeForZoom);
                        _paletteZoomPans[paletteType].SetZoomAndPanFactors(setupZoom.Zoom, setupZoom.Pan);
                    }
                }
            }
        }
    }
}
