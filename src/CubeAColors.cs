namespace CubeADriver
{
    public sealed class CubeAColors
    {
        /// <summary>
        /// Maps a stored color number to the target palette: 256 becomes -1, 7 becomes 0, anything
        /// outside 0..255 becomes 1, and every other value passes through, so 42 stays 42.
        /// </summary>
        public static short fromCubeAtoPCcolor(int colorPc)
        {
            // 256 and 7 are checked before the range test, because 256 would otherwise fall into
            // the out-of-range branch and come back as 1.
            if (colorPc == 256) colorPc = -1;
            else if (colorPc == 7) colorPc = 0;
            else if (colorPc < 0 || colorPc > 255) colorPc = 1;
            return (short)colorPc;
        }
    }
}
