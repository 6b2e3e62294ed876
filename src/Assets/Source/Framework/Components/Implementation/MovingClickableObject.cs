/*
 * Builds one clickable sprite that moves in a straight line. A root rectangle carries an optional
 * background graphic, an animation, a text or graphic foreground with an optional highlight, an
 * attached graphic and a hit box, each placed by an offset taken from the seed. StartMoving starts
 * the root moving and keeps the wait event it returns. The per-frame Update checks that event;
 * when the move ends, Reset restores the seed's visual state and MoveCompleted fires. Update also
 * waits until every graphic part reports downloaded, then resizes the foreground and raises
 * Downloaded, both only once.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Factory.MovingClickableObjectsComponent;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation {
    /// <summary>
    /// Implements IDownloadable so that owners can wait on its media, and offers a copy constructor
    /// so that a prototype instance can be cloned.
    /// </summary>
    public class MovingClickableObject : ComponentBase, IDownloadable, IMovingClickableObject {
        #region member variables

        private readonly IMovingClickableObjectSeed _movingClickableObjectSeed;
        private readonly ISprite _object;
        private readonly string _backgroundName;
        private readonly string _animationName;
        private readonly string _foregroundName;
        private readonly string _foregroundHighlightName;
        private readonly bool _isForegroundText;
        private readonly IMediaSet _mediaSet;
        private readonly IRectangleFactory _rectangleFactory;
        private readonly IGraphicFactory _graphicFactory;
        private readonly IAnimationFactory _animationFactory;
        private readonly ITextFactory _textFactory;
        private readonly ISequentialActionManagerFactory _sequentialActionManagerFactory;
        /// <summary>
        /// Makes sure Downloaded is raised at most once for each instance; once set, Update skips
        /// the download branch.
        /// </summary>
        private bool _downloadSignaled;
        /// <summary>
        /// Set by Dispose; it makes a second Dispose return at once, stops Update, and makes
        /// IsDownloaded report true.
        /// </summary>
        private bool _disposing;
        /// <summary>
        /// Gates Clicked so that it is raised only for the first press.
        /// </summary>
        private bool _hasBeenClicked;
        private readonly ILogger _logger;
        /// <summary>
        /// Wait event from the last MoveTo. It stays null until StartMoving is first called, which
        /// is why Update checks it before polling.
        /// </summary>
        private WaitEvent _moveCompleted;
        #endregion

        #region event declarations
        public event EventHandler<EventArgs> Clicked;
        public event EventHandler<EventArgs> MoveCompleted;
        public event EventHandler<EventArgs> Downloaded;
        #endregion

        #region method declarations
        /// <summary>
        /// The seed, the id, the names and the audio sequences are not null-checked; every other
        /// dependency throws ArgumentNullException when null. A sprite is created only for a name
        /// that is non-empty, so BackgroundGraphic, ForegroundSprite, ForegroundHighlightSprite,
        /// AttachedGraphic and Animation may each stay null.
        /// </summary>
        public MovingClickableObject(GameObjectBase gameObjectBase, ILogger logger, IAudioManager audioManager, bool isCorrect, IMovingClickableObjectSeed movingClickableObjectSeed, IMediaSet mediaSet, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory, ISequentialActionManagerFactory sequentialActionManagerFactory, string objectId, string backgroundName = null, string animationName = null, string foregroundName = null, string foregroundHighlightName = null, bool isForegroundText = true, IList<AudioSequence> audioSequences = null) : base(gameObjectBase) {
            if (gameObjectBase == null) {
                throw new ArgumentNullException("gameObjectBase");
            }
            if (logger == null) {
                throw new ArgumentNullException("logger");
            }
            if (audioManager == null) {
                throw new ArgumentNullException("audioManager");
            }
            if (mediaSet == null) {
                throw new ArgumentNullException("mediaSet");
            }
            if (rectangleFactory == null) {
                throw new ArgumentNullException("rectangleFactory");
            }
            if (graphicFactory == null) {
                throw new ArgumentNullException("graphicFactory");
            }
            if (animationFactory == null) {
                throw new ArgumentNullException("animationFactory");
            }
            if (textFactory == null) {
                throw new ArgumentNullException("textFactory");
            }
            if (sequentialActionManagerFactory == null) {
                throw new ArgumentNullException("sequentialActionManagerFactory");
            }
            
            _logger = logger;
            AudioManager = audioManager;
            _mediaSet = mediaSet;
            _rectangleFactory = rectangleFactory;
            _graphicFactory = graphicFactory;
            _animationFactory = animationFactory;
            _textFactory = textFactory;
            _sequentialActionManagerFactory = sequentialActionManagerFactory;
            // Each instance gets its own action manager from the factory; OnObject is pointed back
            // at this object only as the last step of construction.
            SequentialActionManager = sequentialActionManagerFactory.Create();
            _movingClickableObjectSeed = movingClickableObjectSeed;
            IsCorrect = isCorrect;
            _isForegroundText = isForegroundText;
            ObjectId = objectId;

            // Root rectangle: every part below is created as its child, so moving or hiding the
            // root moves or hides all of them.
            _object = _rectangleFactory.Create();
            var hitBox = _rectangleFactory.Create();
            // The hit box size and offset come from the seed and do not depend on the size of any
            // graphic.
            hitBox.Width = movingClickableObjectSeed.HitBoxWidth;
            hitBox.Height = movingClickableObjectSeed.HitBoxHeight;
            hitBox.Location = movingClickableObjectSeed.HitBoxOffset;
            HitBox = hitBox;
            _backgroundName = backgroundName;
            _animationName = animationName;
            _foregroundName = foregroundName;
            _foregroundHighlightName = foregroundHighlightName;
            AudioSequences = audioSequences;
            if (!string.IsNullOrEmpty(backgroundName)) {
                BackgroundGraphic = _graphicFactory.Create(mediaSet, backgroundName, _object);
                // The background and the animation start downloading here; IsDownloaded later
                // waits for both.
                BackgroundGraphic.Download();
                BackgroundGraphic.Location = movingClickableObjectSeed.BackgroundGraphicOffset;
            }
            if (!string.IsNullOrEmpty(foregroundName)) {
                // A text foreground comes from the text factory and never gets a highlight; only a
                // graphic foreground can carry a highlight sprite.
                if (isForegroundText) {
                    ForegroundSprite = _textFactory.Create(foregroundName, _object);
                    ForegroundSprite.Location = movingClickableObjectSeed.ForegroundSpriteOffset;
                } else {
                    ForegroundSprite = _graphicFactory.Create(mediaSet, foregroundName, _object);
                    ForegroundSprite.Location = movingClickableObjectSeed.ForegroundSpriteOffset;
                    if (!String.IsNullOrEmpty(foregroundHighlightName)) {
                        // The highlight is a child of the foreground, placed at its origin and
                        // registered as its HighlightSprite, so it lies exactly over the
                        // foreground.
                        ForegroundHighlightSprite = _graphicFactory.Create(mediaSet, foregroundHighlightName,ForegroundSprite);
                        ((IGraphic)ForegroundSprite).HighlightSprite = ForegroundHighlightSprite;
                        ForegroundHighlightSprite.Location = new Point(0, 0);
                    }
                }
                
            }
            if (!string.IsNullOrEmpty(movingClickableObjectSeed.AttachedSpriteName)) {
                AttachedGraphic = _graphicFactory.Create(mediaSet, movingClickableObjectSeed.AttachedSpriteName, _object);
                AttachedGraphic.Location = movingClickableObjectSeed.AttachedSpriteOffset;
            }
            if (!string.IsNullOrEmpty(animationName)) {
                Animation = _animationFactory.Create(mediaSet, animationName, _object);
                Animation.Download();
                Animation.Location = movingClickableObjectSeed.AnimationOffset;
            }
            HitBox.ChangeParentTo(_object, false);
            HitBox.Pressed += HandleHitBoxPressed;
            // Start and end default to a far negative point, so the Reset below places the root
            // there until callers assign real locations.
            StartLocation = new Point(-10000, -10000);
            EndLocation = new Point(-10000, -10000);
            // Applies the seed's initial hit box, visibility and gray state before first use.
            Reset();
            SequentialActionManager.OnObject = this;
        }

        /// <summary>
        /// Clones another instance by rebuilding it from the same seed, factories and names, so the
        /// clone gets its own sprites. Event handlers are copied as delegate values: subscribers of
        /// the original also hear the copy, but handlers added to either one later do not reach the
        /// other. The chained constructor's Reset has already run with the far-negative
        /// StartLocation, so the copied StartLocation is applied to the root only at the next
        /// Reset.
        /// </summary>
        public MovingClickableObject(MovingClickableObject other) : this(other.GameObject, other._logger, other.AudioManager, other.IsCorrect, other._movingClickableObjectSeed, other._mediaSet, other._rectangleFactory, other._graphicFactory, other._animationFactory, other._textFactory, other._sequentialActionManagerFactory, other.ObjectId, other._backgroundName, other._animationName, other._foregroundName, other._foregroundHighlightName, other._isForegroundText, other.AudioSequences) {
            StartLocation = other.StartLocation;
            EndLocation = other.EndLocation;
            Clicked = other.Clicked;
            MoveCompleted = other.MoveCompleted;
            Downloaded = other.Downloaded;
        }

        public bool Visible {
            get { return _object.Visible; }
            set { _object.Visible = value; }
        }

        public IAudioManager AudioManager { get; private set; }
        public IList<AudioSequence> AudioSequences { get; private set; }
        public ISequentialActionManager SequentialActionManager { get; private set; }
        public IGraphic BackgroundGraphic { get; private set; }
        public IAnimation Animation { get; private set; }
        public ISprite ForegroundSprite { get; private set; }
        public ISprite ForegroundHighlightSprite { get; private set; }
        public IGraphic AttachedGraphic { get; private set; }
        public IRectangleSprite HitBox { get; private set; }
        public bool IsCorrect { get; set; }

        private bool _isValid = true;
        public bool IsValid {
            get { return _isValid; }
            set { _isValid = value; }
        }
        
        public string ObjectId { get; private set; }
        public Point Location { get { return _object.Location; } set { _object.Location = value; } }
        public Point StartLocation { get; set; }
        public Point EndLocation { get; set; }
        public bool IsMoving { get; internal set; }

        /// <summary>
        /// Detaches and disposes the attached graphic and nulls the property, so IsDownloaded stops
        /// waiting on it and repeated calls do nothing.
        /// </summary>
        public void ClearAttachedGraphic() {
            if (AttachedGraphic != null) {
                _object.Children.Remove(AttachedGraphic);
                AttachedGraphic.Dispose();
                AttachedGraphic = null;
            }
        }

        public void StartMoving(float velocity, Point start, Point end) {
            // Moves from the root's current location to end; start is used only to work out the
            // duration. The duration is distance*1000/velocity: for example, points 300 apart at
            // velocity 150 give 2000.
            _moveCompleted = _object.MoveTo(end, (float)(start.DistanceFrom(end) * 1000) / velocity);
            IsMoving = true;
        }

        public void StopMoving() {
            _object.StopMovement();
        }

        /// <summary>
        /// Returns the object to StartLocation and reapplies the seed's hit box, visibility and
        /// gray flags; it runs from the constructor and after each completed move. The animation is
        /// rewound to frame 0. The foreground must implement IGrayable for the casts below.
        /// _hasBeenClicked is not cleared here.
        /// </summary>
        public void Reset() {
            StopMoving();
            _object.Location = StartLocation;
            IsMoving = false;
            if (_movingClickableObjectSeed.HitBoxEnabled) {
                HitBox.Enable();
            } else {
                HitBox.Disable();
            }
            if (BackgroundGraphic != null) {
                BackgroundGraphic.Visible = _movingClickableObjectSeed.BackgroundGraphicVisible;
                if (_movingClickableObjectSeed.BackgroundGraphicGrayed) {
                    BackgroundGraphic.Gray();
                } else {
                    BackgroundGraphic.Ungray();
                }
            }
            if (Animation != null) {
                Animation.Seek(0, true);
                Animation.Visible = _movingClickableObjectSeed.AnimationVisible;
                if (_movingClickableObjectSeed.AnimationGrayed) {
                    Animation.Gray();
                } else {
                    Animation.Ungray();
                }
            }
            if (ForegroundSprite != null) {
                ForegroundSprite.Visible = _movingClickableObjectSeed.ForegroundSpriteVisible;
                if (_movingClickableObjectSeed.ForegroundSpriteGrayed) {
                    ((IGrayable)ForegroundSprite).Gray();
                } else {
                    ((IGrayable)ForegroundSprite).Ungray();
                }
                if (ForegroundSprite is IGraphic) {
                    ((IGraphic)ForegroundSprite).Unhighlight();
                }
            }
        }

        /// <summary>
        /// Only the first press raises Clicked; nothing clears the flag, so an instance responds to
        /// one click for its whole life.
        /// </summary>
        private void HandleHitBoxPressed(object sender, PressEventArgs args) {
            if (_hasBeenClicked) { return; }
            _hasBeenClicked = true;
            Clicked.RaiseEvent(this, new EventArgs());
        }

        /// <summary>
        /// The press handler is detached before the hit box is disposed, so a late press cannot
        /// raise Clicked during teardown.
        /// </summary>
        public override void Dispose() {
            if (_disposing) { return; }
            _disposing = true;
            HitBox.Pressed -= HandleHitBoxPressed;
            Animation.SafeDispose();
            BackgroundGraphic.SafeDispose();
            ForegroundSprite.SafeDispose();
            HitBox.SafeDispose();
            SequentialActionManager.Dispose();
            _object.SafeDispose();
            base.Dispose();
        }

        /// <summary>
        /// Runs each frame. A finished move first clears IsMoving, resets the object and raises
        /// MoveCompleted, whose handler may dispose this object. The download branch runs only
        /// while no Downloaded signal has been sent, a handler is attached and every part is
        /// downloaded.
        /// </summary>
        protected override void Update() {
            if (_disposing) { return; }
            if (_moveCompleted != null && IsMoving && _moveCompleted.IsFinished) {
                IsMoving = false;
                Reset();
                if (MoveCompleted != null) {
                    MoveCompleted(this, new EventArgs());
                }
            }
            if (_downloadSignaled || Downloaded == null || !IsDownloaded) { return; }
            if (ForegroundSprite != null) {
                // Scales the foreground to a height of 80 while keeping its aspect ratio. The zero
                // width is derived from the height: a natural size of 100x40 gives 80/40*100 =
                // 200, so the foreground is resized to 200x80. Y is already 80, so the second
                // branch is skipped.
                var naturalDimensions = new Point(0, 0);
                var scaledDimensions = new Point(0, 80);
                if (scaledDimensions.X.CompareTo(naturalDimensions.X) == 0) {
                    scaledDimensions.X = scaledDimensions.Y / ForegroundSprite.NaturalHeight * ForegroundSprite.NaturalWidth;
                }
                if (scaledDimensions.Y.CompareTo(naturalDimensions.Y) == 0) {
                    scaledDimensions.Y = scaledDimensions.X / ForegroundSprite.NaturalWidth * ForegroundSprite.NaturalHeight;
                }
                ForegroundSprite.Resize(scaledDimensions.X, scaledDimensions.Y);
            }
            // Set before raising, so later frames do not repeat the resize or the event.
            _downloadSignaled = true;
            Downloaded(this, new EventArgs());
        }
        #region IDownloadable
        /// <summary>
        /// True only when every part that is present reports downloaded. A text foreground is not
        /// an IGraphic and is not waited on. After Dispose, or without a GameObject, it reports
        /// true.
        /// </summary>
        public bool IsDownloaded {
            get {
                var downloaded = true;
                if (_disposing || GameObject == null) { return downloaded; }
                if (ForegroundSprite is IGraphic) {
                    downloaded &= ((IGraphic)ForegroundSprite).IsDownloaded;
                }
                if (ForegroundHighlightSprite != null && ForegroundHighlightSprite is IGraphic) {
                    downloaded &= ((IGraphic)ForegroundHighlightSprite).IsDownloaded;
                }
                if (AttachedGraphic != null) {
                    downloaded &= AttachedGraphic.IsDownloaded;
                }
                if (BackgroundGraphic != null) {
                    downloaded &= BackgroundGraphic.IsDownloaded;
                }
                if (Animation != null) {
                    downloaded &= Animation.IsDownloaded;
                }
                return downloaded;
            }
        }

        /// <summary>
        /// Returns a new DownloadWaitEvent built over this object on each call.
        /// </summary>
        public DownloadWaitEvent Download() {
            return new DownloadWaitEvent(this);
        }

        public IMediaElementLoader MediaElementLoader { get; private set; }
        #endregion
        #endregion
    }
}
