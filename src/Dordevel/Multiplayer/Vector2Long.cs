/*
 * A plain pair of long coordinates; zero builds a fresh (0, 0) value on each read.
 */
namespace Dordevel.Multiplayer
{
    public struct Vector2Long
    {
        public long x;
        public long y;

        public Vector2Long(long x, long y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2Long zero
        {
            get { return new Vector2Long(0, 0); }
        }
    }
}
