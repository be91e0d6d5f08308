/*
 * Computes a DAC sizing reading by comparing the gain-corrected C-scan amplitude with a reference
 * taken from the current context's distance-amplitude correction curve and scaled by the group's
 * reference amplitude.
 */
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Sizing;
using UltrasoundFoundation;

namespace Minoza.Model.Reading.SizingCalculators
{
    internal sealed class DacSizingReadingCalculator : SizingReadingCalculator
    {
        #region Fields

        /// <summary>
        /// Not readonly because UpdateSizingCurve reassigns it whenever the base switches to
        /// another business context.
        /// </summary>
        private IReadOnlySizingCurve _sizingCurve;
        private readonly INumericProperty<double> _referenceAmplitude;

        #endregion

        #region Constructors

        public DacSizingReadingCalculator(UnitType readingUnitType, IInternalGroup group)
            : base(readingUnitType, group)
        {
            _referenceAmplitude = group.AmplitudeSettings.ReferenceAmplitude;
            // The base constructor loads no curve, so it is loaded here, after the base has chosen
            // BusinessContext.
            UpdateSizingCurve();
        }

        #endregion

        #region Public methods

        public override void Calculate(double positionReadingValue, double cscanAmplitudePercent)
        {
            cscanAmplitudePercent = cscanAmplitudePercent.ApplyGainCorrectionToCScanAmplitude(GainCorrection);

            // Converts the C-scan position into the curve's working unit, using the factor the
            // base keeps in step with velocity and context.
            double sizingValueInSizingWorkingUnit = CscanPositionToSizingPositionFactor * positionReadingValue;

            // Calculate the amplitude reference from the sizing curve
            double sizingAmplitudeValue;
            SizingCurveInterpolationResult sizingCurveInterpolationResult = _sizingCurve.Interpolate(sizingValueInSizingWorkingUnit, CurveType.Value, out sizingAmplitudeValue);

            // Get the reference amplitude value from the application settings
            double referenceAmplitudePercent = sizingAmplitudeValue * _referenceAmplitude.Value;

            // Set reading value from the current and reference values obtained from the CScan data and the sizing curve
            ReadingValue = CalculateReadingValue(cscanAmplitudePercent, referenceAmplitudePercent);

            // ReadingValue is assigned even when interpolation fails; only a Success result marks
            // the reading Ok.
            ReadingStatus = sizingCurveInterpolationResult switch
            {
                SizingCurveInterpolationResult.Success => ReadingStatus.Ok,
                _ => ReadingStatus.NotComputed
            };
        }

        #endregion

        #region Private methods

        protected override void UpdateSizingCurve()
        {
            _sizingCurve = BusinessContext.DistanceAmplitudeCorrection;
        }

        #endregion
    }
}
