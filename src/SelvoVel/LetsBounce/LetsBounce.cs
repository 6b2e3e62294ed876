/*
 * Runs a word-building activity as a chain of numbered states. A splash video plays first. For
 * each word in the dataset, a row of Bouncer cards appears, one card per sound, and the user
 * presses the card that matches the spoken sound. Once every sound is done, a blend sequence lines
 * the cards up and moves a slider under them while the word is read slowly and then quickly, and
 * an outro follows the last word. Each state method switches on StateManager.Interaction, does one
 * step per case and calls RepeatInteraction past its last case. OnBouncerPressed links the states:
 * it records mastery in _scores, sets _pressedBouncer and jumps to the correct or incorrect state,
 * which clear it again, while _wordIndex and _soundIndex are the shared cursors into _allData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.LetsBounce
{
	[ActivityVisibility(ReleaseLevel.Live, ReleaseVisibility.Visible)]
	public class LetsBounce : Activity
    {
	    /// <summary>
	    /// The background sits far below and the fade cover far above the other sprites, so fading
	    /// the cover in hides everything between them.
	    /// </summary>
	    private const int BACKGROUND_Z = -200;
	    private const int FADE_COVER_Z = 200;
	    /// <summary>
	    /// Length of each cover fade, and also the extra time added to the slider delays in
	    /// BlendState.
	    /// </summary>
	    private const float FADE_TIME = 500;
	    /// <summary>
	    /// These prefixes are joined with the current word to name the fast and stretched word
	    /// audio loaded in BlendState.
	    /// </summary>
	    private const string WORD_PREFIX = "word_";
	    private const string STRETCH_PREFIX = "stretch_";
	    
        /// <summary>
        /// One sound card: a card graphic with its text, a shadow, two reward animations and a sad
        /// animation, all parented to a container sprite whose Location places the whole group.
        /// Presses on the card are forwarded to the owner's handler with the Bouncer as sender.
        /// </summary>
        protected class Bouncer : IDisposable
	    {
		    /// <summary>
		    /// The sound media name is AUDIO_PREFIX plus the skill name with every SKILL_SUFFIX
		    /// removed, so skill "ab_sound" loads "sound_ab".
		    /// </summary>
		    private const string AUDIO_PREFIX = "sound_";
		    private const string SKILL_SUFFIX = "_sound";

			private static readonly Color CORRECT_COLOR = new Color(255, 140, 0);
			private static readonly Color INCORRECT_COLOR = new Color(150, 150, 150);
		    
			/// <summary>
			/// Each reward animation's name ends in its own random.Next(BOUNCE_VARIANTS)+1 draw, so
			/// the two rewards of one card are picked independently.
			/// </summary>
			private const int BOUNCE_VARIANTS = 3;
			
			private readonly IRectangleSprite _containerSprite;
			private readonly IText _cardText;
		    private readonly IGraphic _card;
		    private readonly IGraphic _shadow;
		    private readonly EventHandler<PressEventArgs> _onBouncerPressed;
		    private readonly IAnimation _incorrectAnimation;
		    private readonly IAnimation _firstRewardAnimation;
		    private readonly IAnimation _secondRewardAnimation;
		    /// <summary>
		    /// HideAllAnimations works over this list. Its first entry is the one left showing at
		    /// rest, and CleanFinishedMedia removes two of the entries.
		    /// </summary>
		    private readonly List<IAnimation> _allAnimations = new List<IAnimation>();

			/// <summary>
			/// bouncerNumber selects the animation set (bounce_N_V and sad_N). The container starts
			/// as an empty rect and is placed only later through Location.
			/// </summary>
			public Bouncer(IMediaSet mediaSet, IFactory factory, IRandomFactory random, string soundText, string soundSkill, int bouncerNumber, EventHandler<PressEventArgs> onBouncerPressed)
		    {
			    _containerSprite = factory.RectangleFactory.Create(new Rect(0, 0, 0, 0));
				_card = factory.GraphicFactory.Create(mediaSet, "card");
				_onBouncerPressed = onBouncerPressed;

                _cardText = factory.TextFactory.Create(soundText);

				_shadow = factory.GraphicFactory.Create(mediaSet, "shadow");
				_shadow.ZIndex = -2;

				_firstRewardAnimation = factory.AnimationFactory.Create(mediaSet, "bounce_" + bouncerNumber + "_" + (random.Next(BOUNCE_VARIANTS)+1));
				_secondRewardAnimation = factory.AnimationFactory.Create(mediaSet, "bounce_" + bouncerNumber + "_" + (random.Next(BOUNCE_VARIANTS)+1));
				_incorrectAnimation = factory.AnimationFactory.Create(mediaSet, "sad_" + bouncerNumber);

				// The order matters: the first reward animation is added first, so it is the pose
				// HideAllAnimations(true) shows while the card is idle.
				_allAnimations.Add(_firstRewardAnimation);
				_allAnimations.Add(_secondRewardAnimation);
				_allAnimations.Add(_incorrectAnimation);

				Sound = factory.AudioFactory.Create(mediaSet, AUDIO_PREFIX + soundSkill.Replace(SKILL_SUFFIX, ""), AudioType.L2);
			    SkillName = soundSkill;
		    }

		    public IAudio Sound { get; private set; }

		    public string SkillName { get; private set; }

		    public Point Location
            {
                get { return _containerSprite.Location; }
                set { _containerSprite.Location = value; }
            }

            public Point CardScreenLocation
            {
                get { return _card.ScreenLocation; }
            }

            public IGraphic Card
            {
                get { return _card; }
            }

            public IText CardText
            {
                get { return _cardText; }
            }

		    /// <summary>
		    /// True for empty or one-character text. WordState uses the first card's value to
		    /// choose the singular or plural long instruction.
		    /// </summary>
		    public bool IsSingleLetter { get { return _cardText.GetText().Length <= 1; } }

		    public double CardWidth { get { return _card.Width; } }

		    public double CardHeight { get { return _card.Height; } }

            public void MarkAsCorrect()
            {
                _cardText.SetColor(CORRECT_COLOR);
            }

			public void MarkAsIncorrect()
			{
				_cardText.SetColor(INCORRECT_COLOR);
			}

			/// <summary>
			/// Flashes the text toward the correct colour without changing its base colour; Unmark
			/// is what stops the flashing.
			/// </summary>
			public void HintAsCorrect()
			{
				_cardText.SetHighlightColor(CORRECT_COLOR);
                _cardText.StartFlashing();
			}

			public void Unmark()
            {
                _cardText.StopFlashing();
                _cardText.SetColor(Colors.Black);
            }

		    /// <summary>
		    /// Each play method first hides and rewinds every listed animation, so only the one
		    /// being played is visible. It returns the animation's wait event so a state can wait
		    /// on it.
		    /// </summary>
		    public AnimationWaitEvent PlayFirstRewardAnimation()
		    {
				HideAllAnimations();
				_firstRewardAnimation.Visible = true;
				return _firstRewardAnimation.Play();
		    }

			public AnimationWaitEvent PlaySecondRewardAnimation()
			{
				HideAllAnimations();
				_secondRewardAnimation.Visible = true;
				return _secondRewardAnimation.Play();
			}

			public AnimationWaitEvent PlayIncorrectAnimation()
		    {
				HideAllAnimations();
				_incorrectAnimation.Visible = true;
				return _incorrectAnimation.Play();
			}

		    public void ResetAnimations()
		    {
			    HideAllAnimations(true);
		    }

		    /// <summary>
		    /// Hides and rewinds every listed animation. With stillShowOneAnim, the first listed
		    /// one is shown again in its rewound pose; after CleanFinishedMedia that first entry is
		    /// the second reward animation.
		    /// </summary>
		    private void HideAllAnimations(bool stillShowOneAnim = false)
		    {
				_allAnimations.ForEach(x => x.Visible = false);
				_allAnimations.ForEach(x => x.Rewind());

				if(stillShowOneAnim)
				{
					_allAnimations.First().Visible = true;
				}
		    }

		    public void HideCard()
		    {
			    _card.Visible = false;
		    }

			/// <summary>
			/// Takes a target in the container's parent space and subtracts the container's
			/// location, because the card is a child of the container. For example, a container at
			/// (200,500) and a target of (150,130) move the card to local (-50,-370).
			/// </summary>
			public WaitEvent MoveCardTo(Point point, float milliseconds, EaseType easeType = EaseType.Linear, int delayMs = 0)
            {
                return _card.MoveTo(point - _containerSprite.Location, milliseconds, easeType, delayMs);
            }

			public void Enable()
            {
                _card.Enable();
            }

			public void Disable()
            {
                _card.Disable();
            }

			private void OnCardPressed(object sender, PressEventArgs pressEventArgs)
            {
                _onBouncerPressed.RaiseEvent(this, pressEventArgs);
            }

		    /// <summary>
		    /// BlendState calls this before blending. It frees the sound, the first reward
		    /// animation and the sad animation, and leaves only the second reward animation in the
		    /// list, shown rewound. PlaySecondRewardAnimation is the only play method whose media
		    /// is still undisposed after this.
		    /// </summary>
		    public void CleanFinishedMedia()
		    {
				Sound.Dispose();
				_allAnimations.Remove(_firstRewardAnimation);
				_firstRewardAnimation.Dispose();
                _allAnimations.Remove(_incorrectAnimation);
                _incorrectAnimation.Dispose();
			    HideAllAnimations(true);
		    }

		    /// <summary>
		    /// Collects the download waits of the card, shadow, sound and every listed animation,
		    /// so the caller can wait on all of them at once.
		    /// </summary>
		    public WaitEvent[] Download()
		    {
				var waits = new List<WaitEvent>
				{
					_card.Download(),
					_shadow.Download(),
					Sound.Download()
				};

			    waits.AddRange(_allAnimations.Select(x => x.Download()).Cast<WaitEvent>());

			    return waits.ToArray();
			}

		    /// <summary>
		    /// WordState calls this in the case after waiting on Download. It parents the card,
		    /// text, shadow and animations to the container, centres the card on the container's
		    /// origin and hooks the press handler. Each call adds another OnCardPressed
		    /// subscription.
		    /// </summary>
		    public void Layout()
		    {
			    _card.ChangeParentTo(_containerSprite);

			    _card.Resize(100, 100);
			    // Offsetting by half the size makes the container's Location mark the card's
			    // centre, so a card 100 wide and 100 high sits at (-50,-50).
			    _card.Location = new Point(-(_card.Width / 2), -(_card.Height / 2));
                _card.Enable();
                _card.Pressed += OnCardPressed;

			    _cardText.ChangeParentTo(_card);
                _cardText.Location = new Point(0, 0);
                _cardText.Width = _card.Width;
                _cardText.Height = _card.Height;
                _cardText.Center();
				_cardText.ZIndex = 1;
				_cardText.FontSize = 50;
			    _cardText.Enable();
			    // The text covers the whole card and has PassthroughEvents set, so the card stays
			    // the sprite that raises Pressed.
			    _cardText.PassthroughEvents = true;

                _shadow.ChangeParentTo(_containerSprite);
                _shadow.Resize(200, 50);
                // The shadow is centred horizontally at y -60 relative to the container, with
                // ZIndex -2, below the animations at -1.
                _shadow.Location = new Point(-_shadow.Width / 2, -60);
				_shadow.ZIndex = -2;

				_allAnimations.ForEach(x => x.ChangeParentTo(_containerSprite));
				_allAnimations.ForEach(x => x.Resize(.5f));
				// All animations share one scale and offset, so they overlap exactly and only
				// visibility decides which one is seen.
				_allAnimations.ForEach(x => x.Location = new Point(-200, -315));
			    _allAnimations.ForEach(x => x.ZIndex = -1);
			    
			    HideAllAnimations(true);
			}

			/// <summary>
			/// Unhooks the press handler so the owner gets no more presses from this card, then
			/// disposes the sound and the container.
			/// </summary>
			public void Dispose()
            {
                Sound.SafeDispose();
                
				_card.Pressed -= OnCardPressed;

                _containerSprite.SafeDispose();
            }
	    }

		/// <summary>
		/// Maps each pressed card's skill name to its mastery record; OutroState hands this map to
		/// SetMasteryScoresData.
		/// </summary>
		private readonly Dictionary<string, ActivityMasteryData> _scores = new Dictionary<string, ActivityMasteryData>();
		private readonly LetsBounceDataCollection _allData;

		private IGraphic _backgroundGraphic;
	    private IGraphic _fadeGraphic;

		private IAudio _clickSfx;
		private IAudio _correctSfx;
		private IAudio _incorrectSfx;

		/// <summary>
		/// Counts every sound asked across all words. _attempts counts presses for the current
		/// sound only, so it reaches 2 on the second press.
		/// </summary>
		private short _questionNumber;

	    private IVideo _splashVideo;
		private IAudio _clickLongAudio;
		private IAudio _clickAudio;
		private int _attempts;
		private bool _hasPlayedLongInstruction;
		private AudioSequence _soundInstructionsAudio;

	    /// <summary>
	    /// Both cursors start at -1, so the first increment in WordState and in SoundState lands on
	    /// index 0.
	    /// </summary>
	    private int _wordIndex = -1;
	    private readonly List<Bouncer> _bouncers = new List<Bouncer>();
	    private int _soundIndex = -1;
	    /// <summary>
	    /// OnBouncerPressed sets this and CorrectState or IncorrectState clears it. It must be null
	    /// when a press arrives, or OnBouncerPressed throws.
	    /// </summary>
	    private Bouncer _pressedBouncer;

		protected const int SPLASH_STATE = 1;
	    /// <summary>
	    /// Colour numbers 1 to 6 are shuffled for each word and handed out by card index, so a word
	    /// with a seventh sound would index past colorList.
	    /// </summary>
	    private const int BOUNCER_COLOR_COUNT = 6;
		protected const int WORD_STATE = 2;
	    protected const int SOUND_STATE = 3;
	    protected const int CORRECT_STATE = 4;
	    protected const int INCORRECT_STATE = 5;
	    protected const int BLEND_STATE = 6;
	    protected const int OUTRO_STATE = 7;

	    private IAnimation _cardBackdropEnter;
	    private IAnimation _cardBackdropLeave;
	    private IGraphic _slider;
	    private Point _sliderStart;
	    private Point _sliderEnd;

	    private IAudio _makeWordAudio;
	    private IAudio _readSlowAudio;
	    private IAudio _readFastAudio;
	    private IAudio _wordSlowAudio;
	    private IAudio _wordFastAudio;
	    private bool _hasExplainedMakingWord;

	    private IAudio _clickLetsGoAudio;

	    public LetsBounce(ActivityDependencies dependencies)
			: base(dependencies)
		{
            // Loads the whole word dataset once, for the activity's DataSet.
            _allData = new LetsBounceDataProvider(dependencies.DynamicDataProvider, LoggingManager).GetDatasetData(DataSet);
		}

		[State(SPLASH_STATE)]
        public void SplashState()
        {
            switch (StateManager.Interaction)
		    {
                // Case 0 only creates the media; placement happens in case 1.
                case 0:
                    _splashVideo = InitializeVideo("splash");
					_backgroundGraphic = InitializeGraphic("background");
				    // The fade cover reuses the background image but sits above everything at
				    // opacity 0, so fading it in hides the scene.
				    _fadeGraphic = InitializeGraphic("background");
					_clickSfx = InitializeAudio("clickSFX", AudioType.SFX);
					_correctSfx = InitializeAudio("correctSFX", AudioType.SFX);
					_incorrectSfx = InitializeAudio("incorrectSFX", AudioType.SFX);
					break;

		        case 1:
					_splashVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_splashVideo.Play());

                    _backgroundGraphic.Location = new Point(0,0);
				    _backgroundGraphic.ZIndex = BACKGROUND_Z;

				    _fadeGraphic.Location = new Point(0, 0);
				    _fadeGraphic.ZIndex = FADE_COVER_Z;
				    _fadeGraphic.Opacity = 0;

			        break;

			    case 2:
				    // Covers the scene after waiting on the video, so WordState can build the
				    // first cards behind the cover.
				    FadeOutElements();
				    break;

				case 3:
					_splashVideo.SafeDispose();
					GoToState(WORD_STATE);
					break;

				default:
                    StateManager.RepeatInteraction();
                    break;
		    }
		}

        protected List<Bouncer> test_bouncers {  get { return _bouncers; } }

		[State(WORD_STATE)]
		public void WordState()
		{
            // Cards are spread over 800 units with spacing 800/(count+1). Three cards get spacing
            // 200 and sit at x 200, 400 and 600, leaving equal gaps at both ends.
            const int BOUNCER_SPACING = 800;

			switch (StateManager.Interaction)
            {
                case 0:
	                // Advances to the next word and resets the sound cursor. The previous word's
	                // cards are disposed before the new ones are built.
	                _wordIndex += 1;
					_soundIndex = -1;

	                _bouncers.ForEach(x => x.SafeDispose());
	                _bouncers.Clear();

	                var colorList = Enumerable.Range(1, BOUNCER_COLOR_COUNT).ToArray();
                    colorList.Shuffle(RandomFactory);
	                foreach (var iterSound in _allData.Words[_wordIndex].Sounds)
	                {
		                // Cards are added in the word's sound order, so _bouncers[i] is the card
		                // for sound i. SoundState, CorrectState and OnBouncerPressed all rely on
		                // that match.
		                _bouncers.Add(new Bouncer(MediaSet, Factory, RandomFactory, iterSound.Sound, iterSound.SkillName, colorList[_bouncers.Count], OnBouncerPressed));
	                }

					StateManager.WaitFor(_bouncers.SelectMany(x => x.Download()).ToArray());

					// The click audio is loaded once. The long version picks singular or plural
					// from the first word's first card and is then kept for every later word.
					_clickAudio = _clickAudio ?? InitializeAudio("click", AudioType.Narration);
					_clickLongAudio = _clickLongAudio ?? InitializeAudio("clickLong" + (_bouncers.First().IsSingleLetter ? "Singular" : "Plural"), AudioType.Narration);

					break;

                case 1:
                    _bouncers.ForEach(x => x.Layout());

                    var spacing = BOUNCER_SPACING / (_bouncers.Count + 1);
                    var x = spacing;
                    foreach (var iterBouncer in _bouncers)
	                {
		                iterBouncer.Location = new Point(x, 500);
		                x += spacing;
	                }

	                // Lifts the cover left by SplashState or BlendState so the new cards appear.
	                FadeInElements();

                    break;

				case 2:
					GoToState(SOUND_STATE);
                    break;

				default:
					StateManager.RepeatInteraction();
					break;
            }
		}

	    protected int test_soundIndex { get { return _soundIndex; } }

        [State(SOUND_STATE)]
		public void SoundState()
		{
			switch (StateManager.Interaction)
            {
                case 0:
                    // Moves to the next sound. _attempts restarts for it, while _questionNumber
                    // keeps counting across words.
                    _soundIndex += 1;
                    _attempts = 0;
	                _questionNumber += 1;

					// The short instruction is the click prompt followed by the target card's own
					// sound.
					_soundInstructionsAudio = new AudioSequence(_clickAudio, _bouncers[_soundIndex].Sound);

                    _bouncers.ForEach(x => x.Enable());

                    _bouncers.ForEach(x => x.Unmark());
	                // Clears the previous sound's marks, flashing and played animations, and drops
	                // any stale press, so every card starts alike.
	                _bouncers.ForEach(x => x.ResetAnimations());
	                _pressedBouncer = null;

                    break;

				case 1:
                    // The long instruction plays only for the very first sound of the activity and
                    // registers the short sequence as the last instruction. Every later sound
                    // plays only the short one.
                    if (!_hasPlayedLongInstruction)
                    {
	                    WaitForAudio(_clickLongAudio, _bouncers[_soundIndex].Sound);

						AudioManager.SetLastInstruction(_soundInstructionsAudio);
                        _hasPlayedLongInstruction = true;
                    }
                    else
                    {
						WaitForInstruction(_soundInstructionsAudio);
                    }

                    break;

				case 2:
					// Re-enables input so a press can reach OnBouncerPressed, which is what leaves
					// this state.
					EnableUserInput(15000);
                    break;

				default:
					StateManager.RepeatInteraction();
                    break;
			}
		}

		[State(CORRECT_STATE)]
		public void CorrectState()
		{
			const int DELAY_MS = 1500;

			switch (StateManager.Interaction)
            {
                case 0:
                    if (_pressedBouncer == null)
                        throw new Exception("Able to reach correct state with the most recently pressed Bouncer still null!");

					AudioManager.PlaySfx(_correctSfx, .5f);

                    _bouncers.ForEach(x => x.Unmark());
                    _pressedBouncer.MarkAsCorrect();
                    // Colours only the pressed card and plays its first reward animation; every
                    // other card is unmarked first.
                    StateManager.WaitFor(_pressedBouncer.PlayFirstRewardAnimation());

                    // Cleared so the next press is accepted by OnBouncerPressed.
                    _pressedBouncer = null;
                    break;

				case 1:
				    // When the right card took two or more presses, its sound is replayed and a
				    // DELAY_MS pause is added.
				    if (_attempts >= 2)
				    {
				        WaitForAudio(_bouncers[_soundIndex].Sound);
					    StateManager.WaitFor(Delay(DELAY_MS));
				    }
				    break;

				case 2:
					// A word with three sounds finishes after _soundIndex 2, since 2+1 >= 3;
					// otherwise SoundState asks the next sound.
					var didFinishRound = _soundIndex + 1 >= _allData.Words[_wordIndex].Sounds.Count;
                    GoToState(didFinishRound ? BLEND_STATE : SOUND_STATE);
                    break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(INCORRECT_STATE)]
		public void IncorrectState()
		{
			switch (StateManager.Interaction)
            {
                case 0:
                    if (_pressedBouncer == null)
                        throw new Exception("Able to reach incorrect state with the most recently pressed Bouncer still null!");

					AudioManager.PlaySfx(_incorrectSfx, .5f);

                    // Disables only the wrong card, so it cannot be pressed again for this sound;
                    // SoundState enables every card again for the next sound.
                    _pressedBouncer.Disable();

                    _pressedBouncer.MarkAsIncorrect();
                    StateManager.WaitFor(_pressedBouncer.PlayIncorrectAnimation());

                    _pressedBouncer = null;
                    break;

                case 1:
                    // Repeats the short instruction. From the second press on, every card but the
                    // target is disabled and the target flashes as a hint.
                    WaitForInstruction(_soundInstructionsAudio);
                    
                    if (_attempts >= 2)
                    {
                        _bouncers.ForEach(x => x.Disable());

                        _bouncers[_soundIndex].Enable();
                        _bouncers[_soundIndex].HintAsCorrect();
                    }
                    break;

				case 2:
					EnableUserInput(15000);
                    break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(BLEND_STATE)]
		public void BlendState()
		{
		    const double CARD_SPACING = 10.0;

			switch (StateManager.Interaction)
            {
                case 0:
                    // Frees the previous word's word audio before case 1 loads the audio for the
                    // current word.
                    _wordSlowAudio.SafeDispose();
                    _wordFastAudio.SafeDispose();

                    // The card sounds, first reward and sad animations are done for this word once
                    // every sound has been answered.
                    _bouncers.ForEach(x => x.CleanFinishedMedia());
                    break;

                    case 1:
                        _makeWordAudio = _makeWordAudio ?? InitializeAudio("makeAWord", AudioType.Narration);
                        _readSlowAudio = _readSlowAudio ?? InitializeAudio("readSlow", AudioType.Narration);
                        _readFastAudio = _readFastAudio ?? InitializeAudio("readFast", AudioType.Narration);

						// For the word "cat", these load stretch_cat and word_cat.
						_wordSlowAudio = InitializeAudio(STRETCH_PREFIX + _allData.Words[_wordIndex].Word, AudioType.Instruction);
					    _wordFastAudio = InitializeAudio(WORD_PREFIX + _allData.Words[_wordIndex].Word, AudioType.Instruction);

                        // Backdrops are loaded when null. Case 12 disposes and nulls them when
                        // more words remain, so each later word gets fresh ones.
                        _cardBackdropEnter = _cardBackdropEnter ?? InitializeAnimation("cardBackdropEnter");
                        _cardBackdropLeave = _cardBackdropLeave ?? InitializeAnimation("cardBackdropLeave");

                        _slider = _slider ?? InitializeGraphic("slider");
                        break;

                case 2:
                    _cardBackdropEnter.Resize(1000, 750, true, true, false);
                    _cardBackdropEnter.ZIndex = -1;
                    _cardBackdropEnter.Location = new Point(-100, 0);
                    _cardBackdropEnter.Visible = true;
                    _cardBackdropEnter.Rewind();

                    _cardBackdropLeave.Resize(1000, 750, true, true, false);
                    _cardBackdropLeave.ZIndex = -1;
                    _cardBackdropLeave.Location = new Point(-100, 0);
                    _cardBackdropLeave.Visible = false;
                    _cardBackdropLeave.Rewind();

                    _slider.Visible = false;
                    // The slider is as wide as one card, so it lines up under one card at a time.
                    _slider.Resize(_bouncers.First().CardWidth, 1000, true, true, false);

	                _bouncers.ForEach(x => x.Unmark());
	                _bouncers.ForEach(x => x.ResetAnimations());

					break;

                case 3:
                    StateManager.WaitFor(_cardBackdropEnter.Play());
                    break;

                case 4:
                    // Centres the row of cards on the backdrop. With backdrop X -100, width 1000
                    // and three cards 100 wide, cursorX is -100 + (1000-300)/2 = 250, so the cards
                    // go to 250, 350 and 450 with no gaps.
                    var cursorX = _cardBackdropEnter.X + (_cardBackdropEnter.Width - (_bouncers.Count * _bouncers.First().CardWidth)) / 2;
                    foreach (var iterBouncer in _bouncers)
                    {
                        var bouncer = iterBouncer;
                        // All card moves start in the same step and are all waited on, so the
                        // cards slide together.
                        StateManager.WaitFor(bouncer.MoveCardTo(new Point(cursorX, 130), 2000, EaseType.QuadraticInOut));
                        cursorX += _bouncers.First().CardWidth;
                    }

                    // The make-a-word explanation plays only on the first blend of the activity.
                    if(!_hasExplainedMakingWord)
                    {
						WaitForAudio(_makeWordAudio);
                        _hasExplainedMakingWord = true;
                    }

                    break;

                case 5:
                    WaitForAudio(_readSlowAudio);

					// The slider sits CARD_SPACING below the cards and travels from the first
					// card's screen location to the last's. With cards 100 high, it starts 110
					// below the first card.
					var sliderOffset = new Point(0, _bouncers.First().CardHeight + CARD_SPACING);
					_sliderStart = _bouncers.First().CardScreenLocation + sliderOffset;
                    _sliderEnd = _bouncers.Last().CardScreenLocation + sliderOffset;
                    _slider.Location = _sliderStart;

                    break;

                case 6:
					// The slow word audio is started without a wait, so case 7 moves the slider
					// while it plays.
					AudioManager.Play(_wordSlowAudio);
                    break;

                case 7:
                    // TotalTime is multiplied by 1000 for the slide duration, so a TotalTime of
                    // 1.2 gives a 1200 slide and a delay of 1200 + 500 = 1700.
                    var slowDuration = _wordSlowAudio.TotalTime * 1000;

                    _slider.Visible = true;
                    StateManager.WaitFor(_slider.MoveTo(_sliderEnd, slowDuration));
                    StateManager.WaitFor(Delay((int)(slowDuration + FADE_TIME)));
					
					break;

                case 8:
                    _slider.Visible = false;
                    _slider.Location = _sliderStart;
                    
					WaitForAudio(_readFastAudio);
                    break;

                case 9:
					AudioManager.Play(_wordFastAudio);
                    break;

                case 10:
                    var fastDuration = _wordFastAudio.TotalTime * 1000;

                    _slider.Visible = true;
                    StateManager.WaitFor(_slider.MoveTo(_sliderEnd, fastDuration));
                    StateManager.WaitFor(Delay((int)(fastDuration + FADE_TIME)));
                    break;

                case 11:
                    _slider.Visible = false;

                    // Only when more words remain do the backdrop leave and each card give way to
                    // its second reward animation; after the last word the cards stay for the
                    // outro.
                    if(_wordIndex + 1 < _allData.Words.Count)
                    {
                        _cardBackdropEnter.Visible = false;
                        _cardBackdropLeave.Visible = true;
                        StateManager.WaitFor(_cardBackdropLeave.Play());

                        foreach (var iterBouncer in _bouncers)
                        {
                            var bouncer = iterBouncer;

                            bouncer.HideCard();
                            StateManager.WaitFor(bouncer.PlaySecondRewardAnimation());
                        }
                    }
                    break;

                case 12:
                    if(_wordIndex + 1 < _allData.Words.Count)
                    {
                        // Covers the scene so the next WordState builds the new cards behind it.
                        FadeOutElements();
                        
						_cardBackdropEnter.Dispose();
                        _cardBackdropEnter = null;
                        
						_cardBackdropLeave.Dispose();
                        _cardBackdropLeave = null;
                    }
                    break;

				case 13:
					GoToState((_wordIndex + 1 < _allData.Words.Count) ? WORD_STATE : OUTRO_STATE);
                    break;

				default:
					StateManager.RepeatInteraction();
                    break;
            }
		}

		[State(OUTRO_STATE)]
		public void OutroState()
		{
			switch (StateManager.Interaction)
            {
				case 0:
					_clickLetsGoAudio = InitializeAudio("clickLetsGo", AudioType.Narration);

					// Hands over the mastery records built up by OnBouncerPressed across all
					// words.
					SetMasteryScoresData(_scores);

					_bouncers.ForEach(x => x.Disable());
                    break;

				case 1:
					EnableUserInput(15000);

					AudioManager.PlayInstruction(_clickLetsGoAudio);

					NavBar.EnableButton(NavBarButton.LetsGoButton, false);
                    NavBar.LegacyShow(false);
                    break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

        private void GoToState(int state)
        {
            // Input is turned off on every transition, so a press cannot arrive while the next
            // state is setting up.
            DisableUserInput();
            StateManager.GoToState(state);
        }

        /// <summary>
        /// The name is from the scene's view: fading the cover in hides the elements, and
        /// FadeInElements fades it out to reveal them.
        /// </summary>
        private void FadeOutElements(int delayMs = 0, bool wait = true)
        {
            var fadeEvent = _fadeGraphic.FadeIn(FADE_TIME, delayMs);

            if (wait)
            {
                StateManager.WaitFor(fadeEvent);
            }
        }

        private void FadeInElements(int delayMs = 0, bool wait = true)
        {
            var fadeEvent = _fadeGraphic.FadeOut(FADE_TIME, delayMs);

            if (wait)
            {
                StateManager.WaitFor(fadeEvent);
            }
        }

        /// <summary>
        /// Each press counts an attempt and is judged correct when the card's index equals
        /// _soundIndex. The record goes under the pressed card's skill: mastery starts true the
        /// first time a skill is pressed and is ANDed with each result, so one wrong press keeps it
        /// false.
        /// </summary>
        private void OnBouncerPressed(object sender, PressEventArgs pressEventArgs)
	    {
            AudioManager.PlaySfx(_clickSfx, .5f);

            if(_pressedBouncer != null)
                throw new Exception("Previously selected Bouncer should always be null before selecting a new one");

            _pressedBouncer = sender as Bouncer;

            if(_pressedBouncer != null)
	        {
		        _attempts += 1;
                var isCorrect = (_bouncers.IndexOf(_pressedBouncer) == _soundIndex);

			    if(!_scores.ContainsKey(_pressedBouncer.SkillName))
			        _scores.Add(_pressedBouncer.SkillName, new ActivityMasteryData { Mastered = true });

			    _scores[_pressedBouncer.SkillName].Mastered &= isCorrect;
				// Stores the attempt number, the question number and the 1-based card position; a
				// second press on the third card gives (2, question, 3).
				_scores[_pressedBouncer.SkillName].Responses.Add(new ActivityQuestionInfo((short)_attempts, _questionNumber, (short)(_bouncers.IndexOf(_pressedBouncer) + 1)));

                GoToState(isCorrect ? CORRECT_STATE : INCORRECT_STATE);
	        }
	        else
            {
                throw new Exception(string.Format("OnBouncerPressed accessed from non-Bouncer source: {0}", sender));
            }
        }

		public override void OnLetsGoButton()
		{
			// Disposes the cards before the base class handles the Lets Go press.
			_bouncers.ForEach(x => x.SafeDispose());

			base.OnLetsGoButton();
		}
	}
}
