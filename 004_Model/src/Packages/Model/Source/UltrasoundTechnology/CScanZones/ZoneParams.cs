/*
 * Holds four numeric position properties as one read-only group: a reference and a measure
 * position for depth, and the same pair for index. The constructor stores the arguments exactly as
 * given, with no null checks.
 */
using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Reading.Accessor
{
    internal class ZoneParams
    {
        public INumericProperty<Double> DepthReferencePosition { get; }
        public INumericProperty<Double> DepthMeasurePosition { get; }
        public INumericProperty<Double> IndexReferencePosition { get; }
        public INumericProperty<Double> IndexMeasurePosition { get; }

        /// <summary>
        /// All four parameters have the same type, so swapped arguments still compile. They must be
        /// passed in this order: depth reference, depth measure, index reference, index measure.
        /// </summary>
        public ZoneParams(INumericProperty<Double> depthReference, INumericProperty<Double> depthMeasure, 
            INumericProperty<Double> indexReference, INumericProperty<Double> indexMeasure)
        {
            DepthReferencePosition = depthReference;
            DepthMeasurePosition = depthMeasure;
            IndexReferencePosition = indexReference;
            IndexMeasurePosition = indexMeasure;
        }
    }
}
