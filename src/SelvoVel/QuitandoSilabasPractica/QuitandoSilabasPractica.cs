/*
 * Runs a syllable-removal exercise: the child hears a three-syllable word, sees one end syllable
 * crossed out, and picks, from three spoken choices, the word that remains. Control moves through
 * state methods: ActivitySetup, then Demo (DataSet 1 only) or SetupQuestion, then Question,
 * WaitForUser, one of Correct, FirstIncorrect or SecondIncorrect, and DisplayNewWord.
 * DisplayNewWord loops back to SetupQuestion until the fourth question, then goes to EndActivity.
 * Each state method is a switch over StateManager.Interaction steps, using WaitFor around audio,
 * delays and motion, and GoToState to change state. _currQuestionNum indexes every _data.Data
 * lookup, and index 0 of _answerChoices is always the correct choice. The audio start and stop
 * overrides highlight stars and choice buttons by matching asset names, and per-skill scores
 * collect in _scoring until the end.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Extensions;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Static;
using ValneRex.Sprites;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex;
using ValneRex.Framework;
using System.Linq;
using Action = System.Action;
using Object = System.Object;
using String = System.String;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.QuitandoSilabasPractica
{
    /// <summary>
    /// The activity is driven only through its [State] methods and the two audio overrides; the
    /// attributes above only tag product and release visibility.
    /// </summary>
    [ProductFeature(Product.Classics)]
    [ActivityVisibility(ReleaseLevel.AlphaTest, ReleaseVisibility.Staging)]
	public class QuitandoSilabasPractica : Activity {
    	/// <summary>
    	/// Per-question word, syllables, distractors, removed-syllable side and skill name for the
    	/// chosen DataSet.
    	/// </summary>
    	private QuitandoSilabasPracticaDatasetData _data;

        /// <summary>
        /// Keyed by skill name; sent once at EndActivity.
        /// </summary>
        protected Dictionary<string, ActivityPercentageData> _scoring = new Dictionary<string, ActivityPercentageData>();

        /// <summary>
        /// The dataset is read once, for the DataSet this instance was built with. Because
        /// DisplayNewWord runs question indices 0 to 3, _data.Data must hold at least four entries.
        /// </summary>
        public QuitandoSilabasPractica(ActivityDependencies dependencies, IRandomFactory randomFactory) : base(dependencies)
        {
            _randomFactory = randomFactory;
            _data = new QuitandoSilabasPracticaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

    	/// <summary>
    	/// State ids used both in the [State] attributes and in GoToState calls, so each value must
    	/// stay distinct.
    	/// </summary>
    	protected const int ActivitySetup = 1;
    	protected const int  Demo = 2;
		protected const int SetupQuestion = 3;
		protected const int Question = 4;
        protected const int WaitForUser = 5;
		protected const int Correct = 6;
		protected const int FirstIncorrect = 7;
		protected const int SecondIncorrect = 8;
		protected const int DisplayNewWord = 9;
		protected const int EndActivity = 10;

        #region Sprites
        protected IVideo _splashScreen;
        /// <summary>
        /// The test_ properties return the live field on each read, so a reassignment such as a new
        /// _stars list is seen at once.
        /// </summary>
        protected IButtonSprite test_doneButton { get { return _doneButton; } }
        private IButtonSprite _doneButton;
        private IGraphic _background;
        protected IGraphic _targetGraphic;
        private IGraphic _xGraphic;
        private IGraphic _xForTextGraphic;
        protected IGraphic _newWordGraphic;
        private IGraphic _controlPanelTop;
        private IGraphic _controlPanelBottom;
        private IGraphic _demoInitialWordGraphic;
        private IGraphic _demoShortenedWordGraphic;
        protected IGraphic _demoArrowGraphic;
        /// <summary>
        /// Null until CreateDemoStars or CreateStars first runs, which is why both audio overrides
        /// check it for null. It is replaced with a new list each question.
        /// </summary>
        protected List<Star> _stars;
        protected List<Star> test_stars { get { return _stars; } }
        /// <summary>
        /// CreateAnswerChoices fills this in a fixed order. The press handlers, AddScore,
        /// GetAnswerUserChose and DisableAndGrayButton all assume index 0 is the shortened word and
        /// indices 1 and 2 are the distractors.
        /// </summary>
        protected List<AnswerChoice> _answerChoices;
        protected List<AnswerChoice> test_answerChoices { get { return _answerChoices; } }

        private List<IText> _initialWordTextParts;
        protected List<IText> _wordPartTexts;
        #endregion

		#region Audios
		/// <summary>
		/// Several instruction clips load with AudioType.Sync only when the student's L1 is Spanish
		/// and DataSet is at most 2. _instruct6 loads only on the other branch, and every state
		/// that plays it checks the same condition first.
		/// </summary>
		protected IAudio _instruct1;
        protected IAudio _instruct2;
        protected IAudio _instruct3;
        protected IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        protected IAudio _instruct9;
        protected IAudio _instruct10;
        private IAudio _instruct12;
        private IAudio _instruct16;
        private IAudio _instruct17;
        private IAudio _letsGo;
        private IAudio _feedback_pos_1;
        private IAudio _feedback_pos_2;
        private IAudio _feedback_pos_3;
        private IAudio _feedback_pos_4;
        private IAudio _feedback_neg_1;
        private IAudio _feedback_neg_2;
        private IAudio _feedback_neg_3;
        /// <summary>
        /// Whole-word clips. The plain one is spoken in the prompt. The _hi one plays on a picture
        /// press and, for Spanish speakers, after _instruct8.
        /// </summary>
        protected IAudio _initialWordAudio;
        protected IAudio _initialWordAudioHi;
        /// <summary>
        /// The three syllable clips in word order. Index 0 is the first syllable and Count-1 is the
        /// last, so the removed and remaining syllables are chosen from these indices by IsFirst.
        /// </summary>
        protected List<IAudio> _wordPartAudios;
        /// <summary>
        /// The low version of the removed syllable, played when its star is crossed out.
        /// </summary>
        protected IAudio _wordPartLow;
        protected IAudio _shortenedWordAudio;
        protected IAudio _firstDistractorAudio;
        protected IAudio _secondDistractorAudio;
        /// <summary>
        /// Choice audios ordered by their shuffled screen slot. Question step 6 fills this, and
        /// steps 6, 8 and 10 read it.
        /// </summary>
        protected IAudio[] _audiosFromLeftToRight;
        /// <summary>
        /// Sound effect played at half volume whenever an X lands on a syllable text.
        /// </summary>
        protected IAudio _xSfx;
        #endregion

        #region ActivityState
        /// <summary>
        /// The spoken result word shown centred after the stars close up. The demo sets it to
        /// "pato", and InitNewWordText sets it per question.
        /// </summary>
        protected IText _newWordText;
        protected IAnimation _spinningAnimation;

        private IRandomFactory _randomFactory;
        /// <summary>
        /// Every _data.Data lookup and the 1-based QuestionNumber in scores use this index.
        /// </summary>
        protected int _currQuestionNum = -1;
        protected int test_currQuestionNum { get { return _currQuestionNum; } }
        /// <summary>
        /// Set in Correct so that AudioStarted stops lighting choice buttons for the rest of the
        /// question. SetupQuestion clears it.
        /// </summary>
        protected bool _alreadyAnswered = false;
        /// <summary>
        /// Misses on the current question, from 0 to 2. It picks the feedback state, gates
        /// re-enabling in WaitForUser, and decides whether AddScore credits NumCorrect.
        /// </summary>
        protected int _incorrectCount = 0;
        /// <summary>
        /// Offsets for the X drawn over a syllable text, which differs between the demo and the
        /// question layout.
        /// </summary>
        protected Point _xLocForTextDemo = new Point(5, 5);
        protected Point _xLocForTextQuestion = new Point(0, 0);
        #endregion

        /// <summary>
        /// Slot points for the choice buttons, with x increasing left to right.
        /// GetAnswerChoiceAudiosLeftToRight compares button locations to these by equality, so the
        /// three must stay distinct.
        /// </summary>
        private Point AnswerChoiceLocation1 = new Point(210, 420);
        private Point AnswerChoiceLocation2 = new Point(360, 420);
        private Point AnswerChoiceLocation3 = new Point(510, 420);

        [State(ActivitySetup)]
        public void ActivitySetup_State() {
            switch (StateManager.Interaction) {
                case 0:
                    InitMainActivityAudio();
                    InitMainActivityGraphics();
                    break;
                case 1:
                    _background.Location = Point.Origin;
                    _background.ZIndex = 0;

                    _splashScreen.Location = new Point(0, 0);
                    _splashScreen.ZIndex = 4;
                    StateManager.WaitFor(_splashScreen.Play());

                    break;
                case 2:
                    _splashScreen.Dispose();

                    // The demo runs only for DataSet 1; the others go straight to the first
                    // question.
                    if (DataSet == 1) {
                        StateManager.GoToState(Demo);
                    } else {
                        StateManager.GoToState(SetupQuestion);
                    }
                    
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Demo)]
        public void Demo_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    InitDemoActivityAudio();
                    InitDemoActivityGraphics();
                    InitDemoWordPartText();
                    break;
				case 1:			
					AudioManager.Play (_instruct1);
					StateManager.WaitFor(Delay(1300));
					break;
				case 2:
                    // Centring the registration point makes Location place the animation by its
                    // middle. It is moved again in step 6 to sit below the stars.
                    _spinningAnimation.RegPoint = new Point(_spinningAnimation.Width / 2, _spinningAnimation.Height / 2);
                    _spinningAnimation.Location = new Point(180, 290);
                    StateManager.WaitFor(Delay(1100));
					break;
				case 3:
					AudioManager.Play(_instruct2);
					StateManager.WaitFor(Delay(2100));
					break;
				case 4:
                    _demoArrowGraphic.Location = new Point(333, 214);
					_newWordGraphic.Location = new Point(521, 180);
					StateManager.WaitFor(Delay(1500));
					break;
				case 5:
					StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct3, _instruct4)));
					// CreateDemoStars also loads _initialWordAudio and _initialWordAudioHi for
					// zapato, which steps 10 and 13 play.
					CreateDemoStars ();				
					break;
                case 6:
                    _spinningAnimation.Location = new Point(410, 395);
                    _demoArrowGraphic.Dispose();
                    // The pato picture is moved off-screen rather than disposed, so it stays
                    // allocated for the rest of the activity.
                    _newWordGraphic.Location = new Point(-1000, -1000);
                    PositionDemoStars();
                    break;
				case 7:
                    // Two separate X graphics are needed: step 11 attaches one to the first star's
                    // gray sprite and step 15 attaches the other to the "za" text.
                    _xGraphic = InitializeGraphic("QSP_X");
                    _xForTextGraphic = InitializeGraphic("QSP_X");
					StateManager.WaitFor(Delay(500));
                    break;
				case 8:
					// The syllable clips share asset names with the stars' own audios, so
					// AudioStarted lights each star in turn as its syllable plays.
					StateManager.WaitFor(AudioManager.Play(new AudioSequence(_wordPartAudios.ToArray())));
					break;
				case 9:
					StateManager.WaitFor(Delay(300));
					break;
				case 10:
					if (Student.L1 == Language.Spanish) {
						StateManager.WaitFor(AudioManager.Play(_instruct7));
                    } else {
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct6, _initialWordAudio, _instruct7)));
                    }
					break;
				case 11:
					StateManager.WaitFor(AudioManager.Play(_wordPartLow));
					// The X is parented to the star's gray sprite so it moves and disposes with
					// that star; reassigning the location to itself appears to refresh placement
					// after reparenting.
					_xGraphic.ChangeParentTo(_stars[0].Graphic.GraySprite);
					_stars[0].Graphic.GraySprite.Location = _stars[0].Graphic.GraySprite.Location;
					_stars[0].Graphic.Gray();
					// The location is relative to the new parent, the gray star sprite, so the X
					// sits over that star.
					_xGraphic.Location = new Point(15.5, 23);
					break;
				case 12:
					StateManager.WaitFor(Delay(300));
					break;
				case 13:
					if (Student.L1 == Language.Spanish) {
						StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct8, _initialWordAudioHi)));
                    } else {
                        StateManager.WaitFor(AudioManager.Play(_instruct8));
                    }
                    break;
				case 14:
					// Puts the demo texts at x 220, 370 and 520, all at y 175.
					PlaceDemoWordPartText();
					StateManager.WaitFor(Delay(750));
					break;
				case 15:
					_xForTextGraphic.ChangeParentTo(_wordPartTexts[0]);
					// Uses the demo offset of (5, 5), not the question offset of (0, 0).
					_xForTextGraphic.Location = _xLocForTextDemo;
                    AudioManager.PlaySfx(_xSfx,0.5f);
					StateManager.WaitFor(Delay(1000));
					break;
				case 16:
					// Plays the two syllables left after removing za, that is pa then to.
					StateManager.WaitFor(AudioManager.Play(DemoNewWordPartAudioSequence()));
					break;
				case 17:
					foreach (IText wordPartText in _wordPartTexts) {
						wordPartText.Dispose ();
					}
					// Both the spin and the star moves are waited on. MoveDemoStars delays its
					// moves by 1000 to 1300 ms, so the stars shift while the picture spins.
					StateManager.WaitFor(_spinningAnimation.Play(true,-1,-1));
					StateManager.WaitFor(MoveDemoStars());
					break;
				case 18:				
					StateManager.WaitFor(AudioManager.Play(_shortenedWordAudio));								
					// Centres the text on its middle so Location (390, 230) is its centre point.
					_newWordText.RegPoint = new Point (_newWordText.Width / 2, _newWordText.Height / 2);
					_newWordText.Location = new Point(390, 230);
                    StateManager.WaitFor(Delay(3000));
					break;
				case 19:
					// Disposes the demo text, the animation and the stars before SetupQuestion
					// builds the first question's stars.
					CleanUpNewWord();
					StateManager.GoToState(SetupQuestion);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(SetupQuestion)]
		public void SetupQuestion_State()
		{
			// Step 0 loads the next question's data and assets, step 1 slides the panels and plays
			// the opening instruction, step 2 lays out and wires handlers, and the last steps
			// pause and move on to Question.
			switch (StateManager.Interaction)
			{
				case 0:
                    // DataSet 1 loaded these audios in the demo via InitDemoActivityAudio, so they
                    // are loaded here only for other datasets.
                    if (DataSet != 1)
                    {
                        InitBasicActivityAudio();
                    }

                    if (_currQuestionNum == -1) {
                        _controlPanelBottom.Location = new Point(0, 700);
                        _controlPanelBottom.ZIndex = 1;

                        _controlPanelTop.Location = new Point(0, -100);
                        _controlPanelTop.ZIndex = 1;
                    }

                    // Input stays off through the whole spoken prompt; WaitForUser turns it back
                    // on.
                    UserInput.Disable ();
					_alreadyAnswered = false;
					// _currQuestionNum starts at -1, so the first increment makes it 0; the
					// control panels are placed off-screen only on that first pass and slide in on
					// interaction 1.
					_currQuestionNum++;
					_incorrectCount = 0;
					// _attempt and _incorrectCount are per-question counters, so both restart here
					// before any press can be scored.
					_attempt = 0;
					// All four builders read _data.Data[_currQuestionNum], so they must run after
					// the increment above.
					InitQuestionGraphics ();
					InitQuestionAudio ();									
					CreateAnswerChoices ();
					CreateStars ();
					break;
				case 1:
                    // On later questions the panels are already in place, so these moves go to the
                    // spot they already hold.
                    StateManager.WaitFor(_controlPanelTop.MoveTo(new Point(0,0), 700));
                    StateManager.WaitFor(_controlPanelBottom.MoveTo(new Point(0,400), 700));

					// The opening instruction plays only before the first question, with the demo
					// variant for dataset 1.
					if (_currQuestionNum == 0 && _data.DatasetNum == 1) {
						StateManager.WaitFor(AudioManager.Play(_instruct9));
					} else if (_currQuestionNum == 0) {
                        StateManager.WaitFor(AudioManager.Play(_instruct10));
                    }
					break;
				case 2:				
					PlaceQuestionGraphics ();
					RandomlyPlaceAnswerChoices ();
					// These handlers are attached each question to the newly built answer buttons,
					// picture and stars. The done button is kept across questions, so it is wired
					// only once.
					ClickShortenedWord ();
					ClickFirstDistractor ();
					ClickSecondDistractor ();
					ClickOnStar ();
                    ClickInitialWord ();
                    if (_currQuestionNum == 0) {
                        ClickOnDoneButton ();
                    }				
					break;
				case 3:
					StateManager.WaitFor(Delay(700));
					break;				
				case 4:
					StateManager.GoToState(Question);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(Question)]
		public void Question_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// The syllables share names with the star audios, so each star lights while
					// its clip plays.
					StateManager.WaitFor(AudioManager.Play(new AudioSequence(_wordPartAudios.ToArray())));
					break;
				case 1:
					StateManager.WaitFor(Delay(700));
					break;		
				case 2:
                    // A new X is created each question because the previous one was attached to a
                    // star that CleanUpNewWord disposed.
                    if (_xGraphic != null) _xGraphic.Dispose();
                    _xGraphic = InitializeGraphic("QSP_X");
					// For Spanish speakers in datasets 1 and 2, _instruct7 plays alone, since
					// _instruct6 was not loaded for them.
					if (Student.L1 == Language.Spanish && DataSet <= 2) {
                        StateManager.WaitFor(AudioManager.Play(_instruct7));
					} else {
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct6, _initialWordAudio, _instruct7)));
                    }
					break;
				case 3:
					StateManager.WaitFor(AudioManager.Play(_wordPartLow));
                    // The crossed-out star is the first or last depending on IsFirst, matching the
                    // syllable audio loaded into _wordPartLow.
                    if (IsFirst()) {
                        _xGraphic.ChangeParentTo(_stars [0].Graphic.GraySprite);
                        _stars [0].Graphic.GraySprite.Location = _stars [0].Graphic.GraySprite.Location;
                        _stars [0].Graphic.Gray ();
                    } else {
						_xGraphic.ChangeParentTo(_stars[_stars.Count-1].Graphic.GraySprite);
                        _stars[_stars.Count-1].Graphic.GraySprite.Location = _stars[_stars.Count-1].Graphic.GraySprite.Location;
                        _stars[_stars.Count-1].Graphic.Gray ();
                    }

					_xGraphic.Location = new Point(15.5, 23);
					break;
				case 4:
					StateManager.WaitFor(Delay(300));
					break;
				case 5:
					if (Student.L1 == Language.Spanish && DataSet <= 2) {
						StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct8, _initialWordAudioHi)));
                        StateManager.WaitFor(Delay(2600));
					} else {
						StateManager.WaitFor(AudioManager.Play(_instruct8));
                        StateManager.WaitFor(Delay(2100));
					}
					break;
                case 6:
                    // Built after SetupQuestion step 2 shuffled the slots, so the order matches
                    // what is on screen.
                    _audiosFromLeftToRight = GetAnswerChoiceAudiosLeftToRight();
                    // With input off and no misses, AudioStarted lights the button whose clip is
                    // playing and AudioStopped clears it, so each button lights as its word is
                    // spoken.
                    StateManager.WaitFor(AudioManager.Play(_audiosFromLeftToRight [0]));
                    break;
                case 7:
                    StateManager.WaitFor(Delay(300));
                    break;
                case 8:
                    StateManager.WaitFor(AudioManager.Play(_audiosFromLeftToRight [1]));
                    break;
                case 9:
                    StateManager.WaitFor(Delay(300));
                    break;
                case 10:
                    StateManager.WaitFor(AudioManager.Play(_audiosFromLeftToRight [2]));
                    break;
                case 11:
                    StateManager.WaitFor(Delay(300));
                    break;
                case 12:
                    // Not waited on: the next step moves straight to WaitForUser while this
                    // instruction is still playing.
                    AudioManager.Play(_instruct12);
                    AudioManager.SetLastInstruction(new AudioSequence(_instruct16,_instruct17,_instruct12));
                    break;
				case 13:
					StateManager.GoToState(WaitForUser);
                    break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

        [State(WaitForUser)]
        public void WaitForUser_State() {
            switch (StateManager.Interaction) {
                case 0:
                    EnableUserInput();
                    EnableStars();
                    _doneButton.Enable();
                    // After a miss the answer buttons and picture stay as they were: the wrong
                    // choice stays disabled and gray while the rest remain usable.
                    if (_incorrectCount == 0) {
                        EnableAnswerChoices();
						_targetGraphic.Enable();
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Correct)]
		public void Correct_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Set before any feedback audio so that no later clip in this question lights
					// a choice button.
					_alreadyAnswered = true;
					InitWordPartText();
                    // A fresh X each time, since the previous one was parented to syllable texts
                    // that step 4 disposes.
                    _xForTextGraphic = InitializeGraphic("QSP_X");
                    // For Spanish speakers in datasets 1 and 2 the positive clips were not loaded
                    // at setup, so the first correct answer loads them here.
                    InitializePosFeedbackAudio();
					break;
				case 1:
                    // Centred texts land at x 248, 400 and 552, all at y 165.
                    PlaceWordPartText();
					// Next(0,4) returns 0 to 3, one index into the four positive feedback clips.
					int feedback = RandomFactory.Next(0,4);
					IAudio[] feedback_pos = { _feedback_pos_1, _feedback_pos_2, _feedback_pos_3, _feedback_pos_4 };
					StateManager.WaitFor(AudioManager.Play(feedback_pos[feedback]));
					break;
				case 2:					
					if (IsFirst()) {
						_xForTextGraphic.ChangeParentTo(_wordPartTexts [0]);
					} else {
						_xForTextGraphic.ChangeParentTo(_wordPartTexts [_wordPartTexts.Count - 1]);
					}
					_xForTextGraphic.Location = _xLocForTextQuestion;
					AudioManager.PlaySfx(_xSfx, 0.5f);
                    StateManager.WaitFor(Delay(1000));
					break;
				case 3:
					// Plays the two syllables that remain after the removed one.
					StateManager.WaitFor(AudioManager.Play(NewWordPartAudioSequence ()));
					break;
				case 4:
					foreach (IText wordPartText in _wordPartTexts) {
						wordPartText.Dispose ();
					}
					StateManager.GoToState(DisplayNewWord);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(FirstIncorrect)]
		public void FirstIncorrect_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					if (IsFirst ()) {
						StateManager.WaitFor(AudioManager.Play(new AudioSequence(_feedback_neg_1, _wordPartAudios [0], _feedback_neg_2)));
					} else {
						StateManager.WaitFor(AudioManager.Play(new AudioSequence(_feedback_neg_1, _wordPartAudios [_wordPartAudios.Count-1], _feedback_neg_2)));
					}
					break;
				case 1:
					StateManager.WaitFor(Delay(700));
					break;
				case 2:
					// The order of the spoken parts follows the word. A removed first syllable is
					// spoken before the shortened word, and a removed last syllable after it.
					if (IsFirst ()) {
						StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct5, _wordPartAudios [0], _shortenedWordAudio)));
					} else {
						StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct5, _shortenedWordAudio, _wordPartAudios [_wordPartAudios.Count-1])));
					}
					break;
				case 3:
					// Not waited on, so WaitForUser reopens input while this instruction plays.
					AudioManager.PlayInstruction(_instruct12);
					AudioManager.SetLastInstruction(new AudioSequence(_instruct16,_instruct17,_instruct12));
					break;
				case 4:
                    StateManager.GoToState(WaitForUser);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(SecondIncorrect)]
		public void SecondIncorrect_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateManager.WaitFor(AudioManager.PlayInstruction(_feedback_neg_3));
					break;
				case 1:
                    // Flashing index 0 shows the correct answer; the press handler for that button
                    // stops the flashing.
                    _answerChoices[ 0 ].Button.StartFlashing ();
					break;
				case 2:
					StateManager.GoToState(WaitForUser);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State( DisplayNewWord )]
		public void DisplayNewWord_State()
		{
			switch ( StateManager.Interaction )
			{
				case 0:
					CleanUpToDisplayNewWord ();
					InitNewWordText ();
					InitSpinningAnimation ();
					break;
				case 1:
                    _spinningAnimation.RegPoint = new Point(_spinningAnimation.Width / 2, _spinningAnimation.Height / 2);
                    _spinningAnimation.Location = new Point(400, 305);
                    // The animation takes the picture's place at the same centre point, (400,
                    // 305), so the picture is disposed here.
                    _targetGraphic.Dispose ();
                    StateManager.WaitFor(_spinningAnimation.Play(true,-1,-1));
                    // Waited together with the spin, so the stars close up while the picture
                    // spins.
                    StateManager.WaitFor(MoveQuestionStars ());
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(_shortenedWordAudio));								
					_newWordText.RegPoint = new Point (_newWordText.Width / 2, _newWordText.Height / 2);
					// The text is centred above the stars at (400, 175).
					_newWordText.Location = new Point(400, 175);
					break;
				case 3:
                    StateManager.WaitFor(Delay(1000));
					break;
				case 4:
					// Four questions run (indices 0 to 3); the last one skips CleanUpNewWord and
					// goes to EndActivity with the word still shown.
					if (_currQuestionNum < 3) {
						CleanUpNewWord ();
						StateManager.GoToState(SetupQuestion);
					} else {
						StateManager.GoToState(EndActivity);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
			
		[State(EndActivity)]
		public void EndActivity_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					SendScores();
					// The LetsGo nav button is disabled before the closing clip loads;
					// AudioStarted then flashes it while that clip plays.
					NavBar.EnableButton(NavBarButton.LetsGo, false);
					_letsGo = InitializeAudio("LetsGo");
					break;
				case 1:
					AudioManager.PlayInstruction(_letsGo);
					NavBar.LegacyShow(false, false);
					EnableUserInput();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#region Bits
        /// <summary>
        /// Old audios are disposed before the new question's are loaded; the _firstDistractorAudio
        /// check skips the first question after the demo, whose shortened-word and syllable audios
        /// were set up without distractors.
        /// </summary>
        protected virtual void InitQuestionAudio() {
            if (_initialWordAudio != null) {
                _initialWordAudio.Dispose();
                _initialWordAudioHi.Dispose();
            }
            if (_firstDistractorAudio != null) {
                _shortenedWordAudio.Dispose();
                _firstDistractorAudio.Dispose();
                _secondDistractorAudio.Dispose();
                _wordPartAudios[0].Dispose();
                _wordPartAudios[1].Dispose();
                _wordPartAudios[2].Dispose();
            }

            // Asset names are built from dataset fields, so _currQuestionNum must already be
            // incremented and index a valid entry in _data.Data.
            _initialWordAudio = InitializeAudio("QSP_initialword_" + _data.Data[_currQuestionNum].InitialWord + "_esp");
            _initialWordAudioHi = InitializeAudio("QSP_initialword_" + _data.Data[_currQuestionNum].InitialWord + "_hi_esp");
            _shortenedWordAudio = InitializeAudio("QSP_shortword_" + _data.Data[_currQuestionNum].ShortenedWord + "_esp");
            _firstDistractorAudio = InitializeAudio("QSP_distract1_" + _data.Data[_currQuestionNum].FirstDistractor + "_esp");
            _secondDistractorAudio = InitializeAudio("QSP_distract2_" + _data.Data[_currQuestionNum].SecondDistractor + "_esp");
            _wordPartAudios = new List<IAudio>();
            // Asset names join syllable and word. For example, syllable "za" of "zapato" gives
            // QSP_syllable_za_zapato_esp. CreateStars builds the same names, which is what lets
            // AudioStarted match these clips to stars.
            _wordPartAudios.Add(InitializeAudio("QSP_syllable_" + _data.Data[_currQuestionNum].FirstSyllable + "_" + _data.Data[_currQuestionNum].InitialWord + "_esp"));
            _wordPartAudios.Add(InitializeAudio("QSP_syllable_" + _data.Data[_currQuestionNum].SecondSyllable + "_" + _data.Data[_currQuestionNum].InitialWord + "_esp"));
            _wordPartAudios.Add(InitializeAudio("QSP_syllable_" + _data.Data[_currQuestionNum].ThirdSyllable + "_" + _data.Data[_currQuestionNum].InitialWord + "_esp"));
            // Loads the low clip of the removed syllable: the first syllable when IsFirst is true,
            // otherwise the third.
            if (IsFirst()) {
                _wordPartLow = InitializeAudio("QSP_syllable_" + _data.Data[_currQuestionNum].FirstSyllable + "_" + _data.Data[_currQuestionNum].InitialWord + "_low_esp");
            } else {
                _wordPartLow = InitializeAudio("QSP_syllable_" + _data.Data[_currQuestionNum].ThirdSyllable + "_" + _data.Data[_currQuestionNum].InitialWord + "_low_esp");
            }
        }
		/// <summary>
		/// Loads the splash video, background, panels and done button once per activity. The done
		/// button's highlight and depressed states both use the _hi graphic and are parented to the
		/// button so they move with it.
		/// </summary>
		private void InitMainActivityGraphics() {
			_splashScreen = base.InitializeVideo("SplashScreen");
            _background = base.InitializeGraphic("QSP_background");
            _controlPanelBottom = base.InitializeGraphic("QSP_control_panel_bottom_buttons");
            _controlPanelTop = base.InitializeGraphic ("QSP_control_panel_top");
            _doneButton = base.InitializeButtonSprite("QSP_check");
            _doneButton.ButtonHighlight = base.InitializeGraphic("QSP_check_hi");
			_doneButton.ButtonDepressed = base.InitializeGraphic("QSP_check_hi");
            _doneButton.ButtonHighlight.ChangeParentTo(_doneButton);
            _doneButton.ButtonDepressed.ChangeParentTo(_doneButton);
        }

		/// <summary>
		/// The picture name comes from the current word; for example, zapato gives QSP_icon_zapato.
		/// </summary>
		protected virtual void InitQuestionGraphics() {
            if (_targetGraphic != null) {
                _targetGraphic.Disable();
            }
			// Builds a new picture each question, so ClickInitialWord wires its press handler
			// again each time.
			_targetGraphic = base.InitializeGraphic("QSP_icon_" + CurrentInitialWord());		
        }

        /// <summary>
        /// The name joins both words; for example, zapato and pato give
        /// QSP_spinning_icon_zapato_pato, the asset the demo loads directly.
        /// </summary>
        protected virtual void InitSpinningAnimation() {
            _spinningAnimation = base.InitializeAnimation("QSP_spinning_icon_" + CurrentInitialWord() + "_" + CurrentShortenedWord());
        }

        protected virtual void InitDemoActivityGraphics() {
            _demoArrowGraphic = InitializeGraphic("QSP_arrow");
			_newWordGraphic = InitializeGraphic("QSP_icon_pato");
            _spinningAnimation = InitializeAnimation("QSP_spinning_icon_zapato_pato");
        }

        /// <summary>
        /// _instruct4 loads with AudioType.Sync under the same Spanish, DataSet at most 2 condition
        /// used for the other instructions.
        /// </summary>
        protected virtual void InitInstruct4() {
            if (Student.L1 == Language.Spanish && DataSet <= 2)
                _instruct4 = InitializeAudio("QSP_instruct_4_esp", AudioType.Sync);
            else
                _instruct4 = InitializeAudio("QSP_instruct_4_esp");
        }

        /// <summary>
        /// For DataSet 1 this runs once, from the demo. For other datasets SetupQuestion calls it
        /// every question, so these clips are loaded again each time.
        /// </summary>
        protected void InitBasicActivityAudio() {
            InitInstruct4();

            if (Student.L1 == Language.Spanish && DataSet <= 2) {
                _instruct5 = InitializeAudio("QSP_instruct_5_esp", AudioType.Sync);
                _instruct7 = InitializeAudio("QSP_instruct_7_esp", AudioType.Sync);
                _instruct8 = InitializeAudio("QSP_instruct_8_esp", AudioType.Sync);
            } else {
                _instruct5 = InitializeAudio("QSP_instruct_5_esp");
                _instruct6 = InitializeAudio("QSP_instruct_6_esp");
                _instruct7 = InitializeAudio("QSP_instruct_7_esp");
                _instruct8 = InitializeAudio("QSP_instruct_8_esp");
            }
            _instruct16 = InitializeAudio("QSP_instruct_16_esp");
            _instruct17 = InitializeAudio("QSP_instruct_17_esp");
        }
			
		/// <summary>
		/// Loads the demo's fixed assets for zapato and pato on top of the basic instructions. It
		/// also sets _shortenedWordAudio and _wordPartLow, which InitQuestionAudio later reloads
		/// for the real questions.
		/// </summary>
		protected virtual void InitDemoActivityAudio()
        {
            InitBasicActivityAudio();

            _newWordText = InitializeText("pato", 70, null);
			_newWordText.FontFamily = FontFamily.FredokaOne;
            _shortenedWordAudio = InitializeAudio("QSP_shortword_pato_esp");

            if (Student.L1 == Language.Spanish && DataSet <= 2)
            {
                _instruct1 = InitializeAudio("QSP_instruct_1_esp", AudioType.Sync );
				_instruct2 = InitializeAudio("QSP_instruct_2_esp", AudioType.Sync);
				_instruct3 = InitializeAudio("QSP_instruct_3_esp", AudioType.Sync);	
				_instruct9 = InitializeAudio("QSP_instruct_9_esp", AudioType.Sync);
			}
            else
            {
            _instruct1 = InitializeAudio("QSP_instruct_1_esp");
			_instruct2 = InitializeAudio("QSP_instruct_2_esp");
			_instruct3 = InitializeAudio("QSP_instruct_3_esp");

            _instruct9 = InitializeAudio("QSP_instruct_9_esp");
			}
            _wordPartLow = InitializeAudio("QSP_syllable_za_zapato_low_esp");
        }

		/// <summary>
		/// Loads clips needed by every question: _instruct10, the repeat instruction, the negative
		/// feedback and the X sound. For non-Spanish or later datasets it also loads the positive
		/// feedback now.
		/// </summary>
		private void InitMainActivityAudio()
        {
            InitializeActivityQuestion();

            if (Student.L1 == Language.Spanish && DataSet <= 2)
            {
                _instruct12 = InitializeAudio("QSP_instruct_12_esp", AudioType.Sync);				
                _feedback_neg_1 = InitializeAudio("QSP_feedback_neg_1_esp", AudioType.Sync);
                _feedback_neg_2 = InitializeAudio("QSP_feedback_neg_2_esp", AudioType.Sync);
                _feedback_neg_3 = InitializeAudio("QSP_feedback_neg_3_esp", AudioType.Sync);
            }
            else
            {
                _instruct12 = InitializeAudio("QSP_instruct_12_esp");
                _feedback_neg_1 = InitializeAudio("QSP_feedback_neg_1_esp");
                _feedback_neg_2 = InitializeAudio("QSP_feedback_neg_2_esp");
                _feedback_neg_3 = InitializeAudio("QSP_feedback_neg_3_esp");

                InitializePosFeedbackAudio();
            }

            _xSfx = InitializeAudio("X_sfx", AudioType.Sfx);           
        }

		/// <summary>
		/// Null checks let this run from both main setup and each Correct state without reloading
		/// the clips.
		/// </summary>
		private void InitializePosFeedbackAudio() {
			// Each clip loads only once: later calls from Correct find the fields already set and
			// skip them.
			if (_feedback_pos_1 == null) _feedback_pos_1 = InitializeAudio("QSP_feedback_pos_1_esp");
			if (_feedback_pos_2 == null) _feedback_pos_2 = InitializeAudio("QSP_feedback_pos_2_esp");
			if (_feedback_pos_3 == null) _feedback_pos_3 = InitializeAudio("QSP_feedback_pos_3_esp");
			if (_feedback_pos_4 == null) _feedback_pos_4 = InitializeAudio("QSP_feedback_pos_4_esp");
		}

        /// <summary>
        /// Virtual hook that loads only _instruct10, with or without AudioType.Sync by the same
        /// language and dataset rule.
        /// </summary>
        protected virtual void InitializeActivityQuestion() {
			if (Student.L1 == Language.Spanish && DataSet <= 2) {
                _instruct10 = InitializeAudio("QSP_instruct_10_esp", AudioType.Sync);
            } else {
                _instruct10 = InitializeAudio("QSP_instruct_10_esp");
            }
        }
        		
        /// <summary>
        /// Fixed za, pa, to texts at size 65, larger than the question texts at size 55.
        /// </summary>
        protected virtual void InitDemoWordPartText() {
            int numSyllables = 3;
            _wordPartTexts = new List<IText>();
            string[] wordPartText = { "za", "pa", "to" };
            for (int i = 0; i < numSyllables; i++) {
                IText temp = base.InitializeText(wordPartText[i], 65);
				temp.FontFamily = FontFamily.FredokaOne;					
                _wordPartTexts.Add(temp);
            }
        }

		/// <summary>
		/// Builds one text per syllable of the current question, in word order, so the removed
		/// syllable's text is index 0 or Count-1.
		/// </summary>
		protected virtual void InitWordPartText () {
			int numSyllables = 3;
			_wordPartTexts = new List<IText>();
            string[] wordPartText = { _data.Data[_currQuestionNum].FirstSyllable, _data.Data[_currQuestionNum].SecondSyllable, _data.Data[_currQuestionNum].ThirdSyllable };
			for (int i = 0; i < numSyllables; i++) {
                IText temp = base.InitializeText(wordPartText[i], 55);
				temp.FontFamily = FontFamily.FredokaOne;			
				_wordPartTexts.Add(temp);
			}
		}

		/// <summary>
		/// Shows the current shortened word at size 55, in the same font as the syllable texts.
		/// </summary>
		protected virtual void InitNewWordText() {
            _newWordText = base.InitializeText(_data.Data[_currQuestionNum].ShortenedWord, 55);
			_newWordText.FontFamily = FontFamily.FredokaOne;				
		}

		/// <summary>
		/// Demo stars sit at x 200, 355 and 510, all at y 60. MoveDemoStars later moves the two
		/// that remain to x 265 and 415.
		/// </summary>
		protected virtual void PositionDemoStars() {
			_stars[0].Graphic.Location = new Point(200, 60);
			_stars[1].Graphic.Location = new Point(355, 60);
			_stars[2].Graphic.Location = new Point(510, 60);
		}

		protected virtual void PlaceDemoWordPartText() {
            Point currentLocation = new Point(220, 175);

            foreach (IText wordPartText in _wordPartTexts) {
                wordPartText.Location = currentLocation;
                currentLocation += new Point(150, 0);
            }
        }

		/// <summary>
		/// Unlike the demo layout, these texts are centred on their registration point, so the
		/// offset in _xLocForTextQuestion is measured from the text's centre.
		/// </summary>
		protected virtual void PlaceWordPartText() {
			Point currentLocation = new Point(248, 165);

			foreach (IText wordPartText in _wordPartTexts) {
				wordPartText.RegPoint = new Point (wordPartText.Width / 2, wordPartText.Height / 2);
				wordPartText.Location = currentLocation;
				currentLocation += new Point(152, 0);
			}
		}

		/// <summary>
		/// Star graphics are disposed here, together with the X parented to them.
		/// </summary>
		private void CleanUpNewWord() {
			_newWordText.Dispose();
			_spinningAnimation.Dispose ();
			foreach (Star star in _stars) {
				if (star.Graphic != null) star.Graphic.Dispose ();
			}
		}

		/// <summary>
		/// Shuffles only the three slot points; _answerChoices order stays fixed, so index 0 is
		/// still the correct answer wherever it lands on screen.
		/// </summary>
		private void RandomlyPlaceAnswerChoices() {
			Point[] choiceLocations = {AnswerChoiceLocation1, AnswerChoiceLocation2, AnswerChoiceLocation3};
            choiceLocations.Shuffle(_randomFactory);
            // Children are reset to their parent's origin and hidden, so only the base button
            // image shows at its new slot.
            for (int i = 0; i < 3; i++) {
                _answerChoices[i].Button.ButtonHighlight.Location = Point.Origin;
                _answerChoices[i].Button.ButtonDepressed.Location = Point.Origin;
                _answerChoices[i].Button.GraySprite.Location = Point.Origin;
                _answerChoices[i].Button.Location = choiceLocations[i];
                _answerChoices[i].Button.ZIndex = 2;
                _answerChoices[i].Button.ButtonHighlight.Visible = false;
                _answerChoices[i].Button.ButtonDepressed.Visible = false;
                _answerChoices[i].Button.GraySprite.Visible = false;
            }

		}

        /// <summary>
        /// Centres the picture at (400, 305) and places the done button with its child states
        /// hidden at the button's own origin.
        /// </summary>
        private void PlaceQuestionGraphics() {
            _targetGraphic.RegPoint = new Point(_targetGraphic.Width / 2, _targetGraphic.Height / 2);
			_targetGraphic.Location = new Point (400, 305);
			PlaceQuestionStars ();
            _doneButton.Location = new Point(370, 539);
            _doneButton.ZIndex = 3;
            _doneButton.ButtonDepressed.Location = Point.Origin;
            _doneButton.ButtonHighlight.Location = Point.Origin;
            _doneButton.ButtonHighlight.Visible = false;
            _doneButton.ButtonDepressed.Visible = false;
        }

		/// <summary>
		/// Question stars sit at x 190, 340 and 500, all at y 20. MoveQuestionStars later moves the
		/// two that remain to x 280 and 408.
		/// </summary>
		protected virtual void PlaceQuestionStars() {
			_stars[0].Graphic.Location = new Point(190, 20);
			_stars[1].Graphic.Location = new Point(340, 20);
			_stars[2].Graphic.Location = new Point(500, 20);	
		}
			
	
		/// <summary>
		/// Disables and unhighlights all three choice buttons, so none can be pressed or stays lit
		/// while the new word is shown.
		/// </summary>
		private void CleanUpToDisplayNewWord()
		{
            foreach (AnswerChoice answerChoice in _answerChoices) {
                answerChoice.Button.Disable();
                answerChoice.Button.Unhighlight();
            }
		}

        /// <summary>
        /// Re-enables all three choice buttons, which is why WaitForUser calls it only before any
        /// miss.
        /// </summary>
        private void EnableAnswerChoices() {
			for(int i = 0; i < 3; i++) {
                _answerChoices[i].Button.Enable();
			}
        }

		/// <summary>
		/// Stars stay pressable during WaitForUser, so the child can replay any syllable.
		/// </summary>
		private void EnableStars() {
			for (int i = 0; i < _stars.Count; i++) {
				_stars[i].Graphic.Enable();
			}
        }

        /// <summary>
        /// Stars and _wordPartAudios load the same three asset names as separate clips. Name
        /// matching in AudioStarted is what links a playing syllable to its star.
        /// </summary>
        protected virtual void CreateDemoStars() {
            _initialWordAudio = InitializeAudio("QSP_initialword_zapato_esp");
            _initialWordAudioHi = InitializeAudio("QSP_initialword_zapato_hi_esp");
			int numStars = 3;
			_stars = new List<Star>();
			string[] wordParth = { "za_zapato", "pa_zapato", "to_zapato" };
			for (int i = 0; i < numStars; i++) {
                Star temp = new Star {
                    Graphic = base.InitializeGraphic("QSP_star"),
                    Audio = base.InitializeAudio("QSP_syllable_" + wordParth[i] + "_esp")
                };
                temp.Graphic.HighlightSprite = base.InitializeGraphic("QSP_star_hi");
				temp.Graphic.GraySprite = base.InitializeGraphic ("QSP_star_dark");
				temp.Graphic.GraySprite.Visible = false;
				_stars.Add (temp);
			}

			_wordPartAudios = new List<IAudio>();
			_wordPartAudios.Add(base.InitializeAudio("QSP_syllable_" + wordParth[0] + "_esp"));
            _wordPartAudios.Add(base.InitializeAudio("QSP_syllable_" + wordParth[1] + "_esp"));
            _wordPartAudios.Add(base.InitializeAudio("QSP_syllable_" + wordParth[2] + "_esp"));

		}

		/// <summary>
		/// Same layout as the demo stars, but with names from the current question. Dark sprites
		/// start hidden until Gray is called on the removed star.
		/// </summary>
		protected virtual void CreateStars() {
			int numStars = 3;
			_stars = new List<Star>();
            string[] wordParth = { _data.Data[_currQuestionNum].FirstSyllable + "_" + _data.Data[_currQuestionNum].InitialWord, _data.Data[_currQuestionNum].SecondSyllable + "_" + _data.Data[_currQuestionNum].InitialWord, _data.Data[_currQuestionNum].ThirdSyllable + "_" + _data.Data[_currQuestionNum].InitialWord };
			for (int i = 0; i < numStars; i ++) {
                Star temp = new Star {
                    Graphic = base.InitializeGraphic("QSP_star"),
                    Audio = base.InitializeAudio("QSP_syllable_" + wordParth[i] + "_esp")
                };
                temp.Graphic.HighlightSprite = base.InitializeGraphic("QSP_star_hi");
				temp.Graphic.GraySprite = base.InitializeGraphic ("QSP_star_dark");
				temp.Graphic.GraySprite.Visible = false;
				_stars.Add (temp);
			}
		}

        protected virtual void CreateAnswerChoices() {
            int numChoices = 3;
            _answerChoices = new List<AnswerChoice>();
            // The shortened word's choice clip has the same name as _shortenedWordAudio. When
            // FirstIncorrect plays that clip, input is off and there has been a miss, and when
            // DisplayNewWord plays it, _alreadyAnswered is set, so in neither case does the button
            // light.
            string[] choices = { "QSP_shortword_" + _data.Data[_currQuestionNum].ShortenedWord + "_esp", "QSP_distract1_" + _data.Data[_currQuestionNum].FirstDistractor + "_esp", "QSP_distract2_" + _data.Data[_currQuestionNum].SecondDistractor + "_esp" };
            for (int i = 0; i < numChoices; i++) {
                AnswerChoice temp = new AnswerChoice {
                    Audio = base.InitializeAudio(choices[i])
                };
                temp.Button = base.InitializeButtonSprite("QSP_speaker_button");
				temp.Button.ButtonDepressed = base.InitializeGraphic("QSP_speaker_button_hi");
				temp.Button.ButtonHighlight = base.InitializeGraphic("QSP_speaker_button_hi");

				temp.Button.GraySprite = base.InitializeGraphic("QSP_speaker_button_dark");
                temp.Button.ButtonHighlight.ChangeParentTo(temp.Button);
                temp.Button.ButtonDepressed.ChangeParentTo(temp.Button);
                // The parented child sprites follow the button when RandomlyPlaceAnswerChoices
                // moves it to a slot.
                temp.Button.GraySprite.ChangeParentTo(temp.Button);

                _answerChoices.Add(temp);
            }
        }

        /// <summary>
        /// Orders the choice audios by on-screen slot so the spoken prompt plays them left to right
        /// after shuffling; it relies on Button.Location still equalling one of the three slot
        /// points exactly. A button moved elsewhere leaves a null entry.
        /// </summary>
        private IAudio[] GetAnswerChoiceAudiosLeftToRight()
        {
            IAudio[] temp = new IAudio[3];
            foreach (AnswerChoice answerChoice in _answerChoices) {
                if (answerChoice.Button.Location == AnswerChoiceLocation1) {
                    temp [0] = answerChoice.Audio;
                }
                if (answerChoice.Button.Location == AnswerChoiceLocation2) {
                    temp [1] = answerChoice.Audio;
                }
                if (answerChoice.Button.Location == AnswerChoiceLocation3) {
                    temp [2] = answerChoice.Audio;
                }
            }
            return temp;
        }

		/// <summary>
		/// The crossed-out star rises off-screen after 1000 ms while the other two close the gap at
		/// 1300 ms, so the remaining syllables sit together as the new word.
		/// </summary>
		protected virtual WaitEvent[] MoveQuestionStars(){
			if (IsFirst ()) {
				return new WaitEvent[]{_stars [0].Graphic.MoveTo (new Point(_stars[0].Graphic.X,-100), 300, offsetInMs: 1000),
					_stars [1].Graphic.MoveTo (new Point(280,20), 500, offsetInMs: 1300),
					_stars [2].Graphic.MoveTo (new Point(408,20), 500, offsetInMs: 1300)
				};
			} else {
				return new WaitEvent[]{_stars [_stars.Count-1].Graphic.MoveTo (new Point(_stars[_stars.Count-1].Graphic.X,-100), 300, offsetInMs: 1000),
					_stars [0].Graphic.MoveTo (new Point(280,20), 500, offsetInMs: 1300),
					_stars [1].Graphic.MoveTo (new Point(408,20), 500, offsetInMs: 1300)
				};
			}
		}
		/// <summary>
		/// In the demo the removed syllable is always the first, za, so the first star rises and
		/// stars 1 and 2 close up to x 265 and 415.
		/// </summary>
		protected virtual WaitEvent[] MoveDemoStars(){
			return new WaitEvent[]{_stars [0].Graphic.MoveTo (new Point(_stars[0].Graphic.X,-100), 300, offsetInMs: 1000),
				_stars [1].Graphic.MoveTo (new Point(265,60), 500, offsetInMs: 1300),
				_stars [2].Graphic.MoveTo (new Point(415,60), 500, offsetInMs: 1300)
			};
		}

		/// <summary>
		/// Picks which end syllable is removed: "first" removes the first syllable, and any other
		/// value is treated as the last; the compare is case-sensitive.
		/// </summary>
		protected  virtual bool IsFirst(){
			return _data.Data[_currQuestionNum].SyllableLocation.Equals ("first");
		}

		#endregion

		/// <summary>
		/// Name of the current word, used to build picture and animation asset names.
		/// </summary>
		protected virtual string CurrentInitialWord() {
			return _data.Data[_currQuestionNum].InitialWord;
		}

		protected virtual string CurrentShortenedWord() {
			return _data.Data[_currQuestionNum].ShortenedWord;
		}

		/// <summary>
		/// NumCorrect counts the questions of a skill answered first time and NumPossible its
		/// questions; every try, right or wrong, appends a Response with a 1-based QuestionNumber.
		/// </summary>
		protected virtual void AddScore(int chosenAnswer) {
            string skillName = _data.Data[_currQuestionNum].SkillName;
            // A skill's first response creates its entry. Later questions of that skill add one to
            // NumPossible only on their first response, so a retry does not count as another
            // question.
            if (!_scoring.ContainsKey(skillName))
            {
                _scoring.Add(skillName, new ActivityPercentageData());
            }
            // A later question of the same skill adds one to the possible count on its first try.
            else if (!_scoring[skillName].Responses.Exists(r => r.QuestionNumber == _currQuestionNum + 1))
            {
                _scoring[skillName].NumPossible++;
            }
			// Only a first-try correct answer counts as correct; AddScore is called after
			// _incorrectCount is incremented on a miss, so a later correct answer leaves
			// NumCorrect unset.
			if (_incorrectCount == 0) {
                _scoring[skillName].NumCorrect++;
			}
			// For example, question index 2 answered on its second press gives QuestionNumber 3
			// and AttemptNumber 2.
			_scoring[skillName].Responses.Add(new ActivityQuestionInfo() {Response = (short)chosenAnswer, QuestionNumber = (short)(_currQuestionNum + 1), AttemptNumber = _attempt}); 
		}

		protected virtual void SendScores(){
			// Called once, in EndActivity step 0, with every skill's totals.
			SetPercentageScoresData(_scoring);
		}

		protected virtual AudioSequence DemoNewWordPartAudioSequence() {			
			// Fixed to pa and to, because the demo always removes the first syllable.
			return new AudioSequence(_wordPartAudios [1], _wordPartAudios[2]);		
		}

		/// <summary>
		/// Plays the two syllables that remain after the crossed-out one, e.g. removing the first
		/// of za-pa-to leaves pa, to.
		/// </summary>
		protected virtual AudioSequence NewWordPartAudioSequence() {
			if (IsFirst ()) {
				return new AudioSequence(_wordPartAudios [1], _wordPartAudios[2]);
			} else {
				return new AudioSequence(_wordPartAudios [0], _wordPartAudios[1]);
			}
		}

		#region Answer and XPress Logic
        /// <summary>
        /// Counts done-button presses in the current question; the response records it as
        /// AttemptNumber.
        /// </summary>
        protected short _attempt = 0; // short for DataLayer


		private void ClickShortenedWord () {
			// A press plays the choice and makes it the only highlighted one. That highlight is
			// the selection the done handler reads. Stopping the flash ends the cue that
			// SecondIncorrect started.
			_answerChoices[0].Button.Pressed += (object sender, PressEventArgs args) => {
                AudioManager.Play(_answerChoices[0].Audio);
                if (_answerChoices[0].Button.IsFlashing) {
                    _answerChoices[0].Button.StopFlashing();
                }
                _answerChoices[0].Button.Highlight();
				_answerChoices[1].Button.Unhighlight();
				_answerChoices[2].Button.Unhighlight();
            };
		}

		private void ClickFirstDistractor() {
			// Highlighting this distractor clears the other two, so at most one choice is selected
			// at a time.
			_answerChoices[1].Button.Pressed += (object sender, PressEventArgs args) => {
                AudioManager.Play(_answerChoices[1].Audio);
                _answerChoices[1].Button.Highlight();
                _answerChoices[0].Button.Unhighlight();
                _answerChoices[2].Button.Unhighlight();
            };
		}

		private void ClickSecondDistractor() {
			_answerChoices[2].Button.Pressed += (object sender, PressEventArgs args) => {
                AudioManager.Play(_answerChoices[2].Audio);
                _answerChoices[2].Button.Highlight();
                _answerChoices[1].Button.Unhighlight();
                _answerChoices[0].Button.Unhighlight();
            };
		}

		private void ClickInitialWord() {
            // A press on the picture replays the whole word in its _hi version.
            _targetGraphic.Pressed += (object sender, PressEventArgs args) => AudioManager.Play(_initialWordAudioHi);
		}

		/// <summary>
		/// Star handlers need no such guard: CreateStars builds new star graphics each question,
		/// and the old ones are disposed in CleanUpNewWord.
		/// </summary>
		private void ClickOnStar() {      
			// Each lambda captures its own foreach variable, so a press plays that star's syllable
			// and not the last star's.
			foreach (Star star in _stars) {
				star.Graphic.Pressed += (object sender, PressEventArgs args) => {
					AudioManager.Play(star.Audio);
				};
			}
        }

		/// <summary>
		/// Subscribed only when _currQuestionNum is 0, because _doneButton is created once and kept
		/// across questions; subscribing each question would stack handlers and score one press
		/// several times.
		/// </summary>
		private void ClickOnDoneButton() {
			_doneButton.Pressed += (object sender, PressEventArgs args) => {
				// Input and the done button are disabled before scoring so a double press cannot
				// score the same attempt twice; WaitForUser re-enables them on the next try.
				UserInput.Disable();
				_doneButton.Disable();
                _doneButton.StopFlashing();
				// _attempt counts every press with a selection or without one, and resets to 0 per
				// question in SetupQuestion; it is stored as the response's AttemptNumber.
				_attempt++;
				int shortenedWordUserChoser = GetAnswerUserChose();
				if (shortenedWordUserChoser != -1) {
					// Correctness is judged by highlight state, not by screen position: index 0
					// always holds the shortened-word audio because CreateAnswerChoices fills it
					// first, and RandomlyPlaceAnswerChoices only shuffles locations.
					if (_answerChoices [0].Button.IsHighlighted) {
						AddScore (shortenedWordUserChoser);
						StateManager.GoToState (Correct);
					} else if (_incorrectCount == 0) {
						_incorrectCount++;
						AddScore (shortenedWordUserChoser);
						DisableAndGrayButton ();
						StateManager.GoToState (FirstIncorrect);
					} else if (_incorrectCount == 1) {
						_incorrectCount++;
						AddScore (shortenedWordUserChoser);
						DisableAndGrayButton ();
						StateManager.GoToState (SecondIncorrect);
					}
				} else {
					// With nothing selected no state change happens, so input and the button are
					// reopened here for another try.
					EnableUserInput();
					_doneButton.Enable();
				}
			};
		}


        /// <summary>
        /// Maps the highlighted choice to a 1-based response code: 1 is the correct shortened word
        /// (index 0), 2 and 3 are the distractors; -1 means nothing is highlighted, and the done
        /// handler then records nothing and changes no state.
        /// </summary>
        private int GetAnswerUserChose() {
            if (_answerChoices[0].Button.IsHighlighted)
                return 1;
            else if (_answerChoices[1].Button.IsHighlighted)
                return 2;
            else if (_answerChoices[2].Button.IsHighlighted)
                return 3;
            else
                return -1;
        }

		//The incorrect answer choice will gray out.
		private void DisableAndGrayButton() {
			if(_answerChoices[1].Button.IsHighlighted) {
                _answerChoices[1].Button.Unhighlight();
                _answerChoices[1].Button.Gray();
				_answerChoices[1].Button.Disable();
			} else {
				_answerChoices[2].Button.Unhighlight();
                _answerChoices[2].Button.Gray();
				_answerChoices[2].Button.Disable();
			}
        }

        #endregion

        /// <summary>
        /// Both audio overrides call the base handler first, then compare e.Audio.AudioName with
        /// each star's and choice's clip name. Any clip that shares an asset name drives the same
        /// highlight.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
			base.AudioManager_AudioStarted (sender, e);
			// The Continue button flashes only while the closing "LetsGo" audio plays and stops
			// when it ends.
			if (e.Audio.AudioName.Equals ("LetsGo")) {
                NavBar.StartFlashing(NavBarButton.LetsGo);
			}

			// Stars highlight by matching audio names, so any playing audio with the same name as
			// a star's syllable, such as _wordPartAudios in the Question prompt, lights that star.
			if (_stars != null) {
				foreach (Star star in _stars) {
					// Exactly one star is lit at a time: the one whose clip name matches, while
					// all others are cleared.
					string audioName = star.Audio.AudioName;
					if (audioName.Equals (e.Audio.AudioName)) {
						star.Graphic.Highlight ();
					} else {
						star.Graphic.Unhighlight ();
					}				
				}		
			}

			// Choice buttons light up while their audio plays during the prompt (input disabled,
			// no misses yet) or whenever the child can act; after a miss, replayed prompt audio
			// does not highlight buttons while input is disabled.
			if (_answerChoices != null && !_alreadyAnswered) {
				foreach (AnswerChoice answerChoice in _answerChoices) {
					string audioName = answerChoice.Audio.AudioName;
					if (audioName.Equals (e.Audio.AudioName)) {
						if (UserInput.IsEnabled || _incorrectCount == 0) {
							answerChoice.Button.Highlight ();					
						}
						// The done button flashes only when a child-triggered choice audio starts,
						// prompting a submit after a selection.
						if (UserInput.IsEnabled) {
							_doneButton.StartFlashing ();
						}
					}
				}
			}
		}

		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e) {
			// When the closing clip ends, the LetsGo button stops flashing.
			base.AudioManager_AudioStopped (sender, e);
            if (e.Audio.AudioName.Equals("LetsGo")) {
                NavBar.StopFlashing(NavBarButton.LetsGo);
            }

			if (_stars != null) {
				foreach (Star star in _stars) {
					string audioName = star.Audio.AudioName;
					// A star is cleared only when its own clip stops, so a different clip ending
					// leaves the lit star unchanged.
					if (audioName.Equals (e.Audio.AudioName)) {
						star.Graphic.Unhighlight ();
					} 				
				}
			}

			// Highlights are cleared when prompt audio ends with input disabled; with input
			// enabled the highlight stays, since that highlight is the child's selection read by
			// GetAnswerUserChose.
			if (_answerChoices != null && !UserInput.IsEnabled) {
				foreach (AnswerChoice answerChoice in _answerChoices) {
					string audioName = answerChoice.Audio.AudioName;
					if (audioName.Equals (e.Audio.AudioName)) {
						answerChoice.Button.Unhighlight ();
					}
				}
			}
        }
	}
}
