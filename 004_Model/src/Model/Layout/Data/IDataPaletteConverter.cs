using System;
using BaseUtil.Net.Value.Presentation;
using OlyDataType = Minoza.BusinessCore.DataType;

namespace Minoza.Model.Layout.Data
{
    interface IDataPaletteConverterFactory
    {
        /// <summary>
        /// percentageMode is passed as a live value property, not as a fixed number.
        /// </summary>
        IDataPaletteConverter Create(OlyDataType dataType, IValueProperty<double> percentageMode);
    }

    /// <summary>
    /// Limits the data value to the palette index span of the palette used for the datatype.
    /// Doing so enables the hdr mode (i.e. palette cycling) of the palette. Therefore, as
    /// long as the datatype does not change, this class will map data values to the same palette
    /// index (also to correctly fullfil hdr mode requirements). Destroying the object will revert any 
    /// such limits introduced.
    /// </summary>
    interface IDataPaletteConverter : IDisposable
    {
        /// <summary>
        /// Values outside the palette span are limited to its edge index, so
        /// ConvertBack(Convert(v)) comes back near v only inside the span, and only to the nearest
        /// index.
        /// </summary>
        int Convert(float value);
        float ConvertBack(int paletteIndex);
    }
}
