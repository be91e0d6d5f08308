/*
 * Holds one palette as two color lists, main and special, and converts between them and a
 * PaletteSetup whose colors are hex strings. Loading parses each string through PaletteColor.
 * ExtractSetup writes each color back as a six-digit lowercase hex string, keeping list order.
 */
using System;
using System.Collections.Generic;
using Minoza.Model.Setup;


namespace Minoza.Model.Display.Palette
{
    public class Palette : IPalette
    {
        private readonly List<PaletteColor> _mainColors;
        private readonly List<PaletteColor> _specialColors;

        public IReadOnlyList<IPaletteColor> MainColors
        {
            get { return _mainColors; }
        }

        public IReadOnlyList<IPaletteColor> SpecialColors
        {
            get { return _specialColors; }
        }

        /// <summary>
        /// Stores the given lists without copying, so later changes a caller makes to them show in
        /// this palette.
        /// </summary>
        public Palette(List<PaletteColor> mainColors, List<PaletteColor> specialColors)
        {
            _mainColors = mainColors;
            _specialColors = specialColors;
        }

        /// <summary>
        /// Starts from empty lists; a null setup leaves the palette with no colors at all.
        /// </summary>
        public Palette(PaletteSetup setup)
        {
            _mainColors= new List<PaletteColor>();
            _specialColors= new List<PaletteColor>();
            ApplySetup(setup);
        }

        /// <summary>
        /// Appends rather than replaces, so applying twice accumulates colors. Both checks run
        /// before any color is added, so a rejected setup leaves the lists unchanged. An empty
        /// special list is allowed; a null one is not.
        /// </summary>
        public void ApplySetup(PaletteSetup setup)
        {
            if (setup == null)
            {
                return;
            }

            if (setup.MainColors == null || setup.MainColors.Count == 0)
            {
                throw new ArgumentException("Palette setup doesn't have any MainColors");
            }

            if (setup.SpecialColors == null)
            {
                throw new ArgumentNullException("SpecialColors");
            }

            setup.MainColors.ForEach(paletteColorSetup =>
            {
                _mainColors.Add(new PaletteColor(paletteColorSetup));
            });

            if (setup.SpecialColors.Count != 0)
            {
                setup.SpecialColors.ForEach(paletteColorSetup =>
                {
                    _specialColors.Add(new PaletteColor(paletteColorSetup));
                });
            }
            else
            {
                // An empty special list gets black, white and mid gray. ExtractSetup then writes
                // these three out, so a round trip no longer has an empty special list.
                _specialColors.Add(new PaletteColor(0, 0, 0));
                _specialColors.Add(new PaletteColor(255, 255, 255));
                _specialColors.Add(new PaletteColor(128, 128, 128));
            }
        }

        public PaletteSetup ExtractSetup()
        {
            var mainColorsSetup = GetColorsSetupList(_mainColors);
            var specialColorsSetup = GetColorsSetupList(_specialColors);

            return new PaletteSetup
            {
                MainColors = mainColorsSetup,
                SpecialColors = specialColorsSetup
            };
        }

        private static List<string> GetColorsSetupList(List<PaletteColor> colors)
        {
            var colorsSetup = new List<string>();
            colors.ForEach(color => colorsSetup.Add(color.ExtractHexString()));

            return colorsSetup;
        }
    }
}
