/*
 * Sprite contract adding a GetHiddenObject method that returns a Unity GameObject.
 */
using UnityEngine;

namespace SelvoVel.MouseTutorial
{
    public interface IRevealHiddenObjectSprite : ValneRex.Sprites.IMercurySprite
    {
        GameObject GetHiddenObject();
    }
}
