/*
 * Replaces the current calibration readings with the given list of reading types.
 */
using System.Collections.Generic;

namespace Minoza.Model.Reading
{
    internal interface ICalibrationReadingsSetter
    {
        void SetCurrentReadings(IReadOnlyList<ReadingType> readings);
    }
}
