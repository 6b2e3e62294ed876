using System;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel
{
    /// <summary>
    /// One answer shown by a sprite, text or button, with an optional audio button beside it.
    /// Highlight, flash and gray calls cast Media, so Media must implement IHighlightable and
    /// IGrayable.
    /// </summary>
    public class Option
    {
        #region Public Members & Properties

        public delegate void OnSelectedHandler(object sender, EventArgs args);

        public ISprite Media { get; set; }
        public ISprite AudioMedia { get; set; }

        public IAudio RollOverAudio { get; private set; }
        public bool LoopAudio;
        public bool IsEnabled { get { return Media.IsEnabled; } }
        public bool IsGrayed { get { return ((IGrayable) Media).IsGrayed; } }
        public bool IsCorrect { get; private set; }
        public bool BeenSelected;

        public Point Location
        {
            get
            {
                // With an audio button, the option's location is the audio button's, which is the
                // left edge of the pair.
                return AudioMedia != null ? AudioMedia.Location : Media.Location;
            }
            set
            {
                if (AudioMedia != null)
                {
                    // The audio button sits 10 lower than the given point, and the answer starts
                    // right after the audio button's natural width. For example, (100, 50) with a
                    // width of 40 puts the audio at (100, 60) and the answer at (140, 50).
                    AudioMedia.Location = value.AddY(10);
                    Media.Location = value.AddX(AudioMedia.NaturalWidth);
                }
                else
                {
                    Media.Location = value;
                }
            }
        }

        public int Index;

        /// <summary>
        /// Get and set if the Option is visible or not
        /// </summary>
        public bool Visible
        {
            get { return Media.Visible; }
            set
            {
                // The highlight is cleared before hiding, so a hidden option comes back
                // unhighlighted.
                if (value == false)
                    Unhighlight();

                // Only Media's visibility changes here. An audio button keeps its own visibility.
                Media.Visible = value;

                // interrupts Drag n Sort
                activity.AudioManager.InterruptSingleChannelSfx();
            }
        }

        #endregion


        #region Protected Members & Properties

        protected Activity activity;
        protected readonly Point ORIGIN = new Point(0, 0);

        #endregion


        #region Private Members & Properties

        /// <summary>
        /// Stores the event handler for the OnSelect event
        /// </summary>
        private OnSelectedHandler _onSelected;

        #endregion


        #region Constructors

        /// <summary>
        /// Constructs an option using a sprite to display it.
        /// </summary>
        /// <param name="activity">Reference to the controlling activity.</param>
        /// <param name="graphic">The sprite to display as the option</param>
        /// <param name="location">The location of the option</param>
        /// <param name="highlight">The highlight sprite or cached sprite</param>
        /// <param name="rollOverAudio"></param>
        /// <param name="loop"></param>
        /// <param name="correct">Is this the correct answer</param>
        /// <param name="initVisible">Is this sprite visible when created</param>
        public Option(Activity activity, IGraphic graphic, Point location,
                      ISprite highlight = null, IAudio rollOverAudio = null, bool loop = false,
                      bool correct = false, bool initVisible = false)
        {
            // initialize must run before anything else touches Media, because it assigns Media and
            // activity.
            initialize(activity, graphic, location, rollOverAudio, loop, correct, initVisible);

            // The highlight sprite is attached after initialize, once Media exists.
            if (highlight != null)
            {
                ((IGraphic) Media).HighlightSprite = highlight;
            }
        }

        /// <summary>
        /// Constructs an option using text to display it.
        /// </summary>
        /// <param name="activity">Reference to the controlling activity.</param>
        /// <param name="text">The text to display as the option</param>
        /// <param name="location">The location of the option</param>
        /// <param name="highlightColor">The highlight color for the text</param>
        /// <param name="rollOverAudio"></param>
        /// <param name="loop"></param>
        /// <param name="correct">Is this the correct answer</param>
        /// <param name="initVisible">Is this sprite visible when created</param>
        public Option(Activity activity, IText text, Point location,
                      Color? highlightColor = null,
                      IAudio rollOverAudio = null, bool loop = false, bool correct = false, bool initVisible = false)
        {
            initialize(activity, text, location, rollOverAudio, loop, correct, initVisible);

            if (highlightColor != null)
            {
                // The nullable is unwrapped only after the null check. Only R, G and B are passed
                // on.
                var c = (Color) highlightColor;
                ((IText) Media).SetHighlightColor(c.R, c.G, c.B);
            }
        }

        /// <summary>
        /// Constructs an option using a button.
        /// </summary>
        /// <param name="activity">Reference to the controlling activity.</param>
        /// <param name="answerButton">The button to display as the option</param>
        /// <param name="audioButton"></param>
        /// <param name="location">The location of the option</param>
        /// <param name="rollOverAudio"></param>
        /// <param name="loop"></param>
        /// <param name="correct">Is this the correct answer</param>
        /// <param name="initVisible">Is this sprite visible when created</param>
        public Option(Activity activity, IButtonSprite answerButton, IButtonSprite audioButton, Point location,
                      IAudio rollOverAudio = null, bool loop = false, bool correct = false, bool initVisible = false)
        {
            initialize(activity, answerButton, audioButton, location, rollOverAudio, loop, correct, initVisible);
        }

        /// <summary>
        /// Dispose an option.
        /// </summary>
        /// <returns>void</returns>
        public void Dispose()
        {
            Media.Dispose();
        }

        #endregion


        #region Event handlers

        /// <summary>
        /// Sets up the option with its media only
        /// </summary>
        private void initialize(Activity activity, ISprite media, Point location,
                                IAudio rollOverAudio, bool loopAudio, bool isCorrectOption, bool initVisible)
        {
            this.activity = activity;
            Media = media;
            RollOverAudio = rollOverAudio;
            LoopAudio = loopAudio;
            // Visible is set only after activity and Media, because its setter calls Unhighlight
            // on Media and uses activity.AudioManager. It also interrupts single-channel sound
            // effects at construction time.
            Visible = initVisible;
            IsCorrect = isCorrectOption;
            // AudioMedia is never set on this path, so Location places Media directly at the given
            // point.
            Location = location;
            BeenSelected = false;

            Media.Pressed += Media_PressedHandler;
        }

        /// <summary>
        /// Method is only for the special case when the Media and audio media buttons do not match visibility
        /// </summary>
        private void initialize(Activity activity, ISprite media, ISprite audioMedia, Point location,
                                IAudio rollOverAudio, bool loopAudio, bool isCorrectOption, bool initVisible)
        {
            this.activity = activity;
            Media = media;
            AudioMedia = audioMedia;
            RollOverAudio = rollOverAudio;
            LoopAudio = loopAudio;
            Visible = initVisible;
            IsCorrect = isCorrectOption;
            // AudioMedia is assigned before Location, so the audio button and answer get their
            // split positions.
            Location = location;
            BeenSelected = false;

            Media.Pressed += Media_PressedHandler;
            // Pressing the audio button only plays RollOverAudio. It never sets BeenSelected or
            // raises OnSelected.
            AudioMedia.Pressed += AudioMedia_PressedHandler;
        }

        public event OnSelectedHandler OnSelected
        {
            add { _onSelected += value; }
            remove { _onSelected -= value; }
        }

        /// <summary>
        /// Attaches to the pressed event on the sprite media
        /// </summary>
        /// <param name="sender">The sprite control</param>
        /// <param name="args">Press event args</param>
        private void Media_PressedHandler(object sender, PressEventArgs args)
        {
            // BeenSelected is set before the event is raised, so handlers already see it. Nothing
            // in this class clears it.
            BeenSelected = true;
            if (_onSelected != null)
            {
                // The sender is this Option, not the sprite. Decision depends on this to record
                // PreviousResponse.
                _onSelected(this, new EventArgs());
            }
        }

        /// <summary>
        /// Attaches to the pressed event on the audio media
        /// </summary>
        /// <param name="sender">The sprite control</param>
        /// <param name="e">Press event args</param>
        private void AudioMedia_PressedHandler(object sender, PressEventArgs e)
        {
            if (RollOverAudio != null)
            {
                // webm is not supported so we play short sfx back sounds -- these are scene stingers
                if (RollOverAudio.AudioType == AudioType.Short)
                {
                    // Short clips go through the sound-effect channel at 0.5 volume and honour
                    // LoopAudio.
                    activity.AudioManager.PlaySfx(RollOverAudio, 0.5f, LoopAudio, true);
                }
                else
                {
                    // Longer clips play once, whatever LoopAudio says.
                    activity.AudioManager.Play(RollOverAudio, false); // false -- don't loop
                }
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Enable the option so it can respond to clicks and highlight
        /// </summary>
        public void Enable()
        {
            // Do not enable grayed options
            if (!((IGrayable) Media).IsGrayed)
            {
                // A grayed option is left as it is, so Enable cannot wake it until Ungray is
                // called.
                Media.Enable();
                if (AudioMedia != null)
                {
                    if (RollOverAudio != null)
                    {
                        AudioMedia.Enable();
                    }

                    // hide self if no RollOverAudio
                    else if (AudioMedia is IButtonSprite)
                    {
                        // An audio button with nothing to play is hidden instead of enabled. This
                        // happens only for IButtonSprite audio media.
                        AudioMedia.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Disable the option and ignore clicks
        /// </summary>
        public void Disable()
        {
            // Disable applies whether or not the option is grayed.
            Media.Disable();
            if (AudioMedia != null) AudioMedia.Disable();
        }

        /// <summary>
        /// Highlight the option
        /// </summary>
        public void Highlight()
        {
            ((IHighlightable) Media).Highlight();
        }

        /// <summary>
        /// Unhighlight the option
        /// </summary>
        public void Unhighlight()
        {
            ((IHighlightable) Media).Unhighlight();
        }

        /// <summary>
        /// Start the flashing effect on the option
        /// </summary>
        public void StartFlashing()
        {
            ((IHighlightable) Media).StartFlashing();
        }

        /// <summary>
        /// Stop the flashing effect on the option
        /// </summary>
        public void StopFlashing()
        {
            ((IHighlightable) Media).StopFlashing();
        }

        /// <summary>
        /// Gray the option and disable it.
        /// </summary>
        public void Gray()
        {
            ((IGrayable) Media).Gray();
        }

        /// <summary>
        /// Ungray the option and enable it.
        /// </summary>
        public void Ungray()
        {
            ((IGrayable) Media).Ungray();
        }

        #endregion
    }
}
