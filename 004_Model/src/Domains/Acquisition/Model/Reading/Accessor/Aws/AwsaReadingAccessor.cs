/*
 * Turns a C-scan amplitude into a reading of total gain minus the decibel value computed from that
 * amplitude and the reference amplitude. First, the amplitude is adjusted for the current percent
 * mode. The status is forced to "not relevant" when reference gain is off. The accessor subscribes
 * to the activation and reference amplitude properties at construction and unsubscribes when
 * disposed.
 */
using System.ComponentModel;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Reading.Accessor.Aws
{
    internal class AwsaReadingAccessor : CScanAmplitudeReadingAccessor
    {
        private readonly IAmplitudeSettings _amplitudeSettings;
        private double _referenceAmplitude
        {
            get { return _amplitudeSettings.ReferenceAmplitude.Value; }
        }

        internal AwsaReadingAccessor(ICScanDataAccessor cscanDataAccessor, IValueProperty<double> percentMode, IAmplitudeSettings amplitudeSettings)
            : base(cscanDataAccessor, ReadingType.Aws, percentMode)
        {
            _amplitudeSettings = amplitudeSettings;
            // Both events share one handler. Its filter compares against nameof(...Value), which
            // is "Value", so a Value change on either property passes.
            _amplitudeSettings.IsReferenceGainActivated.PropertyChanged += ReferenceAmplitudePropertyChanged;
            _amplitudeSettings.ReferenceAmplitude.PropertyChanged += ReferenceAmplitudePropertyChanged;
        }
        public override ReadingValue GetReadingValue()
        {
            double amplitude = ReadingCalculationsUtils.GetAmplitudeBasedOnPercentageMode(CScan.Value, PercentMode.Value);

            return new ReadingValue
            {
                Status = AwsReadingAccessorUtil.GetStatus(CScan.Status, _amplitudeSettings.IsReferenceGainActivated.Value),
                Value = _amplitudeSettings.TotalGain.Value - ComputeReadingValueDecibel(amplitude, _referenceAmplitude),
                BackgroundColor = Display.Colors.UltrasoundColors.Transparent
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _amplitudeSettings.IsReferenceGainActivated.PropertyChanged -= ReferenceAmplitudePropertyChanged;
                _amplitudeSettings.ReferenceAmplitude.PropertyChanged -= ReferenceAmplitudePropertyChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Ignores other property names and signals a source change only for Value.
        /// </summary>
        private void ReferenceAmplitudePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName != nameof(_amplitudeSettings.ReferenceAmplitude.Value))
                return;

            OnSourceChanged();
        }
    }
}
