/*
 * Implements ITweener over the iTween library. Each per-target call unwraps GameObjectImpl into a
 * Unity GameObject and does nothing when it is not one; in that case Count reports 0. MoveTo,
 * FadeTo and ResizeTo all run as iTween value tweens through ValueTo. FadeTo and ResizeTo always
 * add an onComplete method name and the target object first, and MoveTo does so only for the tween
 * named "movey", so iTween calls that method on the target when the tween ends.
 */
using System;
using System.Collections;
using ValneRex.Framework;
using ValneRex.Primitives;
using UnityEngine;
using QuaviTix;

namespace Uniject.Impl
{
    public class UnityTween : ITweener
    {
       
        public int Count(GameObjectBase target, string type)
        {
            int tween = 0;

            GameObject gameObject = target.GameObjectImpl as GameObject;
            if(gameObject != null)
            {
                tween = iTween.Count(gameObject, type);
            }

            return tween;
        }

        public void Stop()
        {
            iTween.Stop();
        }

        public void Stop(GameObjectBase target)
        {
            GameObject gameObject = target.GameObjectImpl as GameObject;
            if (gameObject != null)
            {
                iTween.Stop(gameObject);
            }
        }

        public void Stop(GameObjectBase target, string type)
        {
            GameObject gameObject = target.GameObjectImpl as GameObject;
            if (gameObject != null)
            {
                iTween.Stop(gameObject, type);
            }
        }

        public void Stop(GameObjectBase target, string type, bool includechildren)
        {
            GameObject gameObject = target.GameObjectImpl as GameObject;
            if (gameObject != null)
            {
                iTween.Stop(gameObject, type, includechildren);
            }
        }

        public void Stop(GameObjectBase target, bool includechildren)
        {
            GameObject gameObject = target.GameObjectImpl as GameObject;
            if (gameObject != null)
            {
                iTween.Stop(gameObject, includechildren);
            }
        }

        public void StopByName(string name)
        {
            iTween.StopByName(name);
        }

        public void StopByName(GameObjectBase target, string name)
        {
            GameObject gameObject = target.GameObjectImpl as GameObject;
            if (gameObject != null)
            {
                iTween.StopByName(gameObject, name);
            }
        }

        public void StopByName(GameObjectBase target, string name, bool includeChildren)
        {
            GameObject gameObject = target.GameObjectImpl as GameObject;
            if (gameObject != null)
            {
                iTween.StopByName(gameObject, name, includeChildren);
            }
        }

        public void Pause(GameObjectBase target, string type)
        {
            GameObject gameObject = target.GameObjectImpl as GameObject;
            if (gameObject != null)
            {
                iTween.Pause(gameObject, type);
            }
        }

        public void Resume(GameObjectBase target, string type)
        {
            GameObject gameObject = target.GameObjectImpl as GameObject;
            if (gameObject != null)
            {
                iTween.Resume(gameObject, type);
            }
        }

        public void MoveTo(GameObjectBase target, Hashtable args)
        {

            // Only a tween whose "name" entry is exactly "movey" gets a completion callback; when
            // the name is missing, the args go through unchanged.
            if (args.ContainsKey("name") && args["name"].ToString() == "movey")
            {
                // Hashtable.Add throws ArgumentException when the key already exists, so a table
                // that already carries onComplete, or one reused for a second call, fails here.
                args.Add("onComplete", "OnMoveCompleted");
                args.Add("onCompleteTarget", target.GameObjectImpl);
            }
            ValueTo(target, args);
        }

        public void FadeTo(GameObjectBase target, Hashtable args)
        {
            // Same callback pattern as in MoveTo, but unconditional; the method name sent is
            // OnFadeCompleted.
            args.Add("onComplete", "OnFadeCompleted");
            args.Add("onCompleteTarget", target.GameObjectImpl);
            ValueTo(target, args);
        }

        public void ResizeTo(GameObjectBase target, Hashtable args)
        {
            args.Add("onComplete", "OnResizeCompleted");
            args.Add("onCompleteTarget", target.GameObjectImpl);
            ValueTo(target, args);
        }

        void ValueTo(GameObjectBase target, Hashtable args)
        {
            // Shared tail of the three tween methods. A target without a Unity GameObject drops
            // the tween silently, even though callbacks were already added to args.
            GameObject gameObject = target.GameObjectImpl as GameObject;
            if (gameObject != null)
            {
                iTween.ValueTo(gameObject, args);
            }  
        }


        /// <summary>
        /// iTween.Hash pairs its arguments as key, value: Hash("time", 1f, "name", "movey") gives a
        /// table with those two entries.
        /// </summary>
        public Hashtable Hash(params object[] args)
        {
            return iTween.Hash(args);
        }
    }
}
