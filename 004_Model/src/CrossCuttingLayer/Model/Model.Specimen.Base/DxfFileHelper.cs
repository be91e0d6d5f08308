/*
 * Turns a loaded DXF drawing into a flat list of 3D line and arc segments, plus the drawing's
 * width and height. TryCreateSegmentsFromDxf first takes a unit conversion factor from the header
 * and stores it in a static field. Every point conversion and the ellipse flattening read that
 * field. It then converts the entities by type and finally moves every segment with one combined
 * flip-and-translate matrix. DXF X and Y land on the model's Y and Z axes, with model X set to 0;
 * ellipses are flattened through WPF geometry in a separate method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;
using FoundationCLI.Geometry3D;
using IxMilia.Dxf;
using IxMilia.Dxf.Entities;
using LineSegment = FoundationCLI.Geometry3D.LineSegment;
using Point = FoundationCLI.Geometry3D.Point;

namespace Minoza.Model.Specimen
{
    static class DxfFileHelper
    {
        #region Member Variables

        /// <summary>
        /// Scale from drawing units to the target unit. It is written at the start of each
        /// TryCreateSegmentsFromDxf call and read by every ToPoint overload and by
        /// AddEllipseSegments, so those helpers give correct sizes only after that assignment.
        /// </summary>
        static float _conversionFactor;

        #endregion

        #region Load & Parse

        public static DxfFile LoaDxfFile(string dxfFilename)
        {
            // There is no exception handling here: a missing or malformed file throws to the
            // caller, unlike TryCreateSegmentsFromDxf, which catches.
            return DxfFile.Load(dxfFilename);
        }

        /// <summary>
        /// Returns either every converted segment or an empty list: a null file or any exception
        /// gives an empty list. dimension starts at 0 by 0 and then gets the scaled bounding-box
        /// size; if an exception happens after that size is written, the size stays while the list
        /// is emptied.
        /// </summary>
        public static List<ISegment> TryCreateSegmentsFromDxf(DxfFile dxfFile, out System.Windows.Size dimension)
        {
            var segments = new List<ISegment>();
            dimension = new System.Windows.Size(0, 0);

            if (dxfFile == null)
            {
                return segments;
            }

            try
            {
                // The bounding box is in raw drawing units and is scaled by the factor where it is
                // used below.
                var boundingBox = dxfFile.GetBoundingBox();
                // Header units other than the four listed fall back to the target unit itself, so
                // the factor then converts from that unit to itself.
                var drawingUnit = dxfFile.Header.DefaultDrawingUnits switch
                {
                    DxfUnits.Inches => UnitType.Inch,
                    DxfUnits.Millimeters => UnitType.Millimeter,
                    DxfUnits.Centimeters => UnitType.Centimeter,
                    DxfUnits.Meters => UnitType.Meter,
                    _ => UnitType.Distance
                };
                _conversionFactor = (float)UnitUtils.GetConversionFactor(drawingUnit, UnitType.Distance);

                foreach (var entity in dxfFile.Entities)
                {
                    switch (entity.EntityType)
                    {
                        case DxfEntityType.Line:
                            var line = (DxfLine)entity;
                            if (line.IsVisible)
                            {
                                // Zero-length lines are dropped.
                                if (!line.P1.Equals(line.P2))
                                {
                                    segments.Add(new LineSegment(ToPoint(line.P1), ToPoint(line.P2)));
                                }
                            }
                            break;
                        case DxfEntityType.Circle:
                            var circle = (DxfCircle)entity;
                            if (circle.IsVisible)
                            {
                                // A circle becomes a full 0 to 360 degree arc. Only the radius is
                                // scaled here, because ToPoint already scales the center.
                                segments.Add(new ArcSegment(ToPoint(circle.Center), circle.Radius * _conversionFactor, new Vector(1, 0, 0), new Vector(0, 0, 1), Angle.FromDegrees(0), Angle.FromDegrees(360)));
                            }
                            break;
                        case DxfEntityType.Arc:
                            var arc = (DxfArc)entity;
                            if (arc.IsVisible)
                            {
                                // Arcs use a different pair of axis vectors than circles and keep
                                // the DXF start and end angles, read as degrees.
                                segments.Add(new ArcSegment(ToPoint(arc.Center), arc.Radius * _conversionFactor, new Vector(-1, 0, 0), new Vector(0, 1, 0), Angle.FromDegrees(arc.StartAngle), Angle.FromDegrees(arc.EndAngle)));
                            }
                            break;
                        case DxfEntityType.Ellipse:
                            var ellipse = (DxfEllipse)entity;
                            if (ellipse.IsVisible)
                            {
                                AddEllipseSegments(ellipse, segments);
                            }
                            break;
                        case DxfEntityType.Polyline:
                            var polyline = (DxfPolyline)entity;
                            if (polyline.IsVisible)
                            {
                                // Each vertex joins the next; at the last vertex the loop ends,
                                // adding a last-to-first segment only when the polyline is closed.
                                // Vertices A, B, C give A-B and B-C, plus C-A if closed.
                                for (int i = 0; i < polyline.Vertices.Count; i++)
                                {
                                    if (i + 1 == polyline.Vertices.Count)
                                    {
                                        if (polyline.IsClosed)
                                        {
                                            segments.Add(new LineSegment(ToPoint(polyline.Vertices[i]), ToPoint(polyline.Vertices.First())));
                                        }
                                        break;
                                    }
                                    segments.Add(new LineSegment(ToPoint(polyline.Vertices[i]), ToPoint(polyline.Vertices[i + 1])));
                                }
                            }
                            break;
                        case DxfEntityType.LwPolyline:
                            var lwPolyline = (DxfLwPolyline)entity;
                            if (lwPolyline.IsVisible)
                            {
                                // At least two vertices are required, so a single vertex gives no
                                // segment even when the polyline is closed.
                                if (lwPolyline.Vertices.Count > 1)
                                {
                                    for (int i = 0; i < lwPolyline.Vertices.Count; i++)
                                    {
                                        if (i + 1 == lwPolyline.Vertices.Count)
                                        {
                                            if (lwPolyline.IsClosed)
                                            {
                                                segments.Add(new LineSegment(ToPoint(lwPolyline.Vertices[i]), ToPoint(lwPolyline.Vertices.First())));
                                            }
                                            break;
                                        }
                                        segments.Add(new LineSegment(ToPoint(lwPolyline.Vertices[i]), ToPoint(lwPolyline.Vertices[i + 1])));
                                    }
                                }
                            }
                            break;
                        case DxfEntityType.Spline:
                            var spline = (DxfSpline)entity;
                            if (spline.IsVisible)
                            {
                                // The spline becomes straight lines between its control points
                                // (the control polygon), not the evaluated curve, with the same
                                // open/closed handling as the polylines.
                                for (int i = 0; i < spline.ControlPoints.Count; i++)
                                {
                                    if (i + 1 == spline.ControlPoints.Count)
                                    {
                                        if (spline.IsClosed)
                                        {
                                            var lastControlPoint = spline.ControlPoints[i];
                                            var firstControlPoint = spline.ControlPoints.First();
                                            segments.Add(new LineSegment(ToPoint(lastControlPoint.Point), ToPoint(firstControlPoint.Point)));
                                        }
                                        break;
                                    }

                                    var p1 = spline.ControlPoints[i];
                                    var p2 = spline.ControlPoints[i + 1];
                                    segments.Add(new LineSegment(ToPoint(p1.Point), ToPoint(p2.Point)));
                                }
                            }
                            break;
                    }
                }

                // Width and height come from the bounding box of the whole file, not from the
                // segments just collected, and are scaled to the target unit.
                dimension.Width = boundingBox.Size.X * _conversionFactor;
                dimension.Height = boundingBox.Size.Y * _conversionFactor;

                //Dxf files rotate around the origin (0, 0, 0), need to move them minX, -maxY and -width/2
                var dxfMinX = boundingBox.MinimumPoint.X * _conversionFactor;
                var dxfMaxY = boundingBox.MaximumPoint.Y * _conversionFactor;

                var flipScaleMatrix = TransformationMatrix.CreateScale(new Vector(1, 1, -1));
                // The Y shift moves the left edge to minus half the width, so the drawing is
                // centered on the model's Y axis. Example with factor 1, minX 10 and width 40: the
                // shift is -10 - 20 = -30, so DXF X 10 lands at Y -20 and X 50 at Y 20. Z is
                // negated by the scale and shifted by the top edge.
                var moveBackMatrix = TransformationMatrix.CreateTranslation(new Vector(0, (dxfMinX * -1) + (dimension.Width / -2), -dxfMaxY)); //So the dxf is not rotated around the origin
                var transform = flipScaleMatrix * moveBackMatrix;

                // Every segment, ellipse pieces included, gets the same transform, so all entity
                // types end up in one frame.
                segments = segments.Select((s) => s.Transform(transform)).ToList();

                return segments;
            }
            catch (Exception ex)
            {
                // Errors are only written to the console; the caller sees just the empty list.
                Console.WriteLine(ex.Message);
            }

            // Clearing drops any segments added before the failure, so a partial drawing is never
            // returned.
            segments.Clear();
            return segments;
        }

        // The ellipse goes through WPF's PathGeometry (PresentationCore), in a method of its own: a runtime without WPF
        // (Mono) then loads the other entities and only an ellipse fails.
        private static void AddEllipseSegments(DxfEllipse ellipse, List<ISegment> segments)
        {
            //Calculate values for our ellipse
            var majorAxisLength = ellipse.MajorAxis.Length;
            // MinorAxisRatio gives the minor length relative to the length of the major axis
            // vector.
            var minorAxisLength = majorAxisLength * ellipse.MinorAxisRatio;
            // This is the tilt of the major axis in radians from the DXF X axis; it is converted
            // to degrees for the rotation transform below.
            var ellipseAngle = Math.Atan2(ellipse.MajorAxis.Y, ellipse.MajorAxis.X);
            var ellipseAngleDeg = ellipseAngle * 180 / System.Math.PI;

            //Create PathGeometry to get ellipse points
            var pg = new System.Windows.Media.PathGeometry();
            var ellipsePathGeometryFigure = new System.Windows.Media.PathFigure();
            pg.Figures.Add(ellipsePathGeometryFigure);

            //Create the PathFigure (ellipse) by starting at the start parameter then drawing an arc to the end parameter
            var startPoint = DxfEntityExtensions.GetPointFromAngle(ellipse, ellipse.StartParameter);
            var endPoint = DxfEntityExtensions.GetPointFromAngle(ellipse, ellipse.EndParameter);
            ellipsePathGeometryFigure.StartPoint = new System.Windows.Point(startPoint.X, startPoint.Y);
            // A non-positive sweep gets a full turn added. Start 5.0 and end 1.0 give -4.0 + 6.283
            // = 2.283 radians; equal start and end, as in a full ellipse, give 2π.
            var sweep = ellipse.EndParameter - ellipse.StartParameter;
            if (sweep <= 0) sweep += 2 * Math.PI;
            // Drawing through a middle point as two arcs keeps each arc's start and end points
            // apart. WPF renders an arc whose start equals its end as nothing, so this split lets
            // a full ellipse still appear.
            var midPoint = DxfEntityExtensions.GetPointFromAngle(ellipse, ellipse.StartParameter + sweep / 2);
            ellipsePathGeometryFigure.Segments.Add(new System.Windows.Media.ArcSegment(new System.Windows.Point(midPoint.X, midPoint.Y), new System.Windows.Size(majorAxisLength, minorAxisLength), Math.Abs(ellipseAngle), false, System.Windows.Media.SweepDirection.Clockwise, true));
            ellipsePathGeometryFigure.Segments.Add(new System.Windows.Media.ArcSegment(new System.Windows.Point(endPoint.X, endPoint.Y), new System.Windows.Size(majorAxisLength, minorAxisLength), Math.Abs(ellipseAngle), false, System.Windows.Media.SweepDirection.Clockwise, true));

            //Create a rotation transform with the angle of the ellipse and the center of the ellipse
            var rotationTransform = new System.Windows.Media.RotateTransform(ellipseAngleDeg, ellipse.Center.X, ellipse.Center.Y);
            System.Windows.Point rotatedStartPoint = rotationTransform.Transform(new System.Windows.Point(startPoint.X, startPoint.Y));

            //We have rotated our start point to where it would be placed on the x-axis if our ellipse was at an angle of 0 and now we set the
            //transform for our PathGeometry to apply the same matrix (rotation) to the whole geometry.
            //Result is placing our ellipse into its correct space with the DXF file, the DXF file is for viewing from the top on the x-axis
            //the Probe Positioning Visulization file has the y-axis as up and the camera is pointed to 0,0,0 (so at 0 rotation the ellipse will be oriented toward us)
            pg.Transform = rotationTransform;
            // Flattening turns the arcs into polylines with the rotation from pg.Transform
            // applied; only PolyLineSegment pieces are read.
            foreach (var figure in pg.GetFlattenedPathGeometry().Figures)
            {
                foreach (var plPathSegment in figure.Segments)
                {
                    var lpPathSegment = plPathSegment as System.Windows.Media.PolyLineSegment;
                    if (lpPathSegment != null)
                    {
                        // A PolyLineSegment's points begin after the figure's start point. Once
                        // reversed, the final point is the one next to the start, and it is joined
                        // to rotatedStartPoint to finish the chain.
                        var points = lpPathSegment.Points.Reverse().ToArray();
                        for (int i = 0; i < points.Length; i++)
                        {
                            if (i + 1 == points.Length)
                            {
                                var lastPoint = points[i];
                                // This uses the same axis mapping and scale as ToPoint, so ellipse
                                // points match the other entities before the shared transform.
                                segments.Add(new LineSegment(new Point(0, lastPoint.X * _conversionFactor, lastPoint.Y * _conversionFactor), new Point(0, rotatedStartPoint.X * _conversionFactor, rotatedStartPoint.Y * _conversionFactor)));
                                break;
                            }

                            var pt1 = points[i];
                            var pt2 = points[i + 1];
                            segments.Add(new LineSegment(new Point(0, pt1.X * _conversionFactor, pt1.Y * _conversionFactor), new Point(0, pt2.X * _conversionFactor, pt2.Y * _conversionFactor)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every ToPoint overload puts DXF X on model Y and DXF Y on model Z, sets model X to 0,
        /// drops any DXF Z and scales by _conversionFactor. A vertex at 2, 3 with factor 10 gives
        /// (0, 20, 30).
        /// </summary>
        private static Point ToPoint(DxfLwPolylineVertex vertex)
        {
            return new Point(0, vertex.X * _conversionFactor, vertex.Y * _conversionFactor);
        }

        private static Point ToPoint(DxfVertex vertex)
        {
            return new Point(0, vertex.Location.X * _conversionFactor, vertex.Location.Y * _conversionFactor);
        }

        /// <summary>
        /// This overload is used for line ends and for circle and arc centers.
        /// </summary>
        private static Point ToPoint(DxfPoint pt)
        {
            return new Point(0, pt.X * _conversionFactor, pt.Y * _conversionFactor);
        }

        #endregion
    }
}
