/*
 * Draws a one-colour rectangle through its rectangle controller, keeping what the controller shows
 * in step with the sprite's size, colour, opacity and highlight state. Every path to the screen
 * goes through ShowColor, which multiplies the colour's alpha by the current opacity, so a change
 * of colour, opacity or highlight each re-sends the full colour. The highlight and flash members
 * let the flash manager drive it, and disposing stops any flashing first.
 */
using QuaviTix;
using QuaviTix.Effects;
using Uniject.ActivityFramework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A plain rectangle of one colour, often a container or a mask. Highlighted, it shows the
    /// colour of its highlight effect.
    /// </summary>
    public class RectangleSprite : Sprite, IRectangleSprite
    {
        private readonly IRectangleController _rectangleController;
        private readonly FlashManager _flashManager;

        public RectangleSprite(ISprite parentSprite, IRectangleController rectangleController, ILayoutManager layoutManager, FlashManager flashManager, TweenFactory tweenFactory, StateManager stateManager)
            : base(typeof(RectangleSprite).Name, parentSprite, rectangleController, layoutManager, tweenFactory, stateManager)
        {
            _rectangleController = rectangleController;
            _flashManager = flashManager;

            // The controller starts at 1 by 1 until Width or Height is set, and the inherited
            // starting colour is sent at once so the controller has a colour from construction on.
            _rectangleController.Initialize(1, 1);
            this.SetHighlightEffectToDefault();
            ShowColor(_color);
        }

        public override SpriteType SpriteType
        {
            get { return SpriteType.Rectangle; }
        }

        /// <summary>
        /// The natural size is whatever size was set, truncated to whole pixels.
        /// </summary>
        public override int NaturalWidth
        {
            get { return (int)Width; }
        }

        public override int NaturalHeight
        {
            get { return (int)Height; }
        }

        public override double Width
        {
            get { return base.Width; }
            set
            {
                base.Width = value;
                // Both setters resize with the other dimension's current value, truncated: Width
                // 10.7 with Height 4 resizes the controller to 10 by 4.
                _rectangleController.Resize((int)Width, (int)Height);
            }
        }

        public override double Height
        {
            get { return base.Height; }
            set
            {
                base.Height = value;
                _rectangleController.Resize((int)Width, (int)Height);
            }
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);
            // While highlighted the new colour is only stored; _Unhighlight shows it later.
            if (!IsHighlighted)
            {
                ShowColor(color);
            }
        }

        public override double Opacity
        {
            get { return base.Opacity; }
            set
            {
                base.Opacity = value;
                // Reapplies whichever colour is showing, so a highlighted rectangle stays in its
                // highlight colour at the new opacity.
                ShowColor(IsHighlighted ? HighlightColor : _color);
            }
        }

        private void ShowColor(Color color)
        {
            // Only alpha is scaled: alpha 200 at opacity 0.5 is sent as alpha 100, while R, G and
            // B pass through.
            _rectangleController.SetColor(new Color(color.R, color.G, color.B, (int)(color.A * Opacity)));
        }

        /// <summary>
        /// The colour the highlight effect gives; the rectangle's own for other effects.
        /// </summary>
        private Color HighlightColor
        {
            get
            {
                // The effect types are checked in this order; a null effect matches none of them
                // and also falls back to the rectangle's colour.
                if (HighlightEffect is GlowEffect) return ((GlowEffect)HighlightEffect).GlowColor;
                if (HighlightEffect is TintEffect) return ((TintEffect)HighlightEffect).TintColor;
                if (HighlightEffect is FillEffect) return ((FillEffect)HighlightEffect).FillColor;
                return _color;
            }
        }

        #region IHighlightable

        public bool IsHighlighted { get; set; }

        public bool IsFlashing { get; set; }

        public IEffect HighlightEffect { get; set; }

        public void _Highlight()
        {
            ShowColor(HighlightColor);
        }

        public void _Unhighlight()
        {
            ShowColor(_color);
        }

        public void AddToFlashManager()
        {
            _flashManager.StartFlashing(this);
        }

        public void RemoveFromFlashManager()
        {
            _flashManager.StopFlashing(this);
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // StopFlashing runs only on an explicit dispose of a sprite not yet disposed, and
            // before the base dispose.
            if (!IsDisposed && disposing && IsFlashing)
            {
                this.StopFlashing();
            }
            base.Dispose(disposing);
        }
    }
}
