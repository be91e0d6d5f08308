/*
 * Computes an equivalent reflector size reading for one group from the C-scan echo position and
 * the echo amplitude, using the selected context's distance-gain sizing curve. GetReadingValue
 * first checks calibration, amplitude and detection, then ComputeErs interpolates the curve
 * amplitude at the echo position. From that ratio it derives a size directly for dual probes, or
 * through ErsCalculator for single-element probes. The selected context, its sizing curve and the
 * position-to-curve conversion factor are cached, and event handlers refresh them when the
 * selected context ID or the total velocity changes. Virtual hooks let subclasses replace each
 * input to the computation.
 */
using System;
using System.ComponentModel;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Display.Colors;
using Minoza.Model.Probe;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Sizing;
using UltrasoundFoundation;
using IContext = Minoza.BusinessCore.IContext;

namespace Minoza.Model.Reading.Accessor
{
    internal class ErsReadingAccessor : CScanPositionReadingAccessor
    {
        /// <summary>
        /// Returned unchanged when the group is not calibrated for distance-gain sizing or the echo
        /// amplitude is below 10; every such call hands back this one shared instance.
        /// </summary>
        private static readonly ReadingValue NotApplicableReadingValue = new ReadingValue
        { 
            Value = 0,
            Status = ReadingStatus.NotApplicable,
            BackgroundColor = UltrasoundColors.Transparent
        };

        /// <summary>
        /// Returned when the C-scan position reading reports NotDetected, after the calibration and
        /// amplitude checks have passed.
        /// </summary>
        private static readonly ReadingValue NotDetectedReadingValue = new ReadingValue
        {
            Value = 0,
            Status = ReadingStatus.NotDetected,
            BackgroundColor = UltrasoundColors.Transparent
        };

        /// <summary>
        /// Always built with type CScanAmplitudeThreePointsOrFlank; this accessor owns it, forwards
        /// its ReadingSourceChanged as its own source change and disposes it.
        /// </summary>
        private readonly CScanAmplitudeReadingAccessor _cscanAmplitudeReading;
        private readonly IValueProperty<int> _selectedContextId;

        private IContext _businessContext;
        private IReadOnlySizingCurve _sizingCurve;
        /// <summary>
        /// Multiplier that turns the C-scan echo half-path in meters into the abscissa used by the
        /// sizing curve; recomputed on context or velocity changes.
        /// </summary>
        private double _cscanPositionToSizingPositionFactor;
        private readonly IObservableValue<double> _velocity;
        private readonly IInternalGroup _group;

        /// <summary>
        /// Value stays double.MaxValue when the curve cannot be interpolated, and IsValid is then
        /// false.
        /// </summary>
        protected class ErsResult
        {
            public double Value { get; set; }
            public bool IsValid { get; set; }
        }

        public ErsReadingAccessor(ICScanDataAccessor cScanDataAccessor, IInternalGroup group, ReadingType readingType, IValueProperty<double> percentMode)
            : base(cScanDataAccessor, readingType)
        {
            _cscanAmplitudeReading = new CScanAmplitudeReadingAccessor(cScanDataAccessor, ReadingType.CScanAmplitudeThreePointsOrFlank, percentMode);
            _group = group;

            _selectedContextId = _group.InternalContexts.ContextSelector.SelectedContextID;
            _selectedContextId.PropertyChanged += OnContextChanged;

            // Must run before UpdateSizingCurve and UpdateConversionFactor, because both read
            // _businessContext.
            UpdateBusinessContext();
            UpdateSizingCurve();

            _velocity = _group.BusinessPhasedArrayConventionalGroup.Velocity.TotalVelocity;
            _velocity.PropertyChanged += OnVelocityChanged;

            _cscanAmplitudeReading.ReadingSourceChanged += OnReadingSourceChanged;

            // Runs only after _velocity is assigned, since the factor is computed from
            // _velocity.Value.
            UpdateConversionFactor();
        }

