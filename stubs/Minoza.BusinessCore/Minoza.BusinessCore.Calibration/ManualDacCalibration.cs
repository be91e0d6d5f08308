// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Keeps what a distance amplitude correction calibration from user points was started with.
    /// </summary>
    public sealed class ManualDacCalibration : IManualDacCalibration
    {
        /// <summary>
        /// Starts a calibration of the context of index <paramref name="contextIndex"/>.
        /// </summary>
        public ManualDacCalibration(int contextIndex, IUnitConverter<double> converter, IUnitConverter<double> dacConverter, double percentageMode)
        {
            ContextIndex = contextIndex;
            Converter = converter;
            DacConverter = dacConverter;
            PercentageMode = percentageMode;
        }

        /// <summary>
        /// The index of the context calibrated.
        /// </summary>
        public int ContextIndex { get; }

        /// <summary>
        /// Converts the curve positions to the model unit.
        /// </summary>
        public IUnitConverter<double> Converter { get; }

        /// <summary>
        /// Converts the curve amplitudes to the model unit.
        /// </summary>
        public IUnitConverter<double> DacConverter { get; }

        /// <summary>
        /// The full scale amplitude, in percent.
        /// </summary>
        public double PercentageMode { get; }
    }
}
