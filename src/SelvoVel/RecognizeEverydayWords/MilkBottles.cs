/*
 * Holds five bottle sprites laid out in two rows under a mask, and knocks them down when hit. The
 * constructor places the bottles relative to the given location. OnHit tilts each bottle by a
 * random angle, then starts the mask and the bottles falling with the same target height, duration
 * and easing. It returns the first bottle's move event, which callers can wait on for the whole
 * group.
 */
namespace SelvoVel.RecognizeEverydayWords
{
    using System;
    using QuaviTix;
    using ValneRex.Enum;
    using ValneRex.Event;
    using ValneRex.Sprites;

    /// <summary>
    /// Contains a group of milk bottle graphics and the mask that covers them
    /// </summary>
    public class MilkBottles
    {
        #region Fields

        private readonly IGraphic _mask;

        private readonly IGraphic[] _milkBottles;

        private Point _location;
        #endregion

        #region Constructors

        public MilkBottles(IGraphic milkMask, IGraphic[] milkBottles, Point location)
        {
            _mask = milkMask;
            _milkBottles = milkBottles;
            _location = location;

            // The top row of two is shifted 20.5 right of the bottom row of three. With location
            // (0, 0) the bottles land at (20.5, 4), (57.5, 4), (0, 90), (37, 90) and (75, 90). An
            // array shorter than five throws IndexOutOfRangeException.
            _milkBottles[0].Location = new Point(_location.X + 20.5, _location.Y + 4);
            _milkBottles[1].Location = new Point(_milkBottles[0].Location.X + 37, _location.Y + 4);
            _milkBottles[2].Location = new Point(_location.X, _location.Y + 90);
            _milkBottles[3].Location = new Point(_location.X + 37, _milkBottles[2].Location.Y);
            _milkBottles[4].Location = new Point(_location.X + 75, _milkBottles[2].Location.Y);
        }
        # endregion

        public WaitEvent OnHit()
        {
            Random rnd = new Random();
            int count = 0;

            foreach (var milkBottle in _milkBottles)
            {
                // Bottles 0 and 2, the left end of each row, tilt by a negative angle and the
                // others by a positive one. Because NextDouble is in [0, 1), the size of the angle
                // ranges from 10 up to just under 90.
                if (count != 2 && count != 0)
                    milkBottle.Rotate(rnd.NextDouble() * 80 + 10, true, Axis.Z);
                else
                    milkBottle.Rotate(-1 * (rnd.NextDouble() * 80 + 10), true, Axis.Z);
                count++;
            }

            // Only the y coordinate changes: each sprite drops straight down to 1000 over a
            // duration of 1000, with linear easing and no delay.
            _mask.MoveTo(new Point(_mask.Location.X, 1000), 1000, EaseType.Linear, 0);
            _milkBottles[1].MoveTo(new Point(_milkBottles[1].Location.X, 1000), 1000, EaseType.Linear, 0);
            _milkBottles[2].MoveTo(new Point(_milkBottles[2].Location.X, 1000), 1000, EaseType.Linear, 0);
            _milkBottles[3].MoveTo(new Point(_milkBottles[3].Location.X, 1000), 1000, EaseType.Linear, 0);
            _milkBottles[4].MoveTo(new Point(_milkBottles[4].Location.X, 1000), 1000, EaseType.Linear, 0);
            return _milkBottles[0].MoveTo(new Point(_milkBottles[0].Location.X, 1000), 1000, EaseType.Linear, 0);
        }
    }
}
