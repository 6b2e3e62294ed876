/*
 * Supplies the data and helpers for a word-shooting game: targets that count shots and hits per
 * word, word sets with difficulty-based distractors read from JSON, ship setup values, sprite
 * collision checks, and a looping background scroll. BlasterDataProvider turns a numbered data set
 * into WordAndDistractors lists. ScrollAnimation times an animation from the wall clock and
 * registers UpdatePosition as an action with the activity's state manager. ScrollingBackground
 * moves two copies of one image so that one always fills the area the other leaves.
 * DetectCollision rejects cheap cases first and only then calls the sprite's own collision test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.Blaster
{
    /// <summary>
    /// Pairs a word with shot and hit counters, which start at zero; nothing in this class changes
    /// them.
    /// </summary>
    public class Target
    {
        public string Word { get; set; }

        public int ShotsAtWord { get; set; }

        public int HitsOnWord { get; set; }

        public Target(string word)
        {
            Word = word;
        }
    }

    public class WordAndDistractors
    {
        /// <summary>
        /// Starts as an empty list, so Distractors is never null, even when GetData meets a
        /// difficulty it has no case for.
        /// </summary>
        private List<string> _distractors = new List<string>();

        public string Word { get; set; }

        public List<string> Distractors
        {
            get { return _distractors; }
            set { _distractors = value; }
        }
    }

    public class Ship
    {
        public IGraphic Rocket { get; private set; }

        public Point ShipLocationStart { get; private set; }

        public double ShipYLocationEnd { get; private set; }

        public List<Point> LaserLocations { get; private set; }

        public IAudio LaserAudio { get; private set; }

        public string LaserName { get; private set; }


        public Ship(IGraphic rocket, Point shipLocationStart, double shipYLocationEnd, string laserName, List<Point> laserLocations, IAudio laserAudio)
        {
            Rocket = rocket;
            ShipLocationStart = shipLocationStart;
            ShipYLocationEnd = shipYLocationEnd;
            LaserName = laserName;
            LaserLocations = laserLocations;
            LaserAudio = laserAudio;
        }
    }

    public class BlasterDataProvider
    {
        readonly IDynamicDataProvider _dynamicDataProvider;

        public BlasterDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the JSON into the shared provider, which must happen before GetData can find any
        /// data set.
        /// </summary>
        public BlasterDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Finds the data set keyed by its number, parses its "Words" entry into one dictionary per
        /// word, and takes "Target" plus the distractor list for the chosen difficulty. A missing
        /// key makes the dictionary indexer throw. Any other difficulty value leaves the empty
        /// default list.
        /// </summary>
        public virtual List<WordAndDistractors> GetData(int dataSetNum, WordDifficultyType difficulty)
        {
            // The invariant culture keeps the key as plain digits on any locale, so data set 3 is
            // always looked up as "3".
            Dictionary<string, object> dataSet = _dynamicDataProvider.Get<Dictionary<string, object>>(dataSetNum.ToString(CultureInfo.InvariantCulture));
            // The nested value comes back as an object, so its string form is parsed again as JSON
            // to get the list.
            List<Dictionary<string, object>> words = _dynamicDataProvider.GetFromJson<List<Dictionary<string, object>>>(dataSet["Words"].ToString());
            List<WordAndDistractors> result = new List<WordAndDistractors>();

            foreach (var word in words)
            {
                WordAndDistractors wad = new WordAndDistractors();
                wad.Word = word["Target"].ToString();

                switch (difficulty)
                {
                    case WordDifficultyType.Easy:
                        wad.Distractors = _dynamicDataProvider.GetFromJson<List<string>>(word["EasyDistractors"].ToString());
                        break;
                    case WordDifficultyType.Medium:
                        wad.Distractors = _dynamicDataProvider.GetFromJson<List<string>>(word["MediumDistractors"].ToString());
                        break;
                    case WordDifficultyType.Hard:
                        wad.Distractors = _dynamicDataProvider.GetFromJson<List<string>>(word["HardDistractors"].ToString());
                        break;
                }

                result.Add(wad);
            }

            return result;
        }
    }

    /// <summary>
    /// Used for the event that occurs when a laser hits a target.
    /// </summary>
    public class CollisionEventArgs : EventArgs
    {
        public readonly ICollidable OtherObject;

        public CollisionEventArgs(ICollidable otherObject)
        {
            OtherObject = otherObject;
        }
    }

    public static class CollidableExtensions
    {
        public static bool DetectCollision(this ICollidable collidable, ICollidable other)
        {
            var thisSprite = collidable.GetSprite();
            var otherSprite = other.GetSprite();

            var t1X1 = thisSprite.Location.X;
            var t2X1 = otherSprite.Location.X;

            var t1X2 = thisSprite.Location.X + thisSprite.Width;
            var t2X2 = otherSprite.Location.X + otherSprite.Width;

            var t1Y1 = thisSprite.Location.Y;
            var t2Y1 = otherSprite.Location.Y;

            var t1Y2 = thisSprite.Location.Y + thisSprite.Height;
            var t2Y2 = otherSprite.Location.Y + otherSprite.Height;

            // First, do basic cheap check to see if we're definitely not colliding:
            if (t1Y2 <= 0 || t2Y2 <= 0 || t1Y1 >= 500 || t2Y1 >= 500)
                return false;

            // The comparisons are strict, so boxes whose edges only touch still reach the precise
            // test: a right edge of 100 and a left edge of 100 are not rejected here.
            if (t1Y2 < t2Y1 || t1Y1 > t2Y2 || t1X2 < t2X1 || t1X1 > t2X2)
                return false;

            // If we've passed the above basic check, then call the more expensive IsCollidingWith function:
            return collidable.GetSprite().IsCollidingWith(other.GetSprite());
        }
    }

    /// <summary>
    /// Base for timed animations. A subclass's StartAnimation must set TotalAnimationTimeInMillis
    /// and StartTimeInMillis, because ElapsedTime and RemainingTime are derived from them.
    /// </summary>
    public abstract class ScrollAnimation
    {
        protected Activity Activity;

        protected long StartTimeInMillis;
        protected Point StartPosition;
        protected Point EndPosition;

        EventHandler _animationCompleted;
        EventHandler _animationUpdate;

        public int TotalAnimationTimeInMillis { get; protected set; }

        public event EventHandler AnimationCompleted { add { _animationCompleted += value; } remove { _animationCompleted -= value; } }

        public event EventHandler AnimationUpdate { add { _animationUpdate += value; } remove { _animationUpdate -= value; } }

        /// <summary>
        /// Based on DateTime.Now, so a change to the system clock moves the elapsed time too.
        /// </summary>
        public int ElapsedTime { get { return (int)(CurrentTimeInMillis() - StartTimeInMillis); } }

        public int RemainingTime { get { return TotalAnimationTimeInMillis - ElapsedTime; } }

        public abstract void StartAnimation(int animationTimeInMillis);

        /// <summary>
        /// Unregisters the action first so UpdatePosition stops running, then fires the event
        /// before Dispose, which may clear the handlers.
        /// </summary>
        public virtual void StopAnimation()
        {
            Activity.StateManager.UnRegisterAction(UpdatePosition);
            FireAnimationCompleted();

            Dispose();
        }

        public static long CurrentTimeInMillis()
        {
            // A tick is 100 nanoseconds, so 10,000 ticks make a millisecond: 25,000,000 ticks give
            // 2,500 ms.
            return (long)(DateTime.Now.Ticks / 10000d);
        }

        public virtual void Dispose()
        {
            _animationCompleted = null;
            _animationUpdate = null;
        }

        protected void FireAnimationCompleted()
        {
            _animationCompleted.RaiseEvent(this, EventArgs.Empty);
        }

        protected void FireAnimationUpdate()
        {
            _animationUpdate.RaiseEvent(this, EventArgs.Empty);
        }

        protected abstract void UpdatePosition();
    }

    public class ScrollingBackground : ScrollAnimation
    {
        readonly IGraphic _scrollingBackground;
        readonly IGraphic _scrollingBackgroundCopy;
        readonly IGraphic _staticBackground;

        /// <summary>
        /// The getter reads only the main scrolling graphic; the setter applies the value to all
        /// graphics that exist.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _scrollingBackground.Visible;
            }
            set
            {
                _scrollingBackground.Visible = _scrollingBackgroundCopy.Visible = value;
                if (_staticBackground != null)
                {
                    _staticBackground.Visible = value;
                }
            }
        }

        /// <summary>
        /// An empty or null static background name means no static layer. Both scrolling graphics
        /// load the same asset.
        /// </summary>
        public ScrollingBackground(Activity activity, string scrollingBackground, string staticBackground = null)
        {
            Activity = activity;

            if (!String.IsNullOrEmpty(staticBackground))
            {
                _staticBackground = activity.InitializeGraphic(staticBackground);
                _staticBackground.Location = new Point(0, 0);
            }

            _scrollingBackground = activity.InitializeGraphic(scrollingBackground);
            _scrollingBackground.Location = new Point(0, 0);

            _scrollingBackgroundCopy = activity.InitializeGraphic(scrollingBackground);
            _scrollingBackgroundCopy.Location = new Point(0, 0);
        }

        public void Enable()
        {
            _scrollingBackground.Enable();
            _scrollingBackgroundCopy.Enable();
        }

        public void Disable()
        {
            _scrollingBackground.Disable();
            _scrollingBackgroundCopy.Disable();
        }

        /// <summary>
        /// Releases the graphics; the static one is released only if it was created.
        /// </summary>
        public override void Dispose()
        {
            _scrollingBackground.Dispose();
            _scrollingBackgroundCopy.Dispose();
            if (_staticBackground != null)
                _staticBackground.Dispose();
        }

        /// <summary>
        /// Does nothing when there is no static background.
        /// </summary>
        public void SetStaticBackgroundColor(Color color)
        {
            if (_staticBackground != null) _staticBackground.SetColor(color);
        }

        public override void StartAnimation(int animationTimeInMillis)
        {
            TotalAnimationTimeInMillis = animationTimeInMillis;
            StartTimeInMillis = CurrentTimeInMillis();

            // Puts the copy one full height above the main image, ready to cover the area the main
            // image leaves as it moves down.
            _scrollingBackgroundCopy.Location = new Point(0, -_scrollingBackgroundCopy.Height);

            Activity.StateManager.RegisterAction(UpdatePosition);
        }

        protected override void UpdatePosition()
        {
            // The animation loops. The else branch restarts the timer instead of completing, so
            // only StopAnimation ends it.
            if (ElapsedTime < TotalAnimationTimeInMillis)
            {
                // Fraction of the cycle done. With 10,000 ms total and 2,500 ms elapsed, offset is
                // 0.25, so an 800-high image sits at Y 200 and the copy at 200 − 800 + 1 = −599.
                // The copy's bottom is then at 201, overlapping the main image by one unit.
                var offset = (double)ElapsedTime / TotalAnimationTimeInMillis;

                _scrollingBackground.Location = new Point(0, offset * _scrollingBackground.Height);
                _scrollingBackgroundCopy.Location = new Point(0, _scrollingBackground.Location.Y - _scrollingBackgroundCopy.Height + 1);
            }
            else
            {
                // Starts a new cycle. The copy is not moved here; the next update puts it above
                // the main image again.
                StartTimeInMillis = CurrentTimeInMillis();

                _scrollingBackground.Location = new Point(0, 0);
            }
        }
    }
}
