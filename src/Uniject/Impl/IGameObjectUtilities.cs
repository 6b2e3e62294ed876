/*
 * Declares per-object helpers that build and resize a flat plane mesh, clip it to a rectangle, and
 * colour or texture it. It also attaches a trail and mirrors the mesh. ApplyTexture returns the
 * material it uses through its out parameter.
 */
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Mesh and material helpers for one game object.
    /// </summary>
    public interface IGameObjectUtilities
    {
        void AddSimplePlane(int width, int height);

        void ResizePlane(int width, int height);

        void ClipPlane(int originalWidth, int originalHeight, Rect clipRect);

        void SetPlaneColor(Color color);

        void ApplyTexture(ITexture texture, out IMaterial material);

        /// <summary>
        /// Takes the QuaviTix colour type, whereas SetPlaneColor takes the engine's Color.
        /// </summary>
        ITrailRenderer AttachTrail(QuaviTix.Color color, int startWidth, int endWidth, float secondsBeforeTrailFadesOut, GameObjectBase parentGameObject);

        void FlipMeshHorizontally();
    }
}
