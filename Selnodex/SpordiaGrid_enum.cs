/*
 * Defines side positions and orientations, each enum ending in an Unknown member.
 */
namespace Selnodex
{
    public enum SpordiaPosition
    {
        Top,
        Right,
        Bottom,
        Left,
        Unknown
    }

    public enum SpordiaOrientation
    {
        Vertical,
        Horizontal,
        Unknown
    }

}
