/*
 * Holds one 32-bit ARGB color as four byte channels, builds it from a packed integer or from
 * separate channels, and packs it back for the implicit conversion to System.Drawing.Color;
 * equality compares the channels and the hash is the packed value.
 */
using System;

namespace AlsaVia.TerminalEmulation
{
    public struct Color
    {
        byte alpha, red, green, blue;

        public Color(int argb)
        {
            // Each channel is shifted down and masked to 8 bits, so 0x80FF0010 gives alpha 0x80,
            // red 0xFF, green 0x00 and blue 0x10.
            alpha = (byte)((argb >> 24) & 255);
            red = (byte)((argb >> 16) & 255);
            green = (byte)((argb >> 8) & 255);
            blue = (byte)((argb) & 255);
        }

        public byte A => alpha;
        public byte R => red;
        public byte G => green;
        public byte B => blue;

        public int ToArgb()
        {
            // An alpha of 128 or more lands in the sign bit, so the packed result is negative.
            return ((A << 24) + (R << 16) + (G << 8) + (B)) ;
        }

        public static implicit operator System.Drawing.Color(Color color) => System.Drawing.Color.FromArgb(color.ToArgb());

        public static Color FromArgb(int argb)
        {
            return new Color(argb);
        }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            // Same packing as ToArgb; the constructor then unpacks it again.
            int colorCode = (a << 24) + (r << 16) + (g << 8) + b;
            return new Color(colorCode);
        }


        public override bool Equals(Object obj)
        {
            // Only a boxed Color of this type can match, so a System.Drawing.Color argument
            // returns false.
            if (!(obj is Color))
                return false;
            return this == (Color)obj;
        }
        public override int GetHashCode()
        {
            return ToArgb();
        }
        public static bool operator ==(Color first, Color second)
        {
            if ((first.alpha == second.alpha) &&
            (first.red == second.red) &&
            (first.green == second.green) &&
            (first.blue == second.B))
                return true;
            return false;
        }
        public static bool operator !=(Color first, Color second)
        {
            return !(first == second);
        }
    }
}
