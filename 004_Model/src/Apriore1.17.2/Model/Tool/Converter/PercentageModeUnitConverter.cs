/*
 * Scales values by a percentage read from the delegate on every call: Convert multiplies by
 * percentage/100 and ConvertBack divides by it.
 */
using System;

namespace Minoza.Model.Tool.Converter
{
    internal class PercentageModeUnitConverter
    {
        private readonly Func<double> _percentageModeGetter;

        public PercentageModeUnitConverter(Func<double> percentageModeGetter)
        {
            _percentageModeGetter = percentageModeGetter;
        }

        public double Convert(double value)
        {
            return value*GetMultiplier();
        }

        public double ConvertBack(double value)
        {
            return value/GetMultiplier();
        }

        private double GetMultiplier()
        {
           // With a getter returning 50, Convert(10) gives 5 and ConvertBack(5) gives 10; a getter
           // returning 0 makes ConvertBack yield infinity, or NaN for a zero value, under double
           // division.
           return _percentageModeGetter.Invoke()/100d;
        }
    }
}
