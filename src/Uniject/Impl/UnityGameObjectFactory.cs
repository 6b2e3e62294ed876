/*
 * Wraps Unity GameObjects as GameObjectBase, giving each the shared component provider and the GUI
 * flag. Create always builds a fresh object named "GameObject". FindOrCreate first looks the name
 * up in the scene and builds a new object under that name only when nothing is found.
 */
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Creates UnityGameObjects. A new GameObject gets a MeshFilter and a MeshRenderer, so that
    /// what is shown on it has a mesh to draw.
    /// </summary>
    public class UnityGameObjectFactory : IGameObjectFactory
    {
        private readonly UnityComponentProvider _componentProvider;

        public UnityGameObjectFactory(UnityComponentProvider componentProvider)
        {
            _componentProvider = componentProvider;
        }

        public GameObjectBase Create(bool guiEnabled = false)
        {
            return new UnityGameObject(CreateGameObject("GameObject"), _componentProvider, guiEnabled);
        }

        public GameObjectBase FindOrCreate(string gameObjectName, bool guiEnabled = false)
        {
            // GameObject.Find returns null when no active object has this name; that null is the
            // case that builds a new one.
            var gameObject = GameObject.Find(gameObjectName);

            // A found object goes through Wrap instead, so it gets no MeshFilter or MeshRenderer
            // added here.
            return gameObject != null
                ? UnityGameObject.Wrap(gameObject, _componentProvider, guiEnabled)
                : new UnityGameObject(CreateGameObject(gameObjectName), _componentProvider, guiEnabled);
        }

        private static GameObject CreateGameObject(string name)
        {
            var gameObject = new GameObject(name);
            gameObject.AddComponent<MeshFilter>();
            gameObject.AddComponent<MeshRenderer>();

            return gameObject;
        }
    }
}
