namespace Minoza.Model.Display.Palette
{
    /// <summary>
    /// A colour of a palette.
    /// </summary>
    public interface IPaletteColor
    {
        /// <summary>
        /// Gets the red component.
        /// </summary>
        byte R { get; }

        /// <summary>
        /// Gets the green component.
        /// </summary>
        byte G { get; }

        /// <summary>
        /// Gets the blue component.
        /// </summary>
        byte B { get; }
    }
}
