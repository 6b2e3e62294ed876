using ValneRex.Primitives;

namespace Uniject
{
    /// <summary>
    /// Creates the game objects that sprites, sounds and web clients live on.
    /// </summary>
    public interface IGameObjectFactory
    {
        /// <summary>
        /// Creates a new game object; guiEnabled lets it take part in the GUI loop.
        /// </summary>
        GameObjectBase Create(bool guiEnabled = false);

        /// <summary>
        /// Returns the game object with this name, creating it when there is none.
        /// </summary>
        GameObjectBase FindOrCreate(string gameObjectName, bool guiEnabled = false);
    }
}
