/*
 * Provides several reading accessors built on C-scan data and cursor positions. Two amplitude
 * accessors convert the C-scan amplitude to the current percent mode and apply a gain correction
 * cached from the amplitude settings. They then compare the result with the gate level or with the
 * reference amplitude. Other accessors turn a measured thickness into a percentage of the
 * specimen's nominal thickness, measure the straight distance between two cursor points, or ask
 * the specimen for a defect surface between two scan cursors. Each accessor subscribes to its
 * sources in its constructor and unsubscribes in Dispose.
 */
using System;
using System.ComponentModel;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;
using Minoza.Model.Display.Colors;
using Minoza.Model.Position;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;
using UltrasoundFoundation;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Reports the C-scan amplitude relative to the gate level in decibels, through the inherited
    /// ComputeReadingValueDecibel.
    /// </summary>
    internal class CScanAmplitudeToGateLevelReadingAccessor : CScanAmplitudeReadingAccessor
    {
        private readonly IBoundedValue<double> _gateLevel;
        /// <summary>
        /// Gate level already converted to the current percent mode, so it can be compared directly
        /// with the converted C-scan amplitude.
        /// </summary>
        private double _gateLevelPercent;
        /// <summary>
        /// Correction cached from the reference-gain flag and adjustment gain; refreshed only when
        /// one of their Value properties changes.
        /// </summary>
        private double _gainCorrection;
        private readonly IAmplitudeSettings _amplitudeSettings;

        internal CScanAmplitudeToGateLevelReadingAccessor(ICScanDataAccessor cScanDataAccessor, ReadingType readingType,IValueProperty<double> percentMode, IBoundedValue<double> gateLevel, IAmplitudeSettings amplitudeSettings)
            : base(cScanDataAccessor, readingType, percentMode)
        {
            _gateLevel = gateLevel;
            _gateLevel.ValueChanged += OnGateLevelValueChanged;

            _amplitudeSettings = amplitudeSettings;
            _amplitudeSettings.IsReferenceGainActivated.PropertyChanged += AdjustmentGainPropertyChanged;
            _amplitudeSettings.AdjustmentGain.PropertyChanged += AdjustmentGainPropertyChanged;

            UpdateGainCorrection();
            UpdateGateLevelPercent();
        }

        public override ReadingValue GetReadingValue()
        {
            double cscanAmplitude;
            CScanData measurement = CScan;

            cscanAmplitude = ReadingCalculationsUtils.GetAmplitudeBasedOnPercentageMode(measurement.Value, PercentMode.Value);
            cscanAmplitude = ReadingCalculationsUtils.ApplyGainCorrectionToCScanAmplitude(cscanAmplitude, _gainCorrection);

            // Recomputed on each read, not only on gate-level events, so a percent-mode change
            // since the last event is also picked up.
            UpdateGateLevelPercent();

            var value = new ReadingValue
            {
                Status = CScan.Status == ReadingStatus.NotDetected ? ReadingStatus.OK : CScan.Status,
                Value = ComputeReadingValueDecibel(cscanAmplitude, _gateLevelPercent),
                BackgroundColor = CScan.Status == ReadingStatus.FrozenSnapshot ? ReadingAccessor.SaturationBackgroundColor: UltrasoundColors.Transparent
            };
            return value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _gateLevel.ValueChanged -= OnGateLevelValueChanged;
                _amplitudeSettings.IsReferenceGainActivated.PropertyChanged -= AdjustmentGainPropertyChanged;
                _amplitudeSettings.AdjustmentGain.PropertyChanged -= AdjustmentGainPropertyChanged;
            }
            base.Dispose(disposing);
        }

        private void OnGateLevelValueChanged(object sender, EventArgs e)
        {
            UpdateGateLevelPercent();
        }

        private void UpdateGateLevelPercent()
        {
            _gateLevelPercent = ReadingCalculationsUtils.GetAmplitudeBasedOnPercentageMode(_gateLevel.Value, PercentMode.Value);
        }

        private void AdjustmentGainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;

            UpdateGainCorrection();
        }

        private void UpdateGainCorrection()
        {
            bool isReferenceGainActivated = _amplitudeSettings.IsReferenceGainActivated.Value;
            double adjustmentGain = _amplitudeSettings.AdjustmentGain.Value;

            _gainCorrection = ReadingCalculationsUtils.GetGainCorrection(isReferenceGainActivated, adjustmentGain);
        }
    }

    /// <summary>
    /// Reports the corrected C-scan amplitude against the reference amplitude, either as a percent
    /// difference or in decibels, depending on the reading type.
    /// </summary>
    internal class CScanAmplitudeToReferenceLevelReadingAccessor : CScanAmplitudeReadingAccessor
    {
        private readonly IAmplitudeSettings _amplitudeSettings;

        private double _referenceAmplitude;
        private double _gainCorrection;

        private delegate double ComputeReadingValue(double cScanAmplitudeValue, double referenceAmplitude);
        /// <summary>
        /// Chosen once in the constructor; the reading type cannot change afterwards, so the
        /// computation mode is fixed for this instance.
        /// </summary>
        private readonly ComputeReadingValue _computeReadingValueMethod;

        internal CScanAmplitudeToReferenceLevelReadingAccessor(ICScanDataAccessor cscanDataAccessor,
            ReadingType readingType, IValueProperty<double> percentMode, IAmplitudeSettings amplitudeSettings)
            : base(cscanDataAccessor, readingType, percentMode)
        {
            _amplitudeSettings = amplitudeSettings;

            // Only the two ToReferencePercent reading types use subtraction; every other type uses
            // the inherited decibel computation.
            if (readingType == ReadingType.CScanAmplitudeThreePointsOrFlankToReferencePercent || readingType == ReadingType.CScanAmplitudeMaxToReferencePercent)
            {
                _computeReadingValueMethod = ComputeReadingValuePercent;
            }
            else
            {
                _computeReadingValueMethod = ComputeReadingValueDecibel;
            }

            _amplitudeSettings.IsReferenceGainActivated.PropertyChanged += AdjustmentGainPropertyChanged;
            _amplitudeSettings.AdjustmentGain.PropertyChanged += AdjustmentGainPropertyChanged;
            _amplitudeSettings.ReferenceAmplitude.PropertyChanged += ReferenceAmplitudePropertyChanged;

            UpdateGainCorrection();
            UpdateReferenceAmplitude();
        }

        public override ReadingValue GetReadingValue()
        {
            double cscanAmplitude;
            CScanData measurement = CScan;

            cscanAmplitude = ReadingCalculationsUtils.GetAmplitudeBasedOnPercentageMode(measurement.Value, PercentMode.Value);
            // The gain correction is applied after the percent-mode conversion, as in the
            // gate-level accessor.
            cscanAmplitude = ReadingCalculationsUtils.ApplyGainCorrectionToCScanAmplitude(cscanAmplitude, _gainCorrection);

            var value = new ReadingValue
            {
                Status = CScan.Status == ReadingStatus.NotDetected ? ReadingStatus.OK : CScan.Status,
                Value = _computeReadingValueMethod(cscanAmplitude, _referenceAmplitude),
                BackgroundColor = CScan.Status == ReadingStatus.FrozenSnapshot ? ReadingAccessor.SaturationBackgroundColor : UltrasoundColors.Transparent
            };
            return value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _amplitudeSettings.IsReferenceGainActivated.PropertyChanged -= AdjustmentGainPropertyChanged;
                _amplitudeSettings.AdjustmentGain.PropertyChanged -= AdjustmentGainPropertyChanged;
                _amplitudeSettings.ReferenceAmplitude.PropertyChanged -= ReferenceAmplitudePropertyChanged;
            }
            base.Dispose(disposing);
        }

        private void AdjustmentGainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;

            UpdateGainCorrection();
        }

        private void UpdateGainCorrection()
        {
            bool isReferenceGainActivated = _amplitudeSettings.IsReferenceGainActivated.Value;
            double adjustmentGain = _amplitudeSettings.AdjustmentGain.Value;

            _gainCorrection = ReadingCalculationsUtils.GetGainCorrection(isReferenceGainActivated, adjustmentGain);
        }

        private void ReferenceAmplitudePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;

            UpdateReferenceAmplitude();
        }

        private void UpdateReferenceAmplitude()
        {
            _referenceAmplitude = _amplitudeSettings.ReferenceAmplitude.Value;
        }

        /// <summary>
        /// Plain difference of two values already in percent, e.g. 65 against a reference of 50
        /// gives 15.
        /// </summary>
        internal static double ComputeReadingValuePercent(double cscanAmplitudeValue, double referenceAmplitude)
        {
            return cscanAmplitudeValue - referenceAmplitude;
        }
    }

    /// <summary>
    /// Reports material loss as a percentage of the specimen's nominal wall thickness, using the
    /// inherited measured thickness.
    /// </summary>
    internal class CScanMaterialLossReadingAccessor : CScanThicknessReadingAccessor
    {
        private readonly INumericProperty<double> _thicknessPart;

        internal CScanMaterialLossReadingAccessor(ICScanDataAccessor cscanDataAccessor, ReadingType readingType,
            IValueProperty<int> echoQuantity,
            ISpecimen specimen)
            : base(cscanDataAccessor, readingType, echoQuantity)
        {
            // With no specimen, or a part type other than Pipe or Plate, _thicknessPart stays null
            // and every read returns 0 with status NotApplicable.
            if (specimen == null)
                return;

            switch (specimen.PartType.Value)
            {
                case PartType.Pipe:
                    _thicknessPart = specimen.Pipe.Thickness;
                    break;
                case PartType.Plate:
                    _thicknessPart = specimen.Plate.Thickness;
                    break;
            }
        }

        public override ReadingValue GetReadingValue()
        {
            ReadingStatus status = ReadingStatus.NotApplicable;
            double thickness = _thicknessPart?.Value ?? 0;
            double thicknessMeasured = thickness;
            // A nominal thickness of zero is skipped to avoid dividing by it; the reading then
            // stays 0 and NotApplicable.
            if (!BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(thickness, 0))
            {
                thickness = thickness.Convert(_thicknessPart.Unit, UnitType.DistanceMeter);
                ReadingValue thicknessMeasuredValue = base.GetReadingValue();
                // Nominal thickness is in meters here. Example: 0.01 m nominal and 0.008 m
                // measured give 100 × 0.002 / 0.01 = 20 percent loss.
                thicknessMeasured = 100 * (thickness - thicknessMeasuredValue.Value) / thickness;
                status = thicknessMeasuredValue.Status;
            }
            return new ReadingValue
            {
                Status = status,
                Value = thicknessMeasured,
                BackgroundColor = UltrasoundColors.Transparent,
            };
        }
    }

    internal class ScanIndexZoneParams
    {
        public INumericProperty<double> ScanReferencePosition { get; }
        public INumericProperty<double> ScanMeasurePosition { get; }

        public INumericProperty<double> IndexReferencePosition { get; }
        public INumericProperty<double> IndexMeasurePosition { get; }

        public ScanIndexZoneParams(INumericProperty<double> scanReference, INumericProperty<double> scanMeasure, INumericProperty<double> indexReference, INumericProperty<double> indexMeasure)
        {
            ScanReferencePosition = scanReference;
            ScanMeasurePosition = scanMeasure;

            IndexReferencePosition = indexReference;
            IndexMeasurePosition = indexMeasure;
        }

        /// <summary>
        /// True only when all four positions are exactly zero; no tolerance is used.
        /// </summary>
        public bool IsEmpty()
        {
            return ScanReferencePosition.Value.Equals(0) && ScanMeasurePosition.Value.Equals(0) &&
                   IndexReferencePosition.Value.Equals(0) && IndexMeasurePosition.Value.Equals(0);
        }
    }

    /// <summary>
    /// Reports the straight-line distance in millimeters between the point (X0, Y0) and the point
    /// (X1, Y1), with status always OK.
    /// </summary>
    internal class CursorDiagonalAccessor : ReadingAccessor
    {
        public IPositionAccessor X0 { get; }
        public IPositionAccessor X1 { get; }
        public IPositionAccessor Y0 { get; }
        public IPositionAccessor Y1 { get; }

        public CursorDiagonalAccessor(IPositionAccessor x0, IPositionAccessor x1, IPositionAccessor y0, IPositionAccessor y1)
        {
            X0 = x0;
            X1 = x1;
            Y0 = y0;
            Y1 = y1;
            // Each accessor's Position must be non-null here, since all four are subscribed at
            // once.
            RegisterPropertyChanged();
        }

        public override ReadingValue GetReadingValue()
        {
            return new ReadingValue
            {
                Status = GetReadingStatus(),
                Value = GetDiagonal(),
                BackgroundColor = UltrasoundColors.Transparent
            };
        }

        protected virtual double GetDiagonal()
        {
            var x0Value = X0.Position.Value.Convert(X0.Position.Unit, UnitType.DistanceMillimeter);
            var x1Value = X1.Position.Value.Convert(X1.Position.Unit, UnitType.DistanceMillimeter);

            var y0Value = Y0.Position.Value.Convert(Y0.Position.Unit, UnitType.DistanceMillimeter);
            var y1Value = Y1.Position.Value.Convert(Y1.Position.Unit, UnitType.DistanceMillimeter);

            // The first coordinate is fixed at 0, so the X values go into the points' Y and the Y
            // values into Z.
            var point0 = new Point(0, x0Value, y0Value);
            var point1 = new Point(0, x1Value, y1Value);

            // Example: X0 = 0, X1 = 30, Y0 = 0, Y1 = 40 mm give the square root of 900 + 1600,
            // which is 50 mm.
            return Math.Sqrt((point0.Y - point1.Y) * (point0.Y - point1.Y) + (point0.Z - point1.Z) * (point0.Z - point1.Z));
        }

        protected ReadingStatus GetReadingStatus()
        {
            return ReadingStatus.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeAccessorPosition(X0);
                DisposeAccessorPosition(X1);
                DisposeAccessorPosition(Y0);
                DisposeAccessorPosition(Y1);
            }

            base.Dispose(disposing);
        }

        private void DisposeAccessorPosition(IPositionAccessor positionAccessor)
        {
            // Accessors with a null Position are neither unsubscribed nor disposed.
            if (positionAccessor.Position != null)
            {
                positionAccessor.Position.PropertyChanged -= OnSourcePropertyChanged;
                positionAccessor.Dispose();
            }
        }

        void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Value changes of a cursor position raise a source change.
            if (e.PropertyName != "Value")
                return;

            OnPropertySourceChanged(sender, e);
        }

        private void RegisterPropertyChanged()
        {
            X0.Position.PropertyChanged += OnSourcePropertyChanged;
            X1.Position.PropertyChanged += OnSourcePropertyChanged;
            Y0.Position.PropertyChanged += OnSourcePropertyChanged;
            Y1.Position.PropertyChanged += OnSourcePropertyChanged;
        }
    }

    /// <summary>
    /// Asks the specimen for the defect surface at the C-scan depth between the reference and
    /// measure cursors of one scan delta pair, which this accessor owns.
    /// </summary>
    internal class DefectSurfaceAtDepthBetweenCursorsReadingAccessor : CScanReadingAccessor
    {
        IInternalSpecimen _specimen;
        SimpleDeltaCursorPositionPair _scanDelta;

        public DefectSurfaceAtDepthBetweenCursorsReadingAccessor(IInternalSpecimen specimen, ICScanDataAccessor cScanDataAccessor, SimpleDeltaCursorPositionPair scanDelta)
            : base(cScanDataAccessor, ReadingType.DefectSurfaceAtDepthBetweenCursors)
        {
            _specimen = specimen;
            _scanDelta = scanDelta;

            // Any property change of the delta, not only Value, triggers a recompute.
            _scanDelta.Delta.PropertyChanged += OnCursorsChanged;
        }

        private void OnCursorsChanged(object sender, PropertyChangedEventArgs e)
        {
            OnSourceChanged();
        }

        public override ReadingValue GetReadingValue()
        {
            // The status is taken from the C-scan reading unchanged, whatever the surface result.
            var surfaceBetweenCursors = _specimen.GetDefectSurfaceAtDepthBetweenCursors(CScan.Value, _scanDelta.Reference, _scanDelta.Measure);
            return new ReadingValue
            {
                Value = surfaceBetweenCursors,
                Status = CScan.Status
            };
        }

        protected override void Dispose(bool disposing)
        {
            // Runs whatever the disposing flag is; clearing _scanDelta makes a second Dispose skip
            // this block.
            if (_scanDelta != null)
            {
                _scanDelta.Delta.PropertyChanged -= OnCursorsChanged;
                _scanDelta.Dispose();
                _scanDelta = null;
            }

            base.Dispose(disposing);
        }
    }
}
