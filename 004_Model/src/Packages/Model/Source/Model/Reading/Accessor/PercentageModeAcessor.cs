/*
 * Shows a numeric reading scaled by a percentage held in a separate value property. The inherited
 * NumericReadingAccessor supplies Value and raises change events only for that numeric property,
 * not for the percentage.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.Colors;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Class PercentageModeAcessor.
    /// </summary>
    internal class PercentageModeAcessor : NumericReadingAccessor
    {
        private readonly IValueProperty<double> _percentMode;

        public PercentageModeAcessor(INumericProperty<double> numericProperty, IValueProperty<double> percentageMode)
            : base(numericProperty)
        {
            _percentMode = percentageMode;
        }

        public override ReadingValue GetReadingValue()
        {
            // Scales the value each time it is read. For example, Value 80 with percent mode 50
            // gives 80 * 50 / 100 = 40. The status is always Normal.
            return new ReadingValue
            {
                Status = ReadingStatus.Normal,
                Value = (Value * _percentMode.Value) / 100.0 ,
                BackgroundColor = UltrasoundColors.Transparent
            };
        }
    }
}
