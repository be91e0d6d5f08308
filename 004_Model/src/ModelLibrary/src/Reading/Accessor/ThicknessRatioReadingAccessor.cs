/*
 * Reports the absolute value of a numeric property divided by the plate's bounded thickness,
 * always with Valid status; for example, −2 over a thickness of 8 gives 0.25. A null plate makes
 * the reading throw instead.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Specimen;

namespace Minoza.Model.Reading.Accessor
{
    internal class ThicknessRatioReadingAccessor : NumericReadingAccessor
    {
        public IInternalPlate Plate { get; }

        internal ThicknessRatioReadingAccessor(INumericProperty<double> numericProperty, IInternalPlate plate)
            : base (numericProperty)
        {
            Plate = plate;
        }

        public override ReadingValue GetReadingValue()
        {
            if (Plate == null)
            {
                throw new System.NotImplementedException("Only plates are supported for now.");
            }

            return new ReadingValue
            {
                Status = ReadingStatus.Valid,
                Value = System.Math.Abs(Value / Plate.InternalThickness.BoundedValue.Value)
            };
        }
    }
}
