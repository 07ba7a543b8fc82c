/*
 * Pair of short coordinates; the int constructor casts each value, so out-of-range values wrap.
 */
namespace com.norvibex.games.paint
{
    public struct ShortPoint
    {
        public short x;
        public short y;
        public ShortPoint(short aX, short aY)
        {
            x = aX;
            y = aY;
        }

        public ShortPoint(int aX, int aY)
            : this((short)aX, (short)aY)
        {
        }
    }
}
