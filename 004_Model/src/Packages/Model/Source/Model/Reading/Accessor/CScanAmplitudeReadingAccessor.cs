using System;
using System.Diagnostics.CodeAnalysis;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.Display.Colors;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Class CScanAmplitudeReadingAccessor.
    /// </summary>
    internal class CScanAmplitudeReadingAccessor : CScanReadingAccessor
    {
        /// <summary>
        /// Gets the percent mode reference for calculating.
        /// </summary>
        /// <value>
        /// The percent mode.
        /// </value>
        protected IValueProperty<Double> PercentMode { get; }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanAmplitudeReadingAccessor"/> class.
        /// </summary>
        /// <param name="cscanDataAccessor">The CSCAN data accessor.</param>
        /// <param name="readingType">Type of the reading.</param>
        /// <param name="percentMode"></param>
        [SuppressMessage("ReSharper", "StatementWithEmptyBody")]
        internal CScanAmplitudeReadingAccessor(ICScanDataAccessor cscanDataAccessor, ReadingType readingType, IValueProperty<Double> percentMode) : base(cscanDataAccessor, readingType)
        {
            PercentMode = percentMode;
        }
        
        #endregion

        /// <summary>
        /// Gets the reading value descriptor containing all data needed for displaying
        /// the reading.
        /// </summary>
        /// <returns>Descriptor containing all data related to reading presentation.</returns>
        public override ReadingValue GetReadingValue()
        {
            // A plain Saturated sample is shown as Normal. SaturatedHighlighted keeps its status
            // and is told apart by the background color below.
            var status = CScan.Status == ReadingStatus.Saturated ? ReadingStatus.Normal : CScan.Status;
            // The raw amplitude is rescaled by the current percent mode on every read. The result
            // is not cached.
            var value = ReadingCalculationsUtils.GetAmplitudeBasedOnPercentageMode(CScan.Value, PercentMode.Value);
            var readingValue = new ReadingValue()
            {
                Status = status,
                Value = value,
                BackgroundColor = CScan.Status == ReadingStatus.SaturatedHighlighted ? SaturationBackgroundColor : UltrasoundColors.Transparent
            };
            return readingValue;
        }

        /// <summary>
        /// Returns the value to display for a specific decibel reading based on a value and a reference value
        /// </summary>
        /// <param name="cscanAmplitudeValue">The amplitude value from the CSCAN.</param>
        /// <param name="referenceAmplitude">The reference amplitude to calculate the decibel value from.</param>
        /// <returns></returns>
        internal static double ComputeReadingValueDecibel(double cscanAmplitudeValue, double referenceAmplitude)
        {
            // The factor is 20 because this is an amplitude ratio. Amplitude 50 against reference
            // 100 gives about -6.02 dB, equal values give 0, and amplitude 0 gives negative
            // infinity.
            return 20.0*Math.Log10(cscanAmplitudeValue / referenceAmplitude);
        }
    }
}