        public override ReadingValue GetReadingValue()
        {
            // Calibration is checked first, so an uncalibrated group reports NotApplicable even
            // when nothing is detected.
            if (!_group.CalibrationStates.DistanceGainSizingCalibrated.Value)
            {
                return NotApplicableReadingValue;
            }

            ReadingValue cscanReadingValue = _cscanAmplitudeReading.GetReadingValue();
            double echoAmplitude = cscanReadingValue.Value;
            CScanData cScanData = CScan;

            if (echoAmplitude < 10)
            {
                return NotApplicableReadingValue;
            }

            if (CScan.Status == ReadingStatus.NotDetected)
            {
                return NotDetectedReadingValue;
            }

            // A valid result gets status OK; an invalid one keeps its value but is marked
            // NotApplicable.
            var result = ComputeErs(cScanData.Value, echoAmplitude);

            return new ReadingValue
            {
                Status = result.IsValid ? ReadingStatus.OK : ReadingStatus.NotApplicable,
                Value = result.Value,
                BackgroundColor = UltrasoundColors.Transparent
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cscanAmplitudeReading.ReadingSourceChanged -= OnReadingSourceChanged;
                _selectedContextId.PropertyChanged -= OnContextChanged;
                _velocity.PropertyChanged -= OnVelocityChanged;
                _cscanAmplitudeReading.Dispose();
            }
            base.Dispose(disposing);
        }

        protected virtual double RegistrationLevelInMeter()
        {
            return _group.BusinessPhasedArrayConventionalGroup.DgsInfo.RegistrationLevel;
        }

        /// <summary>
        /// Any configuration other than Single or Unknown counts as dual.
        /// </summary>
        protected virtual bool ProbeIsDual()
        {
            return _group.InternalProbeAssembly.InternalPulser.ProbeConfiguration.Value != ProbeConfigurationType.Single
                   && _group.InternalProbeAssembly.InternalPulser.ProbeConfiguration.Value != ProbeConfigurationType.Unknown;
        }

        protected virtual SizingCurveInterpolationResult InterpolateCurveAmplitudeAtEchoPosition(double echoPositionHalfPathMeter, out double pointAmplitudeInterpolated)
        {
            // The interpolated amplitude in the out parameter is only meaningful when the result
            // is Success.
            return _sizingCurve.Interpolate(_cscanPositionToSizingPositionFactor * echoPositionHalfPathMeter, CurveType.DistanceGainSizing, out pointAmplitudeInterpolated);
        }

        protected virtual double SpecimenWedgeEquivalentHalfPathInMeter()
        {
            return _businessContext.DgsInfo.SpecimenWedgeEquivalentHalfPathInMeter;
        }

        protected virtual double SpecimenNearFieldInMeter()
        {
            return _businessContext.DgsInfo.SpecimenNearFieldInMeter;
        }

        /// <summary>
        /// A non-null RectangularElement selects the rectangular formula; otherwise the round
        /// element's diameter is used.
        /// </summary>
        protected virtual double ProbeEffectiveDiameterInInch()
        {
            return _group.InternalProbeAssembly.InternalPulser.ConventionalBusinessProbe.Pulser.RectangularElement == null 
                ? CircularProbeEffectiveDiameter() 
                : RectangleProbeEffectiveDiameter();
        }

        private float CircularProbeEffectiveDiameter()
        {
            return (float)ConvertMeterToInch(_group.InternalProbeAssembly.InternalPulser.ConventionalBusinessProbe.Pulser.RoundElement.Diameter) * 0.95f;
        }

        private float RectangleProbeEffectiveDiameter()
        {
            // Example: a 0.02 m by 0.01 m element gives about 0.787 in and 0.394 in; the larger
            // side times 0.95 is about 0.748 in, and the square root of 1.3 times its square gives
            // about 0.853 in.
            float longSide = (float)ConvertMeterToInch(_group.InternalProbeAssembly.InternalPulser.ConventionalBusinessProbe.Pulser.RectangularElement.Length);
            float shortSide = (float)ConvertMeterToInch(_group.InternalProbeAssembly.InternalPulser.ConventionalBusinessProbe.Pulser.RectangularElement.Width);
            float eD = 0.95f * Math.Max(longSide, shortSide);

            return (float)Math.Sqrt(1.3f * eD * eD);
        }

