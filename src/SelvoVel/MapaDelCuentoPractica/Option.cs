/*
 * Represents one answer choice on screen. A button sprite is reparented into a clickable
 * rectangle, so moving, enabling or dragging the rectangle carries the box and everything Update
 * places in it. Update binds a choice's audio, text and picture to the box. Clear disposes those
 * three but keeps the box and rectangle for the next Update, while Dispose releases all five.
 * Highlighting follows presses and, for a limited number of plays, the audio's start and stop
 * events.
 */
using QuaviTix;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.MapaDelCuentoPractica
{
    internal class Option
    {
        /// <summary>
        /// Positions inside the option box. The text sits below the picture, and plot options place
        /// their picture at TramaGraphicOffset instead of the graphic coordinates.
        /// </summary>
        private const double TextXCoord = 17;
        private const double TextYCoord = 175;
        private const double GraphicXCoord = 25;
        private const double GraphicYCoord = 21;
        private const double TramaGraphicOffset = 4;

        private readonly IButtonSprite _optionBox;
        private readonly IRectangleSprite _clickableRect;
        /// <summary>
        /// Location the rectangle had at construction; Clear moves it back there after dragging or
        /// SetLocation.
        /// </summary>
        private readonly Point _originalLocation;

        public IText OptionText;
        public IGraphic OptionPicture;

        private readonly bool _isTramaOption;
        /// <summary>
        /// Counts audio stops since the last Update. Only AudioOnStopped reads it, to allow one
        /// extra highlighted play.
        /// </summary>
        private int _timesPlayed = 0;

        /// <summary>
        /// While true, the audio's start and stop events highlight and unhighlight the box. Update
        /// sets it to true, and AudioOnStopped clears it after a play.
        /// </summary>
        public bool UnhighlightAfterAudio;

        public Option(IButtonSprite box, Point location, IRectangleSprite rect, bool isTramaOption = false)
        {
            _optionBox = box;
            IsCorrect = false;
            _clickableRect = rect;
            _isTramaOption = isTramaOption;
            _originalLocation = location;

            _clickableRect.Location = location;

            // The box becomes a child of the rectangle at its origin, so the rectangle alone
            // carries position, input and z-order. The highlight offset differs for plot options.
            _optionBox.ChangeParentTo(_clickableRect);
            _optionBox.Location = Point.Origin;
            _optionBox.ButtonHighlight.Location = isTramaOption ? new Point(-13, -13) : new Point(-11, -12);

            _clickableRect.PressBegan += ClickableRectOnPressBegan;
            _clickableRect.ZIndex = 1;
        }

        public bool Highlighted { get; set; }

        public bool IsCorrect { get; set; }

        public IAudio GetAudio { get; private set; }

        public IRectangleSprite GetRectangle
        {
            get
            {
                return _clickableRect;
            }
        }

        /// <summary>
        /// The picture must be non-null because it is reparented without a check; audio and text
        /// may be null. Each call adds handlers to the audio it receives.
        /// </summary>
        public void Update(IAudio audio, IText text, IGraphic picture)
        {
            _timesPlayed = 0;
            GetAudio = audio;
            OptionText = text;
            OptionPicture = picture;

            if (GetAudio != null)
            {
                GetAudio.Started += AudioOnStarted;
                GetAudio.Stopped += AudioOnStopped;
            }

            if (OptionText != null)
            {
                OptionText.ChangeParentTo(_optionBox);
                // The text sits at (17, 175) inside the box, centered and wrapped to a width of
                // 165.
                OptionText.X = TextXCoord;
                OptionText.Y = TextYCoord;
                OptionText.TextAlignment = TextAlignment.Center;
                OptionText.WordWrap = true;
                OptionText.Width = 165;
            }

            OptionPicture.ChangeParentTo(_optionBox);
            OptionPicture.Location = _isTramaOption ? new Point(TramaGraphicOffset, TramaGraphicOffset) : new Point(GraphicXCoord, GraphicYCoord);

            UnhighlightAfterAudio = true;
        }

        /// <summary>
        /// Keeps the box and rectangle for another Update but disposes the text, picture and audio.
        /// The fields still refer to the disposed objects until Update replaces them.
        /// </summary>
        public void Clear()
        {
            _clickableRect.Location = _originalLocation;
            Unhighlight();
            IsCorrect = false;

            if (OptionPicture != null) OptionPicture.Dispose();
            if (OptionText != null) OptionText.Dispose();
            if (GetAudio != null)
            {
                GetAudio.Dispose();
            }
        }

        public void SetLocation(Point loc)
        {
            _clickableRect.Location = loc;
        }

        public void MakeVisible()
        {
            _optionBox.Visible = true;
            if (OptionText != null) OptionText.Visible = true;
            if (OptionPicture != null) OptionPicture.Visible = true;
        }

        public void MakeInvisible()
        {
            _optionBox.Visible = false;

            if (OptionText != null)
            {
                OptionText.Visible = false;
            }

            if (OptionPicture != null)
            {
                OptionPicture.Visible = false;
            }
        }

        /// <summary>
        /// Dims the box to 40% opacity and needs OptionPicture to be set. Ungray restores full
        /// opacity and the ungrayed look.
        /// </summary>
        public void Gray()
        {
            OptionPicture.Gray();
            _optionBox.Gray();
            OptionPicture.Opacity = 0.4;
            _optionBox.Opacity = 0.4;

            if (OptionText != null)
            {
                OptionText.Gray();
                OptionText.Opacity = 0.4;
            }
        }

        public void Ungray()
        {
            _optionBox.Opacity = 1;
            _optionBox.Ungray();

            OptionPicture.Opacity = 1;
            OptionPicture.Ungray();

            if (OptionText != null)
            {
                OptionText.Opacity = 1;
                OptionText.Ungray();
            }
        }

        public void Highlight()
        {
            _optionBox.Highlight();
            Highlighted = true;
        }

        public void Unhighlight()
        {
            _optionBox.Unhighlight();
            Highlighted = false;
        }

        public void Enable()
        {
            _clickableRect.Enable();
        }

        public void Disable()
        {
            _clickableRect.Disable();
        }

        public void Dispose()
        {
            if (OptionText != null) OptionText.Dispose();
            if (GetAudio != null) GetAudio.Dispose();
            if (OptionPicture != null) OptionPicture.Dispose();
            if (_clickableRect != null) _clickableRect.Dispose();
            if (_optionBox != null) _optionBox.Dispose();
        }

        public void EnableDragging()
        {
            _clickableRect.Dragging.IsEnabled = true;
        }

        public void DisableDragging()
        {
            _clickableRect.Dragging.IsEnabled = false;
        }

        public bool IsCollidingWith(ISprite sprite)
        {
            return _clickableRect.IsCollidingWith(sprite);
        }

        /// <summary>
        /// English support, first stop: the box unhighlights, the flag stays true and the count
        /// becomes 1. The second play highlights and unhighlights, then the flag clears because the
        /// count is no longer 0. Other languages clear the flag after the first stop. The
        /// unhighlight runs before the flag changes, so the last highlighted play still ends
        /// unhighlighted.
        /// </summary>
        private void AudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            if (UnhighlightAfterAudio)
            {
                Unhighlight();
            }
            if (ValneRex.Static.Student.LanguageSupportOptions == QuaviTix.Support.LanguageSupportOptions.English && _timesPlayed == 0)
            {
            }
            else
            {
                UnhighlightAfterAudio = false;
            }
            _timesPlayed++;
        }
        private void AudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            if (UnhighlightAfterAudio)
            {
                Highlight();
            }
        }

        /// <summary>
        /// A press highlights the option whatever UnhighlightAfterAudio holds. The highlight stays
        /// until Unhighlight, Clear, or an audio stop while the flag is set.
        /// </summary>
        private void ClickableRectOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            Highlight();
        }
    }
}
