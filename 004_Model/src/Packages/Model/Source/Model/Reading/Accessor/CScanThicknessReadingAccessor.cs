using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Class CScanThicknessReadingAccessor.
    /// </summary>
    internal class CScanThicknessReadingAccessor : CScanReadingAccessor
    {
        /// <summary>
        /// Gets the number of echoes being used.
        /// </summary>
        /// <value>
        /// The echo quantity.
        /// </value>
        public IValueProperty<Int32> EchoQuantity { get; }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanThicknessReadingAccessor"/> class.
        /// </summary>
        /// <param name="cscanDataAccessor">The CSCAN data accessor.</param>
        /// <param name="readingType">Type of the reading.</param>
        /// <param name="echoQuantity"></param>
        internal CScanThicknessReadingAccessor(ICScanDataAccessor cscanDataAccessor, ReadingType readingType, IValueProperty<int> echoQuantity)
            : base(cscanDataAccessor, readingType)
        {
            EchoQuantity = echoQuantity;
        }

        #endregion
        /// <summary>
        /// Gets the reading value descriptor containing all data needed for displaying
        /// the reading.
        /// </summary>
        /// <returns>Descriptor containing all data related to reading presentation.</returns>
        public override ReadingValue GetReadingValue()
        {
            // The CScan value is split evenly over the echoes in use, so 30 with three echoes
            // reads 10. EchoQuantity must be at least one.
            var value = CScan.Value / EchoQuantity.Value;
            var readingValue = new ReadingValue()
            {
                Status = CScan.Status,
                Value = value,
                BackgroundColor = Display.Colors.UltrasoundColors.Transparent
            };
            return readingValue;
        }
    }
}
