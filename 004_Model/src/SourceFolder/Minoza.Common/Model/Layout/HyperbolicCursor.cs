/*
 * Draws a TOFD hyperbolic cursor as a polyline on a two-dimensional cursor. The y values are
 * arrival times in microseconds for a reflector at the depth set by the ultrasound-axis cursor,
 * and the x values spread around the distance-axis cursor position. HyperbolicCursor wires the
 * inputs together. Its parameterized Update detaches old handlers, stores the new properties,
 * creates the cursor or points it at new axes, recomputes the curve and then listens for "Value"
 * changes, each of which recomputes. HyperbolicCursorCalculator converts the inputs to SI units
 * and fills the coordinate arrays. ApplyNewHyperbola joins consecutive points into segments and
 * swaps them into the cursor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration.Tofd;

namespace Minoza.Model.Layout
{
    internal sealed class HyperbolicCursor : IDisposable
    {
        /// <summary>
        /// Starting array size only; the calculator enlarges its arrays when a curve needs more
        /// points.
        /// </summary>
        private const int PointCapacity = 100;

        private INumericProperty<double> _probeCenterSeparation;
        private INumericProperty<double> _velocity;
        private INumericProperty<double> _wedgeDelay;
        private TwoDimensionalCursor _cursor;
        private ICursor _ultrasoundAxisCursor;
        private ICursor _distanceAxisCursor;
        private TofdMeasurementValueConverter _timeToDistanceConverter;

        /// <summary>
        /// Reused on every recompute; the key is the index of the segment's start point.
        /// </summary>
        private readonly Dictionary<int, TwoDimensionalSegment> _segments = new Dictionary<int, TwoDimensionalSegment>();
        private readonly HyperbolicCursorCalculator _hyperbolicCursorCalculator = new HyperbolicCursorCalculator(PointCapacity);

        private bool _shouldBeVisible;

        public ITwoDimensionalCursor Cursor
        {
            get { return _cursor; }
        }

        /// <summary>
        /// Setting this recomputes at once, so the parameterized Update must have run first,
        /// because the recompute reads _cursor and the converter.
        /// </summary>
        public bool ShouldBeVisible
        {
            get { return _shouldBeVisible; }
            set
            {
                _shouldBeVisible = value;
                Update();
            }
        }

        public void Update(INumericProperty<double> velocity, INumericProperty<double> probeCenterSeparation, INumericProperty<double> wedgeDelay,  IAxis xAxis, IAxis yAxis, ICursor ultrasoundAxisCursor, ICursor distanceAxisCursor)
        {
            // Handlers must be detached before the fields are overwritten, or the old properties
            // would keep calling this instance.
            UnregisterFromAllParameters();

            // Every rebind hides the cursor until ShouldBeVisible is set to true again.
            _shouldBeVisible = false;

            _velocity = velocity;
            _probeCenterSeparation = probeCenterSeparation;
            _wedgeDelay = wedgeDelay;
            _ultrasoundAxisCursor = ultrasoundAxisCursor;
            _distanceAxisCursor = distanceAxisCursor;
            _timeToDistanceConverter = new TofdMeasurementValueConverter(velocity, probeCenterSeparation);

            // The cursor is created once, with the colour and usage of the ultrasound-axis cursor;
            // later calls only change its axes, so Cursor keeps returning the same instance.
            if (_cursor == null)
            {
                _cursor = new TwoDimensionalCursor(xAxis, yAxis, ultrasoundAxisCursor.Color, ultrasoundAxisCursor.Usage, AxisType.ScanAxis);
            }
            else
            {
                _cursor.UpdateAxis(xAxis, yAxis, AxisType.ScanAxis, null);
            }
            
            // The recompute runs before handlers are attached, so no change event can arrive while
            // the inputs are still being stored.
            Update();

            RegisterToAllParameters();
        }

        private void Update()
        {
            double depthDisplayedUnit;
            // The cursor is shown only when visibility is wanted and the cursor time converts to a
            // distance; when it is hidden, the method returns and leaves the previous segments in
            // place.
            _cursor.IsVisible.Value = ShouldBeVisible && _timeToDistanceConverter.TryConvert(_ultrasoundAxisCursor.Value.Value, out depthDisplayedUnit, true);

            if (!_cursor.IsVisible.Value)
            {
                return;
            }

            // Depth, PCS and wedge delay go in as meters and seconds and velocity as meters per
            // second, while the centre stays in the display distance unit.
            _hyperbolicCursorCalculator.DepthInMeters = ConvertUltrasoundCursorToDepthInMeter();
            _hyperbolicCursorCalculator.PcsInMeters = _probeCenterSeparation.Value.Convert(_probeCenterSeparation.Unit, UnitType.Meter);
            _hyperbolicCursorCalculator.MaterialVelocityInMetersPerSecond = _velocity.Value.Convert(_velocity.Unit, UnitType.VelocityInMetersPerSeconds);
            _hyperbolicCursorCalculator.HyperbolaCenterInDisplayUnit = _distanceAxisCursor.Value.Value;
            _hyperbolicCursorCalculator.WedgeDelayInSeconds = _wedgeDelay.Value.Convert(_wedgeDelay.Unit, UnitType.Second);

            // If the curve would have no half-points, ComputeHyperbola returns early and leaves
            // PointQuantity and the arrays unchanged, so the previous curve is applied again.
            _hyperbolicCursorCalculator.ComputeHyperbola();
            ApplyNewHyperbola();
        }

        public void Dispose()
        {
            UnregisterFromAllParameters();

            _cursor?.Dispose();
        }

        /// <summary>
        /// Unlike Dispose, this only detaches the handlers and keeps the cursor, so a later
        /// parameterized Update can reuse it.
        /// </summary>
        public void UnbindConfiguration()
        {
            UnregisterFromAllParameters();
        }

        private void ApplyNewHyperbola()
        {
            // Only the first PointQuantity entries belong to the current curve; the arrays can be
            // longer.
            var pointPair = _hyperbolicCursorCalculator.XCoordinates
                .Take(_hyperbolicCursorCalculator.PointQuantity)
                .Zip(_hyperbolicCursorCalculator.YCoordinates.Take(_hyperbolicCursorCalculator.PointQuantity), (x, y) => new TwoDimensionalPoint(x, y))
                .ToArray();

            _segments.Clear();
            // n points give n-1 segments; for example, 40 points become segments with keys 0 to
            // 38.
            for (int i = 0; i < _hyperbolicCursorCalculator.PointQuantity -1; i++)
            {
                _segments.Add(i, new TwoDimensionalSegment
                {
                    Start = pointPair[i],
                    End = pointPair[i+1]
                });
            }

            _cursor.SegmentsInternal.Swap(_segments);
        }

        private void RegisterToAllParameters()
        {
            _velocity.PropertyChanged += OnParameterChanged;
            _probeCenterSeparation.PropertyChanged += OnParameterChanged;
            _wedgeDelay.PropertyChanged += OnParameterChanged;
            _ultrasoundAxisCursor.Value.PropertyChanged += OnParameterChanged;
            _distanceAxisCursor.Value.PropertyChanged += OnParameterChanged;
        }

        private void UnregisterFromAllParameters()
        {
            if (_velocity != null) _velocity.PropertyChanged -= OnParameterChanged;
            if (_probeCenterSeparation != null) _probeCenterSeparation.PropertyChanged -= OnParameterChanged;
            if (_wedgeDelay != null) _wedgeDelay.PropertyChanged -= OnParameterChanged;
            if (_ultrasoundAxisCursor != null) _ultrasoundAxisCursor.Value.PropertyChanged -= OnParameterChanged;
            if (_distanceAxisCursor != null) _distanceAxisCursor.Value.PropertyChanged -= OnParameterChanged;
        }

        /// <summary>
        /// Only "Value" notifications trigger a recompute; other property names are ignored.
        /// </summary>
        private void OnParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsPropertyChangedValue(e)) Update();
        }

        private static bool IsPropertyChangedValue(PropertyChangedEventArgs e)
        {
            return e.PropertyName == "Value";
        }

        private double ConvertUltrasoundCursorToDepthInMeter()
        {
            double timeValue = _ultrasoundAxisCursor.Value.Value;
            double distanceInDisplayUnit;
            // The conversion result is not checked here because Update only calls this after the
            // same conversion has succeeded.
            _timeToDistanceConverter.TryConvert(timeValue, out distanceInDisplayUnit, true);
            return distanceInDisplayUnit * UnitUtils.GetConversionFactor(Units.Instance.DistanceUnitType.Value, UnitType.Meter);
        }
    }

    /// <summary>
    /// Computes a symmetric curve of TOFD arrival times around a centre position, with points
    /// spaced 1 mm apart across a half-width of 40% of the PCS. The computed points are written
    /// into reusable arrays.
    /// </summary>
    internal class HyperbolicCursorCalculator
    {
        public double[] YCoordinates;
        public double[] XCoordinates;

        /// <summary>
        /// The depth is used as-is, because this offset is zero.
        /// </summary>
        private static double DistanceBetweenSurfaceAndPcsFlatInMeters { get { return 0.0d; } }

        /// <summary>
        /// Half-width of the drawn curve, in the display distance unit.
        /// </summary>
        private double FortyPercentOfPcs { get { return ConvertMeterToDisplayUnit(PcsInMeters) * 0.4; } }

        public double MaterialVelocityInMetersPerSecond { get; set; }
        public double WedgeDelayInSeconds { get; set; }
        public double DepthInMeters { get; set; }
        public double PcsInMeters { get; set; }
        public double HyperbolaCenterInDisplayUnit { get; set; }

        public int PointQuantity { get; private set; }

        public HyperbolicCursorCalculator(int pointCapacity)
        {
            XCoordinates = new double[pointCapacity];
            YCoordinates = new double[pointCapacity];
        }

        public void ComputeHyperbola()
        {
            const double theoreticalDistanceBetweenPointInMeter = 1e-3;

            double realDistanceBetweenPointInDisplayedUnit = ConvertMeterToDisplayUnit(theoreticalDistanceBetweenPointInMeter);
            // For example, with a PCS of 0.05 m and millimetres as the display unit, the
            // half-width is 20 and the spacing is 1, giving 20 half-points and 40 points in all.
            int hyperbolaHalfPointsQuantity = (int)(FortyPercentOfPcs / realDistanceBetweenPointInDisplayedUnit);

            if (hyperbolaHalfPointsQuantity <= 0)
            {
                return;
            }

            PointQuantity = hyperbolaHalfPointsQuantity * 2;

            // The arrays only ever grow, so later curves with fewer points leave stale entries
            // beyond PointQuantity.
            if (PointQuantity > XCoordinates.Length)
            {
                Array.Resize(ref XCoordinates, PointQuantity);
                Array.Resize(ref YCoordinates, PointQuantity);
            }

            for (int i = 0; i < hyperbolaHalfPointsQuantity; i++)
            {
                ComputeHyberbolaPointPair(i, realDistanceBetweenPointInDisplayedUnit, hyperbolaHalfPointsQuantity);
            }
        }

        /// <summary>
        /// Offset i is written at mirrored indices half-1-i and half+i, so the arrays run left to
        /// right; with 20 half-points, i=0 fills indices 19 and 20, both at the centre.
        /// </summary>
        private void ComputeHyberbolaPointPair(int pointIndex, double distanceBetweenPointInDisplayedUnit, int hyperbolaHalfPointsQuantity)
        {
            var xOffsetDisplayedUnit = pointIndex * distanceBetweenPointInDisplayedUnit;
            // The total time already includes the wedge delay and this line removes it again, so y
            // is the travel time in the material alone, in microseconds.
            var yTimeInMicroSecond = (ComputeTotalTimeForScanAxisOffset(0d, ConvertDisplayedUnitToMeter(xOffsetDisplayedUnit)) - WedgeDelayInSeconds).Convert(UnitType.Second, UnitType.MicroSecond);

            YCoordinates[hyperbolaHalfPointsQuantity - 1 - pointIndex] = yTimeInMicroSecond;
            XCoordinates[hyperbolaHalfPointsQuantity - 1 - pointIndex] = HyperbolaCenterInDisplayUnit - xOffsetDisplayedUnit;
            YCoordinates[hyperbolaHalfPointsQuantity + pointIndex] = yTimeInMicroSecond;
            XCoordinates[hyperbolaHalfPointsQuantity + pointIndex] = HyperbolaCenterInDisplayUnit + xOffsetDisplayedUnit;
        }

        /// <summary>
        /// x is an offset along the probe axis (the caller passes 0) and y is the scan offset; each
        /// leg is sqrt((pcs/2±x)²+y²+d²). For example, a PCS of 0.06 m, a depth of 0.02 m and y=0
        /// give two legs of 0.03606 m, which at 5900 m/s is about 12.22 µs.
        /// </summary>
        private double ComputeTotalTimeForScanAxisOffset(double x, double y)
        {
            var halfPcs = PcsInMeters / 2.0d;
            var rxStraightPath = Math.Pow(halfPcs + x, 2.0d);
            var rxReflectedPath = Math.Pow(halfPcs - x, 2.0d);
            var rxubPath = Math.Pow(y, 2.0d);
            var depthShiftedForFlatSurfacePath = Math.Pow(DepthInMeters - DistanceBetweenSurfaceAndPcsFlatInMeters, 2.0d);

            var totalPathTime = (Math.Sqrt(rxStraightPath + rxubPath + depthShiftedForFlatSurfacePath) + Math.Sqrt(rxReflectedPath + rxubPath + depthShiftedForFlatSurfacePath)) / MaterialVelocityInMetersPerSecond;
            return WedgeDelayInSeconds + totalPathTime;
        }

        /// <summary>
        /// Uses the global display distance unit, so the results change if that setting changes
        /// between calls.
        /// </summary>
        private static double ConvertDisplayedUnitToMeter(double value)
        {
            return value * UnitUtils.GetConversionFactor(Units.Instance.DistanceUnitType.Value, UnitType.Meter);
        }

        private static double ConvertMeterToDisplayUnit(double distanceInMeter)
        {
            return distanceInMeter * UnitUtils.GetConversionFactor(UnitType.Meter, Units.Instance.DistanceUnitType.Value);
        }
    }
}
