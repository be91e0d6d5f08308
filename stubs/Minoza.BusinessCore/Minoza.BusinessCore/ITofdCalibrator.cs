// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The TOFD calibrations of a group: wedge delay, probe center spacing, velocity.
    /// </summary>
    public interface ITofdCalibrator
    {
        /// <summary>Calibrates the wedge delay so that the reference position reaches the target entry point, in microseconds.</summary>
        void CalibrateWedgeDelay(double referencePosition, double targetEntryPointPosition);

        /// <summary>Calibrates the wedge delay and the probe center spacing from the lateral wave and back wall, in microseconds.</summary>
        void CalibrateWedgeDelayAndPcs(double actualEntryPointPosition, double actualBackwallPosition, double targetEntryPointPosition, double targetBackwallPosition);

        /// <summary>Calibrates the wedge delay and computes the velocity from the lateral wave and back wall, in microseconds.</summary>
        void CalibrateWedgeDelayAndCalculateVelocity(double actualEntryPointPosition, double actualBackwallPosition, double targetEntryPointPosition, double targetBackwallPosition);
    }
}
