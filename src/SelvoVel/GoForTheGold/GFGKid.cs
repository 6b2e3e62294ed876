/*
 * Draws and moves the player's kid sprite using four looping directional animations plus separate
 * poof and twirl-out animations. Initialize creates the animations and returns their download
 * events, and FinishInitialization must run only after those complete, because it flips, starts
 * and hides every directional animation. Each frame, Move steps the kid toward a target at a speed
 * scaled by frame time, with each axis checked against a caller-supplied walkability test. It then
 * shows only the animation that matches the direction of travel. The shared Location is written
 * into all four directional animations, so switching between them never causes a jump.
 */
#region

using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

#endregion

namespace SelvoVel.GoForTheGold
{
    public class GFGKid : IDisposable
    {
        private readonly float _speed;
        private readonly IMediaSet _mediaSet;
        private readonly IAnimationFactory _animationFactory;
        private readonly ITime _time;
        /// <summary>
        /// Keyed "front", "rearView", "runRight" and "runLeft" and filled once by Initialize;
        /// lookups by these keys throw until then.
        /// </summary>
        private readonly Dictionary<string, IAnimation> _animationSet;
        private readonly int _id;

        /// <summary>
        /// The poof and twirl animations live outside the dictionary, so Location, Pause, Hide and
        /// Dispose leave them alone.
        /// </summary>
        private IAnimation _poof;
        private IAnimation _twirlOutAnimation;
        private Point _location;
        private IAnimation _currentAnimation;

        public Point Location
        {
            get { return _location; }
            set
            {
                // The point is pushed into every directional animation, so whichever one Move
                // shows next is already in place.
                _location = value;
                foreach (var animation in _animationSet)
                {
                    animation.Value.Location = value;
                }
            }
        }

        public GFGKid(int id, float speed, IMediaSet mediaSet, IAnimationFactory animationFactory, ITime time)
        {
            _speed = speed;
            _mediaSet = mediaSet;
            _animationFactory = animationFactory;
            _time = time;
            _id = id;
            _animationSet = new Dictionary<string, IAnimation>();
        }

        //Functions-----------------------
        public void Pause()
        {
            foreach (var animation in _animationSet.Values)
            {
                if (!animation.IsPaused)
                {
                    animation.Pause();
                }
            }
        }

        public void Dispose()
        {
            foreach (var animation in _animationSet.Values)
            {
                animation.Dispose();
            }
        }

        public void Reset(Point location)
        {
            // Pausing first leaves the kid frozen on its current frame at the new point.
            Pause();
            Location = location;
        }

        public void Hide()
        {
            foreach (var animation in _animationSet.Values)
                if (animation.Visible) animation.Visible = false;
        }

        public Rect GetBoundingRectangle()
        {
            // Uses 60% of the visible animation's screen rectangle, shrunk about its center, so
            // touches near the sprite's edges don't count; Initialize must have run so that
            // _currentAnimation is set.
            return _currentAnimation.ScreenRect.ScaleAboutCenter(.6);
        }

        public Rect GetBottomCollisionArea(Point delta = default(Point))
        {
            var screenRect = _animationSet["front"].ScreenRect;
            // Builds an 8-pixel strip near the feet of the front animation, shifted by delta to
            // test a step before it is taken; for example, left 100, bottom 200 and width 50 give
            // (104, 180, 36, 8).
            return new Rect(screenRect.Left + 4 + delta.X, screenRect.Bottom - 20 + delta.Y, screenRect.Width - 14, 8);
        }

        public bool InRange(Point pressPoint)
        {
            return _currentAnimation.ScreenRect.Contains(pressPoint);
        }

        private Point CalculateNextLocation(Point currentPoint, Point targetPoint, Func<Rect, bool> canMoveToLocation)
        {
            // This is the distance allowed in this frame, so movement speed does not depend on
            // frame rate.
            var adjustedSpeed = _time.DeltaTime * _speed;
            double changeInX = targetPoint.X - currentPoint.X;
            double changeInY = targetPoint.Y - currentPoint.Y;
            //The greater of the two, divided by the distance traveled per frame.
            //Tells you how many frames until the kid reaches the target.
            var largest = Math.Max(Math.Abs(changeInX), Math.Abs(changeInY))/adjustedSpeed;
            Point drift; //This variable will determine how far the kid moves during a frame.
            // The longer axis gets the clamped step and the shorter axis is divided by the same
            // frame count, which keeps the path straight; a step of 5 with change (30, 10) gives
            // largest 6 and drift (5, 1.67).
            if (Math.Abs(changeInX) > Math.Abs(changeInY))
            {
                drift = new Point(GetMaxStepAmount(changeInX, adjustedSpeed), changeInY/largest);
            }
            else
            {
                drift = new Point(changeInX/largest, GetMaxStepAmount(changeInY, adjustedSpeed));
            }

            Point newPoint = currentPoint;
            // Y and X are tested separately, so when one axis is blocked the kid still slides
            // along the other.
            if (canMoveToLocation(GetBottomCollisionArea(new Point(0, drift.Y))))
            {
                newPoint.Y += drift.Y;
            }
            if (canMoveToLocation(GetBottomCollisionArea(new Point(drift.X, 0))))
            {
                newPoint.X += drift.X;
            }
            return newPoint;
        }

