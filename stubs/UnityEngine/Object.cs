// Stand-in for Unity 5's UnityEngine.Object: the base of engine objects; name, Instantiate, Destroy and FindObjectsOfType over the stand-in's scene.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        private string _name;

        /// <summary>
        /// Set when the object is destroyed; a destroyed object compares equal to null, as in Unity.
        /// </summary>
        internal bool _destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetName()
        {
            return _name;
        }

        internal virtual void SetName(string value)
        {
            _name = value;
        }

        /// <summary>
        /// Clones a GameObject with its children and components (or a component's GameObject,
        /// returning the clone's component); any other object is copied field by field.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var gameObject = original as GameObject;
            var component = original as Component;
            if (gameObject == null && component == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy._name = original.name + "(Clone)";
                return copy;
            }
            var source = gameObject ?? component.gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = SceneTree.Clone(source, null, map);
            clone.name = source.name + "(Clone)";
            SceneTree.RemapReferences(map);
            SceneTree.Activate(clone);
            return map[original];
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var clone = Instantiate(original);
            var transform = clone is GameObject ? ((GameObject)clone).transform : (clone as Component)?.transform;
            if (transform != null)
            {
                transform.position = position;
                transform.rotation = rotation;
            }
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        /// <summary>
        /// Destroys the object at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>
        /// Destroys the object at the end of the frame in which t seconds of game time have passed.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj != null)
            {
                SceneTree.PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        /// <summary>
        /// Keeps the object when another scene loads; the stand-in never unloads a scene, so
        /// nothing needs doing.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null)
            {
                SceneTree.DestroyNow(obj);
            }
        }

        /// <summary>
        /// All components (or GameObjects) of the type on active objects of the scene, in an
        /// array of that type.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var gameObject in SceneTree.All.ToArray())
            {
                if (!gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(gameObject))
                {
                    found.Add(gameObject);
                }
                foreach (var component in gameObject._components)
                {
                    if (type.IsInstanceOfType(component))
                    {
                        found.Add(component);
                    }
                }
            }
            var result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            var found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static bool operator ==(Object x, Object y)
        {
            var xNull = (object)x == null || x._destroyed;
            var yNull = (object)y == null || y._destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }
}
