// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// The colour a property is shown with: alpha, red, green and blue bytes.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        /// <summary>
        /// Creates the colour from its alpha, red, green and blue components.
        /// </summary>
        public Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// The opacity (0 transparent, 255 opaque).
        /// </summary>
        public byte A { get; }

        /// <summary>
        /// The red component.
        /// </summary>
        public byte R { get; }

        /// <summary>
        /// The green component.
        /// </summary>
        public byte G { get; }

        /// <summary>
        /// The blue component.
        /// </summary>
        public byte B { get; }

        /// <summary>
        /// Creates the colour from its alpha, red, green and blue components.
        /// </summary>
        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color(a, r, g, b);
        }

        /// <summary>
        /// Creates an opaque colour from its red, green and blue components.
        /// </summary>
        public static Color FromRgb(byte r, byte g, byte b)
        {
            return new Color(255, r, g, b);
        }

        /// <summary>
        /// Whether both colours have the same components.
        /// </summary>
        public static bool operator ==(Color left, Color right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Whether the colours differ.
        /// </summary>
        public static bool operator !=(Color left, Color right)
        {
            return !left.Equals(right);
        }

        /// <inheritdoc />
        public bool Equals(Color other)
        {
            return A == other.A && R == other.R && G == other.G && B == other.B;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is Color other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        /// <summary>
        /// The colour as #AARRGGBB.
        /// </summary>
        public override string ToString()
        {
            return $"#{A:X2}{R:X2}{G:X2}{B:X2}";
        }
    }
}
