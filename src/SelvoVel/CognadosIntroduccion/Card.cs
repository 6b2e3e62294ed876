/*
 * Models a two-sided card made of a back, a front, a picture, a text label and a highlight frame.
 * SetUp places the parts and squashes the front and picture to zero height. TurnCardForward and
 * TurnCardBack then run a two-half flip: one face shrinks to zero height while sliding to its
 * vertical midpoint, and the other face grows back to full height from that midpoint, starting
 * TileFlipTime later. Both methods return the animations as WaitEvent arrays for the caller to
 * wait on, and _isFlipped makes a repeated call return an empty array. Audio start and stop events
 * show and hide the highlight.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.CognadosIntroduccion
{
    public class Card
    {
        /// <summary>
        /// Milliseconds for each half of the flip; the second half's offsetInMs uses the same
        /// value, so it starts as the first half ends.
        /// </summary>
        private const int TileFlipTime = 200;

        private readonly IGraphic _cardFront;

        private readonly IGraphic _cardBack;

        private readonly IGraphic _cardGraphic;

        private readonly IGraphic _cardHighlight;

        private readonly IText _cardText;

        private IAudio _cardAudio;

        private readonly bool _spanish;

        private readonly int _value;

        private readonly Point _textLoc = new Point(65d, 15d);

        private readonly Point _graphicLoc = new Point(91d, 66d);

        private readonly Point _textLoc2 = new Point(65d, 52d);

        private int _flipCount;

        private bool _isFlipped;

        public Card(IGraphic cardFront, IGraphic cardBack, IGraphic cardGraphic, IGraphic cardHi, IText cardText, bool spanish, int value)
        {
            _cardFront = cardFront;
            _cardBack = cardBack;
            _cardGraphic = cardGraphic;
            _cardHighlight = cardHi;
            // The highlight sits on the same layer as the faces.
            _cardHighlight.ZIndex = 1;
            _cardText = cardText;
			_spanish = spanish;
            _isFlipped = false;
            _value = value;
            _flipCount = 0;
        }

        public void SetUp(Point location)
        {
            _cardFront.Location = location;

            // Centre registration point, so the picture is positioned by its middle.
            _cardGraphic.RegPoint = new Point(_cardGraphic.Width / 2, _cardGraphic.Height / 2);
            _cardBack.Location = location;
            _cardGraphic.Location = Point.Origin;
            _cardText.Location = location + _textLoc;
            _cardBack.ZIndex = 1;
            _cardFront.ZIndex = 1;
            _cardGraphic.ZIndex = 2;
            _cardText.ZIndex = 2;

            // The front and picture start hidden, and the 1 ms resize takes them to zero height,
            // so the first TurnCardForward grows them from nothing.
            _cardFront.Visible = false;
            _cardGraphic.Visible = false;
            _cardText.FadeOut(1f);

            _cardFront.ResizeTo(_cardFront.NaturalWidth, 0.0, 1);
            _cardGraphic.ResizeTo(_cardGraphic.NaturalWidth, 0.0, 1);

            _cardText.TextAlignment = TextAlignment.Center;
            _cardText.Resize(45d, 20d);
            _cardText.FontFamily = FontFamily.HalvarBreit;
            _cardText.FontSize = 22f;

            // Spanish and English cards get different label colours.
            if (_spanish)
                _cardText.SetColor(200, 77, 3);
            else
                _cardText.SetColor(56, 142, 115);

            // Only the back is enabled at setup; TurnCardForward disables the front when it is
            // revealed.
            _cardBack.Enable();
        }

        public IGraphic CardFront { get { return _cardFront;} }

        public IGraphic CardBack { get { return _cardBack; } }

        public IGraphic CardGraphic { get { return _cardGraphic; } }

        public IText CardText { get { return _cardText; } }       

        public bool IsFlipped { get { return _isFlipped; } }

        public int Value { get { return _value; } }

        public IAudio Audio { get { return _cardAudio; } }        

        public int FlipCount { get { return _flipCount; } }

        /// <summary>
        /// Requires a non-null audio, because the card subscribes to its Started and Stopped events
        /// straight away.
        /// </summary>
        public void SetCardAudio(IAudio audio)
        {
            _cardAudio = audio;
            _cardAudio.Started += CardAudioOnStarted;
            _cardAudio.Stopped += CardAudioOnStopped;
        }

        #region Audio triggers

        private void CardAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _cardHighlight.Visible = false;
        }

        private void CardAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _cardHighlight.Visible = true;
            // The highlight is drawn 6 units up and left of the front's current location.
            _cardHighlight.Location = new Point(_cardFront.Location.X - 6, _cardFront.Location.Y - 6);
        } 

        public void Unhighlight()
        {
            _cardHighlight.Visible = false;
        }
       
        #endregion  

        /// <summary>
        /// Only counts flips; the animation is started separately with TurnCardForward.
        /// </summary>
        public void UserFlippedCard()
        {
            _flipCount++;
        }

        public void ResetFlipCount()
        {
            _flipCount = 0;
        }

        /// <summary>
        /// The picture is revealed only when round is 1. Example: back at (100,200) with
        /// NaturalHeight 120 gives pos (100,260). The back shrinks to zero height while moving to
        /// (100,260) over 200 ms. At 200 ms the front, placed at (100,260) with zero height, grows
        /// and moves up to (100,200).
        /// </summary>
        public WaitEvent[] TurnCardForward(int round)
        {           
            var events = new List<WaitEvent>();

            if (!_isFlipped) 
            {
                _cardFront.Visible = true;                
                _isFlipped = true;
                _cardFront.Disable();
                if (round == 1)
                    _cardGraphic.Visible = true;

                var offset = _cardBack.Location;
                var neg = offset + new Point(0d, -30d);
                var pos = offset + new Point(0d, _cardBack.NaturalHeight / 2d);
                _cardFront.Location = pos;
                // The card whose text is "astronauta" or "astronaut" starts its picture 30 units
                // higher, and its picture's move starts 50 ms later than the others.
                if (round == 1)
                    if (_cardText.GetText().Equals("astronauta") || _cardText.GetText().Equals("astronaut"))
                        _cardGraphic.Location = neg + _graphicLoc + new Point(0d, _cardGraphic.NaturalHeight / 2d);
                    else
                        _cardGraphic.Location = offset + _graphicLoc + new Point(0d, _cardGraphic.NaturalHeight / 2d);

                events.Add(_cardBack.ResizeTo(_cardBack.Width, 0.0, TileFlipTime));
                events.Add(_cardBack.MoveTo(pos, 200));
 
                events.Add(_cardFront.ResizeTo(_cardFront.Width, _cardFront.NaturalHeight, TileFlipTime, EaseType.Normal, offsetInMs: TileFlipTime));
                if (round == 1)
                    events.Add(_cardGraphic.ResizeTo(_cardGraphic.NaturalWidth, _cardGraphic.NaturalHeight, TileFlipTime, EaseType.Normal, offsetInMs: TileFlipTime));
                events.Add(_cardFront.MoveTo(offset, 200, offsetInMs: TileFlipTime));
                if (round == 1)
                    if (_cardText.GetText().Equals("astronauta") || _cardText.GetText().Equals("astronaut"))
                        events.Add(_cardGraphic.MoveTo(offset + _graphicLoc, 200, offsetInMs: TileFlipTime + 50));
                    else
                        events.Add(_cardGraphic.MoveTo(offset + _graphicLoc, 200, offsetInMs: TileFlipTime));
                events.Add(_cardText.FadeIn(100, 280));
            }

            return events.ToArray();
        }

        /// <summary>
        /// Mirror of TurnCardForward, starting from the front's position; it also shrinks the
        /// picture whatever the round, which leaves the front at zero height ready for the next
        /// forward flip.
        /// </summary>
        public WaitEvent[] TurnCardBack()
        {
            var events = new List<WaitEvent>();
            if (_isFlipped) 
            {                
                _isFlipped = false;

                var offset = _cardFront.Location;
                var neg = offset + new Point(0d, -30d);
                var pos = offset + new Point(0d, _cardFront.NaturalHeight / 2d);
                _cardBack.Location = pos;

                events.Add(_cardFront.ResizeTo(_cardFront.Width, 0.0, TileFlipTime));
                events.Add(_cardFront.MoveTo(pos, 200));

                events.Add(_cardGraphic.ResizeTo(_cardGraphic.Width, 0.0, TileFlipTime));   
                // The same two texts get the higher start point and a 150 ms move instead of 200
                // ms.
                if (_cardText.GetText().Equals("astronauta") || _cardText.GetText().Equals("astronaut"))
                    events.Add(_cardGraphic.MoveTo(neg + _graphicLoc + new Point(0d, _cardGraphic.NaturalHeight / 2d), 150));   
                else
                    events.Add(_cardGraphic.MoveTo(offset + _graphicLoc + new Point(0d, _cardGraphic.NaturalHeight / 2d), 200));   

                events.Add(_cardText.FadeOut(100));
                events.Add(_cardBack.ResizeTo(_cardFront.Width, _cardFront.NaturalHeight, TileFlipTime, EaseType.Normal, offsetInMs: TileFlipTime));
                events.Add(_cardBack.MoveTo(offset, 200, offsetInMs: TileFlipTime));           
            }

            return events.ToArray();
        }

        public void DisableFlip()
        {
            _cardBack.Disable();
        }

        public void EnableFlip()
        {
            _cardBack.Enable();
        }

        /// <summary>
        /// Puts every part at its fixed offset from location without animating. A picture with
        /// opacity below 1, such as after RemovePicture, moves the label from offset (65,15) down
        /// to (65,52).
        /// </summary>
        public void SetLocation(Point location)
        {
            _cardBack.Location = location;
            _cardFront.Location = location;
            _cardGraphic.Location = location + _graphicLoc;
            _cardText.Location = location + _textLoc;
            if (_cardGraphic.Opacity < 1.0)
                _cardText.Location = location + _textLoc2;
        }

        /// <summary>
        /// Moves every part except the highlight to (-1000,-1000) instead of changing visibility;
        /// SetLocation brings them back.
        /// </summary>
        public void Hide()
        {
            var hiddenLocation = new Point(-1000d, -1000d);
            _cardBack.Location = hiddenLocation;
            _cardFront.Location = hiddenLocation;
            _cardGraphic.Location = hiddenLocation;
            _cardText.Location = hiddenLocation;
        }

        /// <summary>
        /// The 500 ms fade lowers the picture's opacity, which SetLocation then reads to choose the
        /// lower text offset.
        /// </summary>
        public WaitEvent RemovePicture()
        {
            return _cardGraphic.FadeOut(500);
        }

        public void SetForNextRound()
        {
            _cardText.FontSize = 26f;
        }

        public void Dispose()
        {
            _cardBack.Dispose();
            _cardFront.Dispose();
            _cardGraphic.Dispose();
            _cardText.Dispose();
        }
    }
}
