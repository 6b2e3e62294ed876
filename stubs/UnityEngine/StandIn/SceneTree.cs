// Stand-in for Unity 5's scene (UnityEngine.StandIn.SceneTree): every GameObject in it, activation and deactivation of subtrees, cloning, and destroying at the end of a frame.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class SceneTree
    {
        /// <summary>
        /// Every GameObject of the scene (roots and children), in the order of creation.
        /// </summary>
        public static readonly List<GameObject> All = new List<GameObject>();

        /// <summary>
        /// Objects to destroy, each with the game time from which it is due.
        /// </summary>
        public static readonly List<KeyValuePair<Object, float>> PendingDestroys = new List<KeyValuePair<Object, float>>();

        /// <summary>
        /// The MonoBehaviours of all active objects, as a snapshot.
        /// </summary>
        public static List<MonoBehaviour> ActiveBehaviours()
        {
            return All.Where(x => x.activeInHierarchy).SelectMany(x => x._components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>
        /// The object's subtree became active: its behaviours get Awake and OnEnable.
        /// </summary>
        public static void Activate(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (var behaviour in gameObject._components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Activate();
            }
            foreach (var child in gameObject.transform._children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        /// <summary>
        /// The object's subtree became inactive: its behaviours get OnDisable and their coroutines stop.
        /// </summary>
        public static void Deactivate(GameObject gameObject)
        {
            foreach (var behaviour in gameObject._components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Disable();
                behaviour.StopAllCoroutines();
            }
            foreach (var child in gameObject.transform._children.ToArray())
            {
                if (child.gameObject._activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        public static void Collect<T>(GameObject gameObject, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
            {
                return;
            }
            found.AddRange(gameObject._components.OfType<T>());
            foreach (var child in gameObject.transform._children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        /// <summary>
        /// Copies the object, its components and its children into the scene, without messages;
        /// map records each original with its copy.
        /// </summary>
        public static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone._activeSelf = source._activeSelf;
            clone.tag = source.tag;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            if (parent != null)
            {
                clone.transform.SetParent(parent, false);
            }
            foreach (var component in source._components.Skip(1))
            {
                var copy = component.CloneFor(clone);
                clone._components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform._children)
            {
                Clone(child.gameObject, clone.transform, map);
            }
            return clone;
        }

        /// <summary>
        /// Points the copied components' fields that held an original object at its copy.
        /// </summary>
        public static void RemapReferences(Dictionary<Object, Object> map)
        {
            foreach (var copy in map.Values.OfType<MonoBehaviour>())
            {
                for (var type = copy.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(copy) as Object;
                        Object mapped;
                        if ((object)value != null && map.TryGetValue(value, out mapped))
                        {
                            field.SetValue(copy, mapped);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Destroys the objects that are due, at the end of a frame.
        /// </summary>
        public static void ProcessDestroys()
        {
            var due = PendingDestroys.Where(x => x.Value <= Time.time).ToList();
            PendingDestroys.RemoveAll(due.Contains);
            foreach (var entry in due)
            {
                if (!entry.Key._destroyed)
                {
                    DestroyNow(entry.Key);
                }
            }
        }

        /// <summary>
        /// Destroys a GameObject with its children and components (behaviours get OnDisable and
        /// OnDestroy), or a single component, or an asset.
        /// </summary>
        public static void DestroyNow(Object obj)
        {
            var gameObject = obj as GameObject;
            var component = obj as Component;
            if (gameObject != null)
            {
                foreach (var child in gameObject.transform._children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (var part in gameObject._components.ToArray())
                {
                    DestroyNow(part);
                }
                var parent = gameObject.transform.parent;
                if (parent != null)
                {
                    parent._children.Remove(gameObject.transform);
                }
                All.Remove(gameObject);
            }
            else if (component is MonoBehaviour)
            {
                ((MonoBehaviour)component).SendDestroy();
            }
            if (component != null && !(component is Transform))
            {
                component.gameObject._components.Remove(component);
            }
            obj._destroyed = true;
        }
    }
}
