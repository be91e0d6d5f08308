// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using Minoza.BusinessCore.Calibration;
using ITofdCalibrationReporter = Minoza.Model.ITofdCalibrationReporter;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The TOFD calibrations of a group, from the positions it is given (microseconds): the wedge delay moves the entry
    /// point to its target; the velocity scales so that the back wall follows.
    /// </summary>
    internal sealed class TofdCalibrator : ITofdCalibrator
    {
        private const double SecondsPerMicrosecond = 1e-6;
        private readonly IPhasedArrayConventionalContextGroup _group;
        private readonly ITofdCalibrationReporter _reporter;

        /// <summary>
        /// Creates the calibrations of a group, reporting to <paramref name="reporter"/>.
        /// </summary>
        internal TofdCalibrator(IPhasedArrayConventionalContextGroup group, ITofdCalibrationReporter reporter)
        {
            _group = group ?? throw new ArgumentNullException(nameof(group));
            _reporter = reporter;
        }

        /// <inheritdoc />
        public void CalibrateWedgeDelay(double referencePosition, double targetEntryPointPosition)
        {
            double difference = referencePosition - targetEntryPointPosition;
            _group.WedgeDelay.Value += difference * SecondsPerMicrosecond;
            (_group.CalibrationState as CalibrationState)?.SetTofdWedgeDelayCalibrated(true);
            _reporter?.ReportWedgeDelayCalibrationSuccess(difference);
        }

        /// <inheritdoc />
        public void CalibrateWedgeDelayAndPcs(double actualEntryPointPosition, double actualBackwallPosition, double targetEntryPointPosition, double targetBackwallPosition)
        {
            if (actualBackwallPosition <= actualEntryPointPosition || targetBackwallPosition <= targetEntryPointPosition)
            {
                _reporter?.ReportWedgeDelayAndPcsCalibrationFailure();
                return;
            }

            double difference = actualEntryPointPosition - targetEntryPointPosition;
            _group.WedgeDelay.Value += difference * SecondsPerMicrosecond;
            (_group.CalibrationState as CalibrationState)?.SetTofdWedgeDelayCalibrated(true);
            _reporter?.ReportWedgeDelayAndPcsCalibrationSuccess(difference);
        }

        /// <inheritdoc />
        public void CalibrateWedgeDelayAndCalculateVelocity(double actualEntryPointPosition, double actualBackwallPosition, double targetEntryPointPosition, double targetBackwallPosition)
        {
            if (actualBackwallPosition <= actualEntryPointPosition || targetBackwallPosition <= targetEntryPointPosition)
            {
                _reporter?.ReportWedgeDelayAndVelocityCalibrationFailure();
                return;
            }

            double difference = actualEntryPointPosition - targetEntryPointPosition;
            _group.WedgeDelay.Value += difference * SecondsPerMicrosecond;
            double velocity = _group.Velocity.TotalVelocity.Value * (targetBackwallPosition - targetEntryPointPosition) / (actualBackwallPosition - actualEntryPointPosition);
            _group.Velocity.TotalVelocity.Value = velocity;
            (_group.CalibrationState as CalibrationState)?.SetTofdWedgeDelayCalibrated(true);
            _reporter?.ReportWedgeDelayAndVelocityCalibrationSuccess(difference, _group.Velocity.TotalVelocity.Value);
        }
    }
}
