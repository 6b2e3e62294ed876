using System;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.MatchItUp
{
    /// <summary>
    /// A balloon carrying one word: its sprite with a highlight, its string, the pop animation and
    /// the word's audio and definition. It can wander around where it is or drift upwards, and a
    /// press on it raises Pressed and is remembered: the first (IntroPressed) hears the
    /// definition, a later one (AnswerPressed, until Reset) answers. A balloon held down stays
    /// where it is.
    /// </summary>
    public class Balloon : IDisposable
    {
        /// <summary>
        /// Milliseconds between two wandering steps.
        /// </summary>
        private const int WanderIntervalMs = 50;

        /// <summary>
        /// How far a balloon bobs up and down from its place while it wanders in place, and the
        /// steps one bob takes.
        /// </summary>
        private const double WanderRadius = 4;
        private const int WanderSteps = 60;

        /// <summary>
        /// Pixels a balloon rises per step at speed 0; each speed increment adds one more.
        /// </summary>
        private const double BaseRiseStep = 2;

        private IActivityTimer _wanderTimer;
        private Point _home;
        private Point _upwardsTarget;
        private bool _wanderingInPlace;
        private int _wanderStep;
        private bool _held;
        private double _riseStep;

        public IGraphic BalloonSprite { get; set; }

        public IGraphic BalloonHighlightSprite { get; set; }

        public IGraphic TightString { get; set; }

        public IGraphic LooseString { get; set; }

        public IAnimation BalloonPop { get; set; }

        public IAudio PopAudio { get; set; }

        public IText Word { get; set; }

        public IAudio WordAudio { get; set; }

        public string Definition { get; set; }

        public IAudio DefinitionAudio { get; set; }

        public IRandomFactory RandomFactory { get; set; }

        /// <summary>
        /// True once the balloon was pressed while its definition could be heard.
        /// </summary>
        public bool IntroPressed { get; private set; }

        /// <summary>
        /// True once the balloon was pressed as an answer, until Reset.
        /// </summary>
        public bool AnswerPressed { get; private set; }

        public bool IsWanderingUpwards { get; private set; }

        public event EventHandler<PressEventArgs> Pressed;

        public Point Location
        {
            get { return BalloonSprite.Location; }
            set
            {
                BalloonSprite.Location = value;
                _home = value;
            }
        }

        public int ZIndex
        {
            get { return BalloonSprite.ZIndex; }
            set { BalloonSprite.ZIndex = value; }
        }

        /// <summary>
        /// Puts the word, the strings and the pop animation on the balloon, and makes the timer
        /// that moves it while it wanders.
        /// </summary>
        public void Initialize(IActivityTimerFactory timerFactory)
        {
            BalloonSprite.HighlightSprite = BalloonHighlightSprite;
            BalloonHighlightSprite.ChangeParentTo(BalloonSprite);
            TightString.ChangeParentTo(BalloonSprite);
            LooseString.ChangeParentTo(BalloonSprite);
            BalloonPop.ChangeParentTo(BalloonSprite);
            BalloonPop.Visible = false;
            Word.ChangeParentTo(BalloonSprite);
            Word.Width = BalloonSprite.Width;
            Word.TextAlignment = TextAlignment.Center;
            Word.Location = new Point(0, BalloonSprite.Height / 3);
            TightString.Location = new Point(BalloonSprite.Width / 2, BalloonSprite.Height);
            TightString.Visible = true;
            BalloonSprite.Disable();
            BalloonSprite.Pressed += OnBalloonPressed;
            BalloonSprite.PressBegan += OnBalloonPressBegan;
            BalloonSprite.PressEnded += OnBalloonPressEnded;

            _wanderTimer = timerFactory.Create(WanderIntervalMs, OnWanderTimer, true);
        }

        /// <summary>
        /// Points the tight string from the bottom of the balloon toward the anchor.
        /// </summary>
        public void PointTightStringToward(Point anchor)
        {
            var from = BalloonSprite.ScreenLocation + new Point(BalloonSprite.Width / 2, BalloonSprite.Height);
            var degrees = Math.Atan2(anchor.X - from.X, anchor.Y - from.Y) * 180 / Math.PI;
            TightString.Rotate(-degrees, false);
        }

        public WaitEvent SlideTo(Point point, int milliseconds)
        {
            _home = point;
            return BalloonSprite.SlideTo(point, milliseconds);
        }

        public void Enable()
        {
            BalloonSprite.Enable();
        }

        public void Disable()
        {
            BalloonSprite.Disable();
        }

        public void Gray()
        {
            BalloonSprite.Gray();
            BalloonSprite.Disable();
        }

        public void StartFlashing()
        {
            BalloonSprite.StartFlashing();
        }

        public void StopFlashing()
        {
            BalloonSprite.StopFlashing();
        }

        public WaitEvent FadeOut(int milliseconds)
        {
            return BalloonSprite.FadeOut(milliseconds);
        }

        /// <summary>
        /// Hides the balloon and plays its pop in its place.
        /// </summary>
        public WaitEvent Pop()
        {
            StopWandering();
            BalloonSprite.Opacity = 0;
            Word.Visible = false;
            TightString.Visible = false;
            BalloonPop.Visible = true;
            return BalloonPop.Play();
        }

        public void UnPop()
        {
            BalloonPop.Visible = false;
            BalloonPop.Rewind();
            Word.Visible = true;
            TightString.Visible = true;
        }

        /// <summary>
        /// Makes the balloon whole, visible and ungrayed again and forgets an answer press.
        /// </summary>
        public void Reset()
        {
            StopWandering();
            AnswerPressed = false;
            BalloonSprite.Ungray();
            BalloonSprite.Opacity = 1;
            BalloonSprite.Visible = true;
        }

        public void StartWanderingInPlace()
        {
            _home = BalloonSprite.Location;
            _wanderStep = RandomFactory.Next(WanderSteps);
            _wanderingInPlace = true;
            IsWanderingUpwards = false;
            _wanderTimer.Start();
        }

        public void StopWanderingInPlace()
        {
            _wanderingInPlace = false;
            if (!IsWanderingUpwards)
            {
                _wanderTimer.Stop();
            }
        }

        /// <summary>
        /// Drifts the balloon to the target above the screen; each speed increment makes it rise
        /// faster.
        /// </summary>
        public void StartWanderingUpwards(Point target, int speedIncrement)
        {
            _wanderingInPlace = false;
            _upwardsTarget = target;
            _riseStep = BaseRiseStep + speedIncrement;
            IsWanderingUpwards = true;
            _wanderTimer.Start();
        }

        public void StopWandering()
        {
            _wanderingInPlace = false;
            IsWanderingUpwards = false;
            if (_wanderTimer != null)
            {
                _wanderTimer.Stop();
            }
        }

        public void Dispose()
        {
            StopWandering();
            if (_wanderTimer != null)
            {
                _wanderTimer.Dispose();
            }
            BalloonSprite.Pressed -= OnBalloonPressed;
            BalloonSprite.PressBegan -= OnBalloonPressBegan;
            BalloonSprite.PressEnded -= OnBalloonPressEnded;
            BalloonSprite.Dispose();
        }

        /// <summary>
        /// The first press hears the definition; every later one is an answer.
        /// </summary>
        private void OnBalloonPressed(object sender, PressEventArgs e)
        {
            AnswerPressed = IntroPressed;
            IntroPressed = true;
            var pressed = Pressed;
            if (pressed != null)
            {
                pressed(this, e);
            }
        }

        private void OnBalloonPressBegan(object sender, PressEventArgs e)
        {
            _held = true;
        }

        private void OnBalloonPressEnded(object sender, PressEventArgs e)
        {
            _held = false;
        }

        private void OnWanderTimer(object sender, ActivityTimerEventArgs e)
        {
            if (_held)
            {
                return;
            }
            if (IsWanderingUpwards)
            {
                var location = BalloonSprite.Location;
                var dx = _upwardsTarget.X - location.X;
                var dy = _upwardsTarget.Y - location.Y;
                var distance = Math.Sqrt(dx * dx + dy * dy);
                if (distance <= _riseStep)
                {
                    BalloonSprite.Location = _upwardsTarget;
                    StopWandering();
                    return;
                }
                BalloonSprite.Location = new Point(location.X + dx / distance * _riseStep, location.Y + dy / distance * _riseStep);
            }
            else if (_wanderingInPlace)
            {
                _wanderStep = (_wanderStep + 1) % WanderSteps;
                BalloonSprite.Location = new Point(_home.X, _home.Y + Math.Sin(2 * Math.PI * _wanderStep / WanderSteps) * WanderRadius);
            }
        }
    }
}
