/*
 * Builds a draggable answer box around a rectangle sprite that acts as parent and hit area for a
 * drop shadow, a highlight and a subclass-supplied graphic or animation. Callers create a box,
 * wait on Download, set Location and ZIndex, and then call Initialize to wire up children, press
 * handlers and the flash timer. Presses on the rectangle raise the box's own events with the box
 * as sender. While dragging, the box follows the pointer. On release it slides back to the
 * position last set through Location, unless it is both Picked and Correct. A repeating timer
 * toggles the highlight for flashing, and Dispose releases the timer and sprites.
 */
using System;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.SillyAnimals
{
    /// <summary>
    /// Describes one box: its rectangle, the media names of its shadow, highlight, sprite and
    /// sound, and whether it is a right answer.
    /// </summary>
    public class OptionBoxData
    {
        public Rect BoxRect { get; set; }
        public string BoxDropShadowName { get; set; }
        public string BoxHighlightName { get; set; }
        public string BoxSpriteName { get; set; }
        public string BoxAudioName { get; set; }
        public bool Correct { get; set; }
    }

    /// <summary>
    /// Subclasses supply the box sprite and must call InitializeWithBoxSprite from Initialize.
    /// </summary>
    public abstract class OptionBox
    {
        /// <summary>
        /// Raised z-order used while a box is being pressed or dragged, so it draws above other
        /// boxes; the stored home z-order is restored once the box settles.
        /// </summary>
        private const int PressedZIndex = 50;
        private readonly IRectangleSprite _boxRectangle;
        private readonly IGraphic _boxDropShadow;
        private readonly IGraphic _boxHighlight;
        /// <summary>
        /// Only the public Location setter updates this; dragging moves the rectangle directly, so
        /// the slide-back target stays where the box was placed.
        /// </summary>
        private Point _homeLocation;
        private IActivityTimer _flashTimer;
        private EventHandler<PressEventArgs> _pressBegan;
        private EventHandler<PressEventArgs> _pressMoved;
        private EventHandler<PressEventArgs> _pressEnded;
        private int _homeZIndex;
        public IAudio BoxAudio { get; set; }
        public bool Correct { get; set; }
        public bool Picked { get; set; }

        public abstract bool IsGrayed { get; }
        public abstract void Initialize();
        public abstract void GrayBoxSprite();

        public IGraphic test_Graphic { get { return _boxDropShadow; } }
        public bool test_IsGrayed { get { return IsGrayed; } }

        /// <summary>
        /// Handlers are kept in private delegates so that the events can be raised with this box,
        /// not the inner rectangle, as sender.
        /// </summary>
        public event EventHandler<PressEventArgs> PressBegan
        {
            add
            {
                _pressBegan += value;
            }

            remove
            {
                _pressBegan -= value;
            }
        }

        public event EventHandler<PressEventArgs> PressMoved
        {
            add
            {
                _pressMoved += value;
            }

            remove
            {
                _pressMoved -= value;
            }
        }

        public event EventHandler<PressEventArgs> PressEnded
        {
            add
            {
                _pressEnded += value;
            }

            remove
            {
                _pressEnded -= value;
            }
        }

        protected OptionBox(IMediaSet mediaSet, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAudioFactory audioFactory, IActivityTimerFactory timerFactory, OptionBoxData boxData)
        {
            _boxRectangle = rectangleFactory.Create(boxData.BoxRect);
            _boxDropShadow = graphicFactory.Create(mediaSet, boxData.BoxDropShadowName);
            _boxHighlight = graphicFactory.Create(mediaSet, boxData.BoxHighlightName);
            _flashTimer = timerFactory.Create();
            // The sound is created as optional, so a box may carry no audio file.
            BoxAudio = audioFactory.Create(mediaSet, boxData.BoxAudioName,
                AudioType._Sound, AudioRequirement.Optional);
            Correct = boxData.Correct; 
        }

        public Point Location
        {
            get
            {
                return _boxRectangle.Location;
            }

            set
            {
                _boxRectangle.Location = value;
                _homeLocation = value;
            }
        }

        /// <summary>
        /// Write-only. It also records the value that BoxRectangleMoveCompleted restores after a
        /// press.
        /// </summary>
        public int ZIndex
        {
            set 
            {
                _boxRectangle.ZIndex = value;
                _homeZIndex = value;
            }
        }

        public virtual WaitEvent[] Download()
        {
            return new[]{BoxAudio.Download(), _boxDropShadow.Download(), _boxHighlight.Download()};
        }

        /// <summary>
        /// Each child is centred by subtracting its relative centre from the rectangle's. With a
        /// rectangle centre of (60,40) and a shadow centre of (70,50), the shadow sits at
        /// (-10,-10). The children are then parented to the rectangle so that they move with it.
        /// </summary>
        protected void InitializeWithBoxSprite(ISprite boxSprite, bool fillRect = false)
        {
            _boxRectangle.Enable();
            // Subclasses with a transparent sprite can ask for a white fill behind it.
            if(fillRect) _boxRectangle.SetColor(Colors.White);
            
            _boxRectangle.PressBegan += BoxPressBegan;
            _boxRectangle.PressMoved += BoxPressMoved;
            _boxRectangle.PressEnded += BoxPressEnded;

            // Shadow and highlight get z-order -1.
            _boxDropShadow.ZIndex = -1;
            _boxDropShadow.Location = _boxRectangle.ScreenRect.RelativeCenter - _boxDropShadow.ScreenRect.RelativeCenter;
            _boxDropShadow.ChangeParentTo(_boxRectangle, false);

            _boxHighlight.ZIndex = -1;
            _boxHighlight.Location = _boxRectangle.ScreenRect.RelativeCenter - _boxHighlight.ScreenRect.RelativeCenter;
            _boxHighlight.Visible = false;
            _boxHighlight.ChangeParentTo(_boxRectangle, false);

            // The sprite is fitted to the rectangle first, then the rectangle takes the sprite's
            // resulting size, so the hit area matches what is drawn.
            boxSprite.Resize(_boxRectangle.Width, _boxRectangle.Height, false, true, false);
            boxSprite.Location = _boxRectangle.ScreenRect.RelativeCenter - boxSprite.ScreenRect.RelativeCenter;
            boxSprite.ChangeParentTo(_boxRectangle, false);

            _boxRectangle.Width = boxSprite.Width;
            _boxRectangle.Height = boxSprite.Height;

            // Each pulse flips highlight visibility, so one full on-and-off cycle takes two
            // 250-interval pulses.
            _flashTimer.Interval = 250;
            _flashTimer.Repeats = true;
            _flashTimer.ActivityTimerEventHandler += FlashTimePulsed;
        }

        private void BoxPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            _boxRectangle.ZIndex = PressedZIndex;
            _pressBegan.RaiseEvent(this, pressEventArgs);
        }

        /// <summary>
        /// The event is raised before Picked is checked, so a handler that sets Picked during this
        /// call decides whether the box slides home or stays put.
        /// </summary>
        private void BoxPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            _pressEnded.RaiseEvent(this, pressEventArgs);
            if(!Picked || !Correct)
            {
                _boxRectangle.SlideTo(_homeLocation, 500);
                _boxRectangle.MoveCompleted += BoxRectangleMoveCompleted;
            }
            else
            {
                // No slide is started here, so the handler is called directly to restore the
                // z-order at once.
                BoxRectangleMoveCompleted(_boxRectangle,null);
            }
        }

        private void BoxPressMoved(object sender, PressEventArgs pressEventArgs)
        {
            // Centres the box under the pointer: with the pointer at (300,200) and a relative
            // centre of (50,40), the rectangle moves to (250,160).
            _boxRectangle.Location = pressEventArgs.Point - _boxRectangle.ScreenRect.RelativeCenter;
            _pressMoved.RaiseEvent(this, pressEventArgs);
        }

        /// <summary>
        /// Unsubscribes itself so that each slide restores the z-order only once. On the direct
        /// call, removing a handler that was never added does nothing.
        /// </summary>
        private void BoxRectangleMoveCompleted(object sender, EventArgs e)
        { 
            _boxRectangle.MoveCompleted -= BoxRectangleMoveCompleted;
            _boxRectangle.ZIndex = _homeZIndex;
        }

        private void FlashTimePulsed(object sender, ActivityTimerEventArgs e)
        {
            _boxHighlight.Visible = !_boxHighlight.Visible;
        }

        public bool IsCollidingWith(ISprite sprite)
        {
            return _boxRectangle.IsCollidingWith(sprite);
        }

        public void Disable()
        {
           _boxRectangle.Disable();
        }

        public virtual void Dispose()
        {
            _flashTimer.Dispose();
            _boxRectangle.Dispose();
            _boxDropShadow.Dispose();
            BoxAudio = null;
        }

        public void StartFlashing()
        {
            _flashTimer.Start();
        }

        /// <summary>
        /// Hiding the highlight after stopping leaves the box unlit whatever phase the flash was
        /// in.
        /// </summary>
        public void StopFlashing()
        {
            _flashTimer.Stop();
            Unhighlight();
        }

        public void Highlight()
        {
            _boxHighlight.Visible = true;
        }

        public void Unhighlight()
        {
            _boxHighlight.Visible = false;
        }
    }

    /// <summary>
    /// Box whose content is a static graphic loaded by BoxSpriteName.
    /// </summary>
    public class GraphicOptionBox : OptionBox
    {
        private readonly IGraphic _boxGraphic;

        public override bool IsGrayed
        {
            get { return _boxGraphic.IsGrayed; }
        }

        public GraphicOptionBox(IMediaSet mediaSet, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory,
            IAudioFactory audioFactory, IActivityTimerFactory timerFactory, OptionBoxData boxData)
                : base(mediaSet, rectangleFactory, graphicFactory, audioFactory, timerFactory, boxData)
        {
            _boxGraphic = graphicFactory.Create(mediaSet, boxData.BoxSpriteName);
        }

        public override void GrayBoxSprite()
        {
            _boxGraphic.Gray();
        }

        /// <summary>
        /// Releases its own graphic before the base parts.
        /// </summary>
        public override void Dispose()
        {
            _boxGraphic.Dispose();
            base.Dispose();
        }

        public override void Initialize()
        {
            InitializeWithBoxSprite(_boxGraphic);
        }

        /// <summary>
        /// Adds the graphic's wait event to the base's three for sound, shadow and highlight.
        /// </summary>
        public override WaitEvent[] Download()
        {
            var result = base.Download().ToList();
            result.Add(_boxGraphic.Download());
            return result.ToArray();
        }
    }

    /// <summary>
    /// Box whose content is an animation loaded by BoxSpriteName; Play and Stop control it
    /// directly.
    /// </summary>
    public class AnimationOptionBox : OptionBox
    {
        private readonly IAnimation _boxAnimation;

        public override bool IsGrayed
        {
            get { return _boxAnimation.IsGrayed; }
        }

        public AnimationOptionBox(IMediaSet mediaSet, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory,
            IAnimationFactory animationFactory, IAudioFactory audioFactory, IActivityTimerFactory timerFactory, OptionBoxData boxData)
                : base(mediaSet, rectangleFactory, graphicFactory, audioFactory, timerFactory, boxData)
        {
            _boxAnimation = animationFactory.Create(mediaSet, boxData.BoxSpriteName);
        }

        public override void GrayBoxSprite()
        {
            _boxAnimation.Gray();
        }

        /// <summary>
        /// Passes true so that the rectangle gets a white fill behind the animation. Looping is set
        /// after the base setup.
        /// </summary>
        public override void Initialize()
        {
            InitializeWithBoxSprite(_boxAnimation, true);
            _boxAnimation.Loop = true;
        }

        public override WaitEvent[] Download()
        {
            var result = base.Download().ToList();
            result.Add(_boxAnimation.Download());
            return result.ToArray();
        }

        public override void Dispose()
        {
            _boxAnimation.Dispose();
            base.Dispose();
        }

        public void Play()
        {
            _boxAnimation.Play(true);
        }

        public void Stop()
        {
            _boxAnimation.Stop();
        }
    }
}
