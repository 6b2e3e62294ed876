using System;
using QuaviTix;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A rectangle the user draws on, as when tracing a letter by connecting its points.
    /// </summary>
    public interface IDrawableRectangle : ISprite
    {
        bool PointsConnected { get; }

        int BrushRadius { get; set; }

        Color BrushColor { get; set; }

        event EventHandler DrawingError;

        void PrepareForDrawing(int width, int height);

        void Erase();
    }
}
