/*
 * Shows the reference gain value, with status Correct while reference gain is active and "not
 * relevant" otherwise. It listens to the activation flag so that toggling the flag refreshes the
 * reading, and removes that handler when disposing.
 */
using System.ComponentModel;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Reading.Accessor.Aws
{
    internal class ReferenceGainReadingAccessor : NumericReadingAccessor
    {
        private readonly IValueProperty<bool> _isReferenceGainActivated;

        internal ReferenceGainReadingAccessor(INumericProperty<double> referenceGain, IValueProperty<bool> isReferenceGainActivated) : base(referenceGain)
        {
            _isReferenceGainActivated = isReferenceGainActivated;
            _isReferenceGainActivated.PropertyChanged += ReferenceGainActivatedPropertyChanged;
        }

        public override ReadingValue GetReadingValue()
        {
            return new ReadingValue
            {
                Status = AwsReadingAccessorUtil.GetStatus(ReadingStatus.Correct, _isReferenceGainActivated.Value),
                Value = Value,
                BackgroundColor = Display.Colors.UltrasoundColors.Transparent
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _isReferenceGainActivated.PropertyChanged -= ReferenceGainActivatedPropertyChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Forwards every PropertyChanged event from the flag, with no property-name filter.
        /// </summary>
        private void ReferenceGainActivatedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertySourceChanged(sender, e);
        }
    }
}
