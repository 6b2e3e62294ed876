/*
 * Draws a monster with the same four directional animations as the kid and moves it each frame
 * according to its MonsterName. blueMonster and mummy wander along a slowly turning heading and
 * bounce off fixed screen bounds. catapillar and orangeThing creep toward the player at a tenth of
 * speed. greenMonster and redDevil chase at a fifth of speed and back off axis by axis when a step
 * would leave the walkable area. Move chooses the next point and an animation name, and
 * MoveMonster applies them. As with the kid, Initialize's downloads must finish before
 * FinishInitialization.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.GoForTheGold
{
    public class GFGMonster : IDisposable
    {

        private readonly float _speed;
        private readonly IMediaSet _mediaSet;
        private readonly IAnimationFactory _animationFactory;
        private readonly IRandomFactory _randomFactory;
        private readonly ITime _time;
        /// <summary>
        /// This predicate is supplied by the caller; Reset and the chasing types use it to test the
        /// bottom strip of a candidate point.
        /// </summary>
        private readonly Func<Rect, bool> _isRectAWalkableArea;
        private readonly Dictionary<string, IAnimation> _animationSet;
        private readonly MonsterName _type;
        /// <summary>
        /// Holds the heading in radians for the wandering types; each instance uses only the slot
        /// picked by its enum value modulo 2.
        /// </summary>
        private readonly double[] _monsterMoveAngle = new double[2];

        private IAnimation _currentAnimation;
        private Point _location;

        public GFGMonster(MonsterName type, float speed, IMediaSet mediaSet, IAnimationFactory animationFactory, IRandomFactory randomFactory, ITime time, Func<Rect, bool> isRectAWalkableArea)
        {
            _speed = speed;
            _mediaSet = mediaSet;
            _animationFactory = animationFactory;
            _randomFactory = randomFactory;
            _time = time;
            _isRectAWalkableArea = isRectAWalkableArea;
            _type = type;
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

        public void Reset()
        {
            Pause();
            Point randomLocation;
            // Draws random points inside the box X 350–600, Y 50–450 until the bottom strip there
            // is walkable, so this loops forever if no point in that box ever passes.
            do
            {
                randomLocation = new Point(_randomFactory.Next(350, 600), _randomFactory.Next(50, 450));
            } while (!_isRectAWalkableArea(GetBottomCollisionArea(randomLocation)));
            Location = randomLocation;
        }

        public Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                foreach (var animation in _animationSet)
                {
                    animation.Value.Location = value;
                }
            }
        }

        public void Hide()
        {
            foreach (var animation in _animationSet.Values)
                if (animation.Visible) animation.Visible = false;
        }

        /// <summary>
        /// The monster's rectangle is shrunk to 60% about its center before the intersection test,
        /// which makes collisions forgiving.
        /// </summary>
        public bool CollidingWith(Rect charRect)
        {
            var imageRect = _currentAnimation.ScreenRect;
            imageRect = imageRect.ScaleAboutCenter(.6);
            return imageRect.IntersectsWith(charRect);
        }

        public Rect GetBottomCollisionArea(Point point)
        {
            var screenRect = _animationSet["front"].ScreenRect;
            return new Rect(point.X + 10,
                            screenRect.Height + point.Y - 25,
                            screenRect.Width - 15, 8);
        }

        public void Move(Point playerLocation, Point closestGoldLocation)
        {
            var adjustedSpeed = _speed*_time.DeltaTime;
            var nextLocation = Location;
            var desiredLoc = Location;

            // The type 1 and 2 monsters--determine their next location based off of a randomly selected, plausable angle.
            switch (_type)
            {
                case MonsterName.blueMonster:
                case MonsterName.mummy:
                    //Slowly change the angle, hackish way to give it a simple walking motion.
                    _monsterMoveAngle[((int) _type)%2] += (_randomFactory.Next(0, 5) - 5)/600d;

                    //change our current location based off of its distance moved and direction.
                    nextLocation.X = nextLocation.X + ((adjustedSpeed)*(Math.Cos(_monsterMoveAngle[((int) _type)%2])));
                    // Moves adjustedSpeed along the heading using its cosine and sine.
                    nextLocation.Y = nextLocation.Y + ((adjustedSpeed)*(Math.Sin(_monsterMoveAngle[((int) _type)%2])));

                    //Collision with "wall" boundries.
                    if (nextLocation.X < 15)
                    {
                        nextLocation.X = 15;
                        _monsterMoveAngle[((int) _type)%2] += 3.14;
                    }
                    if (nextLocation.Y < 15)
                    {
                        nextLocation.Y = 15;
                        _monsterMoveAngle[((int) _type)%2] += 3.14;
                    }
                    if (nextLocation.X > 775)
                    {
                        nextLocation.X = 775;
                        _monsterMoveAngle[((int) _type)%2] += 3.14;
                    }
                    if (nextLocation.Y > 475)
                    {
                        nextLocation.Y = 475;
                        _monsterMoveAngle[((int) _type)%2] += 3.14;
                    }
                    break;

                    //This is type 3 and 4-- they are the lazy types who take a shot towards the target, and
                    //go at a snails pace.
                case MonsterName.catapillar:
                case MonsterName.orangeThing:
                    // On each axis the monster moves 0.1 × adjustedSpeed toward the player,
                    // skipped within 1 pixel so it doesn't oscillate; a step of 10 gives 1 pixel
                    // per frame.
                    if (nextLocation.X > playerLocation.X && Math.Abs(nextLocation.X - playerLocation.X) > 1)
                    {
                        nextLocation.X = nextLocation.X - adjustedSpeed*.1;
                    }
                    else if (nextLocation.X < playerLocation.X && Math.Abs(nextLocation.X - playerLocation.X) > 1)
                    {
                        nextLocation.X = nextLocation.X + adjustedSpeed*.1;
                    }
                    if (nextLocation.Y > playerLocation.Y && Math.Abs(nextLocation.Y - playerLocation.Y) > 1)
                    {
                        nextLocation.Y = nextLocation.Y - adjustedSpeed*.1;
                    }
                    else if (nextLocation.Y < playerLocation.Y && Math.Abs(nextLocation.Y - playerLocation.Y) > 1)
                    {
                        nextLocation.Y = nextLocation.Y + adjustedSpeed*.1;
                    }
                    break;
                case MonsterName.greenMonster:
                case MonsterName.redDevil:
                    //These are the skilled enemies--they chase the player and respect walkable areas.
                    if (nextLocation.X > playerLocation.X && Math.Abs(nextLocation.X - playerLocation.X) > 1)
                    {
                        nextLocation.X = nextLocation.X - adjustedSpeed*.2;
                    }
                    else if (nextLocation.X < playerLocation.X && Math.Abs(nextLocation.X - playerLocation.X) > 1)
                    {
                        nextLocation.X = nextLocation.X + adjustedSpeed*.2;
                    }
                    if (nextLocation.Y > playerLocation.Y && Math.Abs(nextLocation.Y - playerLocation.Y) > 1)
                    {
                        nextLocation.Y = nextLocation.Y - adjustedSpeed*.2;
                    }
                    else if (nextLocation.Y < playerLocation.Y && Math.Abs(nextLocation.Y - playerLocation.Y) > 1)
                    {
                        nextLocation.Y = nextLocation.Y + adjustedSpeed*.2;
                    }
                    // If the full step is not walkable, the code first keeps only the X move, then
                    // only the Y move, and otherwise stays put.
                    if (!_isRectAWalkableArea(GetBottomCollisionArea(nextLocation)))
                    {
                        if (_isRectAWalkableArea(GetBottomCollisionArea(new Point(nextLocation.X, desiredLoc.Y))))
                            nextLocation.Y = desiredLoc.Y;
                        else if (_isRectAWalkableArea(GetBottomCollisionArea(new Point(desiredLoc.X, nextLocation.Y))))
                            nextLocation.X = desiredLoc.X;
                        else
                            nextLocation = desiredLoc;
                    }
                    break;
            }
            // we need to determine which direction the monsters have to go, so it will trigger the correct
            //Animation. We do that here!!
            string desiredAnimation = "";
            // desiredLoc still holds the starting point, so this compares the new point against
            // it; horizontal motion picks the animation before vertical, and no motion leaves the
            // name empty.
            if (Location.X != nextLocation.X)
            {
                if (nextLocation.X > desiredLoc.X)
                    desiredAnimation = "runRight";
                if (nextLocation.X < desiredLoc.X)
                    desiredAnimation = "runLeft";
            }
            else
            {
                if (nextLocation.Y < desiredLoc.Y)
                    desiredAnimation = "rearView";
                if (nextLocation.Y > desiredLoc.Y)
                    desiredAnimation = "front";
            }
            // An empty name means no movement, so the starting point is passed on unchanged.
            if (desiredAnimation != "")
                MoveMonster(nextLocation, desiredAnimation);
            else
                MoveMonster(desiredLoc,desiredAnimation);
        }

        private void MoveMonster(Point desiredLoc, string desiredAnimation)
        {
            
            // When the monster is moving, only the animation for its direction is shown, and it
            // resumes if it was paused.
            if (!desiredAnimation.Equals(""))
            {
                Hide();
                _currentAnimation = _animationSet[desiredAnimation];
                _currentAnimation.Visible = true;
                //If paused we need to resume.
                if (_currentAnimation.IsPaused)
                {
                    _currentAnimation.Resume();
                }
                Location = desiredLoc;
                _currentAnimation.Location = desiredLoc;
            }
            else
            {
                // When standing still, every animation is paused; if none is visible, as after
                // FinishInitialization, the front is shown at the location so a still monster
                // stays on screen.
                bool someAnimationVisible = false;
                foreach (var animation in _animationSet.Values)
                {
                    if ( !animation.IsPaused ) animation.Pause();
                    if ( animation.Visible ) {someAnimationVisible = true;}
                }
                if ( !someAnimationVisible )
                {
                    Location = desiredLoc;
                    _animationSet["front"].Visible = true;
                }
            }
        }

        public WaitEvent[] Initialize()
        {
            if (_animationSet.Count == 0)
            {
                // Media names combine the MonsterName text with a suffix, and both run keys load
                // the same Sideways media.
                _animationSet.Add("front", _animationFactory.Create(_mediaSet, _type + "Front"));
                _animationSet.Add("rearView", _animationFactory.Create(_mediaSet, _type + "Rearview"));
                _animationSet.Add("runRight", _animationFactory.Create(_mediaSet, _type + "Sideways"));
                _animationSet.Add("runLeft", _animationFactory.Create(_mediaSet, _type+ "Sideways"));
            }
            var waitEvents  = new List<WaitEvent>();

            foreach (var animation in _animationSet)
            {
                waitEvents.Add(animation.Value.Download());
            }

            // Setting front here lets collision tests work before FinishInitialization, which
            // later switches this to rearView.
            _currentAnimation = _animationSet["front"];
            
            return waitEvents.ToArray();
        }

        public void FinishInitialization()
        {
            //all monsters get all of theses, but some share them
            if (_type == MonsterName.greenMonster)
                _animationSet["runRight"].FlipHorizontally();
            else
                _animationSet["runLeft"].FlipHorizontally();
            foreach (var animation in _animationSet.Values)
            {
                // All four animations loop and play but start hidden; the first Move or
                // MoveMonster call decides which one appears.
                animation.Loop = true;
                animation.Play();
                animation.Visible = false;
                animation.ZIndex = 99;
            }
            _currentAnimation = _animationSet["rearView"];
        }
    }
}
