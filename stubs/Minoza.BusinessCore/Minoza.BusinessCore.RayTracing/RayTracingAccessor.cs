// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using FoundationCLI.Geometry3D;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.InspectionToScan;
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.RayTracing
{
    /// <summary>
    /// Traces straight beams at their refracted angles through a part of a given thickness, bouncing on its walls,
    /// from their exit points on the index axis (millimetres, angles in degrees).
    /// </summary>
    public sealed class RayTracingAccessor : IRayTracingAccessor
    {
        private const double SpreadHalfAngle = 5.0;
        private readonly BoundedValue<int> _legQuantity = EquipmentValues.Bounded(2, 1, 4, UnitType.None, nameof(LegQuantity));
        private readonly LocalObservableList<IReadOnlyList<IAScanLeg>> _lines = new LocalObservableList<IReadOnlyList<IAScanLeg>>();
        private readonly LocalObservableList<VolumePosition> _focalPoints = new LocalObservableList<VolumePosition>();
        private readonly ObservableValue<IBeamSpread> _beamSpread = EquipmentValues.Observable<IBeamSpread>(null, nameof(BeamSpread));
        private IReadOnlyList<double> _refractedAngles = new double[0];
        private IReadOnlyList<double> _exitIndexes = new double[0];
        private double _thickness = 25.0;
        private double _focusDepth = 20.0;

        /// <summary>
        /// Creates an accessor with no beam traced.
        /// </summary>
        public RayTracingAccessor()
        {
            _legQuantity.ValueChanged += (sender, e) => Update();
        }

        /// <summary>
        /// Number of legs traced for each beam.
        /// </summary>
        public IBoundedValue<int> LegQuantity => _legQuantity;

        /// <summary>
        /// The legs of each beam.
        /// </summary>
        public IObservableReadOnlyList<IReadOnlyList<IAScanLeg>> Lines => _lines;

        /// <summary>
        /// The focal point of each beam.
        /// </summary>
        public IObservableReadOnlyList<VolumePosition> FocalPoints => _focalPoints;

        /// <summary>
        /// The spread of the first beam, or null when no beam is traced.
        /// </summary>
        public IObservableValue<IBeamSpread> BeamSpread => _beamSpread;

        /// <summary>
        /// Traces beams of the given refracted angles, leaving the wedge at the given index positions, through a part of the
        /// given thickness, focused at the given depth.
        /// </summary>
        public void Trace(IEnumerable<double> refractedAngles, IEnumerable<double> exitIndexes, double thickness, double focusDepth)
        {
            _refractedAngles = refractedAngles.ToList();
            _exitIndexes = exitIndexes.ToList();
            _thickness = thickness > 0 ? thickness : _thickness;
            _focusDepth = focusDepth;
            Update();
        }

        private void Update()
        {
            _lines.Swap(_refractedAngles.Select((angle, beam) => (IReadOnlyList<IAScanLeg>)TraceLegs(angle, ExitIndex(beam)).Select(leg => (IAScanLeg)new AScanLegData(2, i => i == 0 ? leg.Item1 : leg.Item2)).ToList()).ToList());
            double focusDepth = Math.Min(_focusDepth, _thickness);
            _focalPoints.Swap(_refractedAngles.Select((angle, beam) => Position(ExitIndex(beam) + Math.Tan(ToRadians(angle)) * focusDepth, focusDepth)).ToList());
            _beamSpread.SetValue(_refractedAngles.Count == 0 ? null : new TracedBeamSpread(TraceSpread(_refractedAngles[0], ExitIndex(0))));
        }

        private double ExitIndex(int beam)
        {
            return beam < _exitIndexes.Count ? _exitIndexes[beam] : 0.0;
        }

        private IReadOnlyList<ILegSpread> TraceSpread(double angle, double exitIndex)
        {
            var center = TraceLegs(angle, exitIndex);
            var negative = TraceLegs(angle - SpreadHalfAngle, exitIndex);
            var positive = TraceLegs(angle + SpreadHalfAngle, exitIndex);
            return center.Select((leg, i) => (ILegSpread)new TracedLegSpread(Segment(leg), Segment(negative[i]), Segment(positive[i]))).ToList();
        }

        private List<Tuple<VolumePosition, VolumePosition>> TraceLegs(double angle, double exitIndex)
        {
            var legs = new List<Tuple<VolumePosition, VolumePosition>>();
            double legIndexLength = Math.Tan(ToRadians(angle)) * _thickness;
            for (int leg = 0; leg < _legQuantity.Value; leg++)
            {
                bool isGoingDown = leg % 2 == 0;
                legs.Add(Tuple.Create(Position(exitIndex + leg * legIndexLength, isGoingDown ? 0 : _thickness),
                                      Position(exitIndex + (leg + 1) * legIndexLength, isGoingDown ? _thickness : 0)));
            }

            return legs;
        }

        private static LineSegment Segment(Tuple<VolumePosition, VolumePosition> leg)
        {
            return new LineSegment(new Point(leg.Item1.Index, leg.Item1.Depth, leg.Item1.Scan), new Point(leg.Item2.Index, leg.Item2.Depth, leg.Item2.Scan));
        }

        private static VolumePosition Position(double index, double depth)
        {
            return new VolumePosition { Scan = 0f, Index = (float)index, Depth = (float)depth };
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
