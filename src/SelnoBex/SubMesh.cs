/*
 * Holds one frame instance's vertices, with parallel UV and color arrays and triangle indices
 * local to those vertices. The arrays are stored by reference.
 */
using QuaviTix;

namespace SelnoBex
{
    public struct SubMesh
    {
        public Point[] Vertices;
        public Point[] UV;
        public Color[] Colors;
        public int[] Tris;

        public SubMesh(Point[] vertices, Point[] uvs, Color[] colors, int[] tris)
        {
            Vertices = vertices;
            UV = uvs;
            Colors = colors;
            Tris = tris;
        }
    }
}
