using UnityEngine;

namespace ValneRex.Primitives
{
    /// <summary>
    /// Position and parent of a game object.
    /// </summary>
    public interface ITransform
    {
        /// <summary>
        /// The game object the transform belongs to.
        /// </summary>
        GameObjectBase GameObject { get; }

        /// <summary>
        /// Position in world space.
        /// </summary>
        Vector3 Position { get; set; }

        /// <summary>
        /// Position relative to the parent.
        /// </summary>
        Vector3 LocalPosition { get; set; }

        /// <summary>
        /// The parent transform; null at the scene root.
        /// </summary>
        ITransform Parent { get; set; }
    }
}
