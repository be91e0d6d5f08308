/*
 * Axis-aligned bounding box over three axes: Index takes point Y, Depth takes Z and Scan takes X.
 * A new box starts empty, with each minimum at double.MaxValue and each maximum at
 * double.MinValue, so the first AddPoint sets both bounds and IsValid is false until then.
 * FromSegments and FromContour grow a box point by point, Union merges two boxes, and AddMargin
 * and ApplyConversionFactor rescale the bounds.
 */
using System;
using System.Collections.Generic;
using FoundationCLI.Geometry3D;

namespace Minoza.Model.Layout.Scans
{
    // PERF: we prefer using doubles here as the algorithm can be applied to any structure
    //       to allow the use of other object types (A-scan, B-scan, C-scan, 3D classes) in the future
    // ReSharper disable once InconsistentNaming
    internal class BoundingBox
    {
        #region properties

        /// <summary>
        /// On an empty box the sentinel bounds overflow this difference to negative infinity, so
        /// check IsValid before using any extent.
        /// </summary>
        public double Width => BoundingBoxIndexMax - BoundingBoxIndexMin;

        public double Depth => BoundingBoxDepthMax - BoundingBoxDepthMin;

        public double ScanLength => BoundingBoxScanMax - BoundingBoxScanMin;

        public double BoundingBoxIndexMin { get; set; } = double.MaxValue;

        public double BoundingBoxIndexMax { get; set; } = double.MinValue;

        public double BoundingBoxDepthMin { get; set; } = double.MaxValue;

        public double BoundingBoxDepthMax { get; set; } = double.MinValue;

        public double BoundingBoxScanMin { get; set; } = double.MaxValue;

        public double BoundingBoxScanMax { get; set; } = double.MinValue;
        #endregion

        #region public methods

        /// <summary>
        /// Adds the specified point to the bounding box
        /// </summary>
        /// <param name="point">Point to add</param>
        public void AddPoint(Point point)
        {
            // Each axis widens only when the point lies outside its current range, so adding the
            // same point twice changes nothing.
            BoundingBoxIndexMin = Math.Min(BoundingBoxIndexMin, point.Y);
            BoundingBoxIndexMax = Math.Max(BoundingBoxIndexMax, point.Y);

            BoundingBoxDepthMin = Math.Min(BoundingBoxDepthMin, point.Z);
            BoundingBoxDepthMax = Math.Max(BoundingBoxDepthMax, point.Z);

            BoundingBoxScanMin = Math.Min(BoundingBoxScanMin, point.X);
            BoundingBoxScanMax = Math.Max(BoundingBoxScanMax, point.X);
        }

        /// <summary>
        /// Checks the bounding box is valid
        /// </summary>
        /// <returns>True if valid</returns>
        /// <remarks>Minimum should always be less than or equal to Maximum</remarks>
        public bool IsValid() => BoundingBoxIndexMin <= BoundingBoxIndexMax
            && BoundingBoxDepthMin <= BoundingBoxDepthMax
            && BoundingBoxScanMin <= BoundingBoxScanMax;

        /// <summary>
        /// Returns a new box and leaves both inputs unchanged; an empty operand does not affect the
        /// result.
        /// </summary>
        public BoundingBox Union(BoundingBox otherBox) => new BoundingBox
        {
            BoundingBoxIndexMin = Math.Min(BoundingBoxIndexMin, otherBox.BoundingBoxIndexMin),
            BoundingBoxIndexMax = Math.Max(BoundingBoxIndexMax, otherBox.BoundingBoxIndexMax),

            BoundingBoxDepthMin = Math.Min(BoundingBoxDepthMin, otherBox.BoundingBoxDepthMin),
            BoundingBoxDepthMax = Math.Max(BoundingBoxDepthMax, otherBox.BoundingBoxDepthMax),

            BoundingBoxScanMin = Math.Min(BoundingBoxScanMin, otherBox.BoundingBoxScanMin),
            BoundingBoxScanMax = Math.Max(BoundingBoxScanMax, otherBox.BoundingBoxScanMax)
        };

