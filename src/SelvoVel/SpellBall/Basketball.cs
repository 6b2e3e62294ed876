/*
 * Pairs a ball graphic with an optional letter text parented to it, and tracks where the ball
 * sits: on its rack or over a dash position. DashPosition is -1 both after construction and
 * whenever IsOnRack is set to true, so -1 means the ball is over no dash. NewLetter disposes any
 * current letter text and builds a new one centred on the ball, while Dispose releases the graphic
 * and then any letter.
 */
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.SpellBall
{
    public class Basketball
    {
        public IGraphic BallGraphic { get; private set; }
        public IText LetterText { get; private set; }

        public string Letter { get { return LetterText.GetText(); } set { LetterText.SetText(value); } }
        public Point OriginalRackLocation { get; set; }

        private bool _isOnRack;
        public bool IsOnRack {
            get { return _isOnRack; }
            set
            {
                _isOnRack = value;
                if (_isOnRack) DashPosition = -1; // make sure the dash doesn't think we're on top of the dash when we're on the rack
            }
        }

        private int _dash;
        public int DashPosition
        {
            get { return _dash; }
            set { _dash = value; }
        }
        public Point StartDragPoint { get; set; }
        public bool HasMoved { get; set; }
        public int BallIndex { get; set; }

        public Basketball(int index, IGraphic ball, IText letter = null)
        {
            BallGraphic = ball;
            // The index is kept both in the graphic's Vars and in BallIndex, so code holding only
            // the graphic can still read it.
            ball.Vars["index"] = index;
            BallIndex = index;

            LetterText = letter;
            DashPosition = -1;
            if (letter != null)
            {
                letter.ChangeParentTo(ball, false);
            }
        }

        public void NewLetter(ITextFactory factory, string letter, int zindex)
        {
            if (LetterText != null)
                LetterText.Dispose();

            // The new text is created with the ball graphic passed in, unlike the constructor,
            // which reparents an existing text.
            IText text = factory.Create(letter, BallGraphic);
            text.FontSize = 82;
            text.SetColor(193, 231, 255, 255);
            text.Width = BallGraphic.Width;
            text.TextAlignment = TextAlignment.Center;
            text.RegPoint = new Point(text.Width / 2, text.Height / 2);
            // The text's reg point is its own centre, so this places it at the ball's centre
            // raised 7 units; a 100 by 100 ball puts the text at (50, 43).
            text.Location = new Point((BallGraphic.Width / 2), (BallGraphic.Height / 2)) + new Point(0, -7);
            text.ZIndex = zindex;

            LetterText = text;
        }

        public void Dispose()
        {
            BallGraphic.Dispose();
            // LetterText stays null if the ball was built without a letter and NewLetter was never
            // called.
            if (LetterText != null)
                LetterText.Dispose();
        }
    }
}
