/*
 * Wraps one draggable word ball: a rectangle sprite carries a background graphic, which carries
 * the word text and an icon, so moving, resizing or hiding the rectangle acts on the whole ball.
 * An outside timer drives bouncing by calling Move, which steps through the points and ease types
 * from AddMovingPoints and plays the sound from AddBounceNoise, so both must be set before the
 * timer fires. PlaceTextAndIcons sets Size, which ResizeToFitInBasket and AdjustLocation then
 * read.
 */
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.AClasificarPractica
{
    public class Ball
    {
        private const int IconOffset = 12;
        public readonly string Category;
        public IRectangleSprite CollidingRect;
        public IAudio WordAudio;
        public int NumTries;
        private readonly IGraphic _background;
        private readonly IGraphic _icon;
        public readonly IText Text;
        public string Size = "normal";
        private Point[] _movingPoints;
        private Interface.Enum.EaseType[] _easeTypes;
        private int _lastMovingPoint;
        private int _lastEaseType;
        public float MovingMillis;
        public IActivityTimer MoveBallTimer;
        private IAudioManager _aManager;
        private IAudio _bounceSfx;
        /// <summary>
        /// When true, the next Move call repeats the current point instead of advancing, which lets
        /// ResumeBouncing restart an interrupted segment.
        /// </summary>
        private bool _midBounce;
        public bool Sorted = false;
        public Ball(IGraphic background, IGraphic icon, IText text, IAudio audio, IRectangleSprite rect, string category)
        {
            _background = background;
            _icon = icon;
            Text = text;
            CollidingRect = rect;
            Category = category;
            WordAudio = audio;
            // The parenting order makes the rectangle the root, so later moves and visibility
            // changes on CollidingRect carry the background, text and icon along.
            _background.ChangeParentTo(CollidingRect, false);
            Text.ChangeParentTo(_background, false);
            _icon.ChangeParentTo(_background, false);
            _background.Location = Point.Origin;
            _background.HighlightEffect = new GlowEffect { GlowColor = Colors.Yellow, GlowAmount = .008f };
        }

        public void AddBounceNoise(IAudioManager aManager, IAudio audio)
        {
            _aManager = aManager;
            _bounceSfx = audio;
        }
        public WaitEvent ResizeToFitInBasket(double width, double height, int milliseconds)
        {
            Text.FontSize = 12;
            Text.MoveTo(new Point(0, 10), milliseconds);
            // Size chooses how much of the icon is subtracted from the centre: a third for normal,
            // 1/2.5 for small, a quarter for large. For example, width 100 and icon width 60 give
            // iconX 50 - 20 = 30 when normal.
            var iconX = width / 2 - _icon.Width/3;
            var iconY = height / 2 - _icon.Height/3 + IconOffset/2;
            if (Size == "small")
            {
                iconX = width / 2 - _icon.Width / 2.5;
                iconY = height / 2 - _icon.Height / 2.5 + IconOffset - 2;
            }
            else if (Size == "large")
            {
                iconX = width / 2 - _icon.Width / 4;
                iconY = height / 2 - _icon.Height / 4 + IconOffset/2;
            }
            _icon.MoveTo(new Point(iconX, iconY), milliseconds);
            // Only the rectangle's resize is returned, so waiting on it does not wait for the text
            // or icon moves, which run for the same duration.
            return CollidingRect.ResizeTo(width, height, milliseconds);
        }

        public void RemoveText()
        {
            Text.Visible = false;
            var iconX = _background.Width / 2 - _icon.Width / 2;
            var iconY = _background.Height / 2 - _icon.Height / 2 ;
            _icon.Location = new Point(iconX, iconY);
        }

        public void AdjustLocation()
        {
            if (Sorted)
                return;
            // The ball is disabled here even when no move is needed; ResumeBouncing enables it
            // again.
            Disable();
            var limit = 365;
            if (Size == "small")
                limit = 380;
            else if (Size == "large")
                limit = 300;
            // ScreenY is compared with the limit, but the move sets the rectangle's own Y to the
            // limit and keeps its X.
            if (CollidingRect.ScreenY > limit)
            {
                CollidingRect.MoveTo(new Point(CollidingRect.X, limit), 200);
            }
        }

        public void ResumeBouncing()
        {
            if (Sorted)
                return;
            _midBounce = true;
            MoveBallTimer.Resume();
            Enable();
        }

        public void PlaceTextAndIcons()
        {
            Text.X = 0;
            Text.Width = _background.Width;
            Text.TextAlignment = TextAlignment.Center;
            // Size is taken from the background's media name, with large checked before small;
            // otherwise Size keeps its current value.
            if (_background.MediaName.Contains("large"))
            {
                _icon.Resize(CalculateResizeFactor(100), true);
                Text.Y = IconOffset + 13;
                Size = "large";
            }
            else if (_background.MediaName.Contains("small"))
            {
                _icon.Resize(CalculateResizeFactor(60), true);
                Text.Y = 10;
                Size = "small";
            }
            else
            {
                _icon.Resize(CalculateResizeFactor(75), true);
                Text.Y = 18;
            }
            // The icon is centred horizontally, and centred vertically then pushed IconOffset (12)
            // lower.
            _icon.X = _background.Width / 2 - _icon.Width / 2;
            _icon.Y = _background.Height / 2 - _icon.Height / 2 + IconOffset;
        }
        private double CalculateResizeFactor(int desiredLength)
        {
            // Returns the smaller of desiredLength over height and over width, so the icon's
            // longer side is the one brought to desiredLength. For example, a 200 wide, 100 high
            // icon with 100 gives 1 and 0.5, so 0.5.
            var xFactor = desiredLength / _icon.Height;
            var yFactor = desiredLength / _icon.Width;
            if (xFactor < yFactor)
                return xFactor;
            return yFactor;
        }
        public void SpeedUp()
        {
            // Steps down by 200 ms only while above 800, so the final value depends on the start:
            // 1000 stops at 800, while 900 goes on to 700. The timer interval is updated at once.
            if (MovingMillis > 800)
            {
                MovingMillis -= 200f;
                MoveBallTimer.Interval = (int)MovingMillis;
            }
        }
        public Point InitialBounce()
        {
            // Point 1 is the first target Move goes to, since the index starts at 0 and is
            // incremented before use.
            return _movingPoints[1];
        }
        public void SlowDown()
        {
            // Ceiling of 1500 ms per segment; like SpeedUp, each step updates the timer interval
            // at once.
            if (MovingMillis < 1500)
            {
                MovingMillis += 200f;
                MoveBallTimer.Interval = (int)MovingMillis;
            }
        }
        public void AddMovingPoints(Point[] points, Interface.Enum.EaseType[] eTypes)
        {
            _movingPoints = points;
            _easeTypes = eTypes;
        }
        internal void Move(object sender, ActivityTimerEventArgs e)
        {
            // Both indices advance together but wrap separately, so the point and ease arrays may
            // differ in length. The bounce sound plays whenever the point index becomes even,
            // checked before wrapping: with four points it plays on reaching 2 and on reaching 4,
            // which then wraps to 0.
            if (!_midBounce)
            {
                _lastMovingPoint++;
                _lastEaseType++;
                if (_lastMovingPoint % 2 == 0)
                {
                    _aManager.PlaySfx(_bounceSfx, 0.5f, false, false);
                }
            }
            // Cleared after one use, so only the first tick after ResumeBouncing repeats a point.
            _midBounce = false;
            if (_lastMovingPoint == _movingPoints.Length)
            {
                _lastMovingPoint = 0;
            }
            if (_lastEaseType == _easeTypes.Length)
                _lastEaseType = 0;
            CollidingRect.MoveTo(_movingPoints[_lastMovingPoint], MovingMillis, _easeTypes[_lastEaseType]);
        }
        public void HighlightEffect(GlowEffect gEffect)
        {
            _background.HighlightEffect = gEffect;
        }
        public void Opacity(double opacity)
        {
            _background.Opacity = opacity;
            _icon.Opacity = opacity;
            Text.Opacity = opacity;

        }
        public WaitEvent FadeOut(float millis, int delay = 0)
        {
            _icon.FadeOut(millis, delay);
            Text.FadeOut(millis, delay);
            // Icon and text fade alongside, but only the background's event is returned.
            return _background.FadeOut(millis, delay);
        }
        /// <summary>
        /// Text is faded in, as in FadeOut; the returned event tracks only the background.
        /// </summary>
        public WaitEvent FadeIn(float millis, int delay = 0)
        {
            _icon.FadeIn(millis, delay);
            Text.FadeIn(millis, delay);
            return _background.FadeIn(millis, delay);
        }
        public void StartFlashing()
        {
            _background.StartFlashing();
        }
        public void StopFlashing()
        {
            _background.StopFlashing();
        }
        public void StopMovement()
        {
            CollidingRect.StopMovement();
        }
        public void Zindex(int z)
        {
            CollidingRect.ZIndex = z;
        }
        public void MakeInvisible()
        {
            CollidingRect.Visible = false;
        }
        public void MakeVisible()
        {
            CollidingRect.Visible = true;
        }
        public void Enable()
        {
            CollidingRect.Enable();
            CollidingRect.Dragging.IsEnabled = true;
        }
        public void Disable()
        {
            CollidingRect.Disable();
            CollidingRect.Dragging.IsEnabled = false;
        }
        public Point GetLocation()
        {
            return CollidingRect.Location;
        }
        public void SetLocation(Point location)
        {
            CollidingRect.Location = location;
        }
        public WaitEvent MoveTo(Point point, float millis, EaseType easeType = EaseType.Linear, int delay = 0)
        {
            return CollidingRect.MoveTo(point, millis, easeType, delay);
        }
        public void Highlight()
        {
            _background.Highlight();
        }
        public void Unhighlight()
        {
            _background.Unhighlight();
        }
    }
}