        /// <summary>
        /// Grows each axis on both sides by the given percent of its extent, so the total extent
        /// grows by twice that percent. Example: 10 with Index 1..5 gives a margin of 0.4 and Index
        /// 0.6..5.4.
        /// </summary>
        public BoundingBox AddMargin(double marginPercentage)
        {
            if (marginPercentage <= 0.0)
            {
                // Returns this same instance, not a copy, so mutating the result with
                // ApplyConversionFactor also changes the source box.
                return this;
            }

            // Take only what is required from the percentage
            var percentage = marginPercentage / 100;

            // Apply margins
            double marginIndexSize = Width * percentage;
            double marginDepthSize = Depth * percentage;
            double marginScanSize = ScanLength * percentage;

            return new BoundingBox
            {
                BoundingBoxIndexMin = BoundingBoxIndexMin - marginIndexSize,
                BoundingBoxIndexMax = BoundingBoxIndexMax + marginIndexSize,

                BoundingBoxDepthMin = BoundingBoxDepthMin - marginDepthSize,
                BoundingBoxDepthMax = BoundingBoxDepthMax + marginDepthSize,

                BoundingBoxScanMin = BoundingBoxScanMin - marginScanSize,
                BoundingBoxScanMax = BoundingBoxScanMax + marginScanSize,
            };
        }

        /// <summary>
        /// Scales every bound in place. Zero collapses each axis to 0. A negative factor swaps
        /// minimum and maximum, so IsValid then returns false.
        /// </summary>
        public void ApplyConversionFactor(double conversionFactor)
        {
            BoundingBoxIndexMin *= conversionFactor;
            BoundingBoxIndexMax *= conversionFactor;

            BoundingBoxDepthMin *= conversionFactor;
            BoundingBoxDepthMax *= conversionFactor;

            BoundingBoxScanMin *= conversionFactor;
            BoundingBoxScanMax *= conversionFactor;
        }
        #endregion

        #region static methods

        /// <summary>
        /// Computes the bounding box of the specified segments.
        /// </summary>
        /// <param name="segments">Segments</param>
        /// <returns>Bounding box</returns>
        public static BoundingBox FromSegments(IEnumerable<ISegment> segments, bool debugPrintPoints = false)
        {
            // Starts empty, so an empty segment sequence returns a box for which IsValid is false.
            var boundingBox = new BoundingBox();
            var points = 0;
            foreach (var segment in segments)
            {
                boundingBox.AddPoint(segment.FirstPoint);

                // An arc can bulge beyond its two end points, so its middle point is added as
                // well. Straight segments add only their ends.
                if (segment is ArcSegment arcSegment)
                {
                    var middlePoint = ((ISegment)arcSegment).MiddlePoint;
                    boundingBox.AddPoint(middlePoint);
                }

                boundingBox.AddPoint(segment.SecondPoint);

                if (debugPrintPoints)
                {                  
                    points++;
                }
            }

            return boundingBox;
        }

        /// <summary>
        /// Computes the bounding box of the specified contour.
        /// </summary>
        /// <param name="contour">Contour</param>
        /// <returns>Bounding box</returns>
        public static BoundingBox FromContour(IContour contour, bool debugPrintPoints = false)
        {
            // Uses the contour's segments directly; the contour itself must be non-null.
            return FromSegments(contour.Segments, debugPrintPoints);
        }

        /// <summary>
        /// Unit cube: each axis runs from 0.0 to 1.0, so Width, Depth and ScanLength are all 1.
        /// </summary>
        public static BoundingBox CreateUnityBoundingBox() => new BoundingBox
        {
            BoundingBoxIndexMin = 0.0,
            BoundingBoxIndexMax = 1.0,

            BoundingBoxDepthMin = 0.0,
            BoundingBoxDepthMax = 1.0,

            BoundingBoxScanMin = 0.0,
            BoundingBoxScanMax = 1.0
        };

        public void DebugPrint(string name)
        {
        }
        #endregion
    }
}
