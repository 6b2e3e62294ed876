/*
 * A sprite that shows an image through an image controller and layers highlight, gray, blink,
 * flash, tint and trail behaviour on top of it. When the controller has no bitmap yet, the
 * constructor starts an empty image and a media loader whose completion initializes the image.
 * Otherwise the image is initialized at once. Highlight and gray states either toggle an overlay
 * sprite or apply an effect to the image, and the overlays follow this graphic's z-index and
 * movement. Natural size comes from the data file when it is given, and otherwise from the loaded
 * bitmap. Width and Height scale the registration point and resize the bitmap.
 */
using SelvoVel.Media;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using System;
using UnityEngine;
using Uniject.ActivityFramework;
using Uniject.Impl;

namespace SelvoVel.Sprites
{
    public class Graphic : DownloadableSprite, IGraphic, IHighlightable, IBlinkable, IGrayable
    {
        private readonly IImageController _imageController;
        private readonly BlinkManager _blinkManager;
        private readonly FlashManager _flashManager;
        private IEffect _effect;
        private ISprite _highlightSprite;
        private bool _forcePixelPerfect;
        private ISprite _graySprite;
        /// <summary>
        /// Zero until a size is known; InitializeImage reads zero as "no size from the data file
        /// yet".
        /// </summary>
        private int _naturalWidth;
        private int _naturalHeight;

        public Graphic(IMediaSet mediaSet,
            string mediaName,
            IImageController image,
            bool readable,
            ISprite parentSprite,
            ILayoutManager layoutManager,
            BlinkManager blinkManager,
            FlashManager flashManager,
            MediaElementLoaderFactory mediaElementLoaderFactory,
            TweenFactory tweenFactory,
            StateManager stateManager):
            base(mediaSet,
                mediaName,
                parentSprite,
                image,
                layoutManager,
                tweenFactory,
                stateManager,
                mediaElementLoaderFactory)
        {
            _imageController = image;
            _blinkManager = blinkManager;
            _flashManager = flashManager;

            // The loading path runs only when the controller has no bitmap; a controller that
            // already has one goes straight to InitializeImage.
            if (!_imageController.IsBitmapInitialized)
            {
                var graphic = MediaSet.LookupGraphic(MediaName);

                // Create empty graphic right away so it can be presented down the line even if no textures is loaded
                _imageController.InitializeEmpty();
                Disable();

                // If there's width/height in data file, set this sprite to that size.
                if (graphic.Width.HasValue)
                {
                    // This assumes Height is present whenever Width is; Height.Value throws
                    // InvalidOperationException if it is not.
                    _naturalWidth = graphic.Width.Value;
                    Width = _naturalWidth;
                    _naturalHeight = graphic.Height.Value;
                    Height = _naturalHeight;
                }

                // A readable graphic asks for pixel read access, which the OpaquePixels hit test
                // set below depends on.
                MediaElementLoader = MediaElementLoaderFactory.Create(graphic, readable ? MediaElementCreationFlags.TexturePixelReadAccess : MediaElementCreationFlags.None);

                // The handler is attached before Load, so a completion raised during Load itself
                // still reaches LoadCompleted.
                MediaElementLoader.LoadCompleted += LoadCompleted;
                // Load the image using the loader
                MediaElementLoader.Load();
            }
            else
            {
                InitializeImage();
            }

            this.SetHighlightEffectToDefault();

            this.SetGrayEffectToDefault();
            // Readable graphics take presses only on opaque pixels; other graphics take presses on
            // their whole rectangle.
            PressEventRegion = readable ? PressEventRegionType.OpaquePixels : PressEventRegionType.WholeSprite;
        }

        #region IGrayable implementation
        bool IGrayable.IsGrayed { get; set; }

        void IGrayable._Gray()
        {
            // The gray overlay is preferred; without one, GrayEffect is applied to the image
            // itself.
            if (GraySprite != null)
            {
                GraySprite.ElementVisible = true;
            }
            else
            {
                _imageController.ApplyEffect(GrayEffect);
            }
            Logger.Debug(string.Format("Gray Graphic '{0}'", MediaName));
        }

