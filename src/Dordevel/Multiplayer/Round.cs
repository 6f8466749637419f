namespace Dordevel.Multiplayer
{
    /// <summary>
    /// Packs floats as whole thousandths so every client reads back the same value.
    /// </summary>
    public static class Round
    {
        private const double SCALE = 1000.0;

        public static long GetLong(float value)
        {
            return (long)System.Math.Round(value * SCALE);
        }

        public static float GetFloat(double packed)
        {
            return (float)(packed / SCALE);
        }
    }
}
