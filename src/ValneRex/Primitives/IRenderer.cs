using UnityEngine;

namespace ValneRex.Primitives
{
    /// <summary>
    /// Draws a game object with a material.
    /// </summary>
    public interface IRenderer
    {
        /// <summary>
        /// The material the object is drawn with.
        /// </summary>
        IMaterial Material { get; }

        /// <summary>
        /// Whether the object is drawn.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// The drawn area in world space.
        /// </summary>
        Bounds Bounds { get; }
    }
}