        private float GetMaxStepAmount(double travel, float adjustedSpeed)
        {
            float resultStep;

            // Clamps to plus or minus adjustedSpeed, but a smaller remaining distance is returned
            // unchanged, so the last step lands on the target instead of overshooting it.
            if (travel > adjustedSpeed)
            {
                resultStep = adjustedSpeed;
            }
            else if (travel < -adjustedSpeed)
            {
                resultStep = -adjustedSpeed;
            }
            else
            {
                resultStep = (float) travel;
            }

            return resultStep;
        }

        public void Move(Point targetPoint, Func<Rect, bool> canMoveToLocation)
        {
            // The offscreen sentinel and anything within 5 pixels both count as arrived, which
            // stops the sprite from jittering around the target.
            if (targetPoint == SpriteConstants.OffscreenLocation ||
                Location.DistanceFrom(targetPoint) < 5)
            {
                Pause();
                return;
            }
            Point nextLocation = CalculateNextLocation(Location, targetPoint, canMoveToLocation);
            // If both axes were blocked, the position and the animation state stay as they are.
            if (nextLocation != Location)
            {
                var desiredLoc = nextLocation;
                var desiredAnimation = "";
                //Determine which direction the kid has to go.
                if (Location.X < desiredLoc.X)
                    desiredAnimation = "runRight";
                else if (Location.X > desiredLoc.X)
                    desiredAnimation = "runLeft";
                else if (Location.Y < desiredLoc.Y)
                    desiredAnimation = "front";
                else if (Location.Y > desiredLoc.Y)
                    desiredAnimation = "rearView";
                // Hiding all four and then showing one guarantees that only a single directional
                // animation is visible; horizontal motion takes precedence over vertical when both
                // change.
                Hide();
                _currentAnimation = _animationSet[desiredAnimation];
                _currentAnimation.Visible = true;
                //If paused we need to resume.
                if (_currentAnimation.IsPaused) _currentAnimation.Resume();
                Location = nextLocation;
            }
        }

        public WaitEvent[] Initialize()
        {
            // This guard stops a second call from adding duplicate keys, which would throw, but
            // the poof and twirl animations are created again on every call.
            if (_animationSet.Count == 0)
            {
                _animationSet.Add("front", _animationFactory.Create(_mediaSet, "kidFront" + _id));
                _animationSet.Add("rearView", _animationFactory.Create(_mediaSet, "kidRearView" + _id));
                _animationSet.Add("runRight", _animationFactory.Create(_mediaSet, "kidRun" + _id));
                // Uses the same media as runRight; FinishInitialization mirrors it.
                _animationSet.Add("runLeft", _animationFactory.Create(_mediaSet, "kidRun" + _id));
            }
            // Ids of 3 or less use "boyPoof" and all others use "girlPoof".
            if (_id <= 3)
                _poof = _animationFactory.Create(_mediaSet, "boyPoof");
            else
                _poof = _animationFactory.Create(_mediaSet, "girlPoof");
            _twirlOutAnimation = _animationFactory.Create(_mediaSet, "kidTwirlOut" + _id);

            _currentAnimation = _animationSet["front"];

            // The caller waits on every one of these downloads before calling
            // FinishInitialization.
            var waitEvents = new List<WaitEvent>();

            foreach (var animation in _animationSet)
            {
                waitEvents.Add(animation.Value.Download());
            }
            waitEvents.Add(_poof.Download());
            waitEvents.Add(_twirlOutAnimation.Download());

            return waitEvents.ToArray();
        }

        public void FinishInitialization()
        {
            _animationSet["runLeft"].FlipHorizontally();
            foreach (var animation in _animationSet.Values)
            {
                // Each animation plays looped but starts hidden, and Move or ShowOnScreen decides
                // which one appears; RegPoint is centered on each.
                animation.Loop = true;
                animation.Play();
                animation.Visible = false;
                animation.ZIndex = 99;
                animation.RegPoint = new Point(animation.Width/2, animation.Height/2);
            }
        }

        public WaitEvent PlayPoof()
        {
            // The poof is drawn 76 pixels left of and 61 pixels above the kid's location.
            _poof.Location = new Point(Location.X - 76, Location.Y - 61);
            _poof.Visible = true;
            // Stopping before Play restarts the animation from its beginning, and Play's wait
            // event is returned to the caller.
            _poof.Stop();
            return _poof.Play();
        }

        public void HidePoof()
        {
            _poof.Visible = false;
        }

        public WaitEvent PlayTwirlOutAnimation(Point location)
        {
            // The directional animations are hidden so only the twirl shows.
            Hide();
            _twirlOutAnimation.Location = location;
            _twirlOutAnimation.CenterRegPoint(false, true);
            _twirlOutAnimation.Visible = true;
            _twirlOutAnimation.Stop();
            return _twirlOutAnimation.Play();
        }

        public void StopTwirl(Point location)
        {
            ShowOnScreen();
            _twirlOutAnimation.Visible = false;
            // ShowOnScreen runs first, and then the setter moves every directional animation to 20
            // pixels above the given point.
            Location = new Point(location.X, location.Y - 20);
        }

        public void ShowOnScreen()
        {
            // The front animation is positioned before it is shown, and Pause leaves it on a still
            // frame.
            _animationSet["front"].Location = Location;
            Hide();
            _animationSet["front"].Visible = true;
            Pause();
        }

        public WaitEvent MoveTwirlTo(int milliseconds, Point endLocation)
        {
            return _twirlOutAnimation.MoveTo(endLocation, milliseconds);
        }
    }
}
