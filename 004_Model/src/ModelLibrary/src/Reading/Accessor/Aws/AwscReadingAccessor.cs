/*
 * Turns the C-scan value into the AWS C-image reading. The value goes through a millimeter-to-inch
 * converter, is mapped to 2 × (inches − 1) and is clamped at zero. The status comes from
 * AwsReadingAccessorUtil, which combines the C-scan status with the reference-gain flag. Because
 * the status depends on that flag, the accessor listens to the flag's PropertyChanged and raises
 * OnSourceChanged so consumers re-read, and Dispose removes that handler.
 */
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.Display.Colors;
using System.ComponentModel;

namespace Minoza.Model.Reading.Accessor.Aws
{
    internal class AwscReadingAccessor : CScanReadingAccessor
    {
        private readonly IUnitConverter<double> _ultrasoundImperialConverter;
        private readonly IValueProperty<bool> _isReferenceGainActivated;

        internal AwscReadingAccessor(ICScanDataAccessor cscanDataAccessor, IValueProperty<bool> isReferenceGainActivated) : base(cscanDataAccessor, ReadingType.AwsImageC)
            {
            _isReferenceGainActivated = isReferenceGainActivated;
            _ultrasoundImperialConverter = new UnitConverter<double>(UnitType.MilliMeter, UnitType.Inch);
            // Registering the handler lets the flag's owner hold a reference to this accessor,
            // which is why Dispose must remove it.
            this._isReferenceGainActivated.PropertyChanged += ReferenceAmplitudePropertyChanged;
        }
        

        public override ReadingValue GetReadingValue()
        {
            return new ReadingValue
            {
                Status = AwsReadingAccessorUtil.GetStatus(this.CScan.Status,_isReferenceGainActivated.Value),
                Value = ComputeCValue (this.CScan.Value),
                BackgroundColor = UltrasoundColors.Transparent
            };
        }

        private double ComputeCValue (float positionInMeter)
            {
                double positionInInch = (double)_ultrasoundImperialConverter.Convert(positionInMeter);
                // Example: a converted 3 inches gives 2 × (3 − 1) = 4, and 0.5 inch gives −1,
                // which the next line clamps to 0.
                double cValue = 2 * (positionInInch - 1);
                //In the case when the cValue is below 0, return 0. A cValue below 0 is an absurd situation since
                //the only cValues that have to be calculated are the top one. Any under 1 are not required by the client.
                return (cValue < 0) ? 0 : cValue;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._isReferenceGainActivated.PropertyChanged -= ReferenceAmplitudePropertyChanged;
            }
            base.Dispose(disposing);
        }

        private void ReferenceAmplitudePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of Value can affect the status, so notifications for other property
            // names are ignored.
            if (e.PropertyName != "Value")
            {
                return;
            }
            this.OnSourceChanged();
        }
    }
}
