/*
 * Provides an empty formation cycle with no line collections and the shared Axis.Empty for both
 * axes, available as a single static Instance.
 */
namespace Minoza.Model.Layout.Data
{
    using System.Collections.Generic;

    internal class EmptyFormationCycle : IFormationCycle
    {
        public static EmptyFormationCycle Instance;

        static EmptyFormationCycle()
        {
            Instance = new EmptyFormationCycle();
        }

        /// <summary>
        /// The public constructor still allows separate empty instances besides Instance.
        /// </summary>
        public EmptyFormationCycle()
        {
            LineCollections = new Dictionary<int, ITwoDimensionalLineWithPaletteCollection>();
            XAxis = Axis.Empty;
            YAxis = Axis.Empty;
        }

        public IReadOnlyDictionary<int, ITwoDimensionalLineWithPaletteCollection> LineCollections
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
