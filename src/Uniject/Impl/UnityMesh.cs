/*
 * Fills a Unity Mesh with flat sprite planes. It builds either one quad, optionally clipped to a
 * rectangle, or a grid of 11 by 11 vertices for planes that bend. Each builder sets vertices,
 * texture coordinates and triangles, then recalculates bounds and normals. The other members pass
 * straight through to the Mesh.
 */
using System.Collections.Generic;
using Assets.Plugins.Uniject.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Wraps a Unity mesh, which this wrapper owns. Planes have their top left corner at the
    /// origin and reach width to the right and height downwards (negative y); texture coordinates
    /// count from the bottom left.
    /// </summary>
    public class UnityMesh : IMesh
    {
        /// <summary>
        /// Squares per side of a complex mesh.
        /// </summary>
        private const int ComplexMeshDivisions = 10;

        private Mesh _mesh;

        public UnityMesh(Mesh mesh)
        {
            _mesh = mesh;
        }

        public Mesh InternalUnityObject
        {
            get { return _mesh; }
        }

        public Bounds Bounds
        {
            get { return _mesh.bounds; }
        }

        public Vector3[] Vertices
        {
            get { return _mesh.vertices; }
            set { _mesh.vertices = value; }
        }

        public int[] Triangles
        {
            get { return _mesh.triangles; }
            set { _mesh.triangles = value; }
        }

        public void InitializeMesh(int width, int height)
        {
            // A clip rectangle that covers the whole size gives a quad from 0 to width and 0 to
            // -height, with texture coordinates running 0 to 1.
            InitializeClippedMesh(width, height, new Rect(0, 0, width, height));
        }

        /// <summary>
        /// The plane keeps the clipped part where it was, so what is left does not move.
        /// </summary>
        public void InitializeClippedMesh(int originalWidth, int originalHeight, Rect clipRect)
        {
            // Clip edges are in pixels of the full image from its top left; y grows downwards and
            // is negated for the vertices.
            float left = clipRect.x;
            float right = clipRect.x + clipRect.width;
            float top = clipRect.y;
            float bottom = clipRect.y + clipRect.height;

            // The old triangles are cleared first, so that none of them index past a newly set
            // vertex array.
            _mesh.Clear();
            _mesh.vertices = new[]
            {
                new Vector3(left, -top, 0),
                new Vector3(left, -bottom, 0),
                new Vector3(right, -top, 0),
                new Vector3(right, -bottom, 0)
            };
            // Each coordinate is the clip edge over the full size, with v flipped. For a 100 by 50
            // image clipped to x 25..75 and y 10..50, u runs 0.25..0.75 and v runs from 0.8 at the
            // top to 0 at the bottom.
            _mesh.uv = new[]
            {
                new Vector2(left / originalWidth, 1 - top / originalHeight),
                new Vector2(left / originalWidth, 1 - bottom / originalHeight),
                new Vector2(right / originalWidth, 1 - top / originalHeight),
                new Vector2(right / originalWidth, 1 - bottom / originalHeight)
            };
            // The vertices are ordered top left, bottom left, top right, bottom right, so these
            // two triangles share the edge from bottom left to top right.
            _mesh.triangles = new[] { 0, 1, 2, 2, 1, 3 };
            _mesh.RecalculateBounds();
            _mesh.RecalculateNormals();
        }

        /// <summary>
        /// A grid of ComplexMeshDivisions by ComplexMeshDivisions squares, two triangles each, so
        /// that the plane can be bent.
        /// </summary>
        public void InitializeComplexMesh(int width, int height)
        {
            const int vertexColumns = ComplexMeshDivisions + 1;
            var vertices = new List<Vector3>();
            var uv = new List<Vector2>();
            var triangles = new List<int>();

            // Vertices go row by row from the top, so a vertex's index is row * 11 + column. With
            // width 200, row 0, column 3 sits at x 60 with uv (0.3, 1).
            for (int row = 0; row <= ComplexMeshDivisions; row++)
            {
                for (int column = 0; column <= ComplexMeshDivisions; column++)
                {
                    float u = (float)column / ComplexMeshDivisions;
                    float v = (float)row / ComplexMeshDivisions;
                    vertices.Add(new Vector3(u * width, -v * height, 0));
                    uv.Add(new Vector2(u, 1 - v));
                }
            }

            for (int row = 0; row < ComplexMeshDivisions; row++)
            {
                for (int column = 0; column < ComplexMeshDivisions; column++)
                {
                    // For square row 1, column 2, topLeft is 13 and bottomLeft is 24, giving
                    // triangles (13,24,14) and (14,24,25), the same split as the single quad.
                    int topLeft = row * vertexColumns + column;
                    int bottomLeft = topLeft + vertexColumns;
                    triangles.AddRange(new[] { topLeft, bottomLeft, topLeft + 1, topLeft + 1, bottomLeft, bottomLeft + 1 });
                }
            }

            // The grid yields 121 vertices and 600 triangle indices.
            _mesh.vertices = vertices.ToArray();
            _mesh.uv = uv.ToArray();
            _mesh.triangles = triangles.ToArray();
            _mesh.RecalculateBounds();
            _mesh.RecalculateNormals();
        }

        public void Clear()
        {
            _mesh.Clear();
        }

        public void RecalculateBounds()
        {
            _mesh.RecalculateBounds();
        }

        public void RecalculateNormals()
        {
            _mesh.RecalculateNormals();
        }

        public void Dispose()
        {
            if (_mesh != null)
            {
                // A runtime Mesh is only freed by destroying it; nulling the field stops a second
                // Dispose from destroying it again.
                Object.Destroy(_mesh);
                _mesh = null;
            }
        }
    }
}
