// Stand-in for Unity 5's UnityEngine.Component: a part of a GameObject; reaches its object, transform, tag and sibling components.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject.transform; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        /// <summary>
        /// Makes a field-by-field copy of the component for a clone of its object.
        /// </summary>
        internal Component CloneFor(GameObject gameObject)
        {
            var copy = (Component)MemberwiseClone();
            copy._gameObject = gameObject;
            copy.ResetClone();
            return copy;
        }

        internal virtual void ResetClone()
        {
        }

        internal override string GetName()
        {
            return _gameObject.name;
        }

        internal override void SetName(string value)
        {
            _gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }
    }
}
