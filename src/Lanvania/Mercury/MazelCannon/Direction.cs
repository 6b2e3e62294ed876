/*
 * Names the two axes, horizontal and vertical.
 */
namespace Lanvania.Mercury.MazelCannon
{
    public enum Direction
    {
        Horizontal,
        Vertical
    }
}
