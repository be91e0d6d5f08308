/*
 * Computes a DGS sizing reading by interpolating the current context's distance-gain sizing curve
 * at the C-scan position. The C-scan amplitude is compared with that interpolated value directly,
 * with no reference-amplitude factor.
 */
using BaseUtil.Net.Unit;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Sizing;
using UltrasoundFoundation;

namespace Minoza.Model.Reading.SizingCalculators
{
    /// <summary>
    /// This class is responsible of calculating the DGS sizing reading.
    /// </summary>
    internal sealed class DgsSizingReadingCalculator : SizingReadingCalculator
    {
        #region private fields

        /// <summary>
        /// Also held privately by the base; here it decides whether gain correction is applied.
        /// </summary>
        private readonly UnitType _readingUnitType;
        private IReadOnlySizingCurve _sizingCurve;

        #endregion

        #region public methods

        public DgsSizingReadingCalculator(UnitType readingUnitType, IInternalGroup group)
            : base(readingUnitType, group)
        {
            _readingUnitType = readingUnitType;
            UpdateSizingCurve();
        }

        public override void Calculate(double positionReadingValue, double cscanAmplitudePercent)
        {
            // Calculate the amplitude reference from the sizing curve
            double sizingValueInSizingWorkingUnit = CscanPositionToSizingPositionFactor * positionReadingValue;
            double sizingAmplitudeValue;
            // Interpolation depends only on the converted position and runs before any gain
            // correction.
            SizingCurveInterpolationResult sizingCurveInterpolationResult = _sizingCurve.Interpolate(sizingValueInSizingWorkingUnit, CurveType.Value, out sizingAmplitudeValue);

            // Gain correction is applied to both amplitudes, and only for percentage readings; for
            // other units the raw values go to CalculateReadingValue.
            if (_readingUnitType == UnitType.Percentage)
            {
                cscanAmplitudePercent = cscanAmplitudePercent.ApplyGainCorrectionToCScanAmplitude(GainCorrection);
                sizingAmplitudeValue = sizingAmplitudeValue.ApplyGainCorrectionToCScanAmplitude(GainCorrection);
            }

            // Set reading value from the current and reference values obtained from the CScan data and the sizing curve
            ReadingValue = CalculateReadingValue(cscanAmplitudePercent, sizingAmplitudeValue);

            // Any interpolation result other than Success leaves the value computed but marks it
            // NotComputed.
            ReadingStatus = sizingCurveInterpolationResult switch
            {
                SizingCurveInterpolationResult.Success => ReadingStatus.Ok,
                _ => ReadingStatus.NotComputed
            };
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Called from the constructor and again by the base each time the selected context
        /// changes.
        /// </summary>
        protected override void UpdateSizingCurve()
        {
            _sizingCurve = BusinessContext.DistanceGainSizing;
        }

        #endregion private methods
    }
}
