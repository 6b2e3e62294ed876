/*
 * Describes a movable object that can be positioned, frozen, marked correct, and checked for
 * sprite collisions.
 */
using QuaviTix;
using ValneRex.Sprites;

namespace Lanvania.Espanol.Espanol_Activity.VocabularioAcademicoPractica
{
    public interface IFlyingObject
    {
        Point Location { get; set; }
        bool MovementEnabled { get; set; }
        bool Correct { get; set; }
        bool IsCollidingWith(ISprite sprite);
    }
}
