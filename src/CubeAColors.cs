/*
 * Converts a color number to a short: 256 becomes -1, 7 becomes 0, and values outside 0 to 255
 * become 1.
 */
namespace CubeADriver
{
    public sealed class CubeAColors
    {
        public static short fromCubeAtoPCcolor(int color)
        {
            if (color == 256) color = -1;
            else if (color == 7) color = 0;
            else if (color < 0 || color > 255) color = 1;
            return (short)color;
        }
    }
}
