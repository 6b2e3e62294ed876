/*
 * Merges a frame's sub-meshes into single vertex, UV, color and triangle arrays. Each getter
 * concatenates the sub-meshes in the order they were added and caches the result on its first
 * call. The cache is never rebuilt, so every AddSubMesh call must come before any getter.
 */
using System.Collections.Generic;
using QuaviTix;

namespace SelnoBex
{
    public class BelrirenAnimationFrameMesh
    {
        private readonly List<SubMesh> _instances;
        private Point[] _vertices;
        private Point[] _uv;
        private Color[] _colors;
        private int[] _tris;
        private readonly double _width;

        public BelrirenAnimationFrameMesh(double width)
        {
            _instances = new List<SubMesh>();
            _width = width;
        }

        public void AddSubMesh(SubMesh subMesh)
        {
            _instances.Add(subMesh);
        }

        /// <summary>
        /// The flipped result is built fresh from the cached array on every call and is not cached
        /// itself.
        /// </summary>
        public Point[] GetVertices(bool flipped = false)
        {
            if (_vertices == null)
            {
                var verts = new List<Point>();
                foreach (var meshInstance in _instances)
                {
                    verts.AddRange(meshInstance.Vertices);
                }
                _vertices = verts.ToArray();
            }

            return flipped ? FlipVertices(_vertices) : _vertices;
        }

        private Point[] FlipVertices(Point[] vertices)
        {
            Point[] verts = new Point[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                // Mirrors X across the frame width and leaves Y unchanged: with a width of 100, x
                // = 10 becomes 90.
                verts[i] = new Point(_width - vertices[i].X, vertices[i].Y);
            }
            return verts;
        }

        public Point[] GetUV()
        {
            if (_uv == null)
            {
                var uvs = new List<Point>();
                foreach (var meshInstance in _instances)
                {
                    uvs.AddRange(meshInstance.UV);
                }
                _uv = uvs.ToArray();
            }

            return _uv;
        }

        public Color[] GetColors()
        {
            if (_colors == null)
            {
                var colors = new List<Color>();
                foreach (var meshInstance in _instances)
                {
                    colors.AddRange(meshInstance.Colors);
                }
                _colors = colors.ToArray();
            }

            return _colors;
        }

        public int[] GetTris()
        {
            if (_tris == null)
            {
                var tris = new List<int>();
                var offset = 0;
                // Each sub-mesh's triangle indices are local to its own vertices, so they are
                // shifted by the number of vertices that come before it. Example: if the first
                // sub-mesh has 4 vertices, index 0 of the second becomes 4.
                foreach (var meshInstance in _instances)
                {
                    for (int i = 0; i < meshInstance.Tris.Length; i++)
                    {
                        tris.Add(meshInstance.Tris[i] + offset);
                    }

                    offset += meshInstance.Vertices.Length;
                }

                _tris = tris.ToArray();
            }

            return _tris;
        }
    }
}
