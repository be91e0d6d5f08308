using BaseUtil.Net.Collections;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// The columns of the TFM computation zone.
    /// </summary>
    public interface IColumnCollection : IObservableReadOnlyList<IColumn>
    {
        /// <summary>
        /// Gets the selector of the current column.
        /// </summary>
        IColumnSelector ColumnSelector { get; }
    }
}
