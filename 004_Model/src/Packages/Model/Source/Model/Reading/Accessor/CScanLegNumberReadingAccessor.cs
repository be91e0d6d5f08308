using System;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Class CScanLegNumberReadingAccessor.
    /// </summary>
    internal class CScanLegNumberReadingAccessor : CScanReadingAccessor
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanLegNumberReadingAccessor"/> class.
        /// </summary>
        /// <param name="cscanDataAccessor">The CSCAN data accessor.</param>
        /// <param name="readingType">Type of the reading.</param>
        /// <param name="plate"></param>
        internal CScanLegNumberReadingAccessor(ICScanDataAccessor cscanDataAccessor, ReadingType readingType, IInternalPlate plate) : base(cscanDataAccessor, readingType)
        {
            Plate = plate;
        }

        #endregion

        /// <summary>
        /// Gets the reading value descriptor containing all data needed for displaying
        /// the reading.
        /// </summary>
        /// <returns>Descriptor containing all data related to reading presentation.</returns>
        public override ReadingValue GetReadingValue()
        {
            // Only plate specimens can be converted to a leg number. Any other case throws instead
            // of returning an error status.
            if (Plate == null)
            {
                throw new NotImplementedException("Only plates are supported for now.");
            }

            // The leg is the number of whole thicknesses the value spans, counted from 0. With
            // thickness 10, a value of 9.9 gives 0 and a value of 25 gives 2.
            var readingValue = new ReadingValue
            {
                Status = CScan.Status,
                Value = Math.Floor(CScan.Value / Plate.InternalThickness.BoundedValue.Value),
                BackgroundColor = Display.Colors.UltrasoundColors.Transparent,
            };

            return readingValue;
        }

        /// <summary>
        /// Gets the plate.
        /// </summary>
        /// <value>
        /// The plate.
        /// </value>
        public IInternalPlate Plate { get; }
    }
}
