using Minoza.Model.Reading;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The readings the calibration model shows during a DAC calibration; the model is disposed as an
    /// <see cref="System.IDisposable"/> by the state machine's transiter.
    /// </summary>
    internal partial class CalibrationModel : System.IDisposable
    {
        /// <summary>
        /// The readings of a DAC calibration: the amplitudes along the curve, as the time corrected gain calibration,
        /// whose layout it shares, shows them.
        /// </summary>
        private static readonly ReadingType[] DacCalibrationReadingTypes =
        {
            ReadingType.UT_TCG_CUR_A_AVG,
            ReadingType.UT_TCG_CUR_A_MIN,
            ReadingType.UT_TCG_CUR_A_MAX
        };

        /// <summary>
        /// Creates the reading configurator of the group calibrated, from the reading configurator factory of the
        /// calibration, and shows the DAC calibration readings.
        /// </summary>
        private void InitializeReadingsForDacCalibration()
        {
            _readingsConfigurator = _readingConfiguratorFactory.CreateCalibrationReadingConfigurator(GetCurrentGroup());
            _readingsConfigurator.SetCalibrationReadingTypeList(DacCalibrationReadingTypes);
            _readingsConfigurator.ConfigureCurrentReadings();
        }
    }
}
