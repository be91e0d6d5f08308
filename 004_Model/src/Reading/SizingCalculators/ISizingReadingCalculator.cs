/*
 * Disposable sizing calculator. Calculate takes a position reading value and a C-scan amplitude
 * percent, then exposes a reading status and a reading value.
 */
using System;

namespace Minoza.Model.Reading.SizingCalculators
{
    public interface ISizingReadingCalculator : IDisposable
    {
        ReadingStatus ReadingStatus { get; }

        double ReadingValue { get; }

        void Calculate(double positionReadingValue, double cscanAmplitudePercent);
    }
}
