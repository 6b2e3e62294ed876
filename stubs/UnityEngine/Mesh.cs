// Stand-in for Unity 5's UnityEngine.Mesh: 3D geometry; vertices, triangles, texture coordinates and colours are only remembered, and the bounds are worked out from the vertices.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];

        public int[] triangles { get; set; } = new int[0];

        public Vector2[] uv { get; set; } = new Vector2[0];

        public Color[] colors { get; set; } = new Color[0];

        public Vector3[] normals { get; private set; } = new Vector3[0];

        public Bounds bounds { get; private set; }

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            colors = new Color[0];
            normals = new Vector3[0];
        }

        /// <summary>
        /// Sets bounds to the box around the vertices.
        /// </summary>
        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }

            var min = vertices[0];
            var max = vertices[0];
            foreach (var vertex in vertices)
            {
                min = new Vector3(Mathf.Min(min.x, vertex.x), Mathf.Min(min.y, vertex.y), Mathf.Min(min.z, vertex.z));
                max = new Vector3(Mathf.Max(max.x, vertex.x), Mathf.Max(max.y, vertex.y), Mathf.Max(max.z, vertex.z));
            }
            bounds = new Bounds { size = new Vector3(max.x - min.x, max.y - min.y, max.z - min.z) };
        }

        /// <summary>
        /// Gives every vertex a normal facing the camera (towards -z).
        /// </summary>
        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            for (int i = 0; i < normals.Length; i++)
            {
                normals[i] = new Vector3(0, 0, -1);
            }
        }
    }
}
