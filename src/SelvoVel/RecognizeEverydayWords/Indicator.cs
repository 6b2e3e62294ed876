/*
 * Gives answer feedback by switching which of several sprites is visible over a shared background.
 * Setting Location moves every sprite together and hides the correct and incorrect marks.
 * GotAnswerCorrect then hides the neutral sprite and shows exactly one result mark. Flashing
 * applies only to the correct mark, and only while it is showing. Resize also scales the highlight
 * attached to the correct mark.
 */
namespace SelvoVel.RecognizeEverydayWords
{
    using QuaviTix;
    using ValneRex.Sprites;

    /// <summary>
    /// Represents the indicator that suppies answer feedback to the user
    /// </summary>
    public class Indicator
    {
        #region properties
        private IGraphic Background { get; set; }
        private IGraphic Normal { get; set; }
        private IGraphic Correct { get; set; }
        private IGraphic Incorrect { get; set; }

        public Point Location
        {
            get
            {
                return Normal.Location;
            }
            set
            {
                // The background sits half a unit left of the other sprites: a value of (10, 4)
                // puts it at (9.5, 4).
                Background.Location = new Point(value.X - 0.5, value.Y);
                Normal.Location = value;
                Correct.Location = value;
                Correct.Visible = false;
                Incorrect.Location = value;
                Incorrect.Visible = false;
            }
        }
        #endregion

        #region Constructors

        public Indicator(IGraphic background, IGraphic normal, IGraphic correct, IGraphic incorrect, IGraphic highlight)
        {
            Background = background;
            Normal = normal;
            Correct = correct;
            // The highlight is stored on the correct sprite, not in a field of this class, so
            // Resize reaches it through Correct.HighlightSprite.
            Correct.HighlightSprite = highlight;
            Incorrect = incorrect;
        }
        #endregion

        #region Methods

        public void GotAnswerCorrect(bool answeredCorrect)
        {
            // The neutral sprite is hidden whatever the outcome. Both branches set both result
            // marks, so only one is visible even if this is called twice with different outcomes.
            Normal.Visible = false;
            if (answeredCorrect)
            {
                Correct.Visible = true;
                Incorrect.Visible = false;
            }
            else
            {
                Incorrect.Visible = true;
                Correct.Visible = false;
            }
        }

        public void FlashCorrect()
        {
            // Nothing flashes while the correct mark is hidden, for example before any answer or
            // after a wrong one.
            if (Correct.Visible)
            {
                Correct.StartFlashing();
            }
        }

        public void StopFlahing()
        {
            // This runs whether or not the mark is visible or flashing.
            Correct.StopFlashing();
        }

        public void Resize(double scaleFactor)
        {
            Background.Resize(scaleFactor, true);
            Normal.Resize(scaleFactor, true);
            Correct.Resize(scaleFactor, true);
            Correct.HighlightSprite.Resize(scaleFactor, true);
            Incorrect.Resize(scaleFactor, true);
        }

        public void Dispose()
        {
            Background.Dispose();
            Normal.Dispose();
            Correct.Dispose();
            Incorrect.Dispose();
        }
        #endregion
    }
}
