using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// The palette bar of a display axis.
    /// </summary>
    public interface IPaletteBar
    {
        /// <summary>
        /// Gets the palette of the data shown.
        /// </summary>
        IValueProperty<IPalette> ModelPalette { get; }
    }
}
