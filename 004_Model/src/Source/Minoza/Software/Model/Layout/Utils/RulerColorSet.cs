/*
 * An immutable pairing of a ruler Color and a TextColor, both set only by the constructor.
 */
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Utils
{
    public struct RulerColorSet
    {
        public Color Color { get; }
        public Color TextColor { get; }

        public RulerColorSet(Color color, Color textColor)
        {
            Color = color;
            TextColor = textColor;
        }
    }
}
