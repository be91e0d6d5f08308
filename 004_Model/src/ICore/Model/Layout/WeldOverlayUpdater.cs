/*
 * Builds the weld overlay drawn on a layout from a weld solid and an optional custom weld overlay,
 * and keeps it current. BindToConfiguration stores the inputs and subscribes to the segment
 * collections, the custom overlay, the multiple-legs flag, the overlay's Y axis range and the
 * global distance unit, then computes both outputs at once. Each of these notifications reruns
 * UpdateSegments, UpdateCustomSegments or both. Both updaters transform the geometry, then stack
 * copies down the Y axis, alternating the upright shape with a vertically mirrored one.
 * UnbindConfiguration detaches the handlers and clears the stored overlay and weld solid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;
using Minoza.Model.Specimen;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout
{
    internal class WeldOverlayUpdater
    {
        /// <summary>
        /// Weld solid geometry is taken as millimeters and scaled into the current display distance
        /// unit wherever a leg height is computed.
        /// </summary>
        private const UnitType WeldSolidUnit = UnitType.Millimeter;
        /// <summary>
        /// Holds only the distance-unit trigger; the Y range observer is kept in its own field.
        /// </summary>
        private readonly DisposableComposite _disposables = new DisposableComposite();
        private WeldOverlay _overlay;
        private ITransformableWeldSolid _weldSolid;
        private ICustomWeldOverlay _customWeldOverlay;
        private PropertyChangeActionTrigger _axisYRangeObserver;
        private IValueProperty<bool> _showMultipleLegs;

        public void BindToConfiguration(WeldOverlay overlay, ITransformableWeldSolid weldSolid,
            ICustomWeldOverlay customWeldOverlay, IValueProperty<bool> showMultipleLegs)
        {
            // With no weld solid, the overlay just gets an empty section list and nothing is
            // stored or subscribed, so UnbindConfiguration later returns at once.
            if (weldSolid == null)
            {
                overlay.Sections = new List<IWeldOverlaySection>();
                return;
            }
            _overlay = overlay;
            _weldSolid = weldSolid;
            _customWeldOverlay = customWeldOverlay;
            _showMultipleLegs = showMultipleLegs;
            _weldSolid.LeftSideSegments.CollectionChanged += OnWeldSegmentsCollectionChanged;
            _weldSolid.RightSideSegments.CollectionChanged += OnWeldSegmentsCollectionChanged;
            if (_customWeldOverlay != null)
                _customWeldOverlay.ValueChanged += OnCustomWeldOverlayValueChanged;
            if (_showMultipleLegs != null)
                _showMultipleLegs.PropertyChanged += OnShowMultipleLegsChanged;

            // The trigger is created before the first computation, and any change of the visible Y
            // range rebuilds both outputs, since how many legs are stacked depends on that range.
            _axisYRangeObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_overlay.AxisYRange,
                _ =>
                {
                    UpdateSegments();
                    UpdateCustomSegments();
                });
            UpdateSegments();
            UpdateCustomSegments();

            _disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Units.Instance.DistanceUnitType, OnDistanceUnitChanged));
        }

        public void UnbindConfiguration()
        {
            // A null weld solid means the updater was never bound, or is already unbound.
            if (_weldSolid == null)
            {
                return;
            }
            _weldSolid.LeftSideSegments.CollectionChanged -= OnWeldSegmentsCollectionChanged;
            _weldSolid.RightSideSegments.CollectionChanged -= OnWeldSegmentsCollectionChanged;
            if (_customWeldOverlay != null)
                _customWeldOverlay.ValueChanged -= OnCustomWeldOverlayValueChanged;
            if (_showMultipleLegs != null)
                _showMultipleLegs.PropertyChanged -= OnShowMultipleLegsChanged;
            _axisYRangeObserver.Dispose();
            _axisYRangeObserver = null;
            _disposables?.Dispose();
            _overlay = null;
            _weldSolid = null;
        }

        private void OnShowMultipleLegsChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateSegments();
            UpdateCustomSegments();
        }

        private void OnWeldSegmentsCollectionChanged(object sender, EventArgs e)
        {
            UpdateSegments();
        }

        private void OnCustomWeldOverlayValueChanged(object sender, EventArgs e)
        {
            UpdateCustomSegments();
        }

        private void UpdateSegments()
        {
            if (_weldSolid == null)
            {
                return;
            }
            List<IWeldOverlaySection> sections = new List<IWeldOverlaySection>();
            // If either side has no segments, the overlay is given an empty section list; this
            // check also keeps GetSegmentsHeight from indexing an empty list.
            if(!_weldSolid.LeftSideSegments.Any() || !_weldSolid.RightSideSegments.Any())
            {
                _overlay.Sections = sections;
                return;
            }

            double scaleFactor = UnitUtils.GetConversionFactor(WeldSolidUnit, Units.Instance.DistanceUnitType.Value);
            // An explicit thickness wins; otherwise the leg height is the vertical extent of the
            // left-side segments.
            double legHeight = (_weldSolid.Thickness?.Value ?? GetSegmentsHeight(_weldSolid.LeftSideSegments)) * scaleFactor;
            // The bottom edge of the visible Y axis; legs are stacked until they reach it.
            double overlayEndPosition = _overlay.AxisYRange.Value + _overlay.AxisYStart.Value;

            List <ISegment> topLeftSegments = GetCorrectedSegments(_weldSolid.LeftSideSegments, _weldSolid.TransformationMatrix.Value).ToList();
            List<ISegment> topRightSegments = GetCorrectedSegments(_weldSolid.RightSideSegments, _weldSolid.TransformationMatrix.Value).ToList();

            IEnumerable<ISegment> bottomLeftSegments = MirrorVertically(topLeftSegments, legHeight);
            IEnumerable<ISegment> bottomRightSegments = MirrorVertically(topRightSegments, legHeight);

            // For a pipe axial weld, the last two HAZ segments of each side are dropped; with
            // fewer than two, Take yields none.
            IEnumerable<ISegment> topLeftHazSegments = _weldSolid.IsPipeAxial ? _weldSolid.LeftSideHazSegments.Take(_weldSolid.LeftSideHazSegments.Count - 2) : _weldSolid.LeftSideHazSegments;
            IEnumerable<ISegment> topRightHazSegments = _weldSolid.IsPipeAxial ? _weldSolid.RightSideHazSegments.Take(_weldSolid.RightSideHazSegments.Count - 2) : _weldSolid.RightSideHazSegments;
            List<ISegment> topLeftCorrectedHazSegments = GetCorrectedSegments(topLeftHazSegments, _weldSolid.TransformationMatrix.Value).ToList();
            List<ISegment> topRightCorrectedHazSegments = GetCorrectedSegments(topRightHazSegments, _weldSolid.TransformationMatrix.Value).ToList();
            IEnumerable<ISegment> bottomLeftHazSegments = MirrorVertically(topLeftCorrectedHazSegments, legHeight);
            IEnumerable<ISegment> bottomRightHazSegments = MirrorVertically(topRightCorrectedHazSegments, legHeight);
            
            // Example with legHeight 20 and overlayEndPosition 50: sections start at heights 0
            // (upright), 20 (mirrored) and 40 (upright), then 60 ends the loop. If
            // overlayEndPosition is zero or below, no section is added at all.
            double currentHeight = 0;
            bool useBottomSegments = false;
            while (currentHeight < overlayEndPosition)
            {
                IEnumerable<ISegment> thisWeldLine = (useBottomSegments ? bottomLeftSegments : topLeftSegments)
                    .Select(s => OffsetVertically(s, currentHeight));
                IEnumerable<ISegment> thatWeldLine = (useBottomSegments ? bottomRightSegments : topRightSegments)
                    .Select(s => OffsetVertically(s, currentHeight));
                // HAZ segments are added only when the HAZ width differs from zero by more than
                // 1e-6.
                if (Comparison.AreNotEqual(_weldSolid.HazWidth.Value, 0, 1e-6))
                {
                    thisWeldLine = thisWeldLine.Concat((useBottomSegments ? bottomLeftHazSegments : topLeftCorrectedHazSegments)
                        .Select(s => OffsetVertically(s, currentHeight)));
                    thatWeldLine = thatWeldLine.Concat((useBottomSegments ? bottomRightHazSegments : topRightCorrectedHazSegments)
                        .Select(s => OffsetVertically(s, currentHeight)));
                }

                // ToList evaluates the lazy Select calls here, so they use this iteration's
                // currentHeight before it changes below.
                sections.Add(new WeldOverlaySection(thisWeldLine.ToList(), thatWeldLine.ToList()));
                
                // Without the multiple-legs property, or with it false, only the first upright
                // section is kept.
                if (_showMultipleLegs == null || !_showMultipleLegs.Value)
                {
                    break;
                }
                useBottomSegments = !useBottomSegments;
                currentHeight += legHeight;
            }
            _overlay.Sections = sections;
        }

        private void UpdateCustomSegments()
        {
            List<ISegment> customSegments = new List<ISegment>();
            // The overlay is cleared first, so stale custom segments disappear even when the
            // method returns early.
            _overlay.CustomWeldOverlaySegments = customSegments;
            if (_customWeldOverlay == null || !_customWeldOverlay.Segments.Any())
            {
                return;
            }
            double scaleFactor = UnitUtils.GetConversionFactor(WeldSolidUnit, Units.Instance.DistanceUnitType.Value);
            double passHeight = _customWeldOverlay.SpecimenThickness * scaleFactor;
            double overlayEndPosition = _overlay.AxisYRange.Value + _overlay.AxisYStart.Value;

            List<ISegment> customWeldSegments = _customWeldOverlay.Segments.Select(s => s.Transform(_customWeldOverlay.TransformationMatrix.Value)).ToList();
            // Unlike UpdateSegments, a missing multiple-legs property leads to repetition here;
            // only an explicit false gives a single copy.
            if (_showMultipleLegs != null && !_showMultipleLegs.Value)
            {
                customSegments.AddRange(customWeldSegments);
                _overlay.CustomWeldOverlaySegments = customSegments;
                return;
            }

            IEnumerable<ISegment> bottomCustomWeldSegments = MirrorVertically(customWeldSegments, passHeight);
            double currentHeight = 0;
            bool useBottomSegments = false;
            while (currentHeight < overlayEndPosition)
            {
                IEnumerable<ISegment> totalCustomWeldSegments = (useBottomSegments ? bottomCustomWeldSegments : customWeldSegments)
                    .Select(s => OffsetVertically(s, currentHeight));

                // AddRange enumerates at once, so each copy takes the currentHeight of its own
                // iteration.
                customSegments.AddRange(totalCustomWeldSegments);
                useBottomSegments = !useBottomSegments;
                currentHeight += passHeight;
            }
            _overlay.CustomWeldOverlaySegments = customSegments;
        }

        private static IEnumerable<ISegment> GetCorrectedSegments(IEnumerable<ISegment> segments, TransformationMatrix transform)
        {
            // Line segments whose first point has a greater Z than their second are passed through
            // Inverse before the transform; other segment types are left as they are. The result
            // is lazy.
            segments = segments.Select(seg =>
            {
                LineSegment line = seg as LineSegment;
                return line != null && line.FirstPoint.Z > line.SecondPoint.Z ? seg.Inverse() : seg;
            });
            segments = segments.Select(seg => seg.Transform(transform));

            return segments;
        }

        /// <summary>
        /// Takes the absolute Z distance from the first point of the first segment to the second
        /// point of the last one; for Z values 0 and 12 it returns 12. The list must not be empty.
        /// </summary>
        private static double GetSegmentsHeight(IReadOnlyList<ISegment> segments)
        {
            Point firstPoint = segments[0].FirstPoint;
            double result = Math.Abs(segments[segments.Count - 1].SecondPoint.Z - firstPoint.Z);
            return result;
        }

        private static IEnumerable<ISegment> MirrorVertically(IReadOnlyList<ISegment> segments, double verticalPosition)
        {
            // Flips Z and shifts by the given height, so a leg is reflected about a horizontal
            // line tied to that height.
            TransformationMatrix mirrorMatrix =
                TransformationMatrix.CreateScale(new Vector(1, 1, -1)) *
                TransformationMatrix.CreateTranslation(new Vector(0, 0, -verticalPosition));

            // Segments are read in reverse order and each one is inverted, so the mirrored chain
            // is walked from its other end.
            for(int index = 0; index < segments.Count; index++)
            {
                ISegment segment = segments[segments.Count - index - 1];
                ArcSegment arc = segment as ArcSegment;
                // Arcs that are not full circles are rebuilt, with the mirrored centroid and their
                // two end points swapped and mirrored, keeping radius, plane normal and radial
                // orientation.
                if (arc != null && !arc.LastAngle.Degrees.AreApproximatelyEqual(360))
                {
                    yield return new ArcSegment(arc.Centroid.Transform(mirrorMatrix), arc.Radius, arc.PlaneNormal, arc.RadialOrientation, arc.SecondPoint.Transform(mirrorMatrix), arc.FirstPoint.Transform(mirrorMatrix));
                    continue;
                }
                yield return segment.Inverse().Transform(mirrorMatrix);
            }
        }

        /// <summary>
        /// Moves a segment along Z only, which maps to the vertical direction of the overlay.
        /// </summary>
        private static ISegment OffsetVertically(ISegment segment, double offset)
        {
            return segment.Transform(TransformationMatrix.CreateTranslation(new Vector(0d, 0d, offset)));
        }

        /// <summary>
        /// Both outputs depend on the unit through their scale factors, so a unit change rebuilds
        /// them.
        /// </summary>
        private void OnDistanceUnitChanged(UnitType unit)
        {
            UpdateSegments();
            UpdateCustomSegments();
        }
    }
}
