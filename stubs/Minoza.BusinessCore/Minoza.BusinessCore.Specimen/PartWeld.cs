// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Keeps the weld of a plate or pipe and computes its bevel geometry in the part cross-section (index, depth),
    /// in millimetres, the depth going from minus half the thickness (upper surface) to plus half the thickness.
    /// </summary>
    public sealed class PartWeld : IWeld, IDisposable
    {
        private readonly IBoundedValue<double> _thickness;
        private readonly IBoundedValue<double> _length;
        private readonly Func<ScanOrientation?> _pipeScanOrientation;
        private readonly ChoiceValue<WeldType> _type;
        private readonly ChoiceValue<WeldSymmetry> _symmetry;
        private readonly BoundedValue<double> _offset;
        private readonly BoundedValue<double> _hazWidth;
        private readonly CapSection _upperCap = new CapSection(5.0, 1.5);
        private readonly CapSection _lowerCap = new CapSection(2.0, 1.0);
        private readonly AngularBevelSection _fill = new AngularBevelSection(0.0, 30.0);
        private readonly AngularBevelSection _hotPass = new AngularBevelSection(3.0, 10.0);
        private readonly BevelSection _land = new BevelSection(1.5);
        private readonly AngularBevelSection _root = new AngularBevelSection(0.0, 0.0);
        private readonly ObservableValue<ISolid> _shape;
        private readonly ObservableValue<IContour> _sideContour;

        /// <summary>
        /// Creates a single V weld in a part of the given <paramref name="thickness"/> and <paramref name="length"/>.
        /// </summary>
        public PartWeld(IBoundedValue<double> thickness, IBoundedValue<double> length, Func<ScanOrientation?> pipeScanOrientation)
        {
            _thickness = thickness ?? throw new ArgumentNullException(nameof(thickness));
            _length = length ?? throw new ArgumentNullException(nameof(length));
            _pipeScanOrientation = pipeScanOrientation ?? (() => null);
            _type = SpecimenValues.CreateChoice((WeldType[])Enum.GetValues(typeof(WeldType)), WeldType.VShape, nameof(Type));
            _symmetry = SpecimenValues.CreateChoice((WeldSymmetry[])Enum.GetValues(typeof(WeldSymmetry)), WeldSymmetry.Symmetric, nameof(Symmetry));
            _offset = SpecimenValues.Create(0.0, -1000.0, 1000.0, 0.01, UnitType.Millimeter, nameof(Offset));
            _hazWidth = SpecimenValues.Create(2.0, 0.0, 100.0, 0.01, UnitType.Millimeter, nameof(HazWidth));
            _shape = SpecimenValues.CreateObservable<ISolid>(null, nameof(Shape), true);
            _sideContour = SpecimenValues.CreateObservable<IContour>(null, nameof(SideContour), true);

            foreach (var value in new IObservableValue<double>[]
            {
                _thickness, _length, _offset, _hazWidth, _upperCap.Width, _upperCap.Height, _lowerCap.Width, _lowerCap.Height,
                _fill.Height, _fill.Angle, _hotPass.Height, _hotPass.Angle, _land.Height, _root.Height, _root.Angle,
            })
            {
                value.ValueChanged += OnGeometryChanged;
            }

            _type.ValueChanged += OnGeometryChanged;
            _symmetry.ValueChanged += OnGeometryChanged;
            UpdateGeometry();
        }

        /// <inheritdoc/>
        public IChoiceValue<WeldType> Type => _type;

        /// <inheritdoc/>
        public IChoiceValue<WeldSymmetry> Symmetry => _symmetry;

        /// <inheritdoc/>
        public IBoundedValue<double> Offset => _offset;

        /// <inheritdoc/>
        public IBoundedValue<double> HazWidth => _hazWidth;

        /// <inheritdoc/>
        public IWeldCap UpperCap => _upperCap;

        /// <inheritdoc/>
        public IWeldCap LowerCap => _lowerCap;

        /// <inheritdoc/>
        public IAngularWeldSection Fill => _fill;

        /// <inheritdoc/>
        public IAngularWeldSection HotPass => _hotPass;

        /// <inheritdoc/>
        public IWeldSection LandForCrossPenetration => _land;

        /// <inheritdoc/>
        public IAngularWeldSection Root => _root;

        /// <inheritdoc/>
        public ScanOrientation? PipeScanOriention => _pipeScanOrientation();

        /// <inheritdoc/>
        public IObservableValue<ISolid> Shape => _shape;

        /// <inheritdoc/>
        public IObservableValue<IContour> SideContour => _sideContour;

        /// <inheritdoc/>
        public IReadOnlyList<ISegment> GetLeftSideSegments()
        {
            return ToSegments(GetSidePoints(-1.0, 0.0));
        }

        /// <inheritdoc/>
        public IReadOnlyList<ISegment> GetRightSideSegments()
        {
            return ToSegments(GetSidePoints(1.0, 0.0));
        }

        /// <inheritdoc/>
        public IReadOnlyList<ISegment> GetLeftSideHazSegments()
        {
            return ToSegments(GetSidePoints(-1.0, _hazWidth.Value));
        }

        /// <inheritdoc/>
        public IReadOnlyList<ISegment> GetRightSideHazSegments()
        {
            return ToSegments(GetSidePoints(1.0, _hazWidth.Value));
        }

        /// <inheritdoc/>
        public IReadOnlyList<ISegment> GetUpperCapSideSegments(IReadOnlyList<ISegment> leftSideSegments, IReadOnlyList<ISegment> rightSideSegments)
        {
            var surface = -_thickness.Value / 2.0;
            return GetCapSegments(leftSideSegments, rightSideSegments, _upperCap, surface, surface - _upperCap.Height.Value);
        }

        /// <inheritdoc/>
        public IReadOnlyList<ISegment> GetLowerCapSideSegments(IReadOnlyList<ISegment> leftSideSegments, IReadOnlyList<ISegment> rightSideSegments)
        {
            var surface = _thickness.Value / 2.0;
            return GetCapSegments(leftSideSegments, rightSideSegments, _lowerCap, surface, surface + _lowerCap.Height.Value);
        }

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            _type.Dispose();
            _symmetry.Dispose();
            _offset.Dispose();
            _hazWidth.Dispose();
            _upperCap.Dispose();
            _lowerCap.Dispose();
            _fill.Dispose();
            _hotPass.Dispose();
            _land.Dispose();
            _root.Dispose();
            _shape.Dispose();
            _sideContour.Dispose();
        }

        private IReadOnlyList<ISegment> GetCapSegments(IReadOnlyList<ISegment> left, IReadOnlyList<ISegment> right, CapSection cap, double surface, double summit)
        {
            var centre = _offset.Value;
            var halfWidth = cap.Width.Value;
            var leftEdge = halfWidth > 0.0 ? centre - halfWidth : ClosestY(left, surface, centre);
            var rightEdge = halfWidth > 0.0 ? centre + halfWidth : ClosestY(right, surface, centre);
            return new ISegment[]
            {
                new LineSegment(new Point(0.0, leftEdge, surface), new Point(0.0, centre, summit)),
                new LineSegment(new Point(0.0, centre, summit), new Point(0.0, rightEdge, surface)),
            };
        }

        private static double ClosestY(IReadOnlyList<ISegment> segments, double depth, double fallback)
        {
            var points = segments?.SelectMany(segment => new[] { segment.FirstPoint, segment.SecondPoint }).ToList();
            return points == null || points.Count == 0 ? fallback : points.OrderBy(point => Math.Abs(point.Z - depth)).First().Y;
        }

        /// <summary>
        /// The points of one side of the bevel from the upper to the lower surface; <paramref name="side"/> is -1 on
        /// the left, 1 on the right; <paramref name="widening"/> moves the side outwards.
        /// </summary>
        private List<Point> GetSidePoints(double side, double widening)
        {
            var halfThickness = _thickness.Value / 2.0;
            var sloped = _symmetry.Value == WeldSymmetry.Symmetric
                || (side < 0.0 ? _symmetry.Value == WeldSymmetry.StraightRight : _symmetry.Value == WeldSymmetry.StraightLeft);
            var profile = _type.Value == WeldType.XShape ? GetDoubleProfile(halfThickness) : GetSingleProfile(halfThickness);
            return profile
                .Select(depthAndWidth => new Point(0.0, _offset.Value + (side * ((sloped ? depthAndWidth.Item2 : 0.0) + widening)), depthAndWidth.Item1))
                .ToList();
        }

        private List<Tuple<double, double>> GetSingleProfile(double halfThickness)
        {
            var rootTop = halfThickness - _root.Height.Value;
            var landTop = rootTop - _land.Height.Value;
            var hotPassTop = Math.Max(-halfThickness, landTop - _hotPass.Height.Value);
            var hotPassWidth = (landTop - hotPassTop) * Tan(_hotPass.Angle.Value);
            var topWidth = hotPassWidth + ((hotPassTop + halfThickness) * Tan(_fill.Angle.Value));
            return new List<Tuple<double, double>>
            {
                Tuple.Create(-halfThickness, topWidth),
                Tuple.Create(hotPassTop, hotPassWidth),
                Tuple.Create(landTop, 0.0),
                Tuple.Create(rootTop, 0.0),
                Tuple.Create(halfThickness, _root.Height.Value * Tan(_root.Angle.Value)),
            };
        }

        private List<Tuple<double, double>> GetDoubleProfile(double halfThickness)
        {
            var landHalf = _land.Height.Value / 2.0;
            var hotPassEnd = Math.Min(halfThickness, landHalf + _hotPass.Height.Value);
            var hotPassWidth = (hotPassEnd - landHalf) * Tan(_hotPass.Angle.Value);
            var surfaceWidth = hotPassWidth + ((halfThickness - hotPassEnd) * Tan(_fill.Angle.Value));
            return new List<Tuple<double, double>>
            {
                Tuple.Create(-halfThickness, surfaceWidth),
                Tuple.Create(-hotPassEnd, hotPassWidth),
                Tuple.Create(-landHalf, 0.0),
                Tuple.Create(landHalf, 0.0),
                Tuple.Create(hotPassEnd, hotPassWidth),
                Tuple.Create(halfThickness, surfaceWidth),
            };
        }

        private static double Tan(double angleInDegrees)
        {
            return Math.Tan(angleInDegrees * Math.PI / 180.0);
        }

        private static IReadOnlyList<ISegment> ToSegments(IReadOnlyList<Point> points)
        {
            var segments = new List<ISegment>();
            for (var index = 1; index < points.Count; index++)
            {
                if (points[index - 1].Y != points[index].Y || points[index - 1].Z != points[index].Z)
                {
                    segments.Add(new LineSegment(points[index - 1], points[index]));
                }
            }

            return segments;
        }

        private void OnGeometryChanged(object sender, EventArgs e)
        {
            UpdateGeometry();
        }

        private void UpdateGeometry()
        {
            var left = GetSidePoints(-1.0, 0.0);
            var right = GetSidePoints(1.0, 0.0);
            right.Reverse();
            var outline = left.Concat(right).ToList();
            _sideContour.SetValue(SolidBuilder.CreateContour(outline));
            _shape.SetValue(SolidBuilder.Extrude(outline.Select(point => Tuple.Create(point.Y, point.Z)).ToList(), _length.Value));
        }
    }
}
