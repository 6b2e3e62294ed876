// Stand-in for Unity 5's UnityEngine.GameObject: a named node of the scene tree holding components; Find, tags, activation.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        private readonly Transform _transform;
        internal bool _activeSelf = true;

        /// <summary>
        /// A loaded asset (a prefab from Resources): outside the scene, so its components get no
        /// messages until it is instantiated.
        /// </summary>
        internal bool _isAsset;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
            : this(name, false)
        {
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            _isAsset = isAsset;
            tag = "Untagged";
            // There is no scene file to say which objects are UI objects, so every object gets a
            // RectTransform, which is also a Transform.
            _transform = new RectTransform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (!isAsset)
            {
                SceneTree.All.Add(this);
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag { get; set; }

        /// <summary>
        /// The rendering layer; only remembered.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                return !_isAsset && !_destroyed && _activeSelf
                    && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// Activates or deactivates the object; behaviours below it get Awake/OnEnable or OnDisable
        /// (and lose their coroutines) as their objects become active or inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value == _activeSelf)
            {
                return;
            }
            var wasActive = activeInHierarchy;
            _activeSelf = value;
            if (activeInHierarchy && !wasActive)
            {
                SceneTree.Activate(this);
            }
            else if (wasActive && !activeInHierarchy)
            {
                SceneTree.Deactivate(this);
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds a component (first the components its [RequireComponent] attributes name); on an
        /// active object a MonoBehaviour gets Awake and OnEnable at once.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.RequiredType) == null)
                {
                    AddComponent(require.RequiredType);
                }
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            _components.Add(component);
            var behaviour = component as MonoBehaviour;
            if (behaviour != null && activeInHierarchy)
            {
                behaviour.Activate();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in _components)
            {
                if (component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(type.IsInstanceOfType);
        }

        public Component GetComponentInChildren(Type type)
        {
            var found = new List<Component>();
            SceneTree.Collect(this, false, found);
            return found.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return _components.OfType<T>().ToArray();
        }

        /// <summary>
        /// The first component of the type on this active object or its active descendants.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            SceneTree.Collect(this, includeInactive, found);
            return found.ToArray();
        }

        /// <summary>
        /// Calls the named method on every MonoBehaviour of the object that has one.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            var received = false;
            foreach (var behaviour in _components.OfType<MonoBehaviour>().ToArray())
            {
                received |= Messages.Send(behaviour, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// The first active object with the name, or with the path "Parent/Child" ending in it;
        /// a path that starts with '/' starts at a root object.
        /// </summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            var fromRoot = name.StartsWith("/");
            var last = parts.Length - 1;
            foreach (var candidate in SceneTree.All.ToArray())
            {
                if (candidate.name != parts[last] || !candidate.activeInHierarchy)
                {
                    continue;
                }
                var transform = candidate.transform;
                var i = last - 1;
                while (i >= (fromRoot ? 1 : 0) && transform.parent != null && transform.parent.name == parts[i])
                {
                    transform = transform.parent;
                    i--;
                }
                if (i < (fromRoot ? 1 : 0) && (!fromRoot || transform.parent == null))
                {
                    return candidate;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return SceneTree.All.FirstOrDefault(x => x.tag == tag && x.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }
    }
}
