using QuaviTix;

namespace SelnoBex
{
    /// <summary>
    /// Finds the texture coordinates of placed vertices by taking them back into the raster piece
    /// and then into the piece's rectangle of the atlas.
    /// </summary>
    public class UVCalculator
    {
        private readonly Rect[] _textureAtlasUV;

        public UVCalculator(Rect[] textureAtlasUV)
        {
            _textureAtlasUV = textureAtlasUV;
        }

        /// <summary>
        /// One texture coordinate per vertex. The vertices are in mesh space and pivot is where the
        /// piece's pivot was placed.
        /// </summary>
        public Point[] GetFrameInstanceUV(FrameInstance frameInstance, RasterInstance rasterInstance, Point[] vertices, Rect bounds, Point pivot)
        {
            var atlasRect = _textureAtlasUV[frameInstance.InstanceIndex];
            double determinant = frameInstance.A * frameInstance.D - frameInstance.B * frameInstance.C;
            var uv = new Point[vertices.Length];

            for (int i = 0; i < vertices.Length; i++)
            {
                // Back to frame space (y down), relative to the placed pivot, then through the
                // inverse of the matrix into the piece.
                double dx = vertices[i].X - pivot.X;
                double dy = -(vertices[i].Y - pivot.Y);
                double pieceX = (frameInstance.D * dx - frameInstance.C * dy) / determinant + rasterInstance.PivotX;
                double pieceY = (frameInstance.A * dy - frameInstance.B * dx) / determinant + rasterInstance.PivotY;

                uv[i] = new Point(
                    atlasRect.X + pieceX / rasterInstance.Width * atlasRect.Width,
                    atlasRect.Y + (1 - pieceY / rasterInstance.Height) * atlasRect.Height);
            }

            return uv;
        }
    }
}
