/*
 * Builds a paper graphic with a title and a description stacked at the top. When both subheadings
 * are given, it also adds two centred subheading texts, each paired with a hidden red box. One box
 * at a time can blink: StartBlinking picks a box and starts a timer whose callback toggles that
 * box's visibility, and StopBlinking halts the timer and hides both boxes. Visibility, enabling
 * and the Pressed event pass straight through to the paper, and Dispose releases the paper, the
 * texts, the boxes and the timer.
 */
using System;
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Event;
using ValneRex.Manager;

namespace SelvoVel.InformationalText
{
    /// <summary>
    /// Paper-like graphic that includes a title, description
    /// and optional subheadings 1 and 2
    /// </summary>
    public class StickyNote
    {
        private const int MARGIN = 30;
        private const int SUBHEADING_ONE_BACK_WIDTH = 285;
        private const int SUBHEADING_ONE_BACK_HEIGHT = 45;
        private const int SUBHEADING_TWO_BACK_WIDTH = 195;
        private const int SUBHEADING_TWO_BACK_HEIGHT = 44;

        private readonly Activity _activity;
        private readonly IGraphic _paper;
        private readonly IText _title;
        private readonly IText _description;
        private readonly IText _subHeadingOne;
        private readonly IText _subHeadingTwo;
        private readonly IRectangleSprite _subHeadingOneBack;
        private readonly IRectangleSprite _subHeadingTwoBack;

        /// <summary>
        /// Replaced on each StartBlinking call and null until the first one, so StopBlinking needs
        /// StartBlinking to have run.
        /// </summary>
        private IActivityTimer _blinkTimer;
        /// <summary>
        /// A value of 1 blinks subheading one's box; any other value blinks subheading two's box.
        /// </summary>
        private int _blinkingBox;
        
        readonly Point SUBHEADING_ONE_BACK_LOC = new Point(45, 250);
        readonly Point SUBHEADING_TWO_BACK_LOC = new Point(90, 356);

        public bool Visible
        {
            get { return _paper.Visible; }
            set { _paper.Visible = value; }
        }
        
        /// <summary>
        /// Returns the box behind subheading one, while HeadingBox returns the box behind
        /// subheading two; both are null unless both subheadings were given.
        /// </summary>
        public IRectangleSprite TitleBox
        {
            get { return _subHeadingOneBack; }
        }

        public IRectangleSprite HeadingBox
        {
            get { return _subHeadingTwoBack; }
        }

        public event EventHandler<PressEventArgs> Pressed
        {
            add { _paper.Pressed += value; }
            remove { _paper.Pressed -= value; }
        }

        public StickyNote(Activity activity, IGraphic paper, String title, String description, String subHeadingOne = null, String subHeadingTwo = null)
        {
            _activity = activity;

            _paper = paper;

            _title = activity.InitializeText(title, 24, true, paper);
            // The width is reduced by 60 and x is 30, which leaves a 30-pixel gutter on each side:
            // paper 400 wide gives text from x 30 to x 370.
            _title.Width = paper.Width - 60;
            _title.Location = new Point(30, 30);

            _description = activity.InitializeText(description, 20, true, paper);
            _description.Width = paper.Width - 60;
            // The y value is the title's natural height plus MARGIN, and MARGIN equals the title's
            // top inset, so the description begins right at the title's bottom: a 40-high title at
            // y 30 puts it at y 70.
            _description.Location = new Point(30, _title.NaturalHeight + MARGIN);

            // The subheadings and their boxes exist only when both strings are non-empty;
            // otherwise all four stay null, and the setters and blinking methods below rely on
            // them.
            if (!String.IsNullOrEmpty(subHeadingOne) && !String.IsNullOrEmpty(subHeadingTwo))
            {
                _subHeadingOne = activity.InitializeText(subHeadingOne, 17, false, paper);
                _subHeadingOne.Width = paper.Width - 30;
                _subHeadingOne.TextAlignment = TextAlignment.Center;
                _subHeadingOne.Location = new Point(16, 218);

                _subHeadingOneBack = activity.InitializeRectangleSprite(paper);
                _subHeadingOneBack.Location = SUBHEADING_ONE_BACK_LOC;
                _subHeadingOneBack.Width = SUBHEADING_ONE_BACK_WIDTH;
                _subHeadingOneBack.Height = SUBHEADING_ONE_BACK_HEIGHT;
                _subHeadingOneBack.SetColor(Colors.Red);
                _subHeadingOneBack.Visible = false;

                _subHeadingTwo = activity.InitializeText(subHeadingTwo, 17, false, paper);
                _subHeadingTwo.Width = paper.Width - 30;
                _subHeadingTwo.TextAlignment = TextAlignment.Center;
                _subHeadingTwo.Location = new Point(20, 324);

                _subHeadingTwoBack = activity.InitializeRectangleSprite(paper);
                _subHeadingTwoBack.Location = SUBHEADING_TWO_BACK_LOC;
                _subHeadingTwoBack.Width = SUBHEADING_TWO_BACK_WIDTH;
                _subHeadingTwoBack.Height = SUBHEADING_TWO_BACK_HEIGHT;
                _subHeadingTwoBack.SetColor(Colors.Red);
                _subHeadingTwoBack.Visible = false;
            }
        }
        
        public void SetTitleStickyText(String text)
        {
            _subHeadingOne.SetText(text);
        }

        public void SetSectionHeadingStickyText(String text)
        {
            _subHeadingTwo.SetText(text);
        }

        public void StartBlinking(int boxNumber)
        {
            // Disposing any earlier timer first keeps only one blink running when StartBlinking is
            // called again.
            if (_blinkTimer != null) _blinkTimer.Dispose();
            _blinkTimer = _activity.InitializeActivityTimer(250, BlinkTimerFired, true);
            // Switching boxes leaves the old box at whatever visibility it last had; only
            // StopBlinking hides both.
            _blinkingBox = boxNumber;
            _blinkTimer.Start();
        }

        public void StopBlinking()
        {
            _blinkTimer.Stop();
            _subHeadingOneBack.Visible = false;
            _subHeadingTwoBack.Visible = false;
        }

        /// <summary>
        /// Each tick flips one box, so a hidden box shows on the first tick and hides again on the
        /// second.
        /// </summary>
        private void BlinkTimerFired(object sender, ActivityTimerEventArgs e)
        {
            if (_blinkingBox == 1)
            {
                _subHeadingOneBack.Visible = !_subHeadingOneBack.Visible;
            }
            else
            {
                _subHeadingTwoBack.Visible = !_subHeadingTwoBack.Visible;
            }
        }

        public void Enable()
        {
            _paper.Enable();
        }

        public void Disable()
        {
            _paper.Disable();
        }

        /// <summary>
        /// The paper goes first, then its texts, boxes and timer; the null checks cover the case
        /// where the subheadings were never built.
        /// </summary>
        public void Dispose()
        {
            _paper.Dispose();
            _title.Dispose();
            _description.Dispose();
            if (_subHeadingOne != null) _subHeadingOne.Dispose();
            if (_subHeadingTwo != null) _subHeadingTwo.Dispose();
            if (_subHeadingOneBack != null) _subHeadingOneBack.Dispose();
            if (_subHeadingTwoBack != null) _subHeadingTwoBack.Dispose();
            if (_blinkTimer != null) _blinkTimer.Dispose();
        }
    }
}
