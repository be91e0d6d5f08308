// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Keeps which calibrations a group holds; the calibration results set them when applied.
    /// </summary>
    public sealed class CalibrationState : ICalibrationState, IDisposable
    {
        private readonly ObservableValue<bool> _sensitivityCalibrated = CreateState(nameof(SensitivityCalibrated));
        private readonly ObservableValue<bool> _velocityCalibrated = CreateState(nameof(VelocityCalibrated));
        private readonly ObservableValue<bool> _wedgeDelayCalibrated = CreateState(nameof(WedgeDelayCalibrated));
        private readonly ObservableValue<bool> _timeCorrectedGainCalibrated = CreateState(nameof(TimeCorrectedGainCalibrated));
        private readonly ObservableValue<bool> _distanceAttenuationCorrectionCalibrated = CreateState(nameof(DistanceAttenuationCorrectionCalibrated));
        private readonly ObservableValue<bool> _tofdWedgeDelayCalibrated = CreateState(nameof(TofdWedgeDelayCalibrated));
        private readonly ObservableValue<bool> _distanceGainSizingCalibrated = CreateState(nameof(DistanceGainSizingCalibrated));

        /// <inheritdoc/>
        public event EventHandler<LosingCalibrationEventArgs> LosingCalibration;

        /// <inheritdoc/>
        public IObservableValue<bool> SensitivityCalibrated => _sensitivityCalibrated;

        /// <inheritdoc/>
        public IObservableValue<bool> VelocityCalibrated => _velocityCalibrated;

        /// <inheritdoc/>
        public IObservableValue<bool> WedgeDelayCalibrated => _wedgeDelayCalibrated;

        /// <inheritdoc/>
        public IObservableValue<bool> TimeCorrectedGainCalibrated => _timeCorrectedGainCalibrated;

        /// <inheritdoc/>
        public IObservableValue<bool> DistanceAttenuationCorrectionCalibrated => _distanceAttenuationCorrectionCalibrated;

        /// <inheritdoc/>
        public IObservableValue<bool> TofdWedgeDelayCalibrated => _tofdWedgeDelayCalibrated;

        /// <inheritdoc/>
        public IObservableValue<bool> DistanceGainSizingCalibrated => _distanceGainSizingCalibrated;

        /// <inheritdoc/>
        public void ClearDistanceGainSizingCalibration()
        {
            _distanceGainSizingCalibrated.SetValue(false);
        }

        /// <summary>
        /// Sets whether the calibration <paramref name="calibrationType"/> is held.
        /// </summary>
        public void SetCalibrated(CalibrationType calibrationType, bool isCalibrated)
        {
            switch (calibrationType)
            {
                case CalibrationType.SensitivityVelocity:
                    _sensitivityCalibrated.SetValue(isCalibrated);
                    _velocityCalibrated.SetValue(isCalibrated);
                    break;
                case CalibrationType.SENSITIVITY_CALIBRATION:
                    _sensitivityCalibrated.SetValue(isCalibrated);
                    break;
                case CalibrationType.VelocityCalibration:
                    _velocityCalibrated.SetValue(isCalibrated);
                    break;
                case CalibrationType.Wedge:
                    _wedgeDelayCalibrated.SetValue(isCalibrated);
                    break;
                case CalibrationType.TimeCorrectedGain:
                    _timeCorrectedGainCalibrated.SetValue(isCalibrated);
                    break;
            }
        }

        /// <summary>
        /// Sets whether the distance gain sizing is calibrated.
        /// </summary>
        public void SetDistanceGainSizingCalibrated(bool isCalibrated)
        {
            _distanceGainSizingCalibrated.SetValue(isCalibrated);
        }

        /// <summary>
        /// Sets whether the distance amplitude correction is calibrated.
        /// </summary>
        public void SetDistanceAttenuationCorrectionCalibrated(bool isCalibrated)
        {
            _distanceAttenuationCorrectionCalibrated.SetValue(isCalibrated);
        }

        /// <summary>
        /// Sets whether the TOFD wedge delay is calibrated.
        /// </summary>
        public void SetTofdWedgeDelayCalibrated(bool isCalibrated)
        {
            _tofdWedgeDelayCalibrated.SetValue(isCalibrated);
        }

        /// <summary>
        /// Warns that a change would lose <paramref name="whichCalibrations"/>: runs <paramref name="confirm"/> (and
        /// forgets those calibrations) or <paramref name="abort"/> as the listener decides; confirms when nobody listens.
        /// </summary>
        public void RequestLosingCalibration(IEnumerable<CalibrationType> whichCalibrations, Action confirm, Action abort)
        {
            var arguments = new LosingCalibrationEventArgs(whichCalibrations, () =>
            {
                foreach (var calibrationType in whichCalibrations)
                {
                    SetCalibrated(calibrationType, false);
                }

                confirm?.Invoke();
            }, abort);

            var handler = LosingCalibration;
            if (handler == null)
            {
                arguments.ConfirmAction();
                return;
            }

            handler(this, arguments);
        }

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            _sensitivityCalibrated.Dispose();
            _velocityCalibrated.Dispose();
            _wedgeDelayCalibrated.Dispose();
            _timeCorrectedGainCalibrated.Dispose();
            _distanceAttenuationCorrectionCalibrated.Dispose();
            _tofdWedgeDelayCalibrated.Dispose();
            _distanceGainSizingCalibrated.Dispose();
        }

        private static ObservableValue<bool> CreateState(string name)
        {
            return new ObservableValueBuilder<bool>(nameof(CalibrationState)).SetValue(false).SetReadOnly(true).BuildResult(name);
        }
    }
}