        private static double ConvertMeterToInch(double valueInMeter)
        {
            return UnitUtils.Convert(valueInMeter, UnitType.DistanceMeter, UnitType.DistanceInch);
        }
        private static double ConvertInchToMeter(double valueInInch)
        {
            return UnitUtils.Convert(valueInInch, UnitType.DistanceInch, UnitType.DistanceMeter);
        }

        /// <summary>
        /// Example: amplitude 40 against a curve value of 80 gives a ratio of 0.5. A dual probe
        /// with a 0.002 m registration level then yields about 0.00141 m, while a single probe
        /// passes a gain of about -6.02 dB to ErsCalculator.
        /// </summary>
        protected ErsResult ComputeErs(double echoPositionHalfPathMeter, double echoAmplitude)
        {
            var result = double.MaxValue;
            var isValid = false;
            double pointAmplitudeInterpolated;
            if (InterpolateCurveAmplitudeAtEchoPosition(echoPositionHalfPathMeter, out pointAmplitudeInterpolated) == SizingCurveInterpolationResult.Success)
            {
                isValid = true;

                double ratioAmplitude = echoAmplitude / pointAmplitudeInterpolated;
            
                if (ProbeIsDual())
                {
                    result = RegistrationLevelInMeter() * Math.Sqrt(ratioAmplitude);
                }
                else
                {
                    float echoPositionInInch = (float)ConvertMeterToInch(echoPositionHalfPathMeter);
                    var gain = (float)(20 * Math.Log10(ratioAmplitude));

                    bool resultIsInvalid;
                    // Position and diameter go in inches and gain in dB, while the wedge
                    // half-path, near field and registration level go in meters; the inch result
                    // is converted back to meters and its invalid flag overrides isValid.
                    result = ConvertInchToMeter(ErsCalculator.CalculateFbh(echoPositionInInch, gain, out resultIsInvalid,
                        (float)ProbeEffectiveDiameterInInch(), SpecimenWedgeEquivalentHalfPathInMeter(),
                        SpecimenNearFieldInMeter(), RegistrationLevelInMeter()));
                    isValid = !resultIsInvalid;
                }
            }

            return new ErsResult { Value = result, IsValid = isValid };
        }
        private void OnReadingSourceChanged(object sender, EventArgs e)
        {
            OnSourceChanged();
        }

        private void OnContextChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the selected ID's Value triggers the refresh.
            if (e.PropertyName != "Value")
                return;

            // Context first, then curve and factor, because the last two read the newly selected
            // context.
            UpdateBusinessContext();
            UpdateSizingCurve();
            UpdateConversionFactor();
        }

        void OnVelocityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;

            UpdateConversionFactor();
        }

        private void UpdateBusinessContext()
        {
            _businessContext = _group.BusinessPhasedArrayConventionalGroup.Contexts[_selectedContextId.Value];
        }

        void UpdateSizingCurve()
        {
            _sizingCurve = _businessContext.DistanceGainSizing;
        }

        private void UpdateConversionFactor()
        {
            // Converts from meters with no path correction to seconds with velocity path
            // correction, using the current total velocity and the context's refracted angle with
            // its unit.
            _cscanPositionToSizingPositionFactor = ConversionUtils.GetConversionFactor(
                UnitType.DistanceMeter, PathCorrectionType.None, AngleCorrectionType.None,
                UnitType.TimeSecond, PathCorrectionType.Velocity, AngleCorrectionType.None, _velocity.Value, UnitType.Velocity,
                _businessContext.BeamPositioning.RefractedAngle.Value, _businessContext.BeamPositioning.RefractedAngle.Unit);
        }
    };
}
