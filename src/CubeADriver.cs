/*
 * Declares an empty class with only a parameterless constructor and no state.
 */
namespace CubeADriver
{
    public class CubeADriver
    {
        public CubeADriver()
        {
        }
    }
}
