/*
 * Builds an opaque colour from a packed 0xRRGGBB integer; the byte casts keep only the low 8 bits
 * of each shift.
 */
using System.Windows.Media;

namespace PeldaRa.Library.Tools
{
    public class ColorExtensions
    {
        public static Color FromRGBValue(int value)
        {
            return Color.FromRgb((byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }
    }
}
