/*
 * Builds and edits the mesh held by a mesh filter. GetUtilities hands out the object made by the
 * swappable UtilFactory, which by default is MeshFilterUtilities. The simple and clipped builders
 * dispose any existing mesh and assign a new one, while the complex builder clears and reuses an
 * existing mesh. FlipMeshHorizontally mirrors the current mesh in place.
 */
using System;
using UnityEngine;
using ValneRex.Primitives;
using Assets.Plugins.Uniject.Primitives;

namespace Uniject.Impl
{
    public static class MeshFilterExtensions
    {
        public static IMeshFilterUtilities GetUtilities(this IMeshFilter gameObject)
        {
            return UtilFactory(gameObject);
        }
        /// <summary>
        /// Static and settable; assigning it affects every later GetUtilities call.
        /// </summary>
        public static Func<IMeshFilter, IMeshFilterUtilities> UtilFactory { get; set; }

        static MeshFilterExtensions()
        {
            UtilFactory = (x) => { return new MeshFilterUtilities(x); };
        }
    }

    public class MeshFilterUtilities : IMeshFilterUtilities
    {
        private readonly IMeshFilter _meshFilter;

        public MeshFilterUtilities(IMeshFilter meshFilter)
        {
            _meshFilter = meshFilter;
        }

        public void CreateMesh(float width, float height)
        {
            if (_meshFilter == null)
            {
                return;
            }

            // Dispose the old mesh, if any
            if (_meshFilter.Mesh != null)
            {
                _meshFilter.Mesh.Dispose();
            }

            var mesh = GetNewMesh();
            // Width and height are truncated to int, so 10.7 becomes 10.
            mesh.InitializeMesh((int)width, (int)height);
            _meshFilter.Mesh = mesh;
        }

        public void CreateClippedMesh(float originalWidth, float originalHeight, Rect clipRect)
        {
            if (_meshFilter == null)
            {
                return;
            }

            // Dispose the old mesh, if any
            if (_meshFilter.Mesh != null)
            {
                _meshFilter.Mesh.Dispose();
            }


            var mesh = GetNewMesh();
            mesh.InitializeClippedMesh((int)originalWidth, (int)originalHeight, clipRect);
            _meshFilter.Mesh = mesh;
        }

        /// <summary>
        /// Unlike the other builders, this one keeps the current mesh and clears it instead of
        /// disposing it, and it creates a new mesh only when none exists.
        /// </summary>
        public void CreateComplexMesh(int width, int height)
        {
            IMesh mesh;

            if (_meshFilter.Mesh != null)
            {
                mesh = _meshFilter.Mesh;
                mesh.Clear();
            }
            else
            {
                mesh = GetNewMesh();
            }

            mesh.InitializeComplexMesh(width, height);
            _meshFilter.Mesh = mesh;
        }

        public void FlipMeshHorizontally()
        {
            if (_meshFilter == null)
            {
                return;
            }

            if (_meshFilter.Mesh == null)
            {
                return;
            }

            // X is mirrored across the width of the bounds: with a width of 100, x = 10 becomes
            // 90.
            var maxX = _meshFilter.Mesh.Bounds.size.x;

            Vector3[] newV = new Vector3[_meshFilter.Mesh.Vertices.Length];

            for (int i = 0; i < _meshFilter.Mesh.Vertices.Length; i++)
            {
                newV[i] = new Vector3(maxX - _meshFilter.Mesh.Vertices[i].x, _meshFilter.Mesh.Vertices[i].y, _meshFilter.Mesh.Vertices[i].z);
            }

            _meshFilter.Mesh.Vertices = newV;

            int[] tris;

            // Mirroring reverses the winding of every triangle, so the index list is replaced with
            // one of two fixed quad layouts. Which one is chosen depends on whether vertex 2 ends
            // up at the origin after the flip. Both layouts use indices 0 to 3, so the mesh needs
            // at least four vertices.
            if (newV.Length == 4 && newV[2] == new Vector3(0, 0, 0))//This is a Sprite mesh
            {
                tris = new[] { 0, 2, 1, 2, 3, 1 };
            }
            else
            {
                tris = new[] { 1, 3, 0, 3, 2, 0 };
            }
            _meshFilter.Mesh.Triangles = tris;

            // Bounds and normals are recomputed because both the vertices and the triangles have
            // changed.
            _meshFilter.Mesh.RecalculateBounds();
            _meshFilter.Mesh.RecalculateNormals();
        }

        protected virtual IMesh GetNewMesh()
        {
            return new UnityMesh(new UnityEngine.Mesh());
        }
    }
}
