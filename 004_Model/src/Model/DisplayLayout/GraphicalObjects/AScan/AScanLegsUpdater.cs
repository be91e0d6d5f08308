/*
 * Maintains the list of A-scan leg indicators drawn along a reference axis. Legs are spaced by the
 * part thickness or, for an axial pipe, by a ray length computed from the outer radius and the
 * refracted angle. Binding stores the configuration properties, builds the legs once and then
 * subscribes to every input. Each change notification goes through UpdateIfChanged, which compares
 * the current inputs with a LastUpdateValues snapshot and rebuilds only when one of them differs.
 * A rebuild disposes the old Leg objects and hands the new ones to the observable list. Unbinding
 * disposes the observers and the legs and drops the references, so binding must come before any
 * notification.
 */
using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Math;
using BaseUtil.Net.Collections;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;
using System;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Layout
{
    internal class AScanLegsUpdater : ILegsUpdater
    {
        /// <summary>
        /// Caps how many legs UpdateLegs adds; positions skipped for lying below the axis start do
        /// not count toward it.
        /// </summary>
        internal const int MaximumLegsCount = 32;

        private IObservableList<Leg> _legs;
        private IAxis _referenceAxis;
        private Orientation _legOrientation;
        private IValueProperty<PartType> _partType;
        private IValueProperty<double> _partThickness;
        private IValueProperty<IContext> _context;
        private ISpecimen _specimen;
        private IValueProperty<bool> _showLegs;
        private LastUpdateValues _lastUpdateValues;
        private IValueProperty<bool> _showMultipleLegs;
        /// <summary>
        /// Holds every subscription made by Subscribe so that unbinding can dispose them together;
        /// the thickness observer is also kept in its own field because it is replaced when the
        /// part type changes.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _observers = new List<PropertyChangeActionTrigger>();
        private PropertyChangeActionTrigger _thicknessObserver;

        public void BindToConfiguration(IObservableList<Leg> legs, IAxis referenceAxis, Orientation legOrientation, 
            ISpecimen specimen, IValueProperty<bool> showLegs, IValueProperty<bool> showMultipleLegs,
            IValueProperty<IContext> context)
        {
            // The context is stored before delegating because the first Update reads the refracted
            // angle from it.
            _context = context;
            BindToConfiguration(legs, referenceAxis, legOrientation, specimen, showLegs, showMultipleLegs);
        }

        public void BindToConfiguration(IObservableList<Leg> legs, IAxis referenceAxis, Orientation legOrientation,
            ISpecimen specimen, IValueProperty<bool> showLegs, IValueProperty<bool> showMultipleLegs)
        {
            showLegs.ThrowIfNull(nameof(showLegs));

            _legs = legs;
            _referenceAxis = referenceAxis;
            _legOrientation = legOrientation;
            _specimen = specimen;
            _partType = specimen.PartType;
            _showLegs = showLegs;
            _showMultipleLegs = showMultipleLegs;

            // Only plates and pipes provide a thickness, so a track returns here without building
            // legs or subscribing, and any other part type throws.
            switch (_partType.Value)
            {
                case PartType.Plate:
                    _partThickness = specimen.Plate.Thickness;
                    break;
                case PartType.Pipe:
                    _partThickness = specimen.Pipe.Thickness;
                    break;
                case PartType.Track:
                    return;
                default:
                    throw new NotSupportedException("PartType not supported");
            }

            // Update runs before Subscribe, so the snapshot already exists and later notifications
            // rebuild only on a real change.
            Update();

            Subscribe();
        }

        public void UnbindFromConfiguration()
        {
            // Observers are disposed before the references below are nulled, because their
            // callbacks read those references.
            _observers.ForEach(o => o.Dispose());
            _observers.Clear();

            if (_legs != null)
            {
                ClearLegs();
            }

            _legs = null;
            _referenceAxis = null;
            _partType = null;
            _partThickness = null;
            _specimen = null;
        }

        private PropertyChangeActionTrigger CreateThicknessObserver()
        {
            return PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_partThickness, _ =>
            {
                UpdateIfChanged();
            });
        }

        private void Subscribe()
        {
            // Each subscription leads into UpdateIfChanged, which ignores notifications that leave
            // the snapshot unchanged.
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_referenceAxis.Start, _ =>
            {
                UpdateIfChanged();
            }));

            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_referenceAxis.End, _ =>
            {
                UpdateIfChanged();
            }));

            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_specimen.PartType, _ =>
            {
                // When the part type becomes plate or pipe, the thickness observer has to follow
                // that part's thickness property. The old trigger is removed from _observers and
                // disposed before its replacement is created, so the list never keeps a disposed
                // trigger. For a track the previous thickness property stays in use.
                if (_specimen.PartType.Value == PartType.Plate || _specimen.PartType.Value == PartType.Pipe)
                {
                    _observers.Remove(_thicknessObserver);
                    _thicknessObserver.Dispose();
                    _partThickness = _specimen.PartType.Value == PartType.Plate
                        ? _specimen.Plate.Thickness
                        : _specimen.Pipe.Thickness;
                    _thicknessObserver = CreateThicknessObserver();
                    _observers.Add(_thicknessObserver);
                }

                UpdateIfChanged();
            }));

            // Kept in its own field as well as in the list so the part-type handler above can find
            // it and swap it.
            _thicknessObserver = CreateThicknessObserver();
            _observers.Add(_thicknessObserver);

            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_showLegs, _ =>
            {
                UpdateIfChanged();
            }));

            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_showMultipleLegs, _ =>
            {
                UpdateIfChanged();
            }));

            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_context, _ =>
            {
                UpdateIfChanged();
            }));
        }

        private void SetLastUpdatedValues()
        {
            if (_lastUpdateValues == null)
            {
                _lastUpdateValues = new LastUpdateValues();
            }

            // For a non-pipe part the scan orientation is fixed at Axial, the same value
            // NeedToUpdate uses, so this field compares equal whenever no pipe is involved.
            _lastUpdateValues.SetValues(_partType.Value, _specimen.PartType.Value == PartType.Pipe ?
                    _specimen.Pipe.ScanOrientation.Value :
                    ScanOrientation.Axial,
                _partThickness.Value,
                _referenceAxis.Start.Value, _referenceAxis.End.Value, _showLegs.Value,
                _showMultipleLegs.Value,
                _context.Value.BeamPositioning.RefractedAngle.Value);
        }

        private bool NeedToUpdate()
        {
            var pipeScanOrientation =
                _specimen.PartType.Value == PartType.Pipe ? 
                _specimen.Pipe.ScanOrientation.Value : 
                ScanOrientation.Axial;

            // A missing snapshot means nothing has been built yet, so an update is forced.
            return _lastUpdateValues == null || _lastUpdateValues.NeedToUpdate(_partType.Value,
                pipeScanOrientation,
                _partThickness.Value, _referenceAxis.Start.Value, _referenceAxis.End.Value, 
                _showLegs.Value, _showMultipleLegs.Value, _context.Value.BeamPositioning.RefractedAngle.Value);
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
            // Recording the inputs first means later notifications that carry the same values are
            // ignored.
            SetLastUpdatedValues();
            var newLegs = GetNewLegs();

            // The outgoing legs are disposed here and then replaced by the swap; ClearLegs is used
            // instead when the list itself must end up empty.
            DisposeLegs();

            // The swap is skipped when the list is already empty and nothing new was built, so
            // hidden legs do not produce a list change on every rebuild.
            bool hasChanges = _legs.Count != 0 || newLegs.Count != 0;
            if (hasChanges)
            {
                _legs.Swap(newLegs);
            }
        }

        private List<Leg> GetNewLegs()
        {
            List<Leg> newLegs = new List<Leg>();

            // Nothing is built when legs are hidden or for an axial track. The empty result still
            // reaches the swap, so existing legs are removed.
            if (!_showLegs.Value || (_partType.Value == PartType.Track && _specimen.IsAxial()))
            {
                return newLegs;
            }

            newLegs = UpdateLegs();

            return newLegs;
        }

        private List<Leg> UpdateLegs()
        {
            List<Leg> newLegs = new List<Leg>();
            
            // A non-positive thickness throws, because a zero spacing would never move the
            // position forward.
            if (_partThickness.Value <= 0)
            {
                throw new InvalidOperationException("Part thickness must be positive");
            }

            double spacing = _partThickness.Value;
            double start = _referenceAxis.Start.Value;
            double end = _referenceAxis.End.Value;
            double firstRayLength = 0.0;
            LabelPosition labelPosition = LabelPosition.Bottom;

            int legCount = 0;
            int maxLegIndex = 0;

            // Outside axial pipe geometry, legs sit at whole multiples of the thickness, starting
            // one thickness from zero.
            double position = spacing;
            bool isRealPart = false;

            if (_specimen.IsAxial())
            {
                double outerRadius = _specimen.Pipe.OuterRadius.Value;
                double refractedAngle = _context.Value.BeamPositioning.RefractedAngle.Value;
                // Converts degrees to radians; for example, 60 degrees gives about 1.047.
                double refractedAngleR = Math.PI * refractedAngle / 180;

                // The ray length is projected onto the axis by the cosine of the refracted angle,
                // and that projected length serves as both the first position and the step.
                firstRayLength = EvaluateFirstRayLength(outerRadius, refractedAngleR, spacing, out isRealPart);
                firstRayLength *= Math.Cos(refractedAngleR);

                position = firstRayLength;
            }

            // Example with thickness 10 on an axis from 15 to 45. Position 10 lies below the start
            // and is skipped, but the label side still flips and the count still rises. Then 20
            // gives "T 1", 30 gives "B 2" and 40 gives "T 3", and 50 passes the end and stops the
            // loop.
            while (position <= end && maxLegIndex < MaximumLegsCount)
            {
                if (position >= start)
                {
                    // Without a real root, this extra inversion cancels the one after the leg.
                    // Added legs therefore stay on one side, which flips only at positions skipped
                    // below the start.
                    if (!isRealPart && _specimen.IsAxial())
                    {
                        labelPosition = InvertLabelPosition(labelPosition);
                    }

                    // legCount counts every visited position, skipped ones included, so a leg
                    // keeps its number however the axis start is set.
                    string labelText = DetermineLabelText(labelPosition, legCount);

                    var leg = new Leg(_referenceAxis, _legOrientation, position, labelPosition, labelText);
                    newLegs.Add(leg);

                    ++maxLegIndex;
                }

                labelPosition = InvertLabelPosition(labelPosition);

                ++legCount;
                position += _specimen.IsAxial() ? firstRayLength : spacing;

                // With multiple legs turned off, the loop stops after its first position. At most
                // one leg is produced, and none if that first position lies below the start.
                if (!_showMultipleLegs.Value)
                {
                    break;
                }
            }

            return newLegs;
        }

        private void ClearLegs()
        {
            // Legs are disposed before the list is emptied, since after Clear this method can no
            // longer reach them.
            DisposeLegs();

            _legs.Clear();
        }

        private void DisposeLegs()
        {
            foreach (var leg in _legs)
            {
                leg.Dispose();
            }
        }

        private static LabelPosition InvertLabelPosition(LabelPosition labelPosition)
        {
            if (labelPosition == LabelPosition.Bottom)
                return LabelPosition.Top;

            return LabelPosition.Bottom;
        }

        /// <summary>
        /// Solves x² + a·x + c = 0, where a = −2R·cosθ and c = 2Rt − t² = R² − (R − t)². By the law
        /// of cosines, x is the distance along a ray that leaves radius R at angle θ and reaches
        /// radius R − t. Example with R=100, t=10 and θ=0: a=−200, bSquared=40000, c=1900,
        /// delta=32400 and √delta=180. The roots are 10 and 190, and the smaller one, 10, is
        /// returned.
        /// </summary>
        private static double EvaluateFirstRayLength(double radius, double angleR, double thickness, out bool haveRoot)
        {
            haveRoot = true;

            var a = -2 * radius * Math.Cos(angleR);
            var bSquared = a * a; // b squared on Al-Kashi's law
            var cSquared = 2 * radius * thickness - thickness * thickness;
            var delta = bSquared - 4 * cSquared;

            if (Comparison.IsGreaterThan(bSquared, 4 * cSquared))
            {
                var firstRoot = -1.0 * (a + Math.Sqrt(delta)) / 2;
                var secondRoot = -1.0 * (a - Math.Sqrt(delta)) / 2;

                // If bSquared greater and we have two solutions then choose the smaller one
                return Math.Min(firstRoot, secondRoot);
            }

            // Touching case: the double root −a/2 equals R·cosθ.
            if (Comparison.AreApproximatelyEqual(bSquared, 4 * cSquared))
            {
                haveRoot = true;
                return radius * Math.Cos(angleR);
            }

            // With no real root the ray never reaches radius R − t, so haveRoot is false and the
            // method returns 2R·cosθ, the nonzero solution for a ray that starts and ends at
            // radius R.
            if (Comparison.IsGreaterThan(4 * cSquared, bSquared))
            {
                haveRoot = false;
                return 2 * radius * Math.Cos(angleR);
            }

            return 0;
        }

        /// <summary>
        /// The label is B for bottom or T for top, followed by the position count, for example "T
        /// 3".
        /// </summary>
        private static string DetermineLabelText(LabelPosition labelPosition, int legCount)
        {
            if (labelPosition == LabelPosition.Bottom)
            {
                return string.Format("B {0}", legCount);
            }

            return string.Format("T {0}", legCount);
        }

        /// <summary>
        /// Records every input that shapes the legs. Doubles are compared approximately so tiny
        /// floating-point changes do not cause a rebuild, while enums and flags must match exactly.
        /// </summary>
        private class LastUpdateValues
        {
            private PartType _partType;
            private ScanOrientation _pipeScanOrientation;
            private double _partThickness;
            private double _axisStart;
            private double _axisEnd;
            private bool _showLegs;
            private double _refractedAngle;
            private bool _showMultipleLegs;

            public bool NeedToUpdate(PartType partType, ScanOrientation pipeScanOrientation, 
                double partThickness, double axisStart, double axisEnd, bool showLegs,
                bool showMultipleLegs, double refractedAngle)
            {
                return _partType != partType ||
                    _pipeScanOrientation != pipeScanOrientation ||
                    !Comparison.AreApproximatelyEqual(_partThickness, partThickness) ||
                    !Comparison.AreApproximatelyEqual(_axisStart, axisStart) ||
                    !Comparison.AreApproximatelyEqual(_axisEnd, axisEnd) ||
                    _showLegs != showLegs ||
                    _showMultipleLegs != showMultipleLegs ||
                    !Comparison.AreApproximatelyEqual(_refractedAngle, refractedAngle);
            }

            public void SetValues(PartType partType, ScanOrientation pipeScanOrientation,
                    double partThickness, double axisStart, double axisEnd, bool showLegs,
                    bool showMultipleLegs, double refractedAngle)
            {
                _partType = partType;
                _pipeScanOrientation = pipeScanOrientation;
                _partThickness = partThickness;
                _axisStart = axisStart;
                _axisEnd = axisEnd;
                _showLegs = showLegs;
                _showMultipleLegs = showMultipleLegs;
                _refractedAngle = refractedAngle;
            }
        }
    }
}
