// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Keeps what a distance amplitude correction calibration from the envelope was started with.
    /// </summary>
    public sealed class DacCalibration : IDacCalibration
    {
        /// <summary>
        /// Starts a calibration reading envelopes from <paramref name="envelopeGrabber"/>.
        /// </summary>
        public DacCalibration(ICalibrationEnvelopeGrabber envelopeGrabber, IUnitConverter<double> converter, IUnitConverter<double> dacConverter,
            double percentageMode)
        {
            EnvelopeGrabber = envelopeGrabber;
            Converter = converter;
            DacConverter = dacConverter;
            PercentageMode = percentageMode;
        }

        /// <summary>
        /// Where the envelopes come from.
        /// </summary>
        public ICalibrationEnvelopeGrabber EnvelopeGrabber { get; }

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
