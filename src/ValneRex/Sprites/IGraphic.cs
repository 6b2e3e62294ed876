using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Enum;
using ValneRex.Event;

namespace ValneRex.Sprites
{
    /// <summary>
    /// An image sprite from a media set. It can be highlighted, grayed and blinked, either by an
    /// effect or by an overlay sprite shown over it.
    /// </summary>
    public interface IGraphic : ISprite, IHighlightable, IGrayable, IBlinkable, IDownloadable, ISpriteShell
    {
        /// <summary>
        /// Overlay shown while highlighted, in place of HighlightEffect.
        /// </summary>
        ISprite HighlightSprite { get; set; }

        /// <summary>
        /// Overlay shown while grayed, in place of GrayEffect.
        /// </summary>
        ISprite GraySprite { get; set; }

        IEffect Effect { get; set; }

        bool ForcePixelPerfect { get; set; }

        double OffsetFromParentsY { get; }

        Point GetMidPoint();

        Color GetPixel(Point point);

        void AttachTrail(Color color, int startWidth, int endWidth, float secondsBeforeTrailFades);

        void StartTrailing();

        void StopTrailing();

        void Clip(Rect clipRect);

        void SetMask(Rect maskRect);

        void EnableEllipticalMask();

        void SetDefaultBlinkAction();

        /// <summary>
        /// The CMYK tint of the graphic's colour, each from 0 to 1: Alpha the colour's opacity,
        /// Blue the key channel, Cyan, Magenta and Yellow the inks. Alpha 1 and the others 0 leave
        /// the graphic's colours as they are.
        /// </summary>
        double Alpha { get; set; }

        double Blue { get; set; }

        double Cyan { get; set; }

        double Magenta { get; set; }

        double Yellow { get; set; }

        WaitEvent RotateTo(int rotation, float milliseconds, EaseType easeType = EaseType.Linear, int delayMs = 0, Axis axis = Axis.Z);
    }
}
