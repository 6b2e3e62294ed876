/*
 * Declares tween control keyed by a target game object plus a type string or a tween name, and
 * three tween starters whose options come in a Hashtable. The Stop overloads narrow from every
 * tween, to one target, to one type on that target, and a flag lets them reach the target's
 * children as well. StopByName selects tweens by name, either everywhere or on one target.
 */
using System.Collections;
using ValneRex.Primitives;

namespace Uniject
{
    /// <summary>
    /// Moves, fades and resizes game objects over time; args are tween hashtables made with Hash.
    /// </summary>
    public interface ITweener
    {
        int Count(GameObjectBase target, string type);

        void Stop();

        void Stop(GameObjectBase target);

        void Stop(GameObjectBase target, string type);

        void Stop(GameObjectBase target, string type, bool includechildren);

        void Stop(GameObjectBase target, bool includechildren);

        void StopByName(string name);

        void StopByName(GameObjectBase target, string name);

        void StopByName(GameObjectBase target, string name, bool includeChildren);

        void Pause(GameObjectBase target, string type);

        void Resume(GameObjectBase target, string type);

        void MoveTo(GameObjectBase target, Hashtable args);

        void FadeTo(GameObjectBase target, Hashtable args);

        void ResizeTo(GameObjectBase target, Hashtable args);

        Hashtable Hash(params object[] args);
    }
}