        void IGrayable._Ungray()
        {
            if (GraySprite != null)
            {
                GraySprite.ElementVisible = false;
            }
            else
            {
                // Without an overlay, ungraying passes null to the controller instead of
                // re-applying Effect.
                _imageController.ApplyEffect(null);
            }
            Logger.Debug(string.Format("Ungray Graphic '{0}'", MediaName));
        }
        #endregion

        #region IHighlightable implementation
        bool IHighlightable.IsHighlighted { get; set; }
        bool IHighlightable.IsFlashing { get; set; }

        void IHighlightable._Highlight()
        {
            if (HighlightSprite != null)
            {
                HighlightSprite.ElementVisible = true;
            }
            else
            {
                // Without an overlay, HighlightEffect is applied to the image in place of the base
                // Effect.
                _imageController.ApplyEffect(HighlightEffect);
            }
            Logger.Debug(string.Format("Highlight Graphic '{0}'", MediaName));
        }

        void IHighlightable._Unhighlight()
        {
            if (HighlightSprite != null)
            {
                HighlightSprite.ElementVisible = false;
            }
            else
            {
                // Re-applying the base Effect brings back the graphic's own look after a highlight
                // done by effect.
                _imageController.ApplyEffect(Effect);
            }
            Logger.Debug(string.Format("Unhighlight Graphic '{0}'", MediaName));
        }

        void IHighlightable.AddToFlashManager()
        {
            // The shared FlashManager then calls Highlight and Unhighlight on this graphic on each
            // tick.
            _flashManager.StartFlashing(this);
        }

        void IHighlightable.RemoveFromFlashManager()
        {
            _flashManager.StopFlashing(this);
        }
        #endregion

        public IEffect Effect
        {
            get
            {
                return _effect;
            }
            set
            {
                _effect = value;
                // The new effect is applied at once, whatever the current highlight or gray state.
                _imageController.ApplyEffect(_effect);
            }
        }

        public ISprite HighlightSprite
        {
            get { return _highlightSprite; }
            set
            {
                // An overlay gets the same z-index. It is moved to this graphic's location only if
                // it has no parent. Its visibility follows the current highlight state, so
                // assigning one while highlighted shows it immediately. Shown, it takes this
                // graphic's presses.
                _highlightSprite = value;
                // The overlay must be a Sprite, because the cast below throws InvalidCastException
                // for any other ISprite.
                if (_highlightSprite != null)
                {
                    _highlightSprite.ZIndex = ZIndex;
                    ((Sprite)_highlightSprite).HighlightedGraphic = this;

                    if (_highlightSprite.ParentSprite == null)
                    {
                        _highlightSprite.Location = Location;
                    }

                    _highlightSprite.ElementVisible = IsHighlighted;
                }
            }
        }

        public override Point Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                // The offset is taken before base.Location changes, so that overlays can be
                // shifted by the same amount.
                var offset = base.Location.GetOffset(value);
                base.Location = value;

                // Overlays that are children of this graphic are skipped; only detached or
                // otherwise parented overlays are shifted explicitly.
                if (HighlightSprite != null && HighlightSprite.ParentSprite != this)
                {
                    var loc = HighlightSprite.Location;
                    HighlightSprite.Location = new Point(loc.X + offset.X, loc.Y + offset.Y);
                }

