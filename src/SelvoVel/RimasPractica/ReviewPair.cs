/*
 * Pairs two ReviewBox instances and moves only their box graphics, together along y 194. Each
 * slide method starts both moves and returns their wait events, so a caller can wait for both to
 * finish.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.RimasPractica
{
    class ReviewPair
    {
        public ReviewBox RhymeBox { get; set; }
        public ReviewBox MatchBox { get; set; }

        public ReviewPair() { }

        public ReviewPair(ReviewBox rhymeBox, ReviewBox matchBox)
        {
            RhymeBox = rhymeBox;
            MatchBox = matchBox;
        }

        public WaitEvent[] SlideBoxesIn()
        {
            return new List<WaitEvent>
            {
                RhymeBox.Box.MoveTo(new Point(138, 194), 1000f, EaseType.Linear, 0),
                MatchBox.Box.MoveTo(new Point(454, 194), 1000f, EaseType.Linear, 0)
            }.ToArray();
        }

        public WaitEvent[] SlideBoxesOut()
        {
            return new List<WaitEvent>
            {
                RhymeBox.Box.MoveTo(new Point(-1316, 194), 1000f, EaseType.Linear, 0),
                MatchBox.Box.MoveTo(new Point(-1000, 194), 1000f, EaseType.Linear, 0)
            }.ToArray();
        }

        /// <summary>
        /// Disposes both wrapped boxes, including their icons and texts.
        /// </summary>
        public void Dispose()
        {
            RhymeBox.Dispose();
            MatchBox.Dispose();
        }
    }
}
