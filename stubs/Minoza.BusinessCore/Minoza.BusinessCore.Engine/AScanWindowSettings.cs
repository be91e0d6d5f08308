// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using UltrasoundFoundation;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// An A-scan window kept in time (tenths of nanoseconds) and shown in depth (metres, half path at the velocity of
    /// the group).
    /// </summary>
    internal sealed class AScanWindowSettings : IAScanWindowSettings
    {
        private const double TenthOfNanosecond = 1e-10;
        private const long MaximumTime = 2000000;
        private readonly Func<double> _velocityGetter;
        private readonly BoundedValue<double> _startInDepth;
        private readonly BoundedValue<double> _rangeInDepth;
        private readonly BoundedValue<double> _programmedStartInDepth;
        private readonly BoundedValue<double> _programmedRangeInDepth;
        private readonly BoundedValue<long> _startInTime;
        private readonly BoundedValue<long> _rangeInTime;
        private readonly BoundedValue<int> _pointsQuantity;
        private bool _updating;
        private double _referenceAngle;

        /// <summary>
        /// Creates the window, <paramref name="velocityGetter"/> giving the velocity in metres per second.
        /// </summary>
        internal AScanWindowSettings(Func<double> velocityGetter, long start, long range, int pointQuantity)
        {
            _velocityGetter = velocityGetter;
            _startInTime = ValueFactory.Bounded(start, 0L, MaximumTime, 1L);
            _rangeInTime = ValueFactory.Bounded(range, 1L, MaximumTime, 1L);
            _pointsQuantity = ValueFactory.Bounded(pointQuantity, 16, 16384, 1);
            _startInDepth = ValueFactory.Bounded(0.0, 0.0, 10.0, 1e-6, UnitType.Meter);
            _rangeInDepth = ValueFactory.Bounded(0.0, 1e-6, 10.0, 1e-6, UnitType.Meter);
            _programmedStartInDepth = ValueFactory.Bounded(0.0, 0.0, 10.0, 1e-6, UnitType.Meter);
            _programmedRangeInDepth = ValueFactory.Bounded(0.0, 1e-6, 10.0, 1e-6, UnitType.Meter);
            ScaleFactor = new IntegerValue(1, 1, 1000);
            CanBeSet = ValueFactory.Observable(true);
            AscanWindowProgrammingStrategy = ValueFactory.Observable(BusinessCore.AscanWindowProgrammingStrategy.FixedPointQuantity);
            UpdateDepth();
            _startInDepth.ValueChanged += OnDepthChanged;
            _rangeInDepth.ValueChanged += OnDepthChanged;
        }

        /// <inheritdoc />
        public IBoundedValue<double> StartInDepth => _startInDepth;

        /// <inheritdoc />
        public IBoundedValue<double> RangeInDepth => _rangeInDepth;

        /// <inheritdoc />
        public IBoundedValue<double> ProgrammedStartInDepth => _programmedStartInDepth;

        /// <inheritdoc />
        public IBoundedValue<double> ProgrammedRangeInDepth => _programmedRangeInDepth;

        /// <inheritdoc />
        public IBoundedValue<long> StartInTime => _startInTime;

        /// <inheritdoc />
        public IBoundedValue<long> RangeInTime => _rangeInTime;

        /// <inheritdoc />
        public IBoundedValue<int> PointsQuantity => _pointsQuantity;

        /// <inheritdoc />
        public IValue<int> ScaleFactor { get; }

        /// <inheritdoc />
        public IObservableValue<bool> CanBeSet { get; }

        /// <inheritdoc />
        public IObservableValue<AscanWindowProgrammingStrategy> AscanWindowProgrammingStrategy { get; }

        /// <summary>Gets the time between two points, in seconds.</summary>
        internal double TimeResolution => _rangeInTime.Value * TenthOfNanosecond / Math.Max(1, _pointsQuantity.Value);

        /// <inheritdoc />
        public void SetInTime(long start, long range, int pointQuantity)
        {
            _startInTime.Value = start;
            _rangeInTime.Value = range;
            _pointsQuantity.Value = pointQuantity;
            UpdateDepth();
        }

        /// <inheritdoc />
        public void SetInTime(double start, double range, double referenceAngle, int pointQuantity)
        {
            // The model programs a true depth window, in millimetres along the reference angle.
            _referenceAngle = referenceAngle;
            SetInTime(DepthToTime(start), DepthToTime(range), pointQuantity);
        }

        /// <inheritdoc />
        public void SetInTimeWithAutoPointQuantity(long start, long range)
        {
            // One point every 10 ns (a 100 MHz digitizer).
            SetInTime(start, range, (int)Math.Max(_pointsQuantity.Minimum, Math.Min(_pointsQuantity.Maximum, range / 100)));
        }

        /// <inheritdoc />
        public void SetInTimeWithAutoPointQuantity(double start, double range, double referenceAngle)
        {
            _referenceAngle = referenceAngle;
            SetInTimeWithAutoPointQuantity(DepthToTime(start), DepthToTime(range));
        }

        /// <summary>Updates the depths (true depths along the reference angle) after the time window or the velocity changed.</summary>
        internal void UpdateDepth()
        {
            _updating = true;
            _startInDepth.Value = TimeToDepth(_startInTime.Value);
            _rangeInDepth.Value = TimeToDepth(_rangeInTime.Value);
            _programmedStartInDepth.Value = _startInDepth.Value;
            _programmedRangeInDepth.Value = _rangeInDepth.Value;
            _updating = false;
        }

        // A true depth in millimetres along the reference angle into the round trip time of its sound path, and back.
        private long DepthToTime(double depthInMillimeters)
        {
            return (long)Math.Round(depthInMillimeters.Convert(UnitType.Millimeter, PathCorrectionType.None, AngleCorrectionType.RefractedAngle, UnitType.Full,
                PathCorrectionType.FullPath, AngleCorrectionType.None, _velocityGetter(), UnitType.MeterPerSecond, _referenceAngle, UnitType.Degree));
        }

        private double TimeToDepth(long time)
        {
            return ((double)time).Convert(UnitType.Full, PathCorrectionType.FullPath, AngleCorrectionType.None, UnitType.Meter, PathCorrectionType.None,
                AngleCorrectionType.RefractedAngle, _velocityGetter(), UnitType.MeterPerSecond, _referenceAngle, UnitType.Degree);
        }

        private void OnDepthChanged(object sender, EventArgs e)
        {
            if (_updating)
            {
                return;
            }

            SetInTime(DepthToTime(_startInDepth.Value * 1e3), DepthToTime(_rangeInDepth.Value * 1e3), _pointsQuantity.Value);
        }
    }
}
