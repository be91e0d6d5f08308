using System;
using System.Collections.Generic;
using Minoza.Model.Reading;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// Sets the readings a calibration shows.
    /// </summary>
    internal sealed class CalibrationReadingSetter
    {
        private readonly ICalibrationReadingConfigurator _readingsConfigurator;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationReadingSetter"/> class and shows the first readings.
        /// </summary>
        public CalibrationReadingSetter(ICalibrationReadingConfigurator readingsConfigurator, IReadOnlyList<ReadingType> readingTypes)
        {
            _readingsConfigurator = readingsConfigurator ?? throw new ArgumentNullException(nameof(readingsConfigurator));
            SetCurrentReadings(readingTypes);
        }

        /// <summary>
        /// Shows some readings.
        /// </summary>
        public void SetCurrentReadings(IReadOnlyList<ReadingType> readingTypes)
        {
            _readingsConfigurator.SetCalibrationReadingTypeList(readingTypes ?? new List<ReadingType>());
            _readingsConfigurator.ConfigureCurrentReadings();
        }
    }
}
