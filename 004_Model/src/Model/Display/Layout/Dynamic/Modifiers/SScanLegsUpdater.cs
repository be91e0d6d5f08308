using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;
using Minoza.Model.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Probe;
using Minoza.Model.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// Builds the leg cursors of an S-scan and keeps them in step with the axis, specimen and
    /// pulser properties. Plates, bars and axially scanned pipes get horizontal lines at multiples
    /// of the thickness. Circumferentially scanned pipes get legs traced across the contexts.
    /// </summary>
    internal class SScanLegsUpdater : ILegsUpdater
    {
        /// <summary>
        /// Upper bound on the legs built by one update. It ends the loops even when the axis range
        /// would allow more.
        /// </summary>
        internal const int MaximumLegsCount = 64;

        private IObservableList<TwoDimensionalCursor> _legs;
        private IAxis _yAxis;
        private Orientation _legOrientation;
        private IValueProperty<PartType> _partType;
        private IValueProperty<double> _partThickness;
        private ISpecimen _specimen;
        private IValueProperty<bool> _showLegs;
        private readonly List<PropertyChangeActionTrigger> _observers = new List<PropertyChangeActionTrigger>();
        private PropertyChangeActionTrigger _thicknessObserver;
        /// <summary>
        /// Snapshot of the inputs used by the last Update. It stays null until the first update, so
        /// the first UpdateIfChanged always rebuilds.
        /// </summary>
        private LastUpdateValues _lastUpdateValues;

        #region PartUpdater implementation

        /// <summary>
        /// This overload is the one that sets the contexts, the x axis, the positioning provider
        /// and the pulser, which Subscribe and the pipe legs read. A bar returns before Update and
        /// Subscribe, so no legs are built and nothing is observed.
        /// </summary>
        public void BindToConfiguration(
            LocalObservableList<TwoDimensionalCursor> legs,
            IAxis xAxis,
            IAxis yAxis,
            ISpecimen specimen,
            IValueProperty<bool> showLegs,
            IValueProperty<bool> showMultipleLegs,
            IValueProperty<IContextCollection> contexts,
            IBeamFormationPositioningProvider angleCorrectedBeamFormationPositioningProvider,
            IProbe pulser)
        {
            _legs = legs;
            _xAxis = xAxis;
            _yAxis = yAxis;
            _specimen = specimen;
            _partType = specimen.PartType;
            _showLegs = showLegs;
            _showMultipleLegs = showMultipleLegs;
            _contexts = contexts;
            _angleCorrectedBeamFormationPositioningProvider = angleCorrectedBeamFormationPositioningProvider;
            _pulser = pulser;

            switch (_partType.Value)
            {
                case PartType.Plate:
                    _partThickness = specimen.Plate.Thickness;
                    break;
                case PartType.Pipe:
                    _partThickness = specimen.Pipe.Thickness;
                    break;
                case PartType.Bar:
                    return;
                default:
                    throw new NotSupportedException("PartType not supported");
            }

            Update();
            Subscribe();
        }

        public void BindToConfiguration(
            IObservableList<TwoDimensionalCursor> legs,
            IAxis yAxis,
            Orientation legOrientation,
            ISpecimen specimen,
            IValueProperty<bool> showLegs,
            IValueProperty<bool> showMultipleLegs)
        {
            // A null showLegs is rejected before any field is set.
            showLegs.ThrowIfNull("showLegs");
            _legs = legs;
            _yAxis = yAxis;
            _legOrientation = legOrientation;
            _specimen = specimen;
            _partType = specimen.PartType;
            _showLegs = showLegs;
            _showMultipleLegs = showMultipleLegs;

            switch (_partType.Value)
            {
                case PartType.Plate:
                    _partThickness = specimen.Plate.Thickness;
                    break;
                case PartType.Pipe:
                    _partThickness = specimen.Pipe.Thickness;
                    break;
                case PartType.Bar:
                    // For a bar nothing is built or observed, as in the other overload.
                    return;
                default:
                    throw new NotSupportedException("PartType not supported");
            }

            Update();
            Subscribe();
        }

        public void BindToConfiguration(
            IObservableList<Leg> legs,
            IAxis referenceAxis,
            Orientation legOrientation,
            ISpecimen specimen,
            IValueProperty<bool> showLegs,
            IValueProperty<bool> showMultipleLegs)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Observers are disposed before the fields are nulled, so no late property change reaches
        /// Update with half-reset state.
        /// </summary>
        public void UnbindFromConfiguration()
        {
            // unsubscribe observers
            _observers.ForEach(o => o.Dispose());
            _observers.Clear();

            // clear leg collection
            if (_legs != null)
            {
                ClearLegs();
            }

            // reset fields
            _legs = null;
            _yAxis = null;
            _partType = null;
            _partThickness = null;
            _specimen = null;
        }

        #endregion

        #region Private methods

        private IValueProperty<IContextCollection> _contexts;
        private IAxis _xAxis;
        private IBeamFormationPositioningProvider _angleCorrectedBeamFormationPositioningProvider;
        private IProbe _pulser;
        private IValueProperty<bool> _showMultipleLegs;

        private void Subscribe()
        {
            // These triggers go through UpdateIfChanged, so a notification that leaves every
            // snapshot value approximately equal causes no rebuild.
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_yAxis.Start, (double _) => UpdateIfChanged()));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_yAxis.End, (double _) => UpdateIfChanged()));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                _specimen.PartType,
                (PartType partType) => OnPartTypeChanged(partType)));
            // Kept in its own field so OnPartTypeChanged can swap it when the thickness source
            // changes.
            _thicknessObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_partThickness, (double _) => UpdateIfChanged());
            _observers.Add(_thicknessObserver);
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_showLegs, (bool _) => UpdateIfChanged()));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_showMultipleLegs, (bool _) => UpdateIfChanged()));
            // Index offset and skew angle call Update directly, so every notification rebuilds,
            // even one with an unchanged value.
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_pulser.MechanicalSettings.IndexOffset, (double _) => Update()));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_pulser.MechanicalSettings.SkewAngle, (double _) => Update()));
        }

        private void OnPartTypeChanged(PartType partType)
        {
            if (partType == PartType.Plate || partType == PartType.Pipe)
            {
                // Plate and pipe keep their thickness in different properties. The old observer is
                // detached and disposed, and a new one follows the new source. A bar keeps the
                // previous thickness property.
                _observers.Remove(_thicknessObserver);
                _thicknessObserver.Dispose();
                _partThickness = partType == PartType.Plate ? _specimen.Plate.Thickness : _specimen.Pipe.Thickness;
                _thicknessObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_partThickness, (double _) => UpdateIfChanged());
                _observers.Add(_thicknessObserver);
            }

            UpdateIfChanged();
        }

        private void SetLastUpdatedValues()
        {
            if (_lastUpdateValues == null)
            {
                _lastUpdateValues = new LastUpdateValues();
            }

            // Only a pipe has a meaningful scan orientation. Other part types store
            // Circumferential, so the field never triggers a rebuild for them.
            _lastUpdateValues.SetValues(
                _partType.Value,
                _specimen.PartType.Value == PartType.Pipe ? _specimen.Pipe.ScanOrientation.Value : ScanOrientation.Circumferential,
                _partThickness.Value,
                _yAxis.Start.Value,
                _yAxis.End.Value,
                _showLegs.Value,
                _showMultipleLegs.Value,
                _pulser.MechanicalSettings.IndexOffset.Value,
                _pulser.MechanicalSettings.SkewAngle.Value);
        }

        private bool NeedToUpdate()
        {
            // Must be derived exactly as in SetLastUpdatedValues, or every comparison would report
            // a change.
            var scanOrientation = _specimen.PartType.Value == PartType.Pipe ? _specimen.Pipe.ScanOrientation.Value : ScanOrientation.Circumferential;
            return _lastUpdateValues == null ||
                   _lastUpdateValues.NeedToUpdate(
                       _partType.Value,
                       scanOrientation,
                       _partThickness.Value,
                       _yAxis.Start.Value,
                       _yAxis.End.Value,
                       _showLegs.Value,
                       _showMultipleLegs.Value,
                       _pulser.MechanicalSettings.IndexOffset.Value,
                       _pulser.MechanicalSettings.SkewAngle.Value);
        }

        private void UpdateIfChanged()
        {
            if (!NeedToUpdate())
            {
                return;
            }
            Update();
        }

        private void Update()
        {
            // The snapshot is stored before building. If GetNewLegs throws, the same inputs will
            // not retry through UpdateIfChanged.
            SetLastUpdatedValues();
            var newLegs = GetNewLegs();
            // Old cursors are disposed and removed before the new set goes in.
            ClearLegs();
            if (_legs != null)
            {
                // After ClearLegs the list is empty, so this swaps only when there are new legs,
                // and raises no change when both sets are empty.
                if (_legs.Count != 0 || newLegs.Count != 0)
                {
                    _legs.Swap(newLegs);
                }
            }
        }

        private List<TwoDimensionalCursor> GetNewLegs()
        {
            var legs = new List<TwoDimensionalCursor>();
            // Hidden legs give an empty list, so Update leaves the collection cleared.
            if (!_showLegs.Value)
            {
                return legs;
            }

            switch (_partType.Value)
            {
                case PartType.Bar:
                    // A bar scanned circumferentially gets no legs.
                    if (_specimen.Bar.ScanOrientation.Value != ScanOrientation.Circumferential)
                    {
                        legs = LinearThicknessLegs();
                    }
                    break;
                case PartType.Pipe:
                    legs = _specimen.Pipe.ScanOrientation.Value == ScanOrientation.Circumferential
                        ? PipeAxialLegs()
                        : LinearThicknessLegs();
                    break;
                case PartType.Plate:
                    legs = LinearThicknessLegs();
                    break;
                default:
                    throw new NotSupportedException("PartType not supported");
            }
            return legs;
        }

        private List<TwoDimensionalCursor> PipeAxialLegs()
        {
            var legs = new List<TwoDimensionalCursor>();
            var dictionary = new Dictionary<int, List<TwoDimensionalPoint>>();

            // The contexts are only set by the first BindToConfiguration overload.
            if (_contexts == null)
            {
                return legs; // No contexts, can't do anything, even if displayed legs are supplied with the profile.
            }

            // The thickness feeds the inner radius used by ComputeFirstRayLength.
            if (_partThickness.Value <= 0.0)
            {
                throw new InvalidOperationException("Part thickness must be positive");
            }

            var legIndex = 0;
            var discontinuityIndex = 0;
            // Each pass is one leg order. legIndex multiplies the first-leg depth, so pass 0 looks
            // at depth 0.
            while (legIndex < MaximumLegsCount)
            {
                // Reset for every leg, so a change of side is only counted within one leg.
                var onMinLegsSide = true; // leg spacing depends on whether the ray touches the inner diameter
                foreach (var context in _contexts.Value)
                {
                    // Check for context intersection with StartingLeg
                    var positioning = _angleCorrectedBeamFormationPositioningProvider.GetContextPositions((int)context.ID).First();

                    // A context is given as a segment, with start and end points.  The endpoints have to be taken out
                    // for intersection with a leg segment.  start.X should always equal end.X
                    // start.Y should always be less than end.Y
                    var minY = positioning.Start.Y;
                    var maxY = positioning.End.Y;

                    var rayTouchesInnerDiameter = true;
                    // With a first-leg depth of 12.5, passes 0, 1 and 2 look for crossings at
                    // depths 0, 12.5 and 25.
                    var firstRayLength = legIndex * ComputeFirstRayLength(context, out rayTouchesInnerDiameter);

                    // Update discontinuity when leg spacing depends on whether the ray touches the inner diameter
                    if (onMinLegsSide != rayTouchesInnerDiameter)
                    {
                        onMinLegsSide = rayTouchesInnerDiameter;
                        discontinuityIndex++;
                    }

                    // Only contexts whose depth range contains the leg depth contribute a point.
                    if (firstRayLength >= minY && firstRayLength <= maxY)
                    {
                        var contextSegment = new LineSegment(
                            new Point(positioning.Start.X, positioning.Start.Y, 0),
                            new Point(positioning.End.X, positioning.End.Y, 0));

                        // Intersection of context and first leg segment
                        var progression = new LineSegment(
                            new Point(_xAxis.Start.Value - 1, firstRayLength, 0),
                            new Point(_xAxis.End.Value, firstRayLength, 0));

                        var result = progression.CalculateIntersection(contextSegment);
                        Point intersectionPoint = null;
                        if (result.IntersectionPoints.Any())
                        {
                            // segment: delimited by points A, B.
                            // line: that actually extends to infinity.
                            // If there really is a line-segment intersection, both of the points have to be the same
                            intersectionPoint = result.IntersectionPoints.First();
                        }

                        // Create a leg containing future intersection points with contextis any
                        if (intersectionPoint != null)
                        {
                            if (!dictionary.ContainsKey(legIndex + discontinuityIndex))
                            {
                                var legSegment = new List<TwoDimensionalPoint>();
                                dictionary.Add(legIndex + discontinuityIndex, legSegment);
                            }

                            dictionary[legIndex + discontinuityIndex].Add(new TwoDimensionalPoint(intersectionPoint.X, intersectionPoint.Y));
                        }
                    }
                    else
                    {
                        //  If a context stops to intersect the legs, it's like a discontinuity of the intersecting function
                        if (dictionary.ContainsKey(legIndex + discontinuityIndex) && dictionary[legIndex + discontinuityIndex].Count > 0)
                        {
                            // Once a context stops crossing the current leg after points were
                            // collected, a new key is opened so the next crossing starts a new
                            // cursor.
                            discontinuityIndex++;
                            var newSegment = new List<TwoDimensionalPoint>();
                            dictionary.Add(legIndex + discontinuityIndex, newSegment);
                        }
                    }
                }

                // Go to the next signal to search
                legIndex++;

                // With a single leg, only pass 0 runs.
                if (!_showMultipleLegs.Value)
                {
                    break;
                }
            }

            // Create discrete legs from this continuous function
            foreach (var subSegment in dictionary.Values)
            {
                var leg = new TwoDimensionalCursor(_xAxis, _yAxis, UltrasoundColors.White, CursorUsage.Leg, AxisType.DisplayX, null);
                // Consecutive points become segments, so n points give n − 1 segments. A list with
                // one point or none still adds a leg with no segments.
                for (var i = 0; i < subSegment.Count; i++)
                {
                    if (i + 1 < subSegment.Count)
                    {
                        var segment = new TwoDimensionalSegment
                                          {
                                              Start = subSegment[i],
                                              End = subSegment[i + 1]
                                          };
                        leg.SegmentsInternal.Add(leg.SegmentsInternal.Count, segment);
                    }
                }

                legs.Add(leg);
            }

            return legs;
        }

        /// <summary>
        ///   Computes the first ray length.
        /// </summary>
        /// <returns> The first ray length. </returns>
        /// <param name="context"> IContext bound to the last updated definition. </param>
        /// <remarks>
        ///   Source : http://en.wikipedia.org/wiki/Law_of_cosines To compute the length of the edge of the triangle formed between the center of the circle (inner diameter center), the end of the beam path in the specimen and its intersection with
        ///   the inner diameter, we apply the law of cosines with the known length of the radial path and to angle formed between it and the beam. The cosines law rewards two options for the beam edge's length. In both cases, we apply a Heron's
        ///   formula to compute this triangle area, we compute the distance from the center of the inner diameter and the triangle's height formed by same triangle area = base * height.
        /// </remarks>
        private double ComputeFirstRayLength(IContext context, out bool rayTouchInnerDiameter)
        {
            // With inner radius R − t, the path length x to the inner diameter solves x² + b·x +
            // (2Rt − t²) = 0, where b = −2R·cosθ.
            var thicknessValue = _partThickness.Value;
            var outerRadiusValue = _specimen.Pipe.OuterRadius.Value;
            var refractedAngle = context.BeamPositioning.RefractedAngle.Value;

            // Convert degree to radians
            var refractedAngleValuesInRadians = Math.PI * refractedAngle / 180;
            // Use law of cosines to get a triangle edge, with cos so symetric radiuses don't have the same length
            const int cosLaw = -2;
            var b = cosLaw * outerRadiusValue * Math.Cos(refractedAngleValuesInRadians);
            var beamPathEdgeSquared = b * b;

            // This part is the part that has to be tested to know the situation, same segment, secant or no intersection.
            // This equation is the result of the two following :
            // Inside triangle's area caculation with hero's theorem => outerRadius * computeFirstRayLength = 2A/height
            // Inside A part calculation = 1/4 * sqrt( (a+b-c)(c+a-b)(b+c-a)(a+b+c) )
            // And a bit of factorization and the right factor in front of the square root
            var afterQuarterOfPartHeroFormulaFactor = 2 * outerRadiusValue * thicknessValue - thicknessValue * thicknessValue;

            // This second part is used in the quadratic equation
            var quadDelta = beamPathEdgeSquared - 4 * afterQuarterOfPartHeroFormulaFactor;
            var rayLength = 0.0;
            rayTouchInnerDiameter = true;

            // Example: R = 100, t = 10, θ = 45°. Then b = −141.42, b² = 20000 and 4·1900 = 7600.
            // The roots are 15.03 and 126.39, and the returned depth is 15.03 · 0.7071 = 10.63.
            if (beamPathEdgeSquared.IsGreaterThan(4 * afterQuarterOfPartHeroFormulaFactor))
            {
                // Classical quadratic equation
                var rootOne = -1.0 * (b + Math.Sqrt(quadDelta)) / 2.0;
                var rootTwo = -1.0 * (b - Math.Sqrt(quadDelta)) / 2.0;

                // The smaller root is where the ray first meets the inner diameter.
                rayLength = Math.Min(rootOne, rootTwo);
            }
            else if (beamPathEdgeSquared.AreApproximatelyEqual(4 * afterQuarterOfPartHeroFormulaFactor))
            {
                // Fall to 0 for the two other quadratic conditions means at least to totally confounded roots.
                // This means special case.
                rayLength = outerRadiusValue * Math.Cos(refractedAngleValuesInRadians);
            }
            else if ((4 * afterQuarterOfPartHeroFormulaFactor).IsGreaterThan(beamPathEdgeSquared))
            {
                // No real root means the ray misses the inner diameter. It crosses the chord
                // 2R·cosθ back to the outer surface, and the flag tells the caller the leg spacing
                // changes.
                rayLength = 2.0 * outerRadiusValue * Math.Cos(refractedAngleValuesInRadians);
                rayTouchInnerDiameter = false;
            }

            // Projects the path length onto depth. If no branch matched, the result stays 0.
            return rayLength * Math.Cos(refractedAngleValuesInRadians);
        }

        private List<TwoDimensionalCursor> LinearThicknessLegs()
        {
            var legs = new List<TwoDimensionalCursor>();

            // A zero step would never advance offsetIncrements. If that first depth lies above the
            // axis start, no leg is counted and the loop would not end.
            if (_partThickness.Value <= 0.0)
            {
                throw new InvalidOperationException("Part thickness must be positive");
            }

            // Both bounds come from the y axis: legs are drawn at depths between its start and
            // end.
            var xOffset = _yAxis.Start.Value;
            var yOffset = _yAxis.End.Value;

            var increments = _partThickness.Value;
            // The first leg sits at one thickness, not at zero. Thickness 10 with a y axis of
            // 15..45 gives legs at 20, 30 and 40.
            var offsetIncrements = increments;

            var labelPosition = LabelPosition.Above;
            var label = 0;
            var legIndex = 0;
            // legIndex counts only displayed legs, so depths above the axis start do not use up
            // the maximum.
            while (offsetIncrements <= yOffset && legIndex < MaximumLegsCount)
            {
                if (offsetIncrements >= xOffset) // Display the leg only if it's in the display
                {
                    var leg = new TwoDimensionalCursor(_xAxis, _yAxis, UltrasoundColors.White, CursorUsage.Leg, AxisType.DisplayY, null);

                    var segment = new TwoDimensionalSegment
                                      {
                                          Start = new TwoDimensionalPoint(_xAxis.Start.Value, offsetIncrements),
                                          End = new TwoDimensionalPoint(_xAxis.End.Value, offsetIncrements)
                                      };
                    leg.SegmentsInternal.Add(0, segment);
                    legs.Add(leg);
                    ++legIndex;
                }

                labelPosition = InvertLabelPosition(labelPosition);
                ++label;
                offsetIncrements += increments;

                // In single-leg mode only the first thickness multiple is tried. If it lies above
                // the axis start, no leg is shown.
                if (!_showMultipleLegs.Value)
                {
                    break;
                }
            }
            return legs;
        }

        private void ClearLegs()
        {
            if (_legs == null)
            {
                return;
            }

            // The collection owns its cursors, so they are disposed before being removed.
            foreach (TwoDimensionalCursor cursor in _legs)
            {
                cursor.Dispose();
            }

            _legs.Clear();
        }

        private static LabelPosition InvertLabelPosition(LabelPosition labelPosition)
        {
            return labelPosition == LabelPosition.Above ? LabelPosition.Below : LabelPosition.Above;
        }

        #endregion

        /// <summary>
        /// The doubles are compared approximately, so tiny changes in thickness, axis bounds,
        /// offset or skew do not rebuild the legs.
        /// </summary>
        private class LastUpdateValues
        {
            private PartType _partType;
            private ScanOrientation _pipeScanOrientation;
            private double _partThickness;
            private double _axisStart;
            private double _axisEnd;
            private bool _showLegs;
            private bool _showMultipleLegs;
            private double _indexOffset;
            private double _skewAngle;

            public bool NeedToUpdate(PartType partType, ScanOrientation pipeScanOrientation, double partThickness, double axisStart, double axisEnd, bool showLegs, bool showMultipleLegs, double indexOffset, double skewAngle)
            {
                return _partType != partType || _pipeScanOrientation != pipeScanOrientation || !_partThickness.AreApproximatelyEqual(partThickness) ||
                       !_axisStart.AreApproximatelyEqual(axisStart) || !_axisEnd.AreApproximatelyEqual(axisEnd) || _showLegs != showLegs || _showMultipleLegs != showMultipleLegs ||
                       !_indexOffset.AreApproximatelyEqual(indexOffset) || !_skewAngle.AreApproximatelyEqual(skewAngle);
            }

            public void SetValues(PartType partType, ScanOrientation pipeScanOrientation, double partThickness, double axisStart, double axisEnd, bool showLegs, bool showMultipleLegs, double indexOffset, double skewAngle)
            {
                _partType = partType;
                _pipeScanOrientation = pipeScanOrientation;
                _partThickness = partThickness;
                _axisStart = axisStart;
                _axisEnd = axisEnd;
                _showLegs = showLegs;
                _showMultipleLegs = showMultipleLegs;
                _indexOffset = indexOffset;
                _skewAngle = skewAngle;
            }
        }
    }
}
