using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// A column of the TFM computation zone.
    /// </summary>
    public interface IColumn
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        uint ID { get; }

        /// <summary>
        /// Gets the index offset of the column.
        /// </summary>
        INumericProperty<double> IndexOffset { get; }
    }
}
