// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IxMilia.Dxf.Entities;

namespace IxMilia.Dxf
{
    /// <summary>
    /// A drawing read from an ASCII DXF file: the drawing units of its header and the LINE, CIRCLE, ARC, ELLIPSE,
    /// POLYLINE (with its VERTEX entities), LWPOLYLINE and SPLINE entities of its ENTITIES section. Other sections and
    /// entities are skipped.
    /// </summary>
    public class DxfFile
    {
        /// <summary>The header variables.</summary>
        public DxfHeader Header { get; } = new DxfHeader();

        /// <summary>The entities, in file order.</summary>
        public IList<DxfEntity> Entities { get; } = new List<DxfEntity>();

        /// <summary>Reads the ASCII DXF file <paramref name="path"/>.</summary>
        /// <exception cref="InvalidDataException">The file is not an ASCII DXF file.</exception>
        public static DxfFile Load(string path)
        {
            var file = new DxfFile();
            // Only ASCII group pairs are read here, so a binary DXF file fails in GroupReader.Next
            // with InvalidDataException, whereas IxMilia.Dxf's own Load reads binary DXF files as
            // well as ASCII ones.
            using (var reader = new StreamReader(path))
            {
                file.Read(new GroupReader(reader));
            }

            return file;
        }

        /// <summary>
        /// Gets the box that holds the entities (circles and arcs by their true extent, ellipses by the circle of
        /// their major axis, splines by their control points); a box at the origin when there is none.
        /// </summary>
        public DxfBoundingBox GetBoundingBox()
        {
            var box = new Extent();
            foreach (DxfEntity entity in Entities)
            {
                switch (entity)
                {
                    case DxfLine line:
                        box.Add(line.P1);
                        box.Add(line.P2);
                        break;
                    case DxfArc arc:
                        AddArc(box, arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle);
                        break;
                    case DxfCircle circle:
                        AddArc(box, circle.Center, circle.Radius, 0, 360);
                        break;
                    case DxfEllipse ellipse:
                        AddArc(box, ellipse.Center, ellipse.MajorAxis.Length, 0, 360);
                        break;
                    case DxfPolyline polyline:
                        foreach (DxfVertex vertex in polyline.Vertices)
                        {
                            box.Add(vertex.Location);
                        }

                        break;
                    case DxfLwPolyline lwPolyline:
                        foreach (DxfLwPolylineVertex vertex in lwPolyline.Vertices)
                        {
                            box.Add(new DxfPoint(vertex.X, vertex.Y, 0));
                        }

                        break;
                    case DxfSpline spline:
                        foreach (DxfControlPoint controlPoint in spline.ControlPoints)
                        {
                            box.Add(controlPoint.Point);
                        }

                        break;
                }
            }

            return box.IsEmpty ? new DxfBoundingBox(new DxfPoint(0, 0, 0), new DxfPoint(0, 0, 0)) : new DxfBoundingBox(box.Minimum, box.Maximum);
        }

        private static void AddArc(Extent box, DxfPoint center, double radius, double startAngle, double endAngle)
        {
            double start = Normalize(startAngle);
            double sweep = Normalize(endAngle - start);
            if (sweep == 0)
            {
                sweep = 360;
            }

            box.Add(PointAt(center, radius, start));
            box.Add(PointAt(center, radius, start + sweep));
            for (int quadrant = 0; quadrant < 8; quadrant++)
            {
                double angle = quadrant * 90;
                if (angle > start && angle < start + sweep)
                {
                    box.Add(PointAt(center, radius, angle));
                }
            }
        }

        private static DxfPoint PointAt(DxfPoint center, double radius, double degrees)
        {
            double radians = degrees * Math.PI / 180;
            return new DxfPoint(center.X + radius * Math.Cos(radians), center.Y + radius * Math.Sin(radians), center.Z);
        }

        private static double Normalize(double degrees)
        {
            double normalized = degrees % 360;
            return normalized < 0 ? normalized + 360 : normalized;
        }

        private void Read(GroupReader reader)
        {
            while (reader.Next())
            {
                if (reader.Code != 0)
                {
                    continue;
                }

                if (reader.Value == "EOF")
                {
                    return;
                }

                if (reader.Value == "SECTION" && reader.Next() && reader.Code == 2)
                {
                    string section = reader.Value;
                    if (section == "HEADER")
                    {
                        ReadHeader(reader);
                    }
                    else if (section == "ENTITIES")
                    {
                        ReadEntities(reader);
                    }
                }
            }
        }

        private void ReadHeader(GroupReader reader)
        {
            string variable = null;
            while (reader.Next() && !(reader.Code == 0 && reader.Value == "ENDSEC"))
            {
                if (reader.Code == 9)
                {
                    variable = reader.Value;
                }
                else if (variable == "$INSUNITS" && reader.Code == 70)
                {
                    Header.DefaultDrawingUnits = (DxfUnits)reader.Integer;
                }
            }
        }

        private void ReadEntities(GroupReader reader)
        {
            // The reader stands on the group code 0 that starts each entity.
            bool hasEntity = reader.Next();
            DxfPolyline polyline = null;
            while (hasEntity && !(reader.Code == 0 && reader.Value == "ENDSEC"))
            {
                string type = reader.Value;
                var groups = new List<KeyValuePair<int, string>>();
                while ((hasEntity = reader.Next()) && reader.Code != 0)
                {
                    groups.Add(new KeyValuePair<int, string>(reader.Code, reader.Value));
                }

                if (type == "VERTEX" && polyline != null)
                {
                    polyline.Vertices.Add(new DxfVertex(new DxfPoint(GetDouble(groups, 10), GetDouble(groups, 20), GetDouble(groups, 30))));
                    continue;
                }

                polyline = null;
                DxfEntity entity = CreateEntity(type, groups);
                if (entity == null)
                {
                    continue;
                }

                entity.IsVisible = GetInteger(groups, 60) == 0;
                polyline = entity as DxfPolyline;
                Entities.Add(entity);
            }
        }

