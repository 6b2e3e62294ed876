/*
 * Runs a Spanish spelling activity as a numbered state machine: a bug carries each word onto the
 * screen, the learner types it letter by letter on a leaf, then picks the same word out of a
 * sentence, and after the last word every bug comes back for a review before a closing screen.
 * Each `[State]` method switches on `StateManager.Interaction` and advances when its `WaitFor`
 * events finish. Keyboard and word-press handlers move control by jumping to the correct or
 * incorrect state. `_currentWordIndex`, `_currentLetterIndex`, `_noIncorrect` and the mistake
 * counters are shared across states, and the progress-dot hooks read them to grade each attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Sprites;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Components;
using ValneRex.Media;
using SelvoVel;
using QuaviTix;
using QuaviTix.Effects;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.BrilliantBugs
{
	[ProductFeature(ValneRex.Enum.Product.EspanolIP)]
	[ActivityVisibility(ReleaseLevel.Lemon, ReleaseVisibility.Public)]
	public class BrilliantBugs : Activity
	{
		/// <summary>
		/// The scene is 800 by 600. Several positions below are worked out from these constants,
		/// such as horizontal centring with `ACTIVITY_WIDTH / 2 - width / 2`.
		/// </summary>
		protected const int ACTIVITY_HEIGHT = 600;
		protected const int ACTIVITY_WIDTH = 800;
		/// <summary>
		/// State ids run in flow order. `KeyPressed` depends on that order, because it ignores keys
		/// in any state numbered above `CorrectLetterState`.
		/// </summary>
		protected const int InitialState = 1;
		protected const int WordIntroState = 2;
		protected const int WordTypingState = 3;
		protected const int IncorrectLetterState = 4;
		protected const int CorrectLetterState = 5;
		protected const int WordInSentenceState = 6;
		protected const int FirstIncorrectSentenceState = 7;
		protected const int SecondIncorrectSentenceState = 8;
		protected const int CorrectSentenceState = 9;
		protected const int ReviewWordState = 10;
		protected const int EndState = 11;

		/// <summary>
		/// There is one resting point per bug for `End_State`, which indexes this list with a
		/// running counter, so the activity cannot have more than six words. Some X values lie past
		/// 800, and those bugs only come into view after the background slides 800 to the left.
		/// </summary>
		protected List<Point> _endingPositions = new List<Point>()
		{
			new Point(810, -70),
			new Point(1200, -70),
			new Point(810, 125),
			new Point(798, 330),
			new Point(1199, 125),
			new Point(1195, 330)
		};

		/// <summary>
		/// These are word-box widths by word position. `InitializeActivity` reads entry `i` for
		/// each word, so this list also caps the word count at six.
		/// </summary>
		protected List<int> _wordBoxWidths = new List<int>() {220, 226, 227, 272, 249, 276};

		/// <summary>
		/// Loaded once in the constructor. Its word count, `_numWords`, sets the size of every
		/// per-word list built in `InitializeActivity`.
		/// </summary>
		protected readonly BrilliantBugsData _data;

		private IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;
		private IAudioSyncHighlighter _highlighter;

		protected const int FONT_SIZE = 40;
		protected const int BKG_ZINDEX = 1;
		protected const int LEAF_ZINDEX = 2;
		protected const int BUG_ZINDEX = 3;
		protected const int KEYBOARD_ZINDEX = 4;
		protected const int LETTERS_ZINDEX = 5;
		protected const int LEAF_LEFT_OFFSET = 60;
		protected const int LEAF_RIGHT_OFFSET = 80;
		protected const int ROTATION_AMOUNT = 8;
		protected const int BUG_ROTATION_TIME = 500;
		protected const int BUG_SPEED = 2000;
		protected const int BUG_END_ROTATION = 0;
		protected const int BUG_XOFFSET = 15;
		
		protected IGraphic _background;

		protected IVideo _introVideo;
		protected List<IAudio> _wordAudios;
		protected List<IAudio> _sentenceAudios;
		protected IAudio _brilliantAudio;
		protected IAudio _findWordAudio;
		protected IAudio _goodJobAudio;
		protected IAudio _youSpelledAudio;
		protected IAudio _inSentenceAudio;
		protected IAudio _activityNameAudio;
		protected IAudio _letsGoAudio;
		protected IAudio _niceWorkAudio;
		protected IAudio _nopeAudio;
		protected IAudio _nowFindWordAudio;
		protected IAudio _sayAudio;
		protected IAudio _thisIsAudio;
		protected IAudio _useKeyboardAudio;
		protected IAudio _yesAudio;
		protected IAudio _bugCrawlSfx;
		protected IAudio _correctSfx;
		protected IAudio _incorrectSfx;

		protected IAudio _letsGoLastInst;

		protected IGraphic _leaf;
		protected List<IGraphic> _bugs;
		protected List<IRectangleSprite> _wordBoxes;
		protected List<IText> _wordTexts;
		protected List<IText> _sentenceTexts;
		protected List<IText> _sentenceWords;
		protected IActivityTimer _bugTimer;

		/// <summary>
		/// This count is fixed after construction. `_currentWordIndex` runs from 0 to `_numWords -
		/// 1`, and `Correct_Sentence_State` and `Review_Word_State` compare against `_numWords - 1`
		/// to detect the last word.
		/// </summary>
		protected int _numWords;
		protected int _currentWordIndex;
		/// <summary>
		/// Index of the next letter to type in the current word. It is reset in `Word_Typing_State`
		/// and advanced by the correct state and by the second-miss path of the incorrect state.
		/// </summary>
		private int _currentLetterIndex;

		protected IKeyboardSprite _keyboardSprite;
		private Point _leafPosition;
		/// <summary>
		/// The leaf's underscores and revealed letters for the word being typed. It is rebuilt in
		/// each typing round and disposed once the sentence phase begins.
		/// </summary>
		private SpellingWord _spellWordCloze;
		/// <summary>
		/// Lower-cased text of the last sentence word pressed. `WordPressed` sets it, and the
		/// incorrect and correct sentence states use it to find which token to grey out or
		/// highlight.
		/// </summary>
		private string _wordClicked;
		private double _sentenceWidth;
		private double _sentenceHeight;

		protected IRandomFactory _random;

		/// <summary>
		/// One text per letter of the current word, laid over the bug's word label. A letter
		/// flashes to show the expected character after a wrong key.
		/// </summary>
		private List<IText> _letters;

		/// <summary>
		/// This flag does two jobs. While typing, it turns false after a first miss on a letter, so
		/// a second miss fills that letter in. In the sentence phase, it stays true until the first
		/// wrong press, and that choice decides between the first and second incorrect states and
		/// the grade.
		/// </summary>
		private bool _noIncorrect = true;
		/// <summary>
		/// Counts misses. While typing it counts missed keys since the typing prompt. In the
		/// sentence phase it is set to 1 or 2 by the incorrect states. `CorrectLetterProgress` and
		/// `CorrectSentenceProgress` read it to pick a reward.
		/// </summary>
		private int _numIncorrect;
		/// <summary>
		/// Typing misses for the whole word. It is reset only at the end of the word intro, and
		/// `CorrectLetterProgress` grants silver only when it equals exactly 1.
		/// </summary>
		private int _numTypingMistakes;
		/// <summary>
		/// Position in `_sentenceWords` of the token that contains the target word. `GenerateWords`
		/// sets it, and it picks which word flashes after two wrong presses and where the bug
		/// lands.
		/// </summary>
		private int _correctWordIndex;
		private bool _twoLines;

		protected IProgressDots _progressDots;
        protected readonly IProgressDotsFactory _progressDotsFactory;
		
		/// <summary>
		/// Read-only views of the internal text lists and keyboard, exposed to subclasses.
		/// </summary>
		protected List<IText> Test_WordTexts { get { return _wordTexts; } }
		protected List<IText> Test_SentenceTexts { get { return _sentenceTexts; } }
		protected List<IText> Test_SentenceWords { get { return _sentenceWords; } }
		protected List<IText> Test_Letters { get { return _letters; } }
		protected IKeyboardSprite Test_keyboardSprite { get { return _keyboardSprite; } }
		
		/// <summary>
		/// Next progress dot to mark. Each word advances it twice, once after spelling and once
		/// after the sentence.
		/// </summary>
		private int _progressDotsIndex = 0;

		/// <summary>
		/// The data set and word count are fixed here. All graphics and audio are created later, in
		/// interaction 0 of `Initialize_State`.
		/// </summary>
		public BrilliantBugs(ActivityDependencies dependencies,
		                     IRandomFactory randomFactory,
		                     IAudioSyncHighlighterFactory audioSyncHighlighterFactory,
                             IProgressDotsFactory progressDotsFactory)
			: base(dependencies)
		{
			_random = randomFactory;
			_data = new BrilliantBugsDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
			_numWords = _data.Words.Count;
			_audioSyncHighlighterFactory = audioSyncHighlighterFactory;
		    _progressDotsFactory = progressDotsFactory;
		}

	#region states
		/// <summary>
		/// Loads assets, lays out the bugs and their word labels, plays the intro video, then shows
		/// the progress dots and parks every bug off the left edge before the first word.
		/// </summary>
		[State(InitialState)]
		public void Initialize_State()
		{
			switch(StateManager.Interaction)
			{
				// Waits for the progress dots to download, if the factory produced any, before
				// layout continues.
				case 0:
					InitializeActivity();

					CreateProgressDots();
					
					if (_progressDots != null)
						StateManager.WaitFor(_progressDots.Download());

					break;

				case 1:
					// This saved centre is where the leaf returns after each typing round
					// (`Word_Sentence_State`, interaction 2).
					_leafPosition = new Point(
						ACTIVITY_WIDTH / 2 - _leaf.Width / 2,
						ACTIVITY_HEIGHT / 2 - _leaf.Height / 2
					);

					foreach(IText word in _wordTexts)
					{
						word.Visible = false;
						word.FontSize = FONT_SIZE;
						SetupFontForWord(word);
					}

					_keyboardSprite.LayoutKeys(
						new Point(0, -7),
						41,
						25,
						63,
						75,
						25);

					// Bugs are shrunk to half size. Each one stops the wobble timer through
					// `StopBugTimer` when any of its moves completes.
					for(int i = 0; i < _bugs.Count; i++)
					{
						var bug = _bugs[i];
						bug.Visible = false;
						bug.MoveCompleted += StopBugTimer;
						bug.Resize(.5, true);
						bug.Location = new Point(0, 0);
					}

					// Parents each word box and word label to its bug: the box sits 10 px in from
					// the bug's left and is centred vertically, and the text is centred in the
					// box. `j` is incremented inside the last argument of the second assignment,
					// after every use of `j` in that statement, so box, text and bug stay paired.
					int j = 0;
					foreach(IRectangleSprite rectangleSprite in _wordBoxes)
					{
						rectangleSprite.ChangeParentTo(_bugs[j], false);
						rectangleSprite.Location = new Point(
							_bugs[j].X + 10,
							_bugs[j].Y + (_bugs[j].Height / 2) - (_wordBoxes[j].Height / 2)
						);

						_wordTexts[j].ChangeParentTo(_bugs[j], false);
						_wordTexts[j].Location = new Point(
							_wordBoxes[j].X + _wordBoxes[j].Width / 2 - _wordTexts[j].NaturalWidth / 2,
							_wordBoxes[j].Y + (_wordBoxes[j].Height / 2) - (_wordTexts[j++].NaturalHeight / 2)
						);
					}

					break;

				case 2:
					_introVideo.Location = new Point(0, 0);

					StateManager.WaitFor(_introVideo.Play());
					// One shared timer makes the crawl wobble. It fires `RotateBug` every
					// `BUG_ROTATION_TIME` ms while a bug moves, and is stopped by `MoveCompleted`.
					_bugTimer = InitializeActivityTimer(BUG_ROTATION_TIME, RotateBug, true);
					break;

				// Runs after the intro video ends: it shows the dots, shows the nav bar and
				// disposes the video.
				case 3:
					InitProgressDots();
					NavBar.LegacyShow(false, false);
					_background.Location = new Point(0, 0);
					_introVideo.Dispose();
					break;

				// Starts every bug just off the left edge at y 0 so none is seen before its turn.
				case 4:
					foreach(IGraphic bug in _bugs)
					{
						bug.Location = new Point(-bug.Width, 0);
						bug.Visible = true;
					}

					StateManager.GoToNextState();
					break;

				// Interactions past the listed cases repeat. This holds the state idle until
				// something else changes the state.
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		/// <summary>
		/// Brings in the bug that carries the current word, names the word, asks the learner to say
		/// it, and resets the per-word mistake counters.
		/// </summary>
		[State(WordIntroState)]
		public void Word_Intro_State()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					DisableUserInput(false);
					_keyboardSprite.Disable();
					// Enters from off the left edge at a random height within the screen.
					_bugs[_currentWordIndex].Location = new Point(-_bugs[_currentWordIndex].Width, GetRandomYCoordinate());
					_wordTexts[_currentWordIndex].Visible = true;
					
					AddProgressForSpanish();

					// Target X is `400 - 2*width/5`, which is width/10 right of true centring. For
					// a 300-wide bug that gives 280 rather than 250, with Y centred on 300. Crawl
					// sound and wobble play while this move is awaited.
					StateManager.WaitFor(_bugs[_currentWordIndex].MoveTo( new Point(400 - (2*(_bugs[_currentWordIndex].Width)/5), 300 - _bugs[_currentWordIndex].Height / 2), BUG_SPEED));
					AudioManager.PlaySfx(_bugCrawlSfx, 0.7f, true, false);
					_bugs[_currentWordIndex].RotateToAroundPoint(ROTATION_AMOUNT,
						BUG_ROTATION_TIME,
						new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2)
					);
					_bugTimer.Start();
					break;

				// Runs after the crawl ends. It stops the crawl sound, names the word with it
				// highlighted, and settles the bug back to rotation 0.
				case 1:
					AudioManager.InterruptSfxChannel();
					AudioSequence wordIntro = new AudioSequence(_thisIsAudio, _wordAudios[_currentWordIndex]);
					StateManager.WaitFor(AudioManager.Play(wordIntro, false));
					_wordTexts[_currentWordIndex].HighlightAllText();
					StateManager.WaitFor(_bugs[_currentWordIndex].RotateToAroundPoint(BUG_END_ROTATION,
						BUG_ROTATION_TIME / 2,
						new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2)
					));
					break;

				case 2:
					_wordTexts[_currentWordIndex].UnHighlightAllText();
					AudioSequence wordIntroAudio = new AudioSequence(_sayAudio, _wordAudios[_currentWordIndex]);
					
					StateManager.WaitFor(AudioManager.Play(wordIntroAudio, false));

					// The sentence-phase counters are reset here and again in
					// `Word_Sentence_State`.
					_noIncorrect = true;
					_numIncorrect = 0;
					break;
				case 3:
					StateManager.WaitFor(Delay(300));
					break;
				case 4:
					// Cleared once per word, so typing misses add up across every letter of this
					// word.
					_numTypingMistakes = 0;
					StateManager.GoToNextState();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		/// <summary>
		/// Sets up the leaf with one underscore per letter, moves the bug out of the way, splits
		/// its word label into per-letter texts, then prompts for keyboard input. Key events move
		/// control to the correct or incorrect letter states.
		/// </summary>
		[State(WordTypingState)]
		public void Word_Typing_State()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_keyboardSprite.Disable();
					// The leaf is scaled to 85% and starts just below the screen (y 600), then
					// rises.
					_leaf.Resize(.85, true);
					_currentLetterIndex = 0;
					_leaf.Location = new Point(ACTIVITY_WIDTH / 2 - _leaf.Width / 2, ACTIVITY_HEIGHT);
					_leaf.Opacity = 1;
					_leaf.ZIndex = LEAF_ZINDEX;
					_bugs[_currentWordIndex].ZIndex = BUG_ZINDEX;
					_keyboardSprite.ZIndex = KEYBOARD_ZINDEX;

					// Underscores are placed relative to the leaf's start below the screen, so
					// they can slide up with it to `yDestination`.
					_spellWordCloze = new SpellingWord(this, _wordTexts[_currentWordIndex].GetText());
					_spellWordCloze.SetupWord();					
					_spellWordCloze.Location = new Point(_leaf.X + _leaf.Width / 2 - _spellWordCloze.Width / 2,
					                                     ACTIVITY_HEIGHT + _leaf.Height / 2 - _spellWordCloze.Letters[_currentLetterIndex].ClozeLetter.Height - 20);
					_spellWordCloze.Visible = true;
					
					_keyboardSprite.Location = new Point(ACTIVITY_WIDTH / 2 - _keyboardSprite.Width / 2, _leaf.Y + _leaf.Height);
					// Handlers are removed before being added so that repeated typing rounds do
					// not subscribe twice.
					_keyboardSprite.KeyPressBegan -= KeyPressBegan;
					_keyboardSprite.KeyPressed -= KeyPressed;
					_keyboardSprite.KeyPressBegan += KeyPressBegan;
					_keyboardSprite.KeyPressed += KeyPressed;
					_keyboardSprite.Scale(1);
					_keyboardSprite.Opacity = 1;
					_keyboardSprite.ZIndex = 20;

					int yDestination = 0;

					// Without a touch screen only the leaf and underscores rise, to leaf y 140 and
					// letters at y 120, and the on-screen keyboard is not shown. With touch the
					// leaf sits higher, at 82, and the keyboard slides up under it and is enabled.
					if(!IsTouchScreen)
					{
						StateManager.WaitFor(_bugs[_currentWordIndex].MoveTo(new Point(_bugs[_currentWordIndex].X, -50), 1000));
						StateManager.WaitFor(_leaf.MoveTo(new Point(_leaf.X, 140), 1000));
						yDestination = 120;
					}
					else
					{
						yDestination = 64;
						StateManager.WaitFor(_bugs[_currentWordIndex].MoveTo(new Point(_bugs[_currentWordIndex].X, -_wordBoxes[_currentWordIndex].Y + 50), 1000));
						StateManager.WaitFor(_leaf.MoveTo(new Point(_leaf.X, 82), 1000));
						StateManager.WaitFor(_keyboardSprite.MoveTo(new Point(_keyboardSprite.X, 102 + _leaf.Height / 2), 1000));
						_keyboardSprite.Visible = true;
						_keyboardSprite.Enable();
					}

					// Each typed letter rests on its underscore with its bottom at the
					// underscore's top. Letters stay hidden until they are revealed.
					foreach(var letter in _spellWordCloze.Letters)
					{
						StateManager.WaitFor(letter.Underscore.MoveTo(new Point(letter.Underscore.X, yDestination + _leaf.Height / 2), 1000));
						StateManager.WaitFor(letter.ClozeLetter.MoveTo(new Point(letter.Underscore.X, yDestination + _leaf.Height / 2 - letter.ClozeLetter.Height), 1000));
						
						letter.ClozeLetter.Visible = false;

						letter.Underscore.ZIndex = LETTERS_ZINDEX;
						letter.ClozeLetter.ZIndex = LETTERS_ZINDEX;
					}
					
					break;

				// Builds the per-letter texts on the bug and lays them out left to right from the
				// word label's position. Each letter starts where the previous one ends, so
				// together they cover the label.
				case 1:
					SetUpIndividualLetters();

					Point location = _wordTexts[_currentWordIndex].Location;
					foreach(var letter in _letters)
					{
						SetupFontForWord(letter);
						letter.Location = location;
						location = new Point(letter.X + letter.Width, letter.Y);
					}

					break;
				case 2:
					// The whole label is hidden because the per-letter texts now stand in for it.
					// Input is enabled with a 15000 ms setting, and the first underscore flashes
					// as a cursor.
					_wordTexts[_currentWordIndex].Visible = false;

					EnableUserInput (15000, false);
					_keyboardSprite.Enable();
					
					AudioSequence wordInstruction = new AudioSequence(_useKeyboardAudio, _wordAudios[_currentWordIndex]);
					StateManager.WaitFor(AudioManager.PlayInstruction(wordInstruction, false));

					_spellWordCloze.Letters[_currentLetterIndex].Underscore.StartFlashing ();
					_numIncorrect = 0;
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		/// <summary>
		/// Handles a wrong key. The first miss on a letter only flags it. A second miss on the same
		/// letter fills the letter in and moves on, and if that finishes the word it goes straight
		/// to the sentence.
		/// </summary>
		[State(IncorrectLetterState)]
		public void Incorrect_Letter_State()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					DisableUserInput(false);
					_keyboardSprite.Disable();
					// Counts toward both `_numTypingMistakes` (whole word) and `_numIncorrect`.
					// The current dot is marked incorrect at once, and `CorrectLetterProgress` may
					// overwrite it later.
					_numTypingMistakes ++;
					IncorrectLetterIncorrectProgress();
					_spellWordCloze.Letters[_currentLetterIndex].Underscore.StopFlashing();
					break;
				case 1:
					_numIncorrect ++;
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));

					(_spellWordCloze.Letters[_currentLetterIndex].Underscore.HighlightEffect as FillEffect).FillColor = Colors.Red;

					_spellWordCloze.Letters[_currentLetterIndex].Underscore.Highlight();
					// The underscore turns red and the matching per-letter text flashes to show
					// the expected character for one second.
					_letters[_currentLetterIndex].StartFlashing();

					StateManager.WaitFor(Delay(1000));
					break;
				case 2:
					_letters[_currentLetterIndex].StopFlashing();
					_spellWordCloze.Letters[_currentLetterIndex].Underscore.Unhighlight();

					(_spellWordCloze.Letters[_currentLetterIndex].Underscore.HighlightEffect as FillEffect).FillColor = Colors.Yellow;

					_spellWordCloze.Letters[_currentLetterIndex].Underscore.StartFlashing();

					// `_noIncorrect` is true on a first miss, so the flag is cleared and the same
					// letter waits for another try. If it is already false, the letter is revealed
					// in black and the index advances, and the flag is reset for the next letter.
					if(!_noIncorrect)
					{
						_noIncorrect = true;

						_spellWordCloze.Letters[_currentLetterIndex].ClozeLetter.SetText("" + _wordTexts[_currentWordIndex].GetText()[_currentLetterIndex]);
						_spellWordCloze.Letters[_currentLetterIndex].ClozeLetter.SetColor(Colors.Black);
						_spellWordCloze.Letters[_currentLetterIndex].ClozeLetter.Visible = true;
						_spellWordCloze.Letters[_currentLetterIndex].Underscore.StopFlashing();
						_currentLetterIndex ++;

						// Finishing the word this way skips `CorrectLetterProgress`, so the dot
						// stays marked incorrect and only the index moves on.
						if(_currentLetterIndex == _wordTexts[_currentWordIndex].GetText().Length)
						{
							_letters.ForEach(x => x.Visible = false);
							_wordTexts[_currentWordIndex].Visible = true;
							IncorrectLetterProgressIncrement();							
							StateManager.GoToState(WordInSentenceState);
						}
						else
							_spellWordCloze.Letters[_currentLetterIndex].Underscore.StartFlashing();
					}
					else
						_noIncorrect = false;

					EnableUserInput (15000, false);
					_keyboardSprite.Enable();
					break;
				case 3:
					//do nothing here, this state waits for keyboard input.
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		/// <summary>
		/// Reveals the typed letter and moves the cursor on. After the last letter it grades the
		/// word and continues to the sentence phase.
		/// </summary>
		[State(CorrectLetterState)]
		public void Correct_Letter_State()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					_spellWordCloze.Letters[_currentLetterIndex].ClozeLetter.SetText("" + _wordTexts[_currentWordIndex].GetText()[_currentLetterIndex]);
					_spellWordCloze.Letters[_currentLetterIndex].ClozeLetter.SetColor(Colors.Black);
					_spellWordCloze.Letters[_currentLetterIndex].ClozeLetter.Visible = true;
					_noIncorrect = true;
					_spellWordCloze.Letters[_currentLetterIndex].Underscore.StopFlashing();
					// Example: for a four-letter word, the fourth correct key brings the index to
					// 4, which equals `Length`, so the word is complete.
					_currentLetterIndex ++;

					if(_currentLetterIndex == _wordTexts[_currentWordIndex].GetText().Length)
					{
						CorrectLetterProgress();
						foreach(var text in _letters)
							text.Dispose();
						_wordTexts[_currentWordIndex].Visible = true;
						DisableUserInput (true);
						StateManager.GoToNextState();
					}
					else
						_spellWordCloze.Letters[_currentLetterIndex].Underscore.StartFlashing();

					break;
				// Reached only when more letters remain, because the completed-word branch leaves
				// the state first. It re-enables the keyboard for the next key.
				case 1:
					_keyboardSprite.Enable();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		/// <summary>
		/// Repeats the spelled word, clears the leaf and returns it to centre, splits the sentence
		/// into pressable tokens, lays them out on the leaf in one or two lines, and asks the
		/// learner to find the word. `WordPressed` then picks the next state.
		/// </summary>
		[State(WordInSentenceState)]
		public void Word_Sentence_State()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					StateManager.WaitFor(AudioManager.Play(_youSpelledAudio, false));
					break;
				case 1:
					_wordTexts[_currentWordIndex].HighlightAllText();
					StateManager.WaitFor(AudioManager.Play(_wordAudios[_currentWordIndex], false));
					break;
				case 2:
					_wordTexts[_currentWordIndex].UnHighlightAllText();
					// The keyboard slides off the bottom while the bug crawls off the right edge.
					_keyboardSprite.MoveTo(new Point(_keyboardSprite.X, ACTIVITY_HEIGHT), 1000);
					_noIncorrect = true;
					_numIncorrect = 0;
					StateManager.WaitFor(_bugs[_currentWordIndex].MoveTo(new Point(ACTIVITY_WIDTH, GetRandomYCoordinate()), BUG_SPEED));
					AudioManager.PlaySfx(_bugCrawlSfx, 0.7f, true, false);
					_bugs[_currentWordIndex].RotateToAroundPoint(ROTATION_AMOUNT, BUG_ROTATION_TIME, new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2));
					_bugTimer.Start();

					_spellWordCloze.Visible = false;
					// Disposing the cloze nulls its letters, so `_spellWordCloze` must not be
					// touched again until `Word_Typing_State` builds a new one.
					_spellWordCloze.Dispose();

					StateManager.WaitFor(_leaf.ResizeTo(1, 1000));
					StateManager.WaitFor(_leaf.MoveTo(_leafPosition, 1000));

					// Tokens must exist before interaction 3 measures and positions them.
					GenerateWords();
					break;
				case 3:
					AudioManager.InterruptSfxChannel();
					_bugs[_currentWordIndex].RotateToAroundPoint(BUG_END_ROTATION,
						BUG_ROTATION_TIME / 2,
						new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2)
					);
					// Measures and enables the tokens and sets `_sentenceWidth` and
					// `_sentenceHeight`, which the layout below needs.
					CalculateSentenceSize();

					// The first line starts so the measured width is centred on the leaf, and it
					// sits `_sentenceHeight + 10` above the leaf's middle. X is then kept at least
					// `LEAF_LEFT_OFFSET`.
					Point wordPosition = new Point(_leaf.X + _leaf.Width / 2 - _sentenceWidth / 2,
					                               _leaf.Y + _leaf.Height / 2 - _sentenceHeight - 10);
					if(wordPosition.X < LEAF_LEFT_OFFSET)
						wordPosition.X = LEAF_LEFT_OFFSET;

					foreach(var text in _sentenceWords)
					{
						// Punctuation tokens move back 11 px to cancel the gap added after the
						// previous word, so they sit against it.
						if(text.GetText() == "." || text.GetText() == ",")
							wordPosition.X -= 11;

						// A word, never punctuation, that would cross the leaf's right edge minus
						// 80 starts the second line. That line is re-centred on the same width and
						// sits 10.5 px above the leaf's middle.
						if(wordPosition.X + text.Width > _leaf.X + _leaf.Width - LEAF_RIGHT_OFFSET && text.GetText() != "." && text.GetText() != ",")
						{
							wordPosition = new Point(_leaf.X + _leaf.Width /2 - _sentenceWidth / 2,
							                         _leaf.Y + _leaf.Height / 2 - 10.5);

							if(wordPosition.X < LEAF_LEFT_OFFSET)
								wordPosition.X = LEAF_LEFT_OFFSET + _leaf.X;
						}

						text.Location = wordPosition;

						// Each next token starts 11 px after the right edge of the one just
						// placed.
						wordPosition = new Point(text.X + text.Width + 11, text.Y);
						text.StartFlashing();
					}

					StateManager.WaitFor(PlayAudioToFindWordInSentence());
					_sentenceTexts[_currentWordIndex].StartFlashing();
					break;
				case 4:
					foreach(var text in _sentenceWords)
					{
						text.StopFlashing();	
					}

					EnableUserInput (15000, false);

					_sentenceTexts[_currentWordIndex].StopFlashing();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		/// <summary>
		/// The first wrong press greys out and disables the pressed token, plays "nope" with a
		/// prompt to find the word, and stores a shorter replay as the last instruction.
		/// </summary>
		[State(FirstIncorrectSentenceState)]
		public void First_Incorrect_Sentence_State()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					_numIncorrect = 1;
					_noIncorrect = false;
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));
					SetFirstIncorrectSentenceProgress();

					// Compares the token's text with the lower-cased `_wordClicked`, and greys
					// only the first match.
					foreach(var text in _sentenceWords)
					{
						if(text.GetText() == _wordClicked)
						{
							text.SetColor(Colors.Gray);
							text.Disable();
							break;
						}
					}
					break;
				case 1:
					AudioSequence audio = GetAudioSequenceForIncorrectFind ();

					StateManager.WaitFor(AudioManager.PlayInstruction(audio, false));
					audio = GetLastInstForIncorrectFind ();
					AudioManager.SetLastInstruction (audio);
					break;
                default:
	                StateManager.RepeatInteraction();
	                break;
			}
		}
		
		/// <summary>
		/// A second or later wrong press greys out and disables every token that does not contain
		/// the target word, then names the word and flashes the correct token.
		/// </summary>
		[State(SecondIncorrectSentenceState)]
		public void Second_Incorrect_Sentence_State()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					SetSecondIncorrectSentenceProgress();
					_numIncorrect = 2;
					StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, .5f, false, false));

					// Uses the same lower-case containment test as `GenerateWords` and
					// `WordPressed`, so punctuation or sentence-initial capitals on the target
					// token still count as a match.
					foreach(var text in _sentenceWords)
					{
						if(text.GetText().ToLower().Contains(_wordTexts[_currentWordIndex].GetText()))
							continue;

						text.Disable();
						text.SetColor(Colors.Gray);
					}
					break;
				case 1:
					AudioSequence audio = new AudioSequence(_thisIsAudio, _wordAudios[_currentWordIndex]);
					StateManager.WaitFor(AudioManager.Play(audio, false));
					_sentenceWords[_correctWordIndex].StartFlashing();
					break;
				case 2:
					//don't do anything, just waiting for user input
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		/// <summary>
		/// Grades the sentence, swaps the tokens for the full sentence read with synced
		/// highlighting, brings the bug onto the target word, then sends it away. It either loops
		/// to the next word or, after the last, plays a closing line and moves to review.
		/// </summary>
		[State(CorrectSentenceState)]
		public void Correct_Sentence_State()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					_sentenceWords[_correctWordIndex].StopFlashing();
					StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, .5f, false, false));
					DisableUserInput (true);
					CorrectSentenceProgress();

					// The full sentence text wraps at the measured first-line width and starts at
					// the first token, so it lines up with the token layout it replaces.
					_sentenceTexts[_currentWordIndex].Width = _sentenceWidth;
					_sentenceTexts[_currentWordIndex].WordWrap = true;
					_sentenceTexts[_currentWordIndex].Location = _sentenceWords[0].Location;
					
					SetupFontForWord(_sentenceTexts[_currentWordIndex]);
					_sentenceTexts[_currentWordIndex].FontSize = FONT_SIZE;
					_sentenceTexts[_currentWordIndex].ZIndex = 5;
					_sentenceTexts[_currentWordIndex].Visible = false;

					// Only tokens equal to the clicked text are highlighted above the others.
					foreach(var text in _sentenceWords)
					{
						if(text.GetText().ToLower() == _wordClicked)
						{
							text.Visible = true;
							text.Opacity = 1;
							text.HighlightAllText();
							text.ZIndex = 6;
						}
					}
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_yesAudio, false));
					break;
				case 2:
					_sentenceWords[_correctWordIndex].UnHighlightAllText();
					_sentenceTexts[_currentWordIndex].Visible = true;

					foreach(var text in _sentenceWords)
						text.Opacity = 0;

					AudioSequence sentenceAudio = new AudioSequence(_sentenceAudios[_currentWordIndex]);
					// The highlighter is built before playback so it can follow the sentence audio
					// on `_sentenceTexts`.
					_highlighter = _audioSyncHighlighterFactory.Create(sentenceAudio, _sentenceTexts[_currentWordIndex], false);

					StateManager.WaitFor(AudioManager.Play(sentenceAudio, false));
					break;
				case 3:
				{
					Point bugspot = new Point(0,0);
					double bugHeight = 0;
					double bugWidth = 0;

					bugspot = _sentenceWords[_correctWordIndex].Location;
					bugHeight = _sentenceWords[_correctWordIndex].Height;
					bugWidth = _sentenceWords[_correctWordIndex].Width;

					_sentenceWords[_correctWordIndex].Opacity = 1;
					_sentenceWords[_correctWordIndex].ZIndex = 5;

					_sentenceTexts[_currentWordIndex].FadeOut(500);
					_wordTexts[_currentWordIndex].Visible = false;

					_bugs[_currentWordIndex].Location = new Point(-_bugs[_currentWordIndex].Width, GetRandomYCoordinate());

					// The bug's label sits at `bug.X + 10 + (boxWidth/2 - naturalWidth/2)` (see
					// `Initialize_State`), so subtracting those terms from the token's X puts the
					// label exactly over the word. Y centres the bug on the token's height.
					StateManager.WaitFor(_bugs[_currentWordIndex].MoveTo(new Point(bugspot.X - 10 - (_wordBoxes[_currentWordIndex].Width / 2 - _wordTexts[_currentWordIndex].NaturalWidth / 2), bugspot.Y - (_bugs[_currentWordIndex].Height - bugHeight) / 2), BUG_SPEED));
					AudioManager.PlaySfx(_bugCrawlSfx, 0.7f, true, false);
					_bugs[_currentWordIndex].RotateToAroundPoint(ROTATION_AMOUNT,
						BUG_ROTATION_TIME,
						new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2)
					);
					_bugTimer.Start();

					break;
				}
				case 4:
					AudioManager.InterruptSfxChannel();
					StateManager.WaitFor(AudioManager.Play(_wordAudios[_currentWordIndex], false));
					StateManager.WaitFor(_bugs[_currentWordIndex].RotateToAroundPoint(BUG_END_ROTATION,
						BUG_ROTATION_TIME / 2,
						new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2)
					));
					break;
				case 5:
					AudioAfterSentence();
					break;
				case 6:
					StateManager.WaitFor(Delay(400));
					break;
				case 7:
					foreach(var text in _sentenceWords)
					{
						text.Visible = false;
					}
					
					_wordTexts[_currentWordIndex].Visible = true;

					// Moves to `ACTIVITY_WIDTH + X`, which is always off the right edge since the
					// bug's X here is on screen.
					StateManager.WaitFor(_bugs[_currentWordIndex].MoveTo(new Point(ACTIVITY_WIDTH + _bugs[_currentWordIndex].X, GetRandomYCoordinate()), BUG_SPEED));
					AudioManager.PlaySfx(_bugCrawlSfx, 0.7f, true, false);
					_bugs[_currentWordIndex].RotateToAroundPoint(ROTATION_AMOUNT,
						BUG_ROTATION_TIME,
						new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2)
					);

					_bugTimer.Start();					
					break;
				case 8:
					AudioManager.InterruptSfxChannel();
					_bugs[_currentWordIndex].RotateToAroundPoint(BUG_END_ROTATION,
						BUG_ROTATION_TIME / 2,
						new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2)
					);
					_sentenceTexts[_currentWordIndex].Visible = false;
					StateManager.WaitFor(_leaf.FadeOut(1000));
					break;
				case 9:
					foreach(var text in _sentenceWords)
					{
						text.Pressed -= WordPressed;
						text.Dispose();
					}

					// On the last word it moves to interaction 10 (the closing line, then reset to
					// word 0 for review). Otherwise it hides this word and returns to the intro
					// with the index advanced by the post-increment.
					if(_currentWordIndex == _numWords - 1)
					{
						StateManager.GoToNextInteraction();
					}
					else
					{
						_sentenceTexts[_currentWordIndex].Visible = false;
						_wordTexts[_currentWordIndex++].Visible = false;

						StateManager.GoToState(WordIntroState);
					}
					break;
				case 10:
					RemoveSpanishProgress();
					StateManager.WaitFor(AudioManager.Play(_brilliantAudio, false));
					break;
				case 11:
					_wordTexts[_currentWordIndex].Visible = false;
					_currentWordIndex = 0;
					StateManager.GoToNextState();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		/// <summary>
		/// Replays each word in turn: the bug crawls to centre, the word is spoken, then "say" and
		/// the word, a 3 s pause for the learner, then the bug crawls off. It re-enters itself per
		/// word and moves to `End_State` after the last.
		/// </summary>
		[State(ReviewWordState)]
		public void Review_Word_State()
		{
			switch(StateManager.Interaction)
			{
				case 0:
					_wordTexts[_currentWordIndex].Visible = true;
					_bugs[_currentWordIndex].Location = new Point(-_bugs[_currentWordIndex].Width, GetRandomYCoordinate());
					break;
				case 1:
				{
					// The label's offset inside the bug plus half its natural width. Subtracting
					// it from 400 puts the label's centre at the screen's horizontal centre.
					double textOffsetFromCenter = Math.Abs(_wordTexts[_currentWordIndex].X) + (_wordTexts[_currentWordIndex].NaturalWidth / 2);
					StateManager.WaitFor(_bugs[_currentWordIndex].MoveTo(new Point(ACTIVITY_WIDTH / 2 - textOffsetFromCenter, ACTIVITY_HEIGHT / 2 - _bugs[_currentWordIndex].Height / 2), BUG_SPEED));
					_bugs[_currentWordIndex].RotateToAroundPoint(ROTATION_AMOUNT,
						BUG_ROTATION_TIME,
						new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2)
					);
					_bugTimer.Start();
					AudioManager.PlaySfx(_bugCrawlSfx, 0.7f, true, false);
					break;
				}
				case 2:
					AudioManager.InterruptSfxChannel();
					_bugs[_currentWordIndex].RotateToAroundPoint(BUG_END_ROTATION,
						BUG_ROTATION_TIME / 2,
						new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2)
					);
					StateManager.WaitFor(AudioManager.Play(_wordAudios[_currentWordIndex], false));
					break;
				case 3:
				{
					AudioSequence enunciateWord = new AudioSequence(_sayAudio, _wordAudios[_currentWordIndex]);
					StateManager.WaitFor(AudioManager.Play(enunciateWord, false));
					break;
				}
				case 4:
					// A three-second pause, presumably giving the learner time to say the word
					// aloud after the prompt.
					StateManager.WaitFor(Delay(3000));
					break;
				case 5:
					StateManager.WaitFor(_bugs[_currentWordIndex].MoveTo(new Point(ACTIVITY_WIDTH, GetRandomYCoordinate()), BUG_SPEED));
					AudioManager.PlaySfx(_bugCrawlSfx, 0.7f, true, false);
					_bugs[_currentWordIndex].RotateToAroundPoint(ROTATION_AMOUNT,
						BUG_ROTATION_TIME,
						new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2)
					);
					_bugTimer.Start();
					break;
				case 6:
					AudioManager.InterruptSfxChannel();
					_bugs[_currentWordIndex].RotateToAroundPoint(BUG_END_ROTATION,
						BUG_ROTATION_TIME / 2,
						new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2)
					);

					// `_wordTexts[_currentWordIndex++]` hides the current word before advancing,
					// so only the incoming word is visible.
					if(_currentWordIndex == _numWords - 1)
						StateManager.GoToNextState();
					else
					{
						_wordTexts[_currentWordIndex++].Visible = false;
						StateManager.GoToState(ReviewWordState);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		/// <summary>
		/// Places every bug and label on the background at its ending point, slides the background
		/// 800 px left over 5 s to reveal them, then offers the LetsGo button.
		/// </summary>
		[State(EndState)]
		public void End_State()
		{
			switch(StateManager.Interaction)
			{
				case 0:
				{
					int i = 0;
					// `i` walks `_endingPositions` in bug order.
					foreach(var bug in _bugs)
					{
						bug.ChangeParentTo(_background, false);
						bug.Location = _endingPositions[i++];
					}

					for(int j = 0; j < _numWords; j++)
						_wordTexts[j].Visible = true;
				}
				break;
				
				case 1:
					StateManager.WaitFor(_background.MoveTo(new Point(-800, 0), 5000));
					break;
					
				case 2:
					// This instruction is not awaited. Flashing the LetsGo button starts at the
					// same time.
					AudioManager.PlayInstruction(_letsGoAudio, false);
					EnableUserInput (15000, false);
					NavBar.EnableButton(NavBarButton.LetsGo, false);
					NavBar.LegacyShow(false, false);
					NavBar.StartFlashing(NavBarButton.LetsGo);
					break;
					
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
	#endregion

	#region subMethods
		/// <summary>
		/// Asset names follow a 1-based pattern per word (bug1, Word1Audio, Sentence1Audio and so
		/// on). All lists are indexed 0 to `_numWords - 1` by word position.
		/// </summary>
		protected virtual void InitializeActivity()
		{
			_introVideo = InitializeVideo("intro");
			_background = InitializeGraphic("bkg");

			_bugs = new List<IGraphic>();
			for(int i = 0; i < _numWords; i ++)
			{
				_bugs.Add(InitializeGraphic("bug" + (i + 1)));
			}

			_wordBoxes = new List<IRectangleSprite>();
			for(int i = 0; i < _numWords; i ++)
			{
				// Each box is 65 px high, with its width taken from `_wordBoxWidths` at the same
				// word index.
				_wordBoxes.Add(InitializeRectangleSprite(new Rect(0, 0, _wordBoxWidths[i], 65)));
			}

			_wordTexts = new List<IText>();
			for(int i = 0; i < _numWords; i ++)
			{
				_wordTexts.Add(InitializeText(_data.Words[i].Text));
			}

			_wordAudios = new List<IAudio>();
			for(int i = 1; i <= _numWords; i ++)
			{
				_wordAudios.Add(InitializeAudio("Word" + i + "Audio"));
			}

			_leaf = InitializeGraphic("leaf");
			
			_keyboardSprite = InitializeKeyboard("keyboard_base",
			                                     "keyboard_key",
			                                     "keyboard_key",
			                                     "keyboard_key");
			
			_sentenceTexts = new List<IText>();
			for(int i = 0; i < _numWords; i++)
			{
				_sentenceTexts.Add(InitializeText(_data.Words[i].Sentence));
			}

			_sentenceAudios = new List<IAudio>();
			for(int i = 1; i <= _numWords; i++)
			{
				_sentenceAudios.Add(InitializeAudio("Sentence" + i + "Audio"));
			}

			_brilliantAudio = InitializeAudio("brilliant");
			_findWordAudio = InitializeAudio("find_word");
			_goodJobAudio = InitializeAudio("good_job");
			_youSpelledAudio = InitializeAudio("great_spelled");
			_inSentenceAudio = InitializeAudio("in_sentence");
			_activityNameAudio = InitializeAudio("intro");
			_letsGoAudio = InitializeAudio("lets_go");
			_niceWorkAudio = InitializeAudio("nice_work");
			_nopeAudio = InitializeAudio("nope");
			_nowFindWordAudio = InitializeAudio("now_find");
			_sayAudio = InitializeAudio("say");
			_thisIsAudio = InitializeAudio("this_is");
			_useKeyboardAudio = InitializeAudio("use_keyboard");
			_yesAudio = InitializeAudio("yes");
			_correctSfx = InitializeAudio("correct", AudioType.Sfx);
			_incorrectSfx = InitializeAudio("incorrect", AudioType.Sfx);
			_bugCrawlSfx = InitializeAudio("bug_crawl", AudioType.Sfx);
		}
		
		/// <summary>
		/// Reply to the first wrong press: "nope", then the find-the-word prompt and the word.
		/// </summary>
		protected virtual AudioSequence GetAudioSequenceForIncorrectFind()
		{
			return new AudioSequence (_nopeAudio, _findWordAudio, _wordAudios [_currentWordIndex]);
		}

		protected virtual AudioSequence GetLastInstForIncorrectFind()
		{
			return new AudioSequence (_findWordAudio,_wordAudios[_currentWordIndex]);
		}

		/// <summary>
		/// The returned event is awaited in interaction 3 of `Word_Sentence_State`.
		/// </summary>
		protected virtual WaitEvent PlayAudioToFindWordInSentence()
		{
			AudioSequence audio = new AudioSequence(_nowFindWordAudio, _wordAudios[_currentWordIndex], _inSentenceAudio);
			return AudioManager.PlayInstruction(audio, false);
		}

		/// <summary>
		/// Empty in this class. It is called at interaction 0 of every word intro and can be
		/// overridden.
		/// </summary>
		protected virtual void AddProgressForSpanish()
		{
			
		}
		
		/// <summary>
		/// Shows the dots centred horizontally at y 555.
		/// </summary>
		protected virtual void InitProgressDots()
		{
			_progressDots.Initialize();
			_progressDots.CenterOnScreenAtY(555);
			_progressDots.Show();
		}

		/// <summary>
		/// Marks the current dot incorrect on every typing miss.
		/// </summary>
		protected virtual void IncorrectLetterIncorrectProgress()
		{
			_progressDots.SetStatus(ProgressStatus.Incorrect, _progressDotsIndex);
		}

		/// <summary>
		/// Used when a word is finished by filling in a letter after two misses. It leaves the dot
		/// marked incorrect and only advances.
		/// </summary>
		protected virtual void IncorrectLetterProgressIncrement()
		{
			_progressDotsIndex ++;

		}
		
		protected virtual void CreateProgressDots()
		{
	        // Each word uses two dots, one for spelling and one for finding it in the sentence. So
	        // 6 words give 12 dots, 5 apart.
	        _progressDots = _progressDotsFactory.Create(_numWords*2, dotGap: 5);
		}
		
		/// <summary>
		/// Grades the spelling: gold and first try with no misses, silver and second try if the
		/// whole word had exactly one miss, otherwise just the earlier incorrect mark. The dot
		/// index always advances.
		/// </summary>
		protected virtual void CorrectLetterProgress()
		{
			if(_numIncorrect == 0)
			{
				_progressDots.SetStatus(ProgressStatus.FirstTry, _progressDotsIndex);
				RewardManager.AddBoosterBit(BoosterBitColor.Gold);
			}
			else if(_numTypingMistakes == 1)
			{
				_progressDots.SetStatus(ProgressStatus.SecondTry, _progressDotsIndex);
				RewardManager.AddBoosterBit(BoosterBitColor.Silver);
			}

			_progressDotsIndex ++;
		}

		/// <summary>
		/// Marks the sentence dot incorrect on the first wrong press.
		/// </summary>
		protected virtual void SetFirstIncorrectSentenceProgress()
		{
			_progressDots.SetStatus(ProgressStatus.Incorrect, _progressDotsIndex);
		}

		/// <summary>
		/// Adds a bronze bit on each entry to the second incorrect state.
		/// </summary>
		protected virtual void SetSecondIncorrectSentenceProgress()
		{
			RewardManager.AddBoosterBit(BoosterBitColor.Bronze);
		}

		/// <summary>
		/// Grades the sentence: gold if nothing was pressed wrong, silver if one wrong press, and
		/// bronze otherwise with the dot left marked incorrect.
		/// </summary>
		protected virtual void CorrectSentenceProgress()
		{
			if(_noIncorrect)
			{
				_progressDots.SetStatus(ProgressStatus.FirstTry, _progressDotsIndex);
				RewardManager.AddBoosterBit(BoosterBitColor.Gold);
			}
			else if(_numIncorrect == 1)
			{
				_progressDots.SetStatus(ProgressStatus.SecondTry, _progressDotsIndex);
				RewardManager.AddBoosterBit(BoosterBitColor.Silver);
			}
			else
				RewardManager.AddBoosterBit(BoosterBitColor.Bronze);

			_progressDotsIndex ++;
		}

		/// <summary>
		/// Asks the learner to say the word after the sentence. It waits through the active state
		/// manager.
		/// </summary>
		protected virtual void AudioAfterSentence()
		{
			AudioSequence audio = new AudioSequence(_sayAudio, _wordAudios[_currentWordIndex]);
			StateManager.WaitFor(AudioManager.Play(audio, false));
		}

		/// <summary>
		/// The bound is the screen height minus the current bug's height. For example, a 120-high
		/// bug gives a bound of 480.
		/// </summary>
		protected int GetRandomYCoordinate()
		{
			return _random.Next(ACTIVITY_HEIGHT - (int) _bugs[_currentWordIndex].Height);
		}

		/// <summary>
		/// Timer tick: rotates to the negation of the current angle, so starting from
		/// `ROTATION_AMOUNT` the bug swings between 8 and -8 every 500 ms.
		/// </summary>
		private void RotateBug(object sender, ActivityTimerEventArgs e)
		{
			_bugs[_currentWordIndex].RotateToAroundPoint(-1 * (int) _bugs[_currentWordIndex].Rotation,
				BUG_ROTATION_TIME, 
				new Point(_bugs[_currentWordIndex].Width / 2, _bugs[_currentWordIndex].Height / 2));
		}

		/// <summary>
		/// Shared by every bug's `MoveCompleted`, so any bug finishing a move stops the wobble.
		/// </summary>
		private void StopBugTimer(object sender, EventArgs e)
		{
			_bugTimer.Stop();
		}
		
		/// <summary>
		/// Cuts off playing audio as soon as a key is pressed.
		/// </summary>
		private void KeyPressBegan(object sender, InputArgs args)
		{
			AudioManager.InterruptAudio();
		}

		/// <summary>
		/// Ignored from `WordInSentenceState` onward. Otherwise each key jumps to the correct or
		/// incorrect letter state.
		/// </summary>
		private void KeyPressed(object sender, InputArgs args)
		{
            if (StateManager.State>CorrectLetterState) return;
			if(IsCorrectLetter(args.LastInputChar))
			{
				StateManager.GoToState(CorrectLetterState);
			}
			else
			{
				StateManager.GoToState(IncorrectLetterState);
			}
		}
		
		/// <summary>
		/// An exact character match is always accepted, and matching is case-sensitive. An accented
		/// vowel also accepts its plain form, for example 'é' accepts 'e' and both 'ú' and 'ü'
		/// accept 'u'. Every other character, such as 'ñ', needs an exact match.
		/// </summary>
		private bool IsCorrectLetter(char e)
		{
			char correctLetter = _wordTexts[_currentWordIndex].GetText()[_currentLetterIndex];
			
			if(e == correctLetter)
				return e == correctLetter;
			else if (correctLetter == 'á')
				return e == 'a';
			else if (correctLetter == 'é')
				return e == 'e';
			else if (correctLetter == 'í')
				return e == 'i';
			else if (correctLetter == 'ó')
				return e == 'o';
			else
				return (correctLetter == 'ú' || correctLetter == 'ü') && e == 'u';
		}
		
		/// <summary>
		/// Creates one text per character, parented to the current bug, at `FONT_SIZE`.
		/// </summary>
		private void SetUpIndividualLetters()
		{
			_letters = new List<IText>();
					
			string word = _wordTexts[_currentWordIndex].GetText();
			for (int i = 0; i < word.Length; i++)
			{
				char letterStr = word[i];
				_letters.Add(InitializeText(letterStr.ToString(), FONT_SIZE, parent: _bugs[_currentWordIndex]));
			}
		}

		/// <summary>
		/// Splits the sentence on spaces into pressable tokens and separates a trailing comma or
		/// period into its own token. Example: "ab, cd." gives "ab", ",", "cd", "."; if the target
		/// is "cd", `_correctWordIndex` is 2.
		/// </summary>
		private void GenerateWords()
		{
			char[] delimiters = new char[] { ' ' };
			string[] chunks = _sentenceTexts[_currentWordIndex].GetText().Split (delimiters);

			_sentenceWords = new List<IText> ();

			// `index` tracks the position in `_sentenceWords`. A token that adds two entries bumps
			// it once more.
			int index = 0;
			foreach (string word in chunks) {
				// Contains rather than equality, and in lower case as WordPressed compares, so the
				// target can carry punctuation, start the sentence or be part of a longer token. If
				// several tokens match, the last one wins.
				if (word.ToLower ().Contains (_wordTexts [_currentWordIndex].GetText ())) {

					_correctWordIndex = index;
				}

				// Only text before the first comma is kept, so any text after it in the same token
				// is not shown.
				if (word.Contains (",")) {
					index++; //Add an additional index to account for the non-highlightable comma that we will create here.
					string[] comma = word.Split (new char[] { ',' });
					IText letter = InitializeText(",");
					_sentenceWords.Add (InitializeText (comma [0]));
					_sentenceWords.Add (letter);
				}
				else if (word.Contains (".\"")) {
						// A period followed by a quote stays attached to its word as one token.
						_sentenceWords.Add(InitializeText(word));
				}
				else if (word.Contains (".")) {
						index++;
						string[] period = word.Split (new char[] { '.' });
						IText letter = InitializeText(".");
						_sentenceWords.Add(InitializeText(period[0]));
						_sentenceWords.Add(letter);
				} else {
					_sentenceWords.Add (InitializeText (word));
				}
			
				index++;
			}
		}

		/// <summary>
		/// Empty in this class. It is called once after the last word, before the closing line.
		/// </summary>
		protected virtual void RemoveSpanishProgress()
		{

		}

		/// <summary>
		/// Every word, letter and sentence text uses this font unless a subclass overrides it.
		/// </summary>
		protected virtual void SetupFontForWord(IText word)
		{
			word.FontFamily = FontFamily.OpenDyslexic;
		}
		
		/// <summary>
		/// Makes the tokens visible, pressable and styled while measuring them, so it has to run
		/// before layout and before any press. It sets `_sentenceWidth` to the first line's width
		/// and `_sentenceHeight` to one token's height.
		/// </summary>
		private void CalculateSentenceSize()
		{
			_sentenceWidth = 0;
			_sentenceHeight = 0;

			double linewidth = 0;

			foreach (var text in _sentenceWords) {
				text.Visible = true;
				SetupFontForWord (text);
				text.FontSize = FONT_SIZE;
				text.Pressed += WordPressed;
				text.Enable ();
				text.ZIndex = 5;

				// Words count their width plus the 11 px gap, and punctuation counts only its
				// width. Once the running total exceeds the leaf width minus 140, the width before
				// that word becomes the first line's width.
				if (text.GetText () != "." && text.GetText () != ",") {
					linewidth += text.Width + 11;
					if (linewidth > (_leaf.Width - (LEAF_LEFT_OFFSET + LEAF_RIGHT_OFFSET))) {
						_sentenceWidth = linewidth - (text.Width + 11);
						_twoLines = true;
						linewidth = 0;
					}
				} else
					linewidth += text.Width;
			}

			// If nothing overflowed, the whole sentence fits on one line and the full running
			// width is used.
			if (_sentenceWidth == 0)
				_sentenceWidth = linewidth;

			_sentenceHeight += _sentenceWords [0].Height;
		}

		/// <summary>
		/// Lower-cases the pressed token and checks whether it contains the target word. Any wrong
		/// press after the first goes to the second incorrect state.
		/// </summary>
		private void WordPressed(object sender, PressEventArgs e)
		{
			_wordClicked = ((IText)sender).GetText().ToLower();
					
			if(_wordClicked.Contains(_wordTexts[_currentWordIndex].GetText()))
				StateManager.GoToState(CorrectSentenceState);
			else
			{
				if(_noIncorrect)
					StateManager.GoToState(FirstIncorrectSentenceState);
				else
					StateManager.GoToState(SecondIncorrectSentenceState);
			}
		}
	
		/// <summary>
		/// Detaches handlers and disposes the shared timer and main sprites before handing off to
		/// the base class.
		/// </summary>
		public override void LetsGo()
		{
			_keyboardSprite.KeyPressBegan -= KeyPressBegan;
			_keyboardSprite.KeyPressed -= KeyPressed;
					
			foreach(var bug in _bugs)
				bug.MoveCompleted -= StopBugTimer;
			
			_bugTimer.Dispose();
            _background.Dispose();
            _keyboardSprite.Dispose();
            _leaf.Dispose();

			base.LetsGo();
		}
	#endregion
		
		/// <summary>
		/// Row of underscores with a letter slot above each, for the word being typed. Placement,
		/// width and scale are handled here because the slots are separate sprites.
		/// </summary>
		private class SpellingWord
		{
			public SpellingLetter[] Letters { get; private set; }
			public Point Location { set { SetLocation(value); } }
			public bool Visible
			{ set { for(int i = 0; i < Letters.Length; i ++) { Letters[i].ClozeLetter.Visible = value; Letters[i].Underscore.Visible = value; } } }
			public double Width { get { return CalculateWidth (); } }
			/// <summary>
			/// Underscores sit 54 px (scaled) below the letter's top, and slots repeat every 50 px
			/// (scaled).
			/// </summary>
			private const int UnderscoreOffsetFromLetter = 54;
			private const int OffsetToNextUnderscore = 50;

			private double _scale = 1;

			public SpellingWord(Activity activity, string cloze)
			{
				Letters = new SpellingLetter[cloze.Length];
				for (int i = 0; i < cloze.Length; i ++)
				{
					// An underscore character in the source text becomes a blank slot.
					string letter = cloze[i] == '_' ? " " : "" + cloze[i];

					IGraphic underscore = activity.InitializeGraphic("underscore");
					underscore.Visible = false;
					IText clozeLetter = activity.InitializeText(letter);
					clozeLetter.Visible = false;

					Letters[i] = new SpellingLetter
					{
						ClozeLetter = clozeLetter,
						Underscore = underscore
					};
				}
			}

			/// <summary>
			/// Letters start light grey, centred in a 50-wide box at size 48. Each underscore gets
			/// a yellow fill highlight, which the incorrect-letter state switches to red and back.
			/// </summary>
			public void SetupWord()
			{
				for (int i = 0; i < Letters.Length; i ++)
				{
					Letters[i].ClozeLetter.SetColor(Colors.LightGray);
					Letters[i].ClozeLetter.TextAlignment = Common.TextAlignment.Center;
					Letters[i].ClozeLetter.FontSize = 48;
					Letters[i].ClozeLetter.Width = 50;
					Letters[i].Underscore.HighlightEffect = new FillEffect {FillColor = Colors.Yellow};
				}
			}

			/// <summary>
			/// Scales every underscore and letter, and stores the scale so later `Location` and
			/// `Width` calls use scaled spacing.
			/// </summary>
			public void Scale(double scalar)
			{
				Letters[0].Underscore.Resize(scalar, true);
				Letters [0].ClozeLetter.Scale = (scalar);

				for(int i = 1; i < Letters.Length; i ++)
				{
					Letters[i].Underscore.Resize(scalar, true);
					Letters[i].ClozeLetter.Scale = (scalar);
				}

				_scale = scalar;
			}

			/// <summary>
			/// Disposes every sprite and nulls `Letters`, so a second call does nothing. `Visible`,
			/// `Width` and `Location` must not be used afterwards.
			/// </summary>
			public void Dispose()
			{
				if(Letters != null)
				{
					for(int i = 0; i < Letters.Length; i ++)
					{
						if(Letters[i].ClozeLetter != null)
							Letters[i].ClozeLetter.Dispose();
						if(Letters[i].Underscore != null)
							Letters[i].Underscore.Dispose();
					}
					
					Letters = null;
				}
			}
			
			
			/// <summary>
			/// Places slot `i` at X + 50·scale·i, with its underscore 54·scale lower.
			/// </summary>
			private void SetLocation(Point value)
			{
				double width = 0;

				for(int i = 0; i < Letters.Length; i ++)
				{
					Letters [i].Underscore.Location = new Point(value.X + width, value.Y + UnderscoreOffsetFromLetter * _scale);
					Letters [i].ClozeLetter.Location = new Point(value.X + width, value.Y);
					width += OffsetToNextUnderscore * _scale;
				}
			}
			
			// We have to have our own width calculator due to the custom positioning of underscores
			private double CalculateWidth()
			{
				// (n − 1) scaled steps plus the last underscore's own width. For example, five
				// letters at scale 1 with a 40-wide underscore give 4·50 + 40 = 240.
				double width = 0;
				for (int i = 0; i < Letters.Length-1; i ++)
				{
					width += OffsetToNextUnderscore * _scale;
				}

				return width + Letters[Letters.Length-1].Underscore.NaturalWidth;
			}
		}
		
		/// <summary>
		/// Pairs a letter slot with its underscore.
		/// </summary>
		private struct SpellingLetter
		{
			public IText ClozeLetter { get; set; }
			public IGraphic Underscore { get; set; }
		}
	}
}
