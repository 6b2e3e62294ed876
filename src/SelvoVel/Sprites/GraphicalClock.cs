/*
 * Lays out two or three GraphicalCounter children with colon graphics between them and keeps them
 * showing a TimeSpan. Start registers Tick with the state manager, which adds each frame's time
 * and steps the TimeSpan by whole seconds. Stop unregisters it. SetTime records both the shown
 * time and the start time that Reset goes back to. ShowTime is the single place the counters are
 * updated, so every change to the time goes through it.
 */
using System;
using System.Linq;
using QuaviTix;
using QuaviTix.Effects;
using Uniject.ActivityFramework;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A clock shown with digit graphics ("clock_0" ... "clock_9" and "clock_colon"), as minutes
    /// and seconds, with hours in front when asked. Started, it counts up from its time or down to
    /// zero, a second at a time.
    /// </summary>
    public class GraphicalClock : Sprite, IGraphicalClock
    {
        private const string DigitPrefix = "clock_";
        /// <summary>
        /// Digit width in pixels. Each counter gets two digits plus one digit's width of gap for
        /// the colon.
        /// </summary>
        private const int DigitOffset = 16;

        private readonly FlashManager _flashManager;
        private readonly bool _countUp;
        private readonly bool _showHours;
        private readonly GraphicalCounter _hours;
        private readonly GraphicalCounter _minutes;
        private readonly GraphicalCounter _seconds;
        private readonly IGraphic[] _colons;
        private TimeSpan _time;
        private TimeSpan _startTime;
        /// <summary>
        /// Seconds of frame time not yet turned into a tick; it is below one after each Tick.
        /// </summary>
        private double _elapsed;

        public GraphicalClock(IGraphicFactory graphicFactory, IMediaSet mediaSet, IImageController imageController, bool countUp, bool showHours, FlashManager flashManager,
            ILayoutManager layoutManager, TweenFactory tweenFactory, StateManager stateManager)
            : base("GraphicalClock", null, imageController, layoutManager, tweenFactory, stateManager)
        {
            _flashManager = flashManager;
            _countUp = countUp;
            _showHours = showHours;
            imageController.InitializeEmpty();

            // Running x position. Each CreateCounter call places a counter here and moves it on by
            // 48, so the clock is 96 wide without hours and 144 with them.
            var x = 0;
            if (_showHours)
            {
                _hours = CreateCounter(graphicFactory, mediaSet, imageController, ref x);
            }
            _minutes = CreateCounter(graphicFactory, mediaSet, imageController, ref x);
            _seconds = CreateCounter(graphicFactory, mediaSet, imageController, ref x);

            _colons = new IGraphic[_showHours ? 2 : 1];
            for (int i = 0; i < _colons.Length; i++)
            {
                _colons[i] = graphicFactory.Create(mediaSet, DigitPrefix + "colon", this);
                // The first colon follows the hours when they are shown, otherwise the minutes;
                // the second colon follows the minutes.
                var counter = i == 0 && _showHours ? _hours : _minutes;
                // Placed two digits past its counter: a counter at x 48 puts its colon at 80.
                _colons[i].Location = new Point(counter.X + 2 * DigitOffset, 0);
            }

            Width = x;
            Height = DigitOffset * 2;
            ShowTime();
        }

        private GraphicalCounter CreateCounter(IGraphicFactory graphicFactory, IMediaSet mediaSet, IImageController imageController, ref int x)
        {
            // A minimum of two digits gives zero-padded fields. With waitForDownload false, no
            // wait for the digits is registered with the state manager.
            var counter = (GraphicalCounter)graphicFactory.CreateGraphicalCounter(mediaSet, DigitPrefix, new Point(x, 0), 0, DigitOffset, 2, true, false);
            // Moved under the clock so the counters become its Children, which IsDownloaded and
            // Digits rely on.
            counter.ChangeParentTo(this);
            x += 3 * DigitOffset;
            return counter;
        }

        public override SpriteType SpriteType
        {
            get { return SpriteType.Graphic; }
        }

        public override int NaturalWidth
        {
            get { return (int)Width; }
        }

        public override int NaturalHeight
        {
            get { return (int)Height; }
        }

        public bool IsRunning { get; private set; }

        public override bool IsDownloaded
        {
            get { return Children.All(child => child.IsDownloaded); }
        }

        public void Start()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;
            // Any partial second left from an earlier run is dropped.
            _elapsed = 0;
            StateManager.RegisterAction(Tick);
        }

        public void Stop()
        {
            IsRunning = false;
            StateManager.UnRegisterAction(Tick);
        }

        /// <summary>
        /// Stops and goes back to the time it was last set to.
        /// </summary>
        public void Reset()
        {
            Stop();
            _time = _startTime;
            ShowTime();
        }

        /// <summary>
        /// Shows the time given as GeTime gives it ("m:ss" or "h:mm:ss"); anything else is zero.
        /// </summary>
        public void SetTime(string time)
        {
            TimeSpan parsed;
            // Null becomes an empty string, which fails to parse and so gives zero.
            var parts = (time ?? string.Empty).Split(':');
            if (parts.Length == 2)
            {
                // TimeSpan reads two parts as hours and minutes, so "5:07" is made "0:5:07", which
                // is five minutes seven seconds.
                time = "0:" + time;
            }
            _time = TimeSpan.TryParse(time, out parsed) ? parsed : TimeSpan.Zero;
            _startTime = _time;
            ShowTime();
        }

        public string GeTime()
        {
            // Without hours, the minutes field carries total minutes, so 75 minutes 30 seconds
            // reads "75:30".
            return _showHours
                ? string.Format("{0}:{1:00}:{2:00}", (int)_time.TotalHours, _time.Minutes, _time.Seconds)
                : string.Format("{0}:{1:00}", (int)_time.TotalMinutes, _time.Seconds);
        }

        private void Tick()
        {
            // Example: frames of 0.4 s give an elapsed time of 0.4, then 0.8, then 1.2, which
            // ticks once and keeps 0.2.
            _elapsed += StateManager.Time.DeltaTime;
            // Looping catches up on several seconds after a long frame. The IsRunning check ends
            // the loop as soon as a countdown stops itself.
            while (_elapsed >= 1 && IsRunning)
            {
                _elapsed -= 1;
                _time = _countUp ? _time.Add(TimeSpan.FromSeconds(1)) : _time.Subtract(TimeSpan.FromSeconds(1));
                // A countdown clamps at zero and stops; counting up has no limit.
                if (_time <= TimeSpan.Zero && !_countUp)
                {
                    _time = TimeSpan.Zero;
                    Stop();
                }
                ShowTime();
            }
        }

        private void ShowTime()
        {
            if (_showHours)
            {
                // Hours are whole total hours, truncated, so the minutes counter then shows only
                // the part past the hour.
                _hours.Number = (int)_time.TotalHours;
                _minutes.Number = _time.Minutes;
            }
            else
            {
                _minutes.Number = (int)_time.TotalMinutes;
            }
            _seconds.Number = _time.Seconds;
        }

        #region IHighlightable

        public bool IsHighlighted { get; set; }

        public bool IsFlashing { get; set; }

        public IEffect HighlightEffect { get; set; }

        public void _Highlight()
        {
            foreach (var digit in Digits)
            {
                digit.Highlight();
            }
        }

        public void _Unhighlight()
        {
            foreach (var digit in Digits)
            {
                digit.Unhighlight();
            }
        }

        /// <summary>
        /// The digit and colon graphics.
        /// </summary>
        private IHighlightable[] Digits
        {
            // Takes the direct children (counters and colons) plus the counters' own digit
            // graphics, filtered to those that can be highlighted.
            get { return Children.Concat(Children.SelectMany(child => child.Children)).OfType<IHighlightable>().ToArray(); }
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
            // Unregisters Tick before base disposal, and only on the first Dispose.
            if (!IsDisposed)
            {
                Stop();
            }
            base.Dispose(disposing);
        }
    }
}
