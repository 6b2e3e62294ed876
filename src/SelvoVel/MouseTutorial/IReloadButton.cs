/*
 * Sprite contract adding a parameterless ReloadRepromptNeeded event to IMercurySprite.
 */
using System;

namespace SelvoVel.MouseTutorial
{
    public interface IReloadButton : ValneRex.Sprites.IMercurySprite
    {
        event Action ReloadRepromptNeeded;
    }
}
