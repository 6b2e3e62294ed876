/*
 * Adapts a Unity GameObject to GameObjectBase. It forwards the name, layer, tag, activity and
 * child lookups to the engine object and creates components through the shared component provider.
 * Each wrapped GameObject carries one UnityGameObjectBridge whose Owner points back to its
 * wrapper, and Wrap uses that link so a GameObject never gets a second wrapper. Destroy first runs
 * the base teardown, then asks Unity to destroy the object.
 */
using System.Collections.Generic;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// A GameObjectBase over a Unity GameObject. A UnityGameObjectBridge on the GameObject passes
    /// Unity's Update, OnGUI, application pause and quit, and the tween completion messages on to
    /// this object.
    /// </summary>
    public class UnityGameObject : GameObjectBase
    {
        private readonly GameObject _gameObject;
        private readonly UnityComponentProvider _componentProvider;

        public UnityGameObject(GameObject gameObject, UnityComponentProvider componentProvider, bool guiEnabled)
        {
            _gameObject = gameObject;
            _componentProvider = componentProvider;

            Transform = new UnityTransform(this, gameObject);
            Renderer = new UnityRenderer(this, gameObject);

            // Adding the bridge is what marks the GameObject as wrapped. Wrap finds it later and
            // returns this same instance.
            var bridge = gameObject.AddComponent<UnityGameObjectBridge>();
            bridge.Owner = this;
            bridge.GuiEnabled = guiEnabled;
        }

        /// <summary>
        /// The UnityGameObject already wrapping this GameObject, or a new one.
        /// </summary>
        public static GameObjectBase Wrap(GameObject gameObject, UnityComponentProvider componentProvider, bool guiEnabled)
        {
            var bridge = gameObject.GetComponent<UnityGameObjectBridge>();

            // The guiEnabled and provider arguments take effect only when a new wrapper is made;
            // an existing wrapper keeps its own settings.
            return bridge != null ? bridge.Owner : new UnityGameObject(gameObject, componentProvider, guiEnabled);
        }

        public override void DontDestroyOnLoad()
        {
            Object.DontDestroyOnLoad(_gameObject);
        }

        public override bool Active
        {
            // Unity's overloaded null test also treats a destroyed GameObject as null, so a
            // destroyed object reads as inactive instead of throwing.
            get { return _gameObject != null && _gameObject.activeSelf; }
            set { _gameObject.SetActive(value); }
        }

        public override string Name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public override int Layer
        {
            get { return _gameObject.layer; }
            set { _gameObject.layer = value; }
        }

        public override string Tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public override GameObjectBase Find(string name)
        {
            // Unity's Transform.Find also takes slash-separated paths to deeper children. Children
            // found here are wrapped with GUI disabled.
            var child = _gameObject.transform.Find(name);

            return child == null ? null : Wrap(child.gameObject, _componentProvider, false);
        }

        public override List<GameObjectBase> FindChildren(string nameContains = "")
        {
            var children = new List<GameObjectBase>();
            var transform = _gameObject.transform;

            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                // Only direct children are searched. The default empty string matches every name,
                // so all children are returned.
                if (child.name.Contains(nameContains))
                {
                    children.Add(Wrap(child.gameObject, _componentProvider, false));
                }
            }

            return children;
        }

        public override object GameObjectImpl
        {
            get { return _gameObject; }
        }

        protected override T AddComponent<T>()
        {
            // The provider builds the component for this wrapper.
            return _componentProvider.Create<T>(this);
        }

        /// <summary>
        /// Disposes the components, then destroys the Unity GameObject after time seconds.
        /// </summary>
        public override void Destroy(float time = 0)
        {
            // The guard stops a second call from running the base teardown and the Unity destroy
            // again.
            if (Destroyed) return;

            base.Destroy(time);

            Object.Destroy(_gameObject, time);
        }
    }
}
