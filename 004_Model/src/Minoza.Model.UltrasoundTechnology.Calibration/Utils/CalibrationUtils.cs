/*
 * Resets gate and threshold values. With an echo at 10, the gate start becomes 7 and the width 6.
 * The threshold takes the shared gate A default.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Calibration;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    public static class CalibrationUtils
    {
        public static void SetGateToDefaultValues(INumericProperty<double> start, INumericProperty<double> width, double echo)
        {
            start.Value = echo * 0.7;
            width.Value = echo * 0.6;
        }

        public static void SetThresholdToDefaultValue(INumericProperty<double> threshold)
        {
            threshold.Value = DefaultValues.GateAThreshold;
        }
    }
}
