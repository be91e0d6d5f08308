// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The defaults the calibrations start from.
    /// </summary>
    public static class DefaultValues
    {
        /// <summary>
        /// The threshold of gate A, in percent of full screen height.
        /// </summary>
        public const double GateAThreshold = 20.0;

        /// <summary>
        /// The width of gate A, in millimetres.
        /// </summary>
        public const double GateAWidthInMillimeter = 10.0;
    }
}