                if (GraySprite != null && GraySprite.ParentSprite != this)
                {
                    var loc = GraySprite.Location;
                    GraySprite.Location = new Point(loc.X + offset.X, loc.Y + offset.Y);
                }
            }
        }

        public override int ZIndex
        {
            get
            {
                return base.ZIndex;
            }
            set
            {
                // The overlays get the new z-index first, so they stay level with this graphic.
                if (HighlightSprite != null)
                {
                    HighlightSprite.ZIndex = value;
                }

                if (GraySprite != null)
                {
                    GraySprite.ZIndex = value;
                }

                base.ZIndex = value;
            }
        }

        public bool ForcePixelPerfect
        {
            get { return _forcePixelPerfect; }
            set
            {
                _forcePixelPerfect = value;
                if (_forcePixelPerfect)
                {
                    // Point filtering keeps texels sharp, while Bilinear smooths them when the
                    // image is scaled.
                    _imageController.SetBitmapFilterMode(FilterMode.Point);
                }
                else
                {
                    _imageController.SetBitmapFilterMode(FilterMode.Bilinear);
                }
            }
        }

        public ISprite GraySprite
        {
            get { return _graySprite; }
            set
            {
                _graySprite = value;
                if (_graySprite != null)
                {
                    _graySprite.ZIndex = ZIndex;

                    if (_graySprite.ParentSprite == null)
                    {
                        _graySprite.Location = Location;
                    }

                    // Like the highlight overlay, this overlay's visibility follows the current
                    // state; unlike it, the overlay is not linked back to this graphic.
                    _graySprite.ElementVisible = IsGrayed;
                }
            }
        }

        public PressEventRegionType PressEventRegion { get; private set; }

        #region DownloadableSprite abstract properties/methods

        public override bool IsDownloaded
        {
            // A graphic counts as downloaded only once its sprite controller also exists and is
            // initialized.
            get { return base.IsDownloaded && SpriteController != null && SpriteController.IsInitialized; }
        }

        protected virtual void LoadCompleted(object sender, MediaLoadCompletedEventArgs e)
        {
            // If the loader was an embedded loader, pixels cannot be read so the may not as readable
            var isTextureReadable = MediaElementLoader as EmbeddedMediaLoader == null;

            // The loader will load the image into the element
            _imageController.InitializeBitmap(((GraphicElement)e.MediaElement).Texture, isTextureReadable);
            // This is the same step the constructor runs when the bitmap already exists.
            InitializeImage();
        }

        protected void InitializeImage()
        {
            // A data-file size read in the constructor wins; otherwise the bitmap's actual size
            // becomes the natural size.
            if (_naturalWidth == 0)
            {
                _naturalWidth = Convert.ToInt32(_imageController.ActualWidth);
                Width = _naturalWidth;
                _naturalHeight = Convert.ToInt32(_imageController.ActualHeight);
                Height = _naturalHeight;
            }

            // Apply opacity to color, and update color.
            var color = new Common.Color(_color.R, _color.G, _color.B, (int)(Opacity * 255));
            // Alpha comes from Opacity; for example, Opacity 0.5 gives (int)127.5 = 127.
            SetColor(color);

            // Update the sprite's position, size, etc.
            UpdateTransform();

            // This replaces any BlinkAction assigned before the image was initialized.
            SetDefaultBlinkAction();
        }

        public override int NaturalWidth
        {
            get { return _naturalWidth; }
        }

        public override int NaturalHeight
        {
            get { return _naturalHeight; }
        }

        public override SpriteType SpriteType
        {
            get { return SpriteType.Graphic; }
        }

        #endregion

        #region Sprite abstract & virtual properties / methods

        public override double Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                // RegPoint.X is rescaled in proportion to the new width, and this is skipped at
                // width 0 to avoid dividing by zero. For example, RegPoint.X 50 at width 100, with
                // a new width of 200, becomes 100.
                if (Width != 0)
                {
                    RegPoint = new Point(RegPoint.X / Width * value, RegPoint.Y);
                }

                base.Width = value;
                if (_imageController.IsBitmapInitialized)
                {
                    // Before a bitmap exists, only the sprite's size changes; the bitmap is
                    // resized once it is initialized.
                    _imageController.Resize((int)value, (int)Height);
                }
            }
        }

        public override double Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                if (Height != 0)
                {
                    // This does the same for the vertical axis: RegPoint.Y 20 at height 40, with a
                    // new height of 20, becomes 10.
                    RegPoint = new Point(RegPoint.X, RegPoint.Y / Height * value);
                }

                base.Height = value;
                if (_imageController.IsBitmapInitialized)
                {
                    _imageController.Resize((int)Width, (int)value);
                }
            }
        }

        public override void SetColor(Common.Color color)
        {
            // Note this will only change the current color of opaque pixels
            // Transparent parts of the image will always be transparent
            base.SetColor(color);
            _imageController.SetColor(color);
        }

        public override double Opacity
        {
            set
            {
                // Alpha is recomputed the same way InitializeImage does; for example, value 1
                // gives 255.
                base.Opacity = value;
                // A little hack to apply the Opacity to the color
                var color = new Common.Color(_color.R, _color.G, _color.B, (int)(value * 255));
                SetColor(color);
            }
        }

        public override bool HitTest(Point point)
        {
            if (base.HitTest(point))
            {
                // The screen point is made local to the sprite and then scaled from displayed size
                // to natural size, so it indexes texture pixels. For example, a graphic with
                // natural width 100 drawn 200 wide maps local x 50 to 25.
                if (PressEventRegion == PressEventRegionType.OpaquePixels)
                {
                    var pos = point - new Point(ScreenX, ScreenY);
                    pos = pos.ScaleX(NaturalWidth / Width).ScaleY(NaturalHeight / Height);
                    return _imageController.CheckCollisionPoint(NaturalHeight, (int)pos.X, (int)pos.Y);
                }
                return true;
            }
            return false;
        }

        #endregion

        #region Sprite virtual methods

        protected override void StartJig()
        {
            // With a highlight overlay, a jig is shown as a highlight instead of the base jig
            // motion.
            if (HighlightSprite != null)
            {
                ((IHighlightable)this).Highlight();
            }
            else
            {
                base.StartJig();
            }
        }

        protected override void StopJig()
        {
            if (HighlightSprite != null)
            {
                ((IHighlightable)this).Unhighlight();
            }
            else
            {
                base.StopJig();
            }
        }

        #endregion

        public Common.Color GetPixel(Point point)
        {
            // The point is taken in natural image pixels and is not rescaled, unlike the hit test.
            return _imageController.GetPixel(NaturalHeight, (int)point.X, (int)point.Y);
        }

        public void AttachTrail(Common.Color color, int startWidth, int endWidth, float secondsBeforeTrailFades)
        {
            _imageController.AttachTrail(color, startWidth, endWidth, secondsBeforeTrailFades);
        }

        public void StartTrailing()
        {
            _imageController.StartTrailing();
        }

        public void StopTrailing()
        {
            _imageController.StopTrailing();
        }

        public void Clip(Common.Rect clipRect)
        {
            // The clip uses the current displayed size, truncated to integers.
            _imageController.Clip((int)Width, (int)Height, clipRect);
        }

        public void EnableEllipticalMask()
        {
            _imageController.ApplyShader("Custom/TransparentSpriteWithEllipseMask");
        }

        public void SetMask(Common.Rect maskRect)
        {
            _imageController.SetMask(maskRect);
        }

        #region IGrayable properties

        public IEffect GrayEffect { get; set; }
        /// <summary>
        /// The public flags read the explicit interface properties, which are the ones the
        /// interface members set.
        /// </summary>
        public bool IsGrayed { get { return ((IGrayable)this).IsGrayed; } }

        #endregion

        #region IHighlightable properties

        public IEffect HighlightEffect { get; set; }
        public bool IsHighlighted { get { return ((IHighlightable)this).IsHighlighted; } }
        public bool IsFlashing { get { return ((IHighlightable)this).IsFlashing; } }
        #endregion

        #region IBlinkable methods / properties

        public bool IsBlinking { get; set; }
        public bool IsOnBlink { get; set; }
        public Action<bool> BlinkAction { get; set; }

        public void AddToBlinkManager()
        {
            _blinkManager.StartBlinking(this);
        }
        public void RemoveFromBlinkManager()
        {
            _blinkManager.StopBlinking(this);
        }

        public void SetDefaultBlinkAction()
        {
            // A true blink phase hides the graphic and a false one shows it again.
            BlinkAction = (bool b) =>
            {
                Visible = !b;
            };
        }

        #endregion

        #region CMYK tint

        /// <summary>
        /// Alpha starts at 1 and the inks at 0, so before any change the tint is opaque white.
        /// </summary>
        private double _tintAlpha = 1;
        private double _tintBlue;
        private double _tintCyan;
        private double _tintMagenta;
        private double _tintYellow;

        public double Alpha
        {
            get { return _tintAlpha; }
            set { _tintAlpha = value; ApplyTint(); }
        }

        public double Blue
        {
            get { return _tintBlue; }
            set { _tintBlue = value; ApplyTint(); }
        }

        public double Cyan
        {
            get { return _tintCyan; }
            set { _tintCyan = value; ApplyTint(); }
        }

        public double Magenta
        {
            get { return _tintMagenta; }
            set { _tintMagenta = value; ApplyTint(); }
        }

        public double Yellow
        {
            get { return _tintYellow; }
            set { _tintYellow = value; ApplyTint(); }
        }

        /// <summary>
        /// Each ink takes its share of one channel from white (cyan of red, magenta of green,
        /// yellow of blue), the key channel Blue darkens all three, and Alpha is the colour's
        /// opacity.
        /// </summary>
        private void ApplyTint()
        {
            // For example, Cyan 0.5 and Blue 0.2 give key 0.8 and RGB (102, 204, 204); Alpha 1
            // gives 255. SetColor then overrides any alpha set from Opacity.
            var key = 1 - _tintBlue;
            SetColor(new Common.Color((int)(255 * (1 - _tintCyan) * key), (int)(255 * (1 - _tintMagenta) * key),
                (int)(255 * (1 - _tintYellow) * key), (int)(255 * _tintAlpha)));
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Guards Dispose so its cleanup runs once.
        /// </summary>
        private bool _disposed;

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // If disposed with an active flash, must stop the flash first
                    if (IsFlashing)
                    {
                        // Flashing is stopped before the IsHighlighted check, because
                        // FlashManager.StopFlashing also unhighlights this graphic.
                        this.StopFlashing();
                    }

                    // Removal from highlighting effect should occur, to avoid memory leaks and retaining of LeftRight effect.
                    if (IsHighlighted)
                    {
                        this.Unhighlight();
                    }

                    if (IsGrayed)
                    {
                        this.Ungray();
                    }
                }
                // The flag is set before the loader cleanup and the base call, and that cleanup
                // runs whether or not disposing is true.
                _disposed = true;

                if (MediaElementLoader != null)
                {
                    MediaElementLoader.MarkForRedownload();
                    MediaElementLoader.ClearLoadCompleted();
                }

                base.Dispose(disposing);
            }
        }

        #endregion

        public Point GetMidPoint()
        {
            // This is the centre in the same coordinates as Location; for example, location (10,
            // 20) and size 100×50 give (60, 45).
            return new Point(Location.X + Width * 0.5, Location.Y + Height * 0.5);
        }

        public Texture2D GetTexture()
        {
            // Only the Unity image controller exposes a texture; any other controller yields null.
            if (!(_imageController is Uniject.Impl.UnityImageController))
            {
                return null;
            }
            var controller = (Uniject.Impl.UnityImageController)_imageController;
            return controller.Texture.Impl2D; 
        }

        WaitEvent IGraphic.RotateTo(int rotation, float milliseconds, EaseType easeType, int delayMs, Axis axis)
        {
            // The explicit interface member forwards to the inherited RotateTo with the same
            // arguments.
            return RotateTo(rotation, milliseconds, easeType, delayMs, axis);
        }
    }
}
