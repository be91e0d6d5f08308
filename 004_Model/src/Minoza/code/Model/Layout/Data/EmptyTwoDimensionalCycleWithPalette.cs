/*
 * Provides an empty two-dimensional cycle with palette: no lines and the shared Axis.Empty for
 * both axes, kept in a static Instance.
 */
namespace Minoza.Model.Layout.Data
{
    using System.Collections.Generic;

    internal class EmptyTwoDimensionalCycleWithPalette : ITwoDimensionalCycleWithPalette
    {
        public static EmptyTwoDimensionalCycleWithPalette Instance;

        static EmptyTwoDimensionalCycleWithPalette()
        {
            Instance = new EmptyTwoDimensionalCycleWithPalette();
        }

        public EmptyTwoDimensionalCycleWithPalette()
        {
            // Each instance gets its own empty dictionary, while both axes refer to the one shared
            // Axis.Empty object.
            Lines = new Dictionary<int, ITwoDimensionalLineWithPalette>();
            XAxis = Axis.Empty;
            YAxis = Axis.Empty;
        }

        public IReadOnlyDictionary<int, ITwoDimensionalLineWithPalette> Lines
        {
            get;
        }

        public IAxis XAxis
        {
            get;
        }

        public IAxis YAxis
        {
            get;
        }
    }
}
