using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// Selects the current column of the TFM computation zone.
    /// </summary>
    public interface IColumnSelector
    {
        /// <summary>
        /// Gets the column.
        /// </summary>
        IChoiceProperty<IColumn> Column { get; }
    }
}
