using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// Whether a scan compresses its data to fit its size.
    /// </summary>
    public interface ICompression
    {
        /// <summary>
        /// Gets whether the data is compressed horizontally.
        /// </summary>
        IValueProperty<bool> IsActiveOnX { get; }

        /// <summary>
        /// Gets whether the data is compressed vertically.
        /// </summary>
        IValueProperty<bool> IsActiveOnY { get; }

        /// <summary>
        /// Gets whether the data is compressed at all.
        /// </summary>
        IValueProperty<bool> IsActive { get; }
    }
}
