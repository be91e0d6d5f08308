/*
 * Computes a TCG sizing reading by comparing the gain-corrected C-scan amplitude with the group's
 * fixed reference amplitude. The current context's time-corrected gain curve only decides whether
 * the position lies within the curve's range.
 */
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.Reading.SizingCalculators
{
    internal sealed class TcgSizingReadingCalculator : SizingReadingCalculator
    {
        #region Fields

        /// <summary>
        /// Holds the context's observable curve and reads its Value on each Calculate;
        /// UpdateSizingCurve reassigns it when the base switches contexts.
        /// </summary>
        private IObservableValue<IReadOnlySizingCurve> _sizingCurve;
        private readonly INumericProperty<double> _referenceAmplitude;

        #endregion

        #region Constructors

        public TcgSizingReadingCalculator(UnitType readingUnitType, IInternalGroup group)
            : base(readingUnitType, group)
        {
            _referenceAmplitude = group.AmplitudeSettings.ReferenceAmplitude;
            UpdateSizingCurve();
        }

        #endregion

        #region Public methods

        public override void Calculate(double positionReadingValue, double cscanAmplitudePercent)
        {
            cscanAmplitudePercent = cscanAmplitudePercent.ApplyGainCorrectionToCScanAmplitude(GainCorrection);

            double sizingValueInSizingWorkingUnit = CscanPositionToSizingPositionFactor * positionReadingValue;
            // The value does not depend on the curve and is set even when the status ends up
            // NotComputed.
            ReadingValue = CalculateReadingValue(cscanAmplitudePercent, _referenceAmplitude.Value);
            // Reset on every call; it becomes Ok only if the range check below passes.
            ReadingStatus = ReadingStatus.NotComputed;

            // Get the highest position of the TCG curve points
            IReadOnlySizingPoint sizingValueMax = _sizingCurve.Value.Points[_sizingCurve.Value.Points.Count - 1];

            // The last point is treated as the highest position, so the curve needs at least one
            // point. With the last point at 40, a position of 30 gives Ok, while 40 or 50 leaves
            // NotComputed.
            if (sizingValueInSizingWorkingUnit < sizingValueMax.Position)
            {
                ReadingStatus = ReadingStatus.Ok;
            }
        }

        #endregion

        #region Private methods

        protected override void UpdateSizingCurve()
        {
            _sizingCurve = BusinessContext.TimeCorrectedGainCurve;
        }

        #endregion
    }
}
