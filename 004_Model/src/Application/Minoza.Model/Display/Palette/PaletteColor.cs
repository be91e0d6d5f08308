/*
 * An RGB color with byte channels that can be set directly or from a hex string, and written back
 * as one.
 */
using System;
using System.Text;

namespace Minoza.Model.Display.Palette
{
    public class PaletteColor : IPaletteColor
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public PaletteColor(byte red, byte green, byte blue)
        {
            R = red;
            G = green;
            B = blue;
        }

        public PaletteColor(string hex)
        {
            ApplyHexString(hex);
        }

        /// <summary>
        /// Each character pair is parsed as base 16, so "ff8000" gives R=255, G=128, B=0.
        /// Characters past the sixth are parsed but ignored. A leading '#' makes Convert.ToByte
        /// throw. An odd length makes Substring throw, and fewer than six digits fail on the
        /// missing channel index.
        /// </summary>
        public void ApplyHexString(string hex)
        {
            byte[] rgb = HexStringToByteArray(hex);
            R = rgb[0];
            G = rgb[1];
            B = rgb[2];
        }

        public string ExtractHexString()
        {
            byte[] rgbAsByteArray = { R, G, B };

            return ByteArrayToString(rgbAsByteArray);
        }

        private static byte[] HexStringToByteArray(string hex)
        {
            int hexLength = hex.Length;
            byte[] hexAsBytes = new byte[hexLength / 2];
            for (int i = 0; i < hexLength; i += 2)
            {
                hexAsBytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return hexAsBytes;
        }

        private static string ByteArrayToString(byte[] bytes)
        {
            var hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                // "x2" gives two lowercase digits per byte, so 10 becomes "0a" and (255,128,0)
                // becomes "ff8000".
                hex.AppendFormat("{0:x2}", b);
            }
            return hex.ToString();
        }
    }
}
