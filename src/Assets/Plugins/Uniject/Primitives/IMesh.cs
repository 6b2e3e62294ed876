using System;
using UnityEngine;

namespace Assets.Plugins.Uniject.Primitives
{
    /// <summary>
    /// A mesh of vertices and triangles. The Initialize methods build a plane whose top left
    /// corner is the game object's position, width units wide and height units high.
    /// </summary>
    public interface IMesh : IDisposable
    {
        Bounds Bounds { get; }

        Vector3[] Vertices { get; set; }

        int[] Triangles { get; set; }

        /// <summary>
        /// A plane of two triangles.
        /// </summary>
        void InitializeMesh(int width, int height);

        /// <summary>
        /// A plane of originalWidth by originalHeight cut down to clipRect, with the texture
        /// coordinates cut down with it.
        /// </summary>
        void InitializeClippedMesh(int originalWidth, int originalHeight, Rect clipRect);

        /// <summary>
        /// A plane split into a grid of triangles, for meshes that are bent later.
        /// </summary>
        void InitializeComplexMesh(int width, int height);

        void Clear();

        void RecalculateBounds();

        void RecalculateNormals();
    }
}
