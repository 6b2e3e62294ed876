/*
 * Builds a button from child graphic sprites and switches their visibility instead of drawing
 * anything itself. Press events drive ShowDepressed and ShowNormal. Highlight and gray either
 * toggle dedicated state graphics or apply effects to the normal graphic. The state setters attach
 * each graphic as a child and refresh visibility immediately, and size changes fan out to every
 * present state.
 */
using System.Linq;
using QuaviTix;
using QuaviTix.Effects;
using Uniject.ActivityFramework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A button made of graphics: the normal one, and optionally a highlighted and a pressed one
    /// shown in its place. While a press is down on it the pressed graphic shows; highlighted it
    /// shows the highlight graphic (or highlights the normal one); grayed the gray sprite (or the
    /// normal one grayed). Its size is the normal graphic's.
    /// </summary>
    public class ButtonSprite : Sprite, IButtonSprite
    {
        private readonly FlashManager _flashManager;
        private IGraphic _buttonHighlight;
        private IGraphic _buttonDepressed;
        private ISprite _graySprite;

        public ButtonSprite(IGraphic buttonNormal, IImageController imageController, ISprite parentSprite, FlashManager flashManager, ILayoutManager layoutManager, TweenFactory tweenFactory, StateManager stateManager)
            : base(buttonNormal.MediaName, parentSprite, imageController, layoutManager, tweenFactory, stateManager)
        {
            _flashManager = flashManager;
            // The button's own controller draws nothing; all visuals come from the child graphics.
            imageController.InitializeEmpty();

            ButtonNormal = buttonNormal;
            ButtonNormal.ChangeParentTo(this);
            // The normal graphic is placed at its own RegPoint, the same rule AttachState applies
            // to the state graphics.
            ButtonNormal.Location = ButtonNormal.RegPoint;

            // A press shows the pressed graphic, and a release calls ShowNormal, which restores
            // the normal or highlight graphic according to IsHighlighted.
            PressBegan += (sender, e) => ShowDepressed();
            PressEnded += (sender, e) => ShowNormal();
            this.SetHighlightEffectToDefault();
            this.SetGrayEffectToDefault();
        }

        public IGraphic ButtonNormal { get; private set; }

        public IGraphic ButtonHighlight
        {
            get { return _buttonHighlight; }
            set
            {
                _buttonHighlight = AttachState(value);
                // Refreshing here makes a new highlight graphic appear at once if the button is
                // already highlighted, and it also hides any pressed graphic.
                ShowNormal();
            }
        }

        public IGraphic ButtonDepressed
        {
            get { return _buttonDepressed; }
            set
            {
                _buttonDepressed = AttachState(value);
                ShowNormal();
            }
        }

        public ISprite GraySprite
        {
            get { return _graySprite; }
            set
            {
                _graySprite = AttachState(value);
                if (_graySprite != null)
                {
                    // A gray sprite set while the button is grayed shows at once; otherwise it
                    // starts hidden.
                    _graySprite.Visible = IsGrayed;
                }
            }
        }

        /// <summary>
        /// A state graphic becomes a child over the normal one, in the same place.
        /// </summary>
        private T AttachState<T>(T sprite) where T : class, ISprite
        {
            if (sprite != null)
            {
                if (sprite.ParentSprite != this)
                {
                    sprite.ChangeParentTo(this);
                }
                sprite.Location = sprite.RegPoint;
                sprite.ZIndex = 1;
            }
            return sprite;
        }

        public override SpriteType SpriteType
        {
            get { return SpriteType.Graphic; }
        }

        public override int NaturalWidth
        {
            get { return ButtonNormal.NaturalWidth; }
        }

        public override int NaturalHeight
        {
            get { return ButtonNormal.NaturalHeight; }
        }

        public override double Width
        {
            get { return ButtonNormal.Width; }
            // Setting the size resizes every present state alike, and the getters read the normal
            // graphic, so the button's own base size is never used.
            set
            {
                foreach (var graphic in States)
                {
                    graphic.Width = value;
                }
            }
        }

        public override double Height
        {
            get { return ButtonNormal.Height; }
            set
            {
                foreach (var graphic in States)
                {
                    graphic.Height = value;
                }
            }
        }

        public override bool IsDownloaded
        {
            // The button counts as downloaded only when every present state graphic is; absent
            // states are ignored.
            get { return States.All(graphic => graphic.IsDownloaded); }
        }

        private ISprite[] States
        {
            // Built fresh on each read with null states dropped, so callers never meet a missing
            // graphic.
            get { return new ISprite[] { ButtonNormal, _buttonHighlight, _buttonDepressed, _graySprite }.Where(s => s != null).ToArray(); }
        }

        public void ShowDepressed()
        {
            // Does nothing when there is no pressed graphic or the button is grayed, so a grayed
            // button shows no press feedback.
            if (_buttonDepressed != null && !IsGrayed)
            {
                _buttonDepressed.Visible = true;
                ButtonNormal.Visible = false;
                if (_buttonHighlight != null)
                {
                    _buttonHighlight.Visible = false;
                }
            }
        }

        /// <summary>
        /// Shows the highlight graphic in place of the normal one (the normal one highlighted
        /// when there is none).
        /// </summary>
        public void ShowHighlight()
        {
            this.Highlight();
        }

        public void ShowNormal()
        {
            if (_buttonDepressed != null)
            {
                _buttonDepressed.Visible = false;
            }
            if (_buttonHighlight != null)
            {
                _buttonHighlight.Visible = IsHighlighted;
            }
            // The normal graphic shows unless a highlight graphic exists and the button is
            // highlighted. For example, a highlighted button with no highlight graphic keeps the
            // normal graphic visible, carrying the effect applied in _Highlight.
            ButtonNormal.Visible = _buttonHighlight == null || !IsHighlighted;
        }

        #region IHighlightable

        public bool IsHighlighted { get; set; }

        public bool IsFlashing { get; set; }

        public IEffect HighlightEffect { get; set; }

        public void _Highlight()
        {
            IsHighlighted = true;
            // Without a highlight graphic, the button's HighlightEffect is copied onto the normal
            // graphic before that graphic is highlighted.
            if (_buttonHighlight == null)
            {
                ButtonNormal.HighlightEffect = HighlightEffect;
                ButtonNormal.Highlight();
            }
            ShowNormal();
        }

        public void _Unhighlight()
        {
            IsHighlighted = false;
            // Unhighlights the normal graphic even when a highlight graphic was used instead.
            ButtonNormal.Unhighlight();
            ShowNormal();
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

        #region IGrayable

        public bool IsGrayed { get; set; }

        public IEffect GrayEffect { get; set; }

        public void _Gray()
        {
            IsGrayed = true;
            // The gray sprite is shown while the normal graphic's visibility is left unchanged.
            if (_graySprite != null)
            {
                _graySprite.Visible = true;
            }
            else
            {
                ButtonNormal.GrayEffect = GrayEffect;
                ButtonNormal.Gray();
            }
        }

        public void _Ungray()
        {
            IsGrayed = false;
            if (_graySprite != null)
            {
                _graySprite.Visible = false;
            }
            // Ungrays the normal graphic in both cases, covering whichever path _Gray took.
            ButtonNormal.Ungray();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Flashing is stopped only on the first explicit dispose, and base disposal always
            // runs.
            if (!IsDisposed && disposing && IsFlashing)
            {
                this.StopFlashing();
            }
            base.Dispose(disposing);
        }
    }
}
