using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model
{
    /// <summary>
    /// What the GPU display needs from the model: the percentage mode and the size of the data area.
    /// </summary>
    public interface IModelGpu
    {
        /// <summary>
        /// Gets the percentage mode of the display.
        /// </summary>
        INumericProperty<double> PercentageMode { get; }

        /// <summary>
        /// Gets the number of columns (scan axis) of the data area.
        /// </summary>
        int ColumnQuantity { get; }

        /// <summary>
        /// Gets the number of rows (index axis) of the data area.
        /// </summary>
        int RowQuantity { get; }
    }
}
