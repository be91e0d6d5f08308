using Minoza.BusinessCore.Pipeline;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Class CScanPositionReadingAccessor.
    /// </summary>
    internal class CScanPositionReadingAccessor : CScanReadingAccessor
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanPositionReadingAccessor"/> class.
        /// </summary>
        /// <param name="cscanDataAccessor">The CSCAN data accessor.</param>
        /// <param name="readingType">Type of the reading.</param>
        internal CScanPositionReadingAccessor(ICScanDataAccessor cscanDataAccessor, ReadingType readingType) : base(cscanDataAccessor, readingType)
        {
            
        }

        #endregion

        /// <summary>
        /// Gets the reading value descriptor containing all data needed for displaying
        /// the reading.
        /// </summary>
        /// <returns>Descriptor containing all data related to reading presentation.</returns>
        public override ReadingValue GetReadingValue()
        {
            // Position readings pass the sample's status and value through unchanged.
            var readingValue = new ReadingValue()
            {
                Status = CScan.Status,
                Value = CScan.Value,
                BackgroundColor = Display.Colors.UltrasoundColors.Transparent
            };
            return readingValue;
        }
    }
}
