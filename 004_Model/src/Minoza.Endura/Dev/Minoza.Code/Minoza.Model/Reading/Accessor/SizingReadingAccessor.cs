/*
 * Turns a C-scan echo position and its amplitude into a sizing value through an injected
 * ISizingReadingCalculator. The constructor picks an inner amplitude accessor by reading type.
 * GetReadingValue runs the calculator only when the position status is usable, and Dispose
 * disposes both the amplitude accessor and the calculator.
 */
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Display.Colors;
using Minoza.Model.Reading.SizingCalculators;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.Reading.Accessor
{
    internal class SizingReadingAccessor : CScanPositionReadingAccessor
    {
        private readonly CScanAmplitudeReadingAccessor _cscanAmplitudeReading;
        private readonly ISizingReadingCalculator _sizingReadingCalculator;

        public SizingReadingAccessor( ICScanDataAccessor cScanDataAccessor,
            ISizingReadingCalculator sizingReadingCalculator,
            ReadingType readingType, IValueProperty<double> percentMode)
            : base(cScanDataAccessor, readingType)
        {
            _sizingReadingCalculator = sizingReadingCalculator;
            InitializeCScanAmplitudeReading(readingType, cScanDataAccessor, percentMode, out _cscanAmplitudeReading);

        }

        public override ReadingValue GetReadingValue()
        {
            ReadingValue amplitudeValue = _cscanAmplitudeReading.GetReadingValue();
            double amplitude = amplitudeValue.Value;
            float positionInMeter = CScan.Value;

            ReadingStatus status = CScan.Status;
            // Only OK and FrozenSnapshot run the calculator; any other status passes through
            // unchanged.
            if (status == ReadingStatus.OK || status == ReadingStatus.FrozenSnapshot)
            {
                
                _sizingReadingCalculator?.Calculate(positionInMeter, amplitude);
                // A null calculator yields NotApplicable here.
                status = _sizingReadingCalculator?.ReadingStatus ?? ReadingStatus.NotApplicable;
            }

            return new ReadingValue
            {
                Status = status,
                Value = _sizingReadingCalculator?.ReadingValue ?? 0,
                BackgroundColor = UltrasoundColors.Transparent
            };

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cscanAmplitudeReading.Dispose();
                _sizingReadingCalculator?.Dispose();
            }
            base.Dispose(disposing);
        }


        private static void InitializeCScanAmplitudeReading(ReadingType readingType, ICScanDataAccessor cscanDataAccessor,
            IValueProperty<double> percentMode,
            out CScanAmplitudeReadingAccessor cscanPositionReading)
        {
            // The two surface-size reading types use the maximum amplitude; all other types use
            // three-points-or-flank.
            cscanPositionReading = (readingType == ReadingType.SurfaceSize ||
                                         readingType == ReadingType.CircumferentialSurfaceSize) ?
                new CScanAmplitudeReadingAccessor(cscanDataAccessor, ReadingType.CScanAmplitudeMax, percentMode) :
                new CScanAmplitudeReadingAccessor(cscanDataAccessor, ReadingType.CScanAmplitudeThreePointsOrFlank, percentMode);
        }
    }
}
