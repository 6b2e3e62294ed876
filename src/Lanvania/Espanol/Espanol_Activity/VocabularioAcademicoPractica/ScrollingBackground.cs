/*
 * Scrolls two background graphics sideways as one endless strip. The constructor places the two
 * images side by side. A repeating activity timer then calls Scroll with the real time that has
 * passed since the previous tick. When one image moves out of range, it is placed against the far
 * side of the other. The IPausable members start, pause, resume and stop the timer, and reset the
 * stored tick time where needed.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Lanvania.Espanol.Espanol_Activity.VocabularioAcademicoPractica
{
    class ScrollingBackground : IDisposable, IPausable
    {
        readonly IGraphic _bg1;
        readonly IGraphic _bg2;
        readonly ITime _time;
        readonly IActivityTimer _scrollTimer;
        /// <summary>
        /// Real time of the previous tick. The scroll distance is measured from this value, so it
        /// is reset whenever ticking starts or resumes.
        /// </summary>
        float _lastTime;

        /// <summary>
        /// Interval handed to the timer factory. Movement does not depend on it, because each tick
        /// uses the measured elapsed time.
        /// </summary>
        int TIMER_INTERVAL = 30;

        public int ZIndex
        {
            get { return _bg1.ZIndex; }
            set { _bg1.ZIndex = _bg2.ZIndex = value; }
        }

        public bool Visible
        {
            get { return _bg1.Visible; }
            set { _bg1.Visible = _bg2.Visible = value; }
        }

        /// <summary>
        /// Distance moved per second of real time. Its sign picks the direction, and zero takes the
        /// same branch as a leftward scroll.
        /// </summary>
        public float Speed { get; set; }

        public ScrollingBackground(ITime time, IActivityTimerFactory timerFactory, IPauseManager pauseManager, IGraphic background1, IGraphic background2)
        {
            if (background1 == null) throw new ArgumentNullException("background1");
            if (background2 == null) throw new ArgumentNullException("background2");
            if (time == null) throw new ArgumentNullException("time");
            if (timerFactory == null) throw new ArgumentNullException("timerFactory");

            _time = time;
            _scrollTimer = timerFactory.Create(TIMER_INTERVAL, ScrollTimerOnFired, true);

            _bg1 = background1;
            _bg2 = background2;

            _bg1.Location = Point.Origin;
            // The second image starts at an x equal to its own width, so with equal widths it sits
            // just right of the first.
            _bg2.Location = new Point(_bg2.Width, 0);

            pauseManager.Add(this);
        }

        public void Start()
        {
            this._internal_Start();
        }

        void StartScrolling()
        {
            _lastTime = _time.RealtimeSinceStartup;
            _scrollTimer.Start();
        }

        void ScrollTimerOnFired(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            var currentTime = _time.RealtimeSinceStartup;
            var delta = currentTime - _lastTime;
            _lastTime = currentTime;
            Scroll(delta);
        }

        void Scroll(float delta)
        {
            // For example, Speed 100 and a tick 0.03 s after the last one give a step of 3.
            var step = delta * Speed;

            _bg1.X += step;
            _bg2.X += step;

            _bg1.X = _bg1.X.Clamp(-_bg1.Width, _bg2.Width);
            _bg2.X = _bg2.X.Clamp(-_bg2.Width, _bg1.Width);

            if (Speed > 0)
            {
                if (_bg1.X >= 800)
                    _bg1.X = _bg2.X - _bg2.Width;
                else if (_bg2.X >= 800)
                    _bg2.X = _bg1.X - _bg1.Width;
            }
            else
            {
                // When scrolling left, an image that is fully off to the left is moved to the
                // other image's right edge. For example, with width 800, an image at x -800 and
                // the other at 0 moves to 800.
                if (_bg1.X <= -_bg1.Width)
                    _bg1.X = _bg2.X + _bg2.Width;
                else if (_bg2.X <= -_bg2.Width)
                    _bg2.X = _bg1.X + _bg1.Width;
            }
        }

        public void Dispose()
        {
            _bg1.Dispose();
            _bg2.Dispose();
            _scrollTimer.Dispose();
        }

        #region IPausable Members

        public bool HasStartBeenCalled { get; set; }
        public bool HasOnStartedBeenCalled { get; set; }
        public int PauseCount { get; set; }

        public bool IsPaused
        {
            get { return _scrollTimer.IsPaused; }
        }

        public bool IsPlaying
        {
            get { return _scrollTimer.IsPlaying; }
        }

        public void OnStart()
        {
            StartScrolling();
        }

        public void OnStop()
        {
            _scrollTimer.Stop();
        }

        public void OnPause()
        {
            _scrollTimer.Pause();
        }

        public void OnResume()
        {
            // Without this reset, the first tick after a pause would count the whole paused time
            // and jump the images.
            _lastTime = _time.RealtimeSinceStartup;
            _scrollTimer.Resume();
        }
        #endregion
    }
}
