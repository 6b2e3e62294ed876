using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.WordCup
{
    /// <summary>
    /// A WordCup soccer ball: the ball graphic, the yellow bar across it and the word on the bar.
    /// A word given to the ball goes on the bar, both centred on the ball as its children; the
    /// activity may take them off the ball to drop the word into the sentence. Highlighting and
    /// flashing the soccer ball highlight and flash the ball graphic.
    /// </summary>
    public class SoccerBall : IHighlightable
    {
        private IText _ballText;

        public SoccerBall(IGraphic ball, IGraphic textBar)
        {
            Ball = ball;
            TextBar = textBar;
        }

        public IGraphic Ball { get; private set; }

        public IGraphic TextBar { get; private set; }

        /// <summary>
        /// True for the ball that carries the question's target word.
        /// </summary>
        public bool IsTarget { get; set; }

        /// <summary>
        /// The word on the ball. Setting a word puts the bar back on the ball and the word on the
        /// bar, both centred on their registration points at the ball's centre.
        /// </summary>
        public IText BallText
        {
            get { return _ballText; }
            set
            {
                _ballText = value;
                if (_ballText == null)
                {
                    return;
                }
                var centre = new Point(Ball.Width / 2, Ball.Height / 2);
                TextBar.ChangeParentTo(Ball);
                TextBar.CenterRegPoint();
                TextBar.Location = centre;
                _ballText.ChangeParentTo(Ball);
                _ballText.Width = TextBar.Width;
                _ballText.Height = TextBar.Height;
                _ballText.TextAlignment = TextAlignment.Center;
                _ballText.CenterRegPoint();
                _ballText.Location = centre;
            }
        }

        public Point Location
        {
            get { return Ball.Location; }
            set { Ball.Location = value; }
        }

        public int Zindex
        {
            get { return Ball.ZIndex; }
            set { Ball.ZIndex = value; }
        }

        public void Show()
        {
            SetVisible(true);
        }

        public void Hide()
        {
            SetVisible(false);
        }

        public bool IsHighlighted { get; set; }

        public bool IsFlashing { get; set; }

        public IEffect HighlightEffect
        {
            get { return Ball.HighlightEffect; }
            set { Ball.HighlightEffect = value; }
        }

        public void _Highlight()
        {
            Ball._Highlight();
        }

        public void _Unhighlight()
        {
            Ball._Unhighlight();
        }

        public void AddToFlashManager()
        {
            Ball.AddToFlashManager();
        }

        public void RemoveFromFlashManager()
        {
            Ball.RemoveFromFlashManager();
        }

        public WaitEvent[] FadeIn(int milliseconds)
        {
            return Parts().ConvertAll(part => part.FadeIn(milliseconds)).ToArray();
        }

        public WaitEvent[] FadeOut(int milliseconds)
        {
            return Parts().ConvertAll(part => part.FadeOut(milliseconds)).ToArray();
        }

        private void SetVisible(bool visible)
        {
            foreach (var part in Parts())
            {
                part.Visible = visible;
            }
        }

        /// <summary>
        /// The ball, the bar and, once given, the word.
        /// </summary>
        private List<ISprite> Parts()
        {
            var parts = new List<ISprite> { Ball, TextBar };
            if (_ballText != null)
            {
                parts.Add(_ballText);
            }
            return parts;
        }
    }
}
