/*
 * Gives a window its own game object, named "Window" when the controller is built and destroyed by
 * Dispose, so the object lasts only as long as the controller.
 */
using ValneRex.Manager;
using ValneRex.Primitives;
using Uniject.ActivityFramework;

namespace Uniject.Impl
{
    /// <summary>
    /// A window on its own game object, which Dispose destroys.
    /// </summary>
    public class UnityWindowController : IWindowController
    {
        private readonly GameObjectBase _gameObject;

        public UnityWindowController(GameObjectBase gameObject, int iPadCorrection, IResourceLoader resourceLoader, ILayoutManager layoutManager)
        {
            _gameObject = gameObject;
            _gameObject.Name = "Window";
        }

        public void Dispose()
        {
            // The game object is destroyed only here, so a window that is never disposed leaves it
            // in the scene.
            _gameObject.Destroy();
        }
    }
}