        private static DxfEntity CreateEntity(string type, List<KeyValuePair<int, string>> groups)
        {
            switch (type)
            {
                case "LINE":
                    return new DxfLine { P1 = GetPoint(groups, 10), P2 = GetPoint(groups, 11) };
                case "CIRCLE":
                    return new DxfCircle { Center = GetPoint(groups, 10), Radius = GetDouble(groups, 40) };
                case "ARC":
                    return new DxfArc { Center = GetPoint(groups, 10), Radius = GetDouble(groups, 40), StartAngle = GetDouble(groups, 50), EndAngle = GetDouble(groups, 51) };
                case "ELLIPSE":
                    DxfPoint axisEnd = GetPoint(groups, 11);
                    return new DxfEllipse
                    {
                        Center = GetPoint(groups, 10),
                        MajorAxis = new DxfVector(axisEnd.X, axisEnd.Y, axisEnd.Z),
                        MinorAxisRatio = GetDouble(groups, 40, 1),
                        StartParameter = GetDouble(groups, 41),
                        EndParameter = GetDouble(groups, 42, 2 * Math.PI),
                    };
                case "POLYLINE":
                    return new DxfPolyline { IsClosed = (GetInteger(groups, 70) & 1) != 0 };
                case "LWPOLYLINE":
                    var lwPolyline = new DxfLwPolyline { IsClosed = (GetInteger(groups, 70) & 1) != 0 };
                    foreach (KeyValuePair<int, string> group in groups)
                    {
                        if (group.Key == 10)
                        {
                            lwPolyline.Vertices.Add(new DxfLwPolylineVertex { X = ParseDouble(group.Value) });
                        }
                        else if (group.Key == 20 && lwPolyline.Vertices.Count > 0)
                        {
                            lwPolyline.Vertices[lwPolyline.Vertices.Count - 1].Y = ParseDouble(group.Value);
                        }
                    }

                    return lwPolyline;
                case "SPLINE":
                    var spline = new DxfSpline { IsClosed = (GetInteger(groups, 70) & 1) != 0 };
                    double x = 0;
                    double y = 0;
                    int coordinates = 0;
                    foreach (KeyValuePair<int, string> group in groups)
                    {
                        // A control point is 10, 20 and 30 in a row.
                        if (group.Key == 10)
                        {
                            x = ParseDouble(group.Value);
                            coordinates = 1;
                        }
                        else if (group.Key == 20 && coordinates == 1)
                        {
                            y = ParseDouble(group.Value);
                            coordinates = 2;
                        }
                        else if (group.Key == 30 && coordinates == 2)
                        {
                            spline.ControlPoints.Add(new DxfControlPoint(new DxfPoint(x, y, ParseDouble(group.Value))));
                            coordinates = 0;
                        }
                    }

                    return spline;
                default:
                    return null;
            }
        }

        private static DxfPoint GetPoint(List<KeyValuePair<int, string>> groups, int xCode)
        {
            return new DxfPoint(GetDouble(groups, xCode), GetDouble(groups, xCode + 10), GetDouble(groups, xCode + 20));
        }

        private static double GetDouble(List<KeyValuePair<int, string>> groups, int code, double defaultValue = 0)
        {
            foreach (KeyValuePair<int, string> group in groups)
            {
                if (group.Key == code)
                {
                    return ParseDouble(group.Value);
                }
            }

            return defaultValue;
        }

        private static int GetInteger(List<KeyValuePair<int, string>> groups, int code)
        {
            foreach (KeyValuePair<int, string> group in groups)
            {
                if (group.Key == code)
                {
                    return int.Parse(group.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                }
            }

            return 0;
        }

        private static double ParseDouble(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a DXF file as pairs of lines: a group code, then its value.
        /// </summary>
        private sealed class GroupReader
        {
            private readonly TextReader _reader;

            public GroupReader(TextReader reader)
            {
                _reader = reader;
            }

            public int Code { get; private set; }

            public string Value { get; private set; }

            public int Integer => int.Parse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture);

            /// <summary>Reads the next pair; false at the end of the file.</summary>
            /// <exception cref="InvalidDataException">A group code is not a number.</exception>
            public bool Next()
            {
                string code = _reader.ReadLine();
                string value = _reader.ReadLine();
                if (code == null || value == null)
                {
                    return false;
                }

                if (!int.TryParse(code.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed))
                {
                    throw new InvalidDataException($"Not an ASCII DXF file: group code expected, '{code}' found.");
                }

                Code = parsed;
                Value = value.Trim();
                return true;
            }
        }

        /// <summary>
        /// The smallest box holding the points added so far.
        /// </summary>
        private sealed class Extent
        {
            public bool IsEmpty { get; private set; } = true;

            public DxfPoint Minimum { get; private set; }

            public DxfPoint Maximum { get; private set; }

            public void Add(DxfPoint point)
            {
                if (IsEmpty)
                {
                    Minimum = point;
                    Maximum = point;
                    IsEmpty = false;
                    return;
                }

                Minimum = new DxfPoint(Math.Min(Minimum.X, point.X), Math.Min(Minimum.Y, point.Y), Math.Min(Minimum.Z, point.Z));
                Maximum = new DxfPoint(Math.Max(Maximum.X, point.X), Math.Max(Maximum.Y, point.Y), Math.Max(Maximum.Z, point.Z));
            }
        }
    }
}
