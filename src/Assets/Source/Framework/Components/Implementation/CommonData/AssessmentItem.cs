/*
 * Builds and manages one on-screen assessment item from IAssessmentItemData: an outer container, a
 * media container inside it, an optional background sprite, up to two texts, an optional graphic
 * or animation, and audio. Each sprite and clip starts downloading as soon as it is created and is
 * tracked by a DownloadWaitEvent. The per-frame Update waits for those downloads, raises
 * Downloaded, and then runs Layout, which places the content and sizes both containers. Afterwards
 * LayoutAssessmentItemsInRect can arrange many items in a grid, and highlight, flash, gray and
 * fade calls walk the container's sprite tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Enum;
using ValneRex.Event;
using System.Collections;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation.CommonData
{
    #region AssessmentItem

    /// <summary>
    /// Abstract, so only derived classes are created. They may override Enable, Disable,
    /// DisableDragging, Layout, IsDownloaded and IsLayoutCompleted, and they can reach Disposing,
    /// MediaContainer, BufferSize, _opacity and the raw press delegates.
    /// </summary>
    public abstract class AssessmentItem : ComponentBase, IAssessmentItem
    {
        #region Private Properties

        /// <summary>
        /// Set first in Dispose. While it is true, Update does nothing and IsDownloaded reports
        /// true, so nothing keeps polling media that is being released.
        /// </summary>
        protected bool Disposing;
        /// <summary>
        /// Becomes true when Downloaded is raised, so the event fires at most once per item.
        /// </summary>
        private bool _downloadSignaled;

        /// <summary>
        /// Holds one entry for each sprite or audio clip started in the constructor. IsDownloaded
        /// and Update read this list to decide when layout may run.
        /// </summary>
        private readonly List<DownloadWaitEvent> _downloadWaitEvents = new List<DownloadWaitEvent>();

        private readonly ITextFactory _textFactory;
        /// <summary>
        /// Set by DownloadSprite and cleared at the start of Layout. While it is set,
        /// IsLayoutCompleted is false even if _isLayoutCompleted is true.
        /// </summary>
        private bool _isLayoutNeeded;
        /// <summary>
        /// Set only at the end of Layout. Once IsLayoutCompleted is true, Update returns at its
        /// second check.
        /// </summary>
        private bool _isLayoutCompleted;
        private bool _isHighlighted;
        private bool _isGrayed;
        /// <summary>
        /// True only when a main sprite name and type were given. Update then waits for every
        /// entry's IsDownloaded and clears this once all of them report it.
        /// </summary>
        private bool _downloadingMedia;
        private readonly bool _layoutVertically;
        private readonly bool _centerInBackgroundSprite;
        /// <summary>
        /// Bounding size for the main sprite in Layout. Point.Origin means no scaling.
        /// </summary>
        private Point _spriteSize;
        /// <summary>
        /// Last opacity set through Opacity or FadeTo. FadeTo stores it as soon as the fade starts,
        /// not when the fade ends.
        /// </summary>
        protected float _opacity;
        /// <summary>
        /// Guards the download check and the Layout call in Update.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// Gap placed between the two texts and between the texts and the sprite. It is replaced by
        /// data.LayoutBufferSize only when that value is positive.
        /// </summary>
        protected double BufferSize = 10;

        //Decendant Controls
        private readonly IRectangleSprite _container;
        /// <summary>
        /// Child of Container that holds the background sprite, or holds the texts and sprite
        /// directly when there is no background. Layout sets its size to the content size.
        /// </summary>
        protected readonly IRectangleSprite MediaContainer;

        private readonly IAnimation _animation;
        private IGraphic _backgroundSprite;
        private IGraphic _backgroundHighlightSprite;
        private readonly IGraphic _graphic;

        /// <summary>
        /// Backing delegates for Pressed and PressBegan. They are protected, so derived classes can
        /// raise them as well.
        /// </summary>
        protected EventHandler<PressEventArgs> _pressed;
        protected EventHandler<PressEventArgs> _pressBegan;

        private string _textString;
        private string _additionalTextString;
        private string _audioName;
        private string _spriteName;
        private string _highlightSpriteName;

        #endregion

        #region Constructor

        /// <summary>
        /// The factories, mediaSet, gameObject and data must be non-null, otherwise
        /// ArgumentNullException is thrown. Note that base(gameObject) runs before these checks.
        /// parent may be null and is used only as the parent of Container.
        /// </summary>
        protected AssessmentItem(
            GameObjectBase gameObject,
            IMediaSet mediaSet,
            IAudioFactory audioFactory,
            IRectangleFactory rectangleFactory,
            IGraphicFactory graphicFactory,
            IAnimationFactory animationFactory,
            ITextFactory textFactory,
            IAssessmentItemData data,
            ITextFormattingData textFormattingData,
            ITextFormattingData additionalTextFormattingData,
            ISprite parent = null)
            : base(gameObject)
        {
            if (gameObject == null)
            {
                throw new ArgumentNullException("gameObject");
            }

            if (mediaSet == null)
            {
                throw new ArgumentNullException("mediaSet");
            }

            if (audioFactory == null)
            {
                throw new ArgumentNullException("audioFactory");
            }

            if (rectangleFactory == null)
            {
                throw new ArgumentNullException("rectangleFactory");
            }

            if (graphicFactory == null)
            {
                throw new ArgumentNullException("graphicFactory");
            }

            if (animationFactory == null)
            {
                throw new ArgumentNullException("animationFactory");
            }

            if (textFactory == null)
            {
                throw new ArgumentNullException("textFactory");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            _textFactory = textFactory;
            // Container hangs from parent, and MediaContainer hangs from Container. Both exist
            // before any media is created, because every sprite below is parented under them.
            _container = rectangleFactory.Create(parent);
            MediaContainer = rectangleFactory.Create(Container);

            ID = data.ID;

            _textString = data.Text;
            _additionalTextString = data.AdditionalText;
            _audioName = data.AudioName;
            AudioType = data.AudioType;
            SkillName = data.SkillName;
            _spriteName = data.SpriteName;
            _highlightSpriteName = data.HighlightSpriteName;
            SpriteType = data.SpriteType;
            _layoutVertically = data.LayoutVertically;
            _spriteSize = data.SpriteSize;
            _centerInBackgroundSprite = data.CenterInBackgroundSprite;

            // A zero or negative LayoutBufferSize keeps the default gap of 10.
            if (data.LayoutBufferSize > 0)
            {
                BufferSize = data.LayoutBufferSize;
            }

            // Setup sprites and sounds
            var backgroundSpriteName = data.BackgroundSpriteName;
            var backgroundHighlightSpriteName = data.BackgroundHighlightSpriteName;
            // Texts and the main sprite are parented to this. It is MediaContainer when no
            // background is named; otherwise it becomes the background sprite.
            ISprite backgroundParent = MediaContainer;
            if (backgroundSpriteName != null)
            {
                _backgroundSprite = graphicFactory.Create(mediaSet, backgroundSpriteName, backgroundParent);

                if (backgroundHighlightSpriteName != null)
                {
                    // The highlight background is a child of the background sprite and is attached
                    // as its HighlightSprite. The highlight walks below check for it to decide
                    // whether to highlight only the background.
                    _backgroundHighlightSprite = graphicFactory.Create(mediaSet, backgroundHighlightSpriteName,
                                                                       _backgroundSprite);

                    _backgroundSprite.HighlightSprite = _backgroundHighlightSprite;

                    DownloadSprite(_backgroundHighlightSprite);
                }

                DownloadSprite(_backgroundSprite);

                backgroundParent = _backgroundSprite;
            }

            // The container is enabled here, so it receives presses immediately, before Enable is
            // ever called.
            Container.Enable();

            // Presses on the container are re-raised with this item as the sender rather than the
            // container.
            Container.Pressed += (sender, args) => _pressed.RaiseEvent(this, args);
            Container.PressBegan += (sender, args) => _pressBegan.RaiseEvent(this, args);

            // Each text is null when its string is null or empty. Otherwise it is created hidden,
            // and Layout shows it.
            Text = SetText(_textString, textFormattingData, backgroundParent);
            AdditionalText = SetText(_additionalTextString, additionalTextFormattingData, backgroundParent);

            // Audio with no type in the data is created as Sfx. The same type is used for every
            // additional clip.
            var aType = AudioType ?? ValneRex.Enum.AudioType.Sfx;
            if (!String.IsNullOrEmpty(_audioName))
            {
                // Audio counts toward IsDownloaded through DownloadAudio, but unlike sprites it
                // does not mark layout as needed.
                Audio = audioFactory.Create(mediaSet, _audioName, aType, AudioRequirement.Disabled);
                DownloadAudio(Audio);
            }

            // Always a dictionary, possibly empty. If the data repeats a key, the indexer lets the
            // later clip replace the earlier one.
            AdditionalAudio = new Dictionary<string, IAudio>();
            if (data.AdditionalAudio != null)
            {
                foreach (var audioPair in data.AdditionalAudio)
                {
                    var audioToAdd = audioFactory.Create(mediaSet, audioPair.Value, aType, AudioRequirement.Disabled);
                    AdditionalAudio[audioPair.Key] = audioToAdd;
                    DownloadAudio(audioToAdd);
                }
            }

            // A sprite name with no sprite type throws ArgumentNullException, with the formatted
            // message passed as the argument.
            if (_spriteName != null)
            {
                if (SpriteType == null)
                {
                    var errorString = String.Format("SpriteType is empty but SpriteName is set to {0}", _spriteName);
                    throw new ArgumentNullException(errorString);
                }
            }

            // At most one of _animation and _graphic is created, depending on the type. A type
            // other than Animation or Graphic creates neither, yet still sets _downloadingMedia.
            if (_spriteName != null)
            {
                if (SpriteType != null)
                {
                    switch (SpriteType.Value)
                    {
                        case ValneRex.Sprites.SpriteType.Animation:
                            {
                                _animation = animationFactory.Create(mediaSet, _spriteName, backgroundParent);
                                DownloadSprite(_animation);
                            }
                            break;
                        case ValneRex.Sprites.SpriteType.Graphic:
                            {
                                _graphic = graphicFactory.Create(mediaSet, _spriteName, backgroundParent);
                                DownloadSprite(_graphic);

                                if (!String.IsNullOrEmpty(_highlightSpriteName))
                                {
                                    // The highlight graphic is parented to the main graphic and
                                    // becomes its HighlightSprite.
                                    var highlightSprite = graphicFactory.Create(mediaSet, _highlightSpriteName, _graphic);
                                    _graphic.HighlightSprite = highlightSprite;

                                    DownloadSprite(highlightSprite);
                                }
                            }
                            break;
                    }

                    _downloadingMedia = true;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised from Update at most once: on the first frame all tracked downloads are finished
        /// while a handler is attached. Layout runs in that same frame, so a handler attached later
        /// is not called.
        /// </summary>
        public event EventHandler<System.EventArgs> Downloaded;

        public event EventHandler<PressEventArgs> Pressed
        {
            add { _pressed += value; }
            remove { _pressed -= value; }
        }

        public event EventHandler<PressEventArgs> PressBegan
        {
            add { _pressBegan += value; }
            remove { _pressBegan -= value; }
        }

        #endregion

        #region Public Properties

        public string ID { get; private set; }
        public int IncorrectAttempts { get; set; }

        public bool IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }
        }

        public bool Visible
        {
            get
            {
                return Container.Visible;
            }
            set
            {
                Container.Visible = value;
            }
        }

        public IText Text { get; private set; }
        public IText AdditionalText { get; private set; }
        public IAudio Audio { get; private set; }
        public AudioType? AudioType { get; private set; }
        /// <summary>
        /// Keyed by the keys from data.AdditionalAudio, each holding a clip already started
        /// downloading.
        /// </summary>
        public Dictionary<string, IAudio> AdditionalAudio { get; set; }

        public string SkillName { get; private set; }

        /// Top level container
        public IRectangleSprite Container
        {
            get
            {
                return _container;
            }
        }

        /// Background sprite
        public IGraphic BackgroundSprite
        {
            get
            {
                return _backgroundSprite;
            }
            set
            {
                _backgroundSprite = value;
            }
        }

        /// <summary>
        /// Returns the graphic if it exists, otherwise the animation. The constructor creates at
        /// most one of them, and this is null when neither was created.
        /// </summary>
        public ISprite Sprite
        {
            get
            {
                if (_graphic != null)
                {
                    return _graphic;
                }
                if (_animation != null)
                {
                    return _animation;
                }
                return null;
            }
        }

        public Point Location
        {
            get
            {
                return Container.Location;
            }

            set
            {
                Container.Location = value;
            }
        }

        /// <summary>
        /// Written by LayoutAssessmentItemsInRect only when setStartLocation is true. Setting it
        /// does not move the item.
        /// </summary>
        public Point StartLocation { get; set; }

        /// Width of the container
        public double Width
        {
            get
            {
                return Container.Width;
            }

            set
            {
                Container.Width = value;
            }
        }

        /// Height of the container
        public double Height
        {
            get
            {
                return Container.Height;
            }

            set
            {
                Container.Height = value;
            }
        }

        /// <summary>
        /// While this is true, Enable returns without enabling anything.
        /// </summary>
        public bool IsFinished
        {
            get;
            set;
        }

        /// <summary>
        /// With a background sprite, only the background's opacity is set. Without one, the graphic
        /// and Text are set, while an animation and AdditionalText are left as they are.
        /// </summary>
        public float Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
                if (_backgroundSprite != null)
                {
                    _backgroundSprite.Opacity = _opacity;
                }
                else
                {
                    if (_graphic != null)
                    {
                        _graphic.Opacity = _opacity;
                    }
                    if (Text != null)
                    {
                        Text.Opacity = _opacity;
                    }
                }
            }
        }

        public SpriteType? SpriteType { get; private set; }

        #endregion

        #region Public Functions
        /// <summary>
        /// Shows AdditionalText, if any.
        /// </summary>
        public void ShowAdditionalText()
        {
            // Layout also sets AdditionalText visible, so hiding it before layout completes is
            // undone when Layout runs.
            AdditionalText.Visible = true;
        }

        /// <summary>
        /// Hides AdditionalText, if any.
        /// </summary>
        public void HideAdditionalText()
        {
            AdditionalText.Visible = false;
        }

        /// <summary>
        /// VisualComponent object must be enabled to receive events, this will make it so that the object receives events.
        /// </summary>
        public virtual void Enable()
        {
            // A finished item stays disabled: Enable returns early here, while Disable always
            // applies.
            if (IsFinished)
            {
                return;
            }

            Container.Enable();

            Enabled = true;
        }

        /// <summary>
        /// Typically overridden to adjust other objects appearance when disabled
        /// </summary>
        public virtual void Disable()
        {
            Container.Disable();

            Enabled = false;
        }

        /// <summary>
        /// Used by derived class to disable any dragging. VisualComponent should listen to GameEvent.DisableDragging event to call this method.
        /// </summary>
        public virtual void DisableDragging()
        {

        }

        /// <summary>
        /// Returns null when there is a background sprite, because the background's wait event is
        /// not kept, or when there is neither a graphic nor Text. When both exist, the Text's wait
        /// event is returned.
        /// </summary>
        public WaitEvent FadeTo(float milliseconds, float opacity, int delayMs = 0)
        {
            WaitEvent waitEvent = null;
            if (_backgroundSprite != null)
            {
                _backgroundSprite.FadeTo(milliseconds, opacity);
            }
            else
            {
                if (_graphic != null)
                {
                    waitEvent = _graphic.FadeTo(milliseconds, opacity);
                }
                if (Text != null)
                {
                    waitEvent = Text.FadeTo(milliseconds, opacity);
                }
            }

            // The stored opacity jumps to the target right away, so Opacity reads the end value
            // while the fade is still running.
            _opacity = opacity;
            return waitEvent;
        }

        /// <summary>
        /// A glow above zero gives each highlightable graphic a new glow effect with that amount.
        /// The default of -1 keeps whatever effect the graphic already has.
        /// </summary>
        public void Highlight(float glow = -1f)
        {
            _isHighlighted = true;
            _Highlight(Container.Children, glow);
        }

        /// <summary>
        /// Walks the sprite tree depth first. Plain rectangles (not buttons) and the background
        /// sprite are descended into, and other highlightable sprites are highlighted.
        /// </summary>
        private void _Highlight(IList<ISprite> children, float glow = -1f)
        {
            foreach (var sprite in children)
            {
                // When a highlight background exists, reaching the background highlights only the
                // background and returns. Siblings after it in this list and everything beneath it
                // are left alone.
                if (sprite.Equals(_backgroundSprite) && _backgroundHighlightSprite != null)
                {
                    ((IHighlightable)_backgroundSprite).Highlight();

                    return;
                }
                if ((sprite is IRectangleSprite && !(sprite is IButtonSprite))
                    || sprite.Equals(_backgroundSprite))
                {
                    _Highlight(sprite.Children, glow);
                }
                else if (sprite is IHighlightable)
                {
                    if (sprite is IGraphic
                        && glow > 0f)
                    {
                        var graphic = (IGraphic)sprite;
                        // For example, Highlight(0.5f) sets GlowAmount to 0.5 on each such
                        // graphic, replacing any earlier HighlightEffect.
                        graphic.HighlightEffect = new QuaviTix.Effects.GlowEffect();
                        ((QuaviTix.Effects.GlowEffect)graphic.HighlightEffect).GlowAmount = glow;
                    }
                    ((IHighlightable)sprite).Highlight();
                }
            }
        }

        public void Unhighlight()
        {
            _isHighlighted = false;
            _Unhighlight(Container.Children);

        }

        /// <summary>
        /// Mirrors _Highlight, including the early return at a background that has a highlight
        /// sprite. No glow effect is removed here.
        /// </summary>
        private void _Unhighlight(IList<ISprite> children)
        {
            foreach (var sprite in children)
            {
                if (sprite.Equals(_backgroundSprite) && _backgroundHighlightSprite != null)
                {
                    ((IHighlightable)_backgroundSprite).Unhighlight();

                    return;
                }
                if ((sprite is IRectangleSprite && !(sprite is IButtonSprite))
                    || sprite.Equals(_backgroundSprite))
                {
                    _Unhighlight(sprite.Children);
                }
                else if (sprite is IHighlightable)
                {
                    ((IHighlightable)sprite).Unhighlight();
                }
            }
        }

        public void StartFlashing()
        {
            _StartFlashing(Container.Children);
        }

        /// <summary>
        /// The background sprite has no special case here. It is handled like any other sprite,
        /// according to its type.
        /// </summary>
        private void _StartFlashing(IList<ISprite> children)
        {
            foreach (var sprite in children)
            {
                if (sprite is IRectangleSprite && !(sprite is IButtonSprite))
                {
                    _StartFlashing(sprite.Children);
                }
                else if (sprite is IHighlightable)
                {
                    ((IHighlightable)sprite).StartFlashing();
                }
            }
        }

        public void StopFlashing()
        {
            _StopFlashing(Container.Children);
        }

        private void _StopFlashing(IList<ISprite> children)
        {
            foreach (var sprite in children)
            {
                if (sprite is IRectangleSprite && !(sprite is IButtonSprite))
                {
                    _StopFlashing(sprite.Children);
                }
                else if (sprite is IHighlightable)
                {
                    ((IHighlightable)sprite).StopFlashing();
                }
            }
        }

        public void Gray()
        {
            _Gray(Container.Children);
            _isGrayed = true;
        }

        /// <summary>
        /// A grayable sprite is grayed and not descended into, so only non-grayable rectangles are
        /// walked. Unlike highlighting, buttons are not excluded.
        /// </summary>
        private void _Gray(IList<ISprite> children)
        {
            foreach (var sprite in children)
            {
                var grayableSprite = sprite as IGrayable;
                if (grayableSprite != null)
                {
                    grayableSprite.Gray();
                }
                else if (sprite is IRectangleSprite)
                {
                    _Gray(sprite.Children);
                }
            }
        }

        public void Ungray()
        {
            _Ungray(Container.Children);
            _isGrayed = false;
        }

        /// <summary>
        /// Mirrors _Gray: grayable sprites are ungrayed, and non-grayable rectangles are walked.
        /// </summary>
        private void _Ungray(IList<ISprite> children)
        {
            foreach (var sprite in children)
            {
                var grayableSprite = sprite as IGrayable;
                if (grayableSprite != null)
                {
                    grayableSprite.Ungray();
                }
                else if (sprite is IRectangleSprite)
                {
                    _Ungray(sprite.Children);
                }
            }
        }

        #endregion

        /// <summary>
        /// Reads and writes the additional text's own location, which is relative to its parent:
        /// the background sprite or MediaContainer.
        /// </summary>
        public Point AdditionalTextLocation
        {
            get
            {
                return AdditionalText.Location;
            }
            set
            {
                AdditionalText.Location = value;
            }
        }

        /// Uses the text string, formatting data, and parent sprite to construct an IText sprite.
        ///
        /// textString: the text to populate the sprite with
        /// textFormattingData: the data used to format the text
        /// parent: the sprite the text should be parented to
        private IText SetText(string textString, ITextFormattingData textFormattingData, ISprite parent)
        {
            // Formatting data is required only when there is text to show. An empty string returns
            // null without reading it.
            if (!String.IsNullOrEmpty(textString))
            {
                var text = _textFactory.Create(textString, parent);

                if (textFormattingData == null)
                {
                    var errorString = String.Format("textFormattingData is null but text is set to {0}", text);
                    throw new ArgumentNullException(errorString);
                }

                text.TextAlignment = textFormattingData.TextAlignment;
                text.FontFamily = textFormattingData.FontFamily;
                text.FontSize = textFormattingData.FontSize;
                text.WordWrap = textFormattingData.WordWrap;
                text.Width = textFormattingData.Width;
                text.Height = textFormattingData.Height;
                // Without word wrap, the configured width is replaced by the text's natural width,
                // so Layout measures the text's own extent. The configured height is kept.
                if (!textFormattingData.WordWrap)
                {
                    text.Width = text.NaturalWidth;
                }
                text.SetColor(textFormattingData.Color);
                text.SetHighlightColor(textFormattingData.HighlightColor);
                text.Visible = false;

                return text;
            }

            return null;
        }

        #region Disposal

        public override void Dispose()
        {
            // Disposing affects the behavior of update. Ensure that it changes ASAP. If any
            // of the following methods rely on a GameObject update, we'll endlessly 
            // poll for their completion.
            Disposing = true;

            if (_backgroundSprite != null)
            {
                _backgroundSprite.SafeDispose();
            }

            if (_animation != null)
            {
                _animation.SafeDispose();
            }

            if (_graphic != null)
            {
                _graphic.SafeDispose();
            }

            if (Audio != null)
            {
                Audio.SafeDispose();
            }

            // base.Dispose runs last, after the sprites and audio released above.
            base.Dispose();
        }
        #endregion

        #region Update

        /// <summary>
        /// Runs every frame until layout completes. It raises Downloaded once, waits for the
        /// tracked downloads, and then calls Layout under the lock.
        /// </summary>
        protected override void Update()
        {
            if (Disposing)
            {
                return;
            }

            if (IsLayoutCompleted)
                return;

            // The event is raised only while a handler is attached. The flag prevents it from
            // being raised again.
            if (!_downloadSignaled && Downloaded != null && IsDownloaded)
            {
                _downloadSignaled = true;
                Downloaded.RaiseEvent(this, new System.EventArgs());
            }

            lock (_lockObject)
            {
                if (_downloadingMedia)
                {
                    // Make sure that all of the _downloadWaitEvents have finished downloading their sprites
                    if (_downloadWaitEvents != null && _downloadWaitEvents.Any(downloadWaitEvent => !downloadWaitEvent.IsDownloaded))
                    {
                        return;
                    }

                    _downloadingMedia = false;
                }

                if (!IsDownloaded)
                    return;

                if (!_isLayoutCompleted)
                {
                    Layout();
                }
            }
        }

        #endregion

        #region Layout

        /// <summary>
        /// Public and virtual, so it can also be called directly, but only once IsDownloaded is
        /// true; otherwise it throws InvalidOperationException. It measures the texts and sprite,
        /// positions them, and then sizes MediaContainer and Container.
        /// </summary>
        public virtual void Layout()
        {
            if (!IsDownloaded)
            {
                const string message = "Cannot call Layout if the sprites for the AssessmentItem are not downloaded first";
                throw new InvalidOperationException(message);
            }

            // Clearing this first lets IsLayoutCompleted turn true once _isLayoutCompleted is set
            // at the end.
            _isLayoutNeeded = false;  // OK so it's done being layed out...

            // Calculate the width and height of everything
            double wordsWidth = 0;
            double wordsHeight = 0;
            double containerWidth = 0;
            double containerHeight = 0;
            if (Text != null)
            {
                wordsWidth = Text.Width;
                wordsHeight = Text.Height;
                containerWidth = Text.Width;
                containerHeight = Text.Height;
                Text.Visible = true;
            }
            if (AdditionalText != null)
            {
                // With _layoutVertically, the two texts sit side by side (widths add, heights take
                // the max) and the sprite goes below. Otherwise the texts stack (heights add,
                // widths take the max) and the sprite goes to the right.
                if (_layoutVertically)
                {
                    if (Text != null)
                    {
                        // For example, Text 100x20, AdditionalText 60x30 and BufferSize 10 give a
                        // text block 170 wide and 30 high.
                        containerWidth = wordsWidth = wordsWidth + BufferSize + AdditionalText.Width;
                    }
                    else
                    {
                        containerWidth = wordsWidth = wordsWidth + AdditionalText.Width;
                    }

                    containerHeight = wordsHeight = Math.Max(containerHeight, AdditionalText.Height);
                }
                else
                {
                    if (Text != null)
                    {
                        containerHeight = wordsHeight = wordsHeight + BufferSize + AdditionalText.Height;
                    }
                    else
                    {
                        containerHeight = wordsHeight = wordsHeight + AdditionalText.Height;
                    }

                    containerWidth = wordsWidth = Math.Max(containerWidth, AdditionalText.Width);
                }
                AdditionalText.Visible = true;
            }

            // At this point the wordsWidth and wordsHeight needs to be propogated to the width and height
            // of the containing elements
            double mediaContainerWidth = wordsWidth;
            // These hold the text block size. After padding is added below, they give the sprite's
            // offset: its y in vertical layout, or its x otherwise.
            double mediaContainerHeight = wordsHeight;

            // Add padding to the width
            // (if adding to the top of the picture, add to height, and vice versaa)
            if (Sprite != null)
            {
                // The limit applies to the sprite's longer side. For a 200x100 sprite with
                // _spriteSize (100, 100), ratio 2 selects X, so scale is 0.5 and the sprite
                // becomes 100x50. A scale of 1 or more leaves the sprite as is, so it is never
                // enlarged.
                if (_spriteSize != Point.Origin)
                {
                    var ratio = Sprite.Width / Sprite.Height;
                    var scale = ratio > 1 ? _spriteSize.X / Sprite.Width : _spriteSize.Y / Sprite.Height;
                    if (scale < 1)
                    {
                        Sprite.Resize(scale);
                    }
                }

                // With any text, the sprite is added beside or below the text block with a
                // BufferSize gap. With no text, the container is exactly the sprite's size.
                if (Text != null || AdditionalText != null)
                {
                    if (_layoutVertically)
                    {
                        containerHeight += BufferSize + Sprite.Height;     // Add padding for the media

                        containerWidth = Math.Max(containerWidth, Sprite.Width);
                    }
                    else
                    {
                        containerWidth += BufferSize + Sprite.Width;    // Add padding for the media

                        containerHeight = Math.Max(containerHeight, Sprite.Height);
                    }
                    // Both offsets get the gap, though each layout uses only one of them when
                    // placing the sprite.
                    mediaContainerWidth += BufferSize;
                    mediaContainerHeight += BufferSize;
                }
                else
                {
                    containerHeight = Sprite.Height;
                    containerWidth = Sprite.Width;
                }
            }

            // Position words
            double y = 0;
            double x = 0;
            if (Text != null)
            {
                // Worked example, non-vertical: Text 100x20, AdditionalText 60x30, a 50x40 sprite
                // and BufferSize 10 give a 160x60 container. Text goes to (0, 0), AdditionalText
                // to (0, 30), and the sprite to (110, 10).
                y = (containerHeight - wordsHeight) / 2.0;
                x = (containerWidth - wordsWidth) / 2.0;
                if (_layoutVertically)
                {
                    Text.Location = new Point(x, 0);
                }
                else
                {
                    Text.Location = new Point(0, y);
                }
                // After Text, x and y become the next free position past it, which AdditionalText
                // then takes in the matching layout.
                y = Text.Y + Text.Height + BufferSize;
                x = Text.X + Text.Width + BufferSize;
            }
            if (AdditionalText != null)
            {
                // Without Text, x and y are still zero, so AdditionalText gets the centering
                // offset instead.
                if (y == 0)
                {
                    y = (containerHeight - wordsHeight) / 2.0;
                }
                if (x == 0)
                {
                    x = (containerWidth - wordsWidth) / 2.0;
                }
                if (_layoutVertically)
                {
                    AdditionalText.Location = new Point(x, 0);
                }
                else
                {
                    AdditionalText.Location = new Point(0, y);
                }
            }
            if (Sprite != null)    // Position picture below it.
            {
                if (_layoutVertically)
                {
                    containerWidth = Math.Max(containerWidth, Sprite.Width);
                    // In vertical layout the sprite is centered horizontally at the padded
                    // text-block height. Otherwise it sits at the padded text-block width and is
                    // centered vertically.
                    Sprite.Location = new Point((containerWidth - Sprite.Width) / 2.0, mediaContainerHeight);
                }
                else
                {
                    containerHeight = Math.Max(containerHeight, Sprite.Height);
                    Sprite.Location = new Point(mediaContainerWidth, (containerHeight - Sprite.Height) / 2.0);
                }
            }

            // MediaContainer always gets the content size, even when a background sprite is
            // larger.
            MediaContainer.Width = containerWidth;
            MediaContainer.Height = containerHeight;

            // Positon the media container within the background sprite
            if (_backgroundSprite != null)
            {
                // With a 300x200 background and 170x130 content, the offset is (65, 35). It is
                // added to the locations of the sprite and both texts.
                if (_centerInBackgroundSprite)
                {
                    // Position the background cell centered behind the container
                    var backgroundOffset = new Point((_backgroundSprite.Width - containerWidth) / 2.0,
                                               (_backgroundSprite.Height - containerHeight) / 2.0);
                    if (_graphic != null)
                    {
                        _graphic.Location += backgroundOffset;
                    }
                    if (Text != null)
                    {
                        Text.Location += backgroundOffset;
                    }
                    if (_animation != null)
                    {
                        _animation.Location += backgroundOffset;
                    }
                    if (AdditionalText != null)
                    {
                        AdditionalText.Location += backgroundOffset;
                    }
                }

                // Position the container within the background sprite
                containerWidth = _backgroundSprite.Width;
                containerHeight = _backgroundSprite.Height;
            }

            Container.Width = containerWidth;
            Container.Height = containerHeight;

            _isLayoutCompleted = true;
        }

        #endregion

        #region Download

        /// <summary>
        /// Starts the download, tracks it, and marks layout as needed, so IsLayoutCompleted stays
        /// false until Layout runs afterwards.
        /// </summary>
        private void DownloadSprite(IDownloadable itemToDownload)
        {
            itemToDownload.Download();
            _downloadWaitEvents.Add(new DownloadWaitEvent(itemToDownload));
            _isLayoutNeeded = true;
        }

        /// <summary>
        /// Tracks the download the same way as DownloadSprite but leaves _isLayoutNeeded unchanged.
        /// </summary>
        private void DownloadAudio(IDownloadable itemToDownload)
        {
            itemToDownload.Download();
            _downloadWaitEvents.Add(new DownloadWaitEvent(itemToDownload));
        }

        /// <summary>
        /// True while disposing. Otherwise it is true when every tracked wait event is finished,
        /// which includes an item that tracked no media at all.
        /// </summary>
        public virtual bool IsDownloaded
        {
            get
            {
                if (Disposing)
                    return true;

                var isFinished = true;
                if (_downloadWaitEvents.Count > 0)
                {
                    isFinished &= _downloadWaitEvents.All(downloadWaitEvent => downloadWaitEvent.IsFinished);
                }

                return isFinished;
            }
        }



        /// <summary>
        /// Calls no Download itself; it only returns a new DownloadWaitEvent over this whole item.
        /// </summary>
        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        public IMediaElementLoader MediaElementLoader { get; private set; }

        #endregion

        /// <summary>
        /// True only after Layout has run and no sprite download has been queued since.
        /// </summary>
        public virtual bool IsLayoutCompleted
        {
            get
            {
                return _isLayoutCompleted && !_isLayoutNeeded;
            }
            private set
            {
                _isLayoutCompleted = value;
            }
        }

        /// <summary>
        /// Returns a new LayoutWaitEvent over this item for callers that wait on layout.
        /// </summary>
        public LayoutWaitEvent LayoutFinished()
        {
            return new LayoutWaitEvent(this);
        }

        /// <summary>
        /// Places items in a grid inside rect, using one cell size for all of them: the largest
        /// width and the largest height. Rows fill left to right, and each row and the set of rows
        /// are centered with equal gaps. A nonzero columns caps the cells per row. An empty list
        /// makes Max throw InvalidOperationException.
        /// </summary>
        public static void LayoutAssessmentItemsInRect(List<IAssessmentItem> items, Rect rect, bool centerInRect = true, int rows = 0, int columns = 0, bool setStartLocation = false)
        {
            // Find the container cell's Widest and Tallest Cells so we can maximize size.
            double maxItemWidth = items.Max(i => i.Width);
            double maxItemHeight = items.Max(i => i.Height);
            // If the largest item is under one unit wide or high, the method returns without
            // moving anything.
            if ((maxItemHeight < 1) || (maxItemWidth < 1))
                return;

            // How many cell widths can fit in width of the cell holder?
            // We create as many columns are able to fit with size of tallest cell.
            int maxNumberOfCellsInCol = (int)Math.Max(Math.Floor(rect.Width / maxItemWidth), 1);
            if (columns != 0)
            {
                maxNumberOfCellsInCol = Math.Min(columns, maxNumberOfCellsInCol);
            }
            int maxNumberOfRows = (int)Math.Ceiling(items.Count / ((double)maxNumberOfCellsInCol));

            // Initialize iteration variables
            int counter = 0;

            var pictureRect = new Rect(new Point(), new Size(maxItemWidth, maxItemHeight));

            // Calculate offset for vertical centering
            var deltaHeight = rect.Height - maxItemHeight * maxNumberOfRows;
            // When the rows are taller than rect, the gaps drop to zero and the grid extends past
            // the bottom of rect.
            if (deltaHeight < 0)
            {
                deltaHeight = 0;
            }
            var delta = deltaHeight / (maxNumberOfRows + 1); // We add one to account for the padding between rows
            pictureRect.Y = rect.Y + delta;
            while (counter < items.Count)
            {
                var numberOfPicturesLeft = items.Count - counter;
                // The last row may hold fewer items and is centered on its own.
                var numberOfColumnsInRow = numberOfPicturesLeft;
                if (numberOfPicturesLeft > maxNumberOfCellsInCol)
                {
                    numberOfColumnsInRow = maxNumberOfCellsInCol;
                }

                // Calculate offset for horizontal centering
                var deltaWidth = rect.Width - maxItemWidth * numberOfColumnsInRow;
                if (deltaWidth < 0)
                {
                    deltaWidth = 0;
                }
                // Continuing the example: the first row of 3 leaves 40, so xDelta is 10 and cells
                // start at x 10, 140 and 270. The second row of 2 leaves 160, so xDelta is about
                // 53.3 and cells start at 53.3 and 226.7.
                var xDelta = deltaWidth / (numberOfColumnsInRow + 1); // We add one to account for the padding between columns
                pictureRect.X = rect.X + xDelta;
                for (var j = 0; j < numberOfColumnsInRow && counter < items.Count; counter++, j++)
                {
                    var asmt = items[counter];

                    Point point;
                    // Centering places a smaller item in the middle of its cell. Otherwise the
                    // item is pinned to the cell's top-left corner.
                    if (centerInRect)
                    {
                        point = new Point(pictureRect.X + (maxItemWidth - asmt.Width) / 2, pictureRect.Y + (maxItemHeight - asmt.Height) / 2);
                    }
                    else
                    {
                        point = new Point(pictureRect.X, pictureRect.Y);
                    }

                    // With setStartLocation, the item's Location is left unchanged, but the item
                    // is still made visible and fully opaque.
                    if (setStartLocation)
                    {
                        asmt.StartLocation = point;
                    }
                    else
                    {
                        asmt.Location = point;
                    }
                    asmt.Visible = true;
                    asmt.Opacity = 1.0f;

                    pictureRect.X += maxItemWidth + xDelta;
                }

                pictureRect.Y += maxItemHeight + delta;
            }
        }

        /// <summary>
        /// Exposes the protected MediaContainer publicly.
        /// </summary>
        public IRectangleSprite TestMediaContainer
        {
            get
            {
                return MediaContainer;
            }
        }

        public bool IsEnabled
        {
            get
            {
                // Reads the Enabled flag that Enable and Disable set.
                return Enabled;
            }
        }

        public bool IsGrayed
        {
            get
            {
                return _isGrayed;
            }
        }
    }

    #endregion

}
