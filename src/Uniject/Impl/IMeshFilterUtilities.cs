/*
 * Declares the mesh operations: building a mesh of a given size, building one clipped to a
 * rectangle, or flipping it horizontally.
 */
using UnityEngine;

namespace Uniject.Impl
{
    public interface IMeshFilterUtilities
    {
        void CreateMesh(float width, float height);

        void CreateClippedMesh(float originalWidth, float originalHeight, Rect clipRect);

        void CreateComplexMesh(int width, int height);

        void FlipMeshHorizontally();
    }
}
