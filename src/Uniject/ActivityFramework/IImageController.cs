using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.ActivityFramework
{
    /// <summary>
    /// Shows one image: a plane that gets its bitmap once loaded, with colour, effects, filter
    /// mode, clipping, masks and a trail.
    /// </summary>
    public interface IImageController : ISpriteController
    {
        bool IsBitmapInitialized { get; }

        /// <summary>
        /// A plane without a bitmap, so the sprite can be placed before its image loads.
        /// </summary>
        void InitializeEmpty();

        void InitializeBitmap(ITexture2D texture, bool destroyable = true);

        void Resize(int width, int height);

        void SetColor(QuaviTix.Color color);

        void ApplyEffect(IEffect effect);

        void SetBitmapFilterMode(FilterMode filterMode);

        /// <summary>
        /// True when the pixel at x, y (from the top left of the natural-size image) is not
        /// transparent.
        /// </summary>
        bool CheckCollisionPoint(int naturalHeight, int x, int y);

        QuaviTix.Color GetPixel(int naturalHeight, int x, int y);

        void Clip(int originalWidth, int originalHeight, QuaviTix.Rect clipRect);

        void ApplyShader(string shader);

        void SetMask(QuaviTix.Rect maskRect);

        void AttachTrail(QuaviTix.Color color, int startWidth, int endWidth, float secondsBeforeTrailFades);

        void StartTrailing();

        void StopTrailing();
    }
}
