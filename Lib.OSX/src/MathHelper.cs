namespace Lib.OSX
{
    public static class MathHelper
    {
        /// <summary>
        /// Clamps an integer into the inclusive range from min to max.
        /// </summary>
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }
}
