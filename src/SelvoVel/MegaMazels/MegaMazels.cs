/*
 * Runs a word-reading activity as a state machine in which the student drags one of several
 * creature buttons ("mazels") onto a target to answer each word, then earns shelf rewards. Each
 * state method is entered with StateManager.Interaction stepping through its cases; a case sets up
 * media, waits on audio or a delay, or calls GoToState. Per word the flow is Blending, then a
 * tutorial or ChooseTheMazel, then a drop handled by MazelMovedToTarget that leads to Correct or
 * an Incorrect state, then WrapUpQuestion, which loops back or moves on to ReviewWords,
 * MazelShelf, AnimateNewMazels, LevelUp and LetsGo. _wordCounter, _incorrectCount and
 * _overallIncorrectCount are shared across these states. Earned mazel counts and names are read in
 * the constructor and written back in SaveActivityData.
 */
namespace SelvoVel.MegaMazels
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using Common;
	using Common.Effects;
	using Common.Extensions;
	using Common.DynamicDataPOCOs;

	using ValneRex.Factory;
	using Interface.Event;
	using Extensions;
	using Interface.Framework;
	using Interface.Attributes;
	using Interface.Components;
	using Interface.Enum;
	using Interface.Manager;
	using Interface.Media;
	using Interface.Sprites;
	using Interface.Static;

	[ActivitySequenceName("SpaceAce")]
	[ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.InternalSourceOnly)]
	[ProductFeature(Product.Aadigm)]
	public class MegaMazels : Activity
	{
		/// <summary>
		/// Markers that flag silent letters inside a syllable string. HighlightSyllable colors a
		/// syllable holding the open marker gray instead of orange, then strips both markers from
		/// its output.
		/// </summary>
		private const string SilentOpenTag = "<#>";
		private const string SilentCloseTag = "</#>";

		/// <summary>
		/// Normal-mazel count at which AnimateNewMazels goes to LevelUp. FixOverachieverMazels also
		/// adds this many normals back for each mega mazel beyond the available mega names.
		/// </summary>
		protected const int NumMazelsForMega = 22;

		/// <summary>
		/// Green fill shows a correct drop on the target; white fill shows a mazel hovering over it
		/// and flashes the target during instructions.
		/// </summary>
		private readonly FillEffect _greenFillEffect;
		protected readonly FillEffect _whiteFillEffect;
		readonly Color _greenHighlightColor = new Color(116, 192, 77);

		/// <summary>
		/// Each number is bound to a method by that method's State attribute and passed to
		/// StateManager.GoToState.
		/// </summary>
		protected const int IntroductionState = 1;

		protected const int BlendingState = 2;
		protected const int ChooseTheMazelState = 3;

		protected const int FullTutorialState = 30;
		protected const int PartialTutorialState = 31;

		protected const int HighlightSyllablesState = 32;
		protected const int IncorrectHighlightSyllableState = 33;

		protected const int CorrectState = 4;
		protected const int WrapUpQuestionState = 5;

		protected const int FirstIncorrectState = 6;
		protected const int SecondIncorrectState = 7;

		protected const int ReviewWordsState = 8;

		protected const int TranslationButtonState = 9;

		protected const int MazelShelfState = 10;

		protected const int AnimateNewMazelsState = 11;
		protected const int LevelUpState = 12;

		protected const int LetsGoState = 13;
		/// <summary>
		/// The size of the activity's screen.
		/// </summary>
		protected const int AppWidth = 800;
		protected const int AppHeight = 600;

		/// <summary>
		/// State numbers by the names that activities built on this one give them.
		/// </summary>
		protected static class StateNames
		{
			public const int State13_Finish = LetsGoState;
			public const int State32_CorrectHighlightSyllables = HighlightSyllablesState;
			public const int State33_IncorrectHighlightSyllable = IncorrectHighlightSyllableState;
		}

		protected readonly Color _orangeHighlightColor = new Color(236, 104, 0);
		/// <summary>
		/// Location given to the target graphic in Blending.
		/// </summary>
		protected readonly Point _targetPoint = new Point(400, 280);

		/// <summary>
		/// One entry per question, indexed by _wordCounter - 1. Its length sets the number of
		/// progress dots and ends the question loop in WrapUpQuestion.
		/// </summary>
		protected MegaMazelsData[] _data;

		/// <summary>
		/// Filled by InitializeData, which the constructor calls before it builds the earned-name
		/// arrays from these lists.
		/// </summary>
		protected string[] _mazelNames = new string[0];
		private string[] _megaMazelNames = new string[0];

		/// <summary>
		/// Normal mazels on the shelf. MazelShelf raises it by the new rewards, and
		/// AnimateNewMazels compares it with NumMazelsForMega.
		/// </summary>
		private int _mazelsEarned;
		/// <summary>
		/// One shelf mazel is built per entry in MazelShelf, so its length, not _mazelsEarned,
		/// decides how many earlier normals appear.
		/// </summary>
		private readonly string[] _mazelsEarnedNames;

		private int _megaMazelsEarned;
		private readonly string[] _megaMazelsEarnedNames;

		private IProgressDots _progressDots;
		private IProgressDotsFactory _progressDotsFactory;

		private IGraphic _titleScreen;
		private IGraphic _background;
		private IGraphic _mazelSection;
		private IGraphic _wordBox;

		private IAudio _intro;

		protected IAudio _instruct1;
		/// <summary>
		/// When true, Blending walks through the syllables in HighlightSyllables before the
		/// question starts.
		/// </summary>
		protected bool _highlightSllyablesAtBeginning = true;

		protected IText _word;
		protected IAudio _readWordAudio;

		protected bool _playIntroInstruction = true;
		private IVideo _commercial;

		/// <summary>
		/// Next syllable to highlight. It is reset to 0 at Blending case 6 and whenever a drag
		/// ends.
		/// </summary>
		protected int _syllableIndex;
		/// <summary>
		/// Set true at the start of each word and cleared by the first drag movement, which stops
		/// the syllable loop at Blending case 5.
		/// </summary>
		private bool _highlightSyllables;

		protected MegaMazelsData _currentWordData;

		protected string[] _syllables;
		protected IAudio _instruct3;
		private IAudio _letsGoAudio;
		protected IAudio _generalInstructAudio;
		protected IAudio _instruct19;
		protected IAudio _tutorialInstructAudio;

		protected bool _activityUsesTutorial = true;
		protected bool _activityUsesTranslation = true;

		protected IGraphic _target;
		protected IAudio _instruct5;

		protected Mazel _selectedMazel;

		protected bool _highlightSllyablesOnIncorrect = false;

		private IButtonSprite _translateButton;
		private IAudio _translation;
		private IAudio _instruct6;
		private IAudio _instruct15;
		private IAudio _wordStretch;

		protected AudioSequence _firstIncorrectAudioSequence;
		/// <summary>
		/// Wrong drops on the current word. It picks FirstIncorrect or SecondIncorrect and the
		/// booster color, and DisposeMazels resets it per word.
		/// </summary>
		protected int _incorrectCount;
		/// <summary>
		/// Raised only in FirstIncorrect, which runs at most once per word, so it counts words that
		/// had any wrong drop.
		/// </summary>
		protected int _overallIncorrectCount;

		protected IAudio _instruct7;

		private AudioSequence _readWordsSequence;
		private IText _finalWords;
		private IAudio _instruct16;
		private IAudio _instruct18;
		private IAudio _flyinLeftRight;
		private IAudio _flyinRightLeft;

		private IGraphic _environment;

		/// <summary>
		/// Shelf positions, indexed by mazel number and clamped to the last entry when there are
		/// more mazels than positions.
		/// </summary>
		private Point[] _normalMazelPositions;
		private Point[] _megaMazelPositions;

		private int _newMazelsAnimated;
		private Mazel _newMegaMazel;
		private IAudio _morph;
		private IActivityTimer _rewardTimer;

		/// <summary>
		/// After each syllable, HighlightSyllables returns to this state and interaction after
		/// _highlightSllyableTime ms. The defaults go back to Blending case 5, which re-enters the
		/// loop until every syllable has been shown.
		/// </summary>
		protected int _highlightSllyableState = BlendingState;
		protected int _highlightSllyableInteraction = 5;
		protected int _highlightSllyableTime = 1000;

		/// <summary>
		/// SetUpQuestionMazels supports 3 or 4, the sizes of its index array.
		/// </summary>
		protected int _numMazelOptions = 3;

		/// <summary>
		/// Choice spacing and first y. With the defaults the three slots are (30, 85), (30, 235)
		/// and (30, 385) before shuffling.
		/// </summary>
		protected int _choicePixelBuffer = 150;
		protected int _choiceYPixelStart = 85;

		/// <summary>
		/// Index 0 always holds the correct answer. MazelMovedToTarget, GetCorrectAudioSequence and
		/// SecondIncorrect rely on this order.
		/// </summary>
		protected readonly List<Mazel> _mazelChoices = new List<Mazel>(3);

		/// <summary>
		/// Skill name mapped to whether the word was answered with no wrong drop. It is filled by
		/// UpdateScore and sent by SendScores at LetsGo.
		/// </summary>
		protected readonly Dictionary<string, bool> _masteryData = new Dictionary<string, bool>();

		protected int WaitTime = 3000;

		/// <summary>
		/// Occurrences seen so far in the current word, keyed by lowercase syllable and letter, so
		/// HighlightSyllable colors the right instance of repeated text.
		/// </summary>
		private readonly Dictionary<string, int> _syllableCount = new Dictionary<string, int>();

		/// <summary>
		/// One-based index of the current question. It also builds word-numbered audio names such
		/// as Word{n}_Stretch and WordTranslation{n}.
		/// </summary>
		protected int _wordCounter = 1;

		protected string _generalInstructAudioName = "instruct12";

		protected string _readWordAudioName = "instruct2";

		/// <summary>
		/// Target words answered with no wrong drop. They are listed first in the review and given
		/// green highlighting.
		/// </summary>
		private readonly List<string> _masteredWords = new List<string>();

		protected string _correctAnswerAudioName = "Instruct5";

		/// <summary>
		/// Shelf lists: mega mazels, normals from earlier sessions and normals awarded now. Their
		/// sizes and media names are what SaveActivityData stores.
		/// </summary>
		private readonly List<Mazel> _megaMazelsInEnvironment = new List<Mazel>();
		private readonly List<Mazel> _mazelsInEnvironment = new List<Mazel>();
		private readonly List<Mazel> _newMazelsInEnvironment = new List<Mazel>();

		protected string _letsGoAudioName = "instruct4";

		/// <summary>
		/// Loads data first, then restores the earned counts and names: from saved values in
		/// student mode, otherwise from defaults derived from DataSet with randomly ordered names.
		/// </summary>
		public MegaMazels(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory) : base(dependencies)
		{
			InitializeData();

			_progressDotsFactory = progressDotsFactory;

			if (IsStudentMode)
			{
				// int.Parse throws if a saved count is not a plain integer; a missing key falls
				// back to "0".
				_mazelsEarned = int.Parse(GetActivitySpecific("MazelsEarned", "0"));
				_megaMazelsEarned = int.Parse(GetActivitySpecific("MegaMazelsEarned", "0"));
                
				FixOverachieverMazels();

				// Saved names are comma separated; RemoveEmptyEntries drops blank entries, so
				// "a,,b" gives two names. The array takes the length of the name list.
				var mazelsEarnedNamesString = GetActivitySpecific("MazelsEarnedNames", string.Empty);
				var mazelsEarnedNamesArray = mazelsEarnedNamesString.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);
				_mazelsEarnedNames = new string[mazelsEarnedNamesArray.Length];
				for (var i = 0; i < _mazelsEarnedNames.Length; i++)
				{
					if (i < mazelsEarnedNamesArray.Length)
					{
						_mazelsEarnedNames[i] = mazelsEarnedNamesArray[i];
					}
					else
					{
						_mazelsEarnedNames[i] = _mazelNames[i.Clamp(0, _mazelNames.Length - 1)];
					}
				}

				var megaMazelsEarnedNamesString = GetActivitySpecific("MegaMazelsEarnedNames", string.Empty);
				var megaMazelsEarnedNamesArray = megaMazelsEarnedNamesString.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);
				// Sized by the mega count. Missing names are filled from _megaMazelNames at the
				// clamped index, so a count of 3 with saved "x" gives x, _megaMazelNames[1] and
				// _megaMazelNames[2].
				_megaMazelsEarnedNames = new string[_megaMazelsEarned];
				for (var i = 0; i < _megaMazelsEarnedNames.Length; i++)
				{
					if (i < megaMazelsEarnedNamesArray.Length)
					{
						_megaMazelsEarnedNames[i] = megaMazelsEarnedNamesArray[i];
					}
					else
					{
						_megaMazelsEarnedNames[i] = _megaMazelNames[i.Clamp(0, _megaMazelNames.Length - 1)];
					}
				}
			}
			else
			{
				// Outside student mode the default is two mazels per data set after the first,
				// taken modulo 22; DataSet 13 gives 24 % 22 = 2. The modulo applies to a saved
				// value as well.
				_mazelsEarned = int.Parse(GetActivitySpecific("MazelsEarned", ((DataSet - 1) * 2).ToString(CultureInfo.InvariantCulture))) % NumMazelsForMega;
				// One mega per 11 data sets by integer division: DataSet 13 gives 12 / 11 = 1.
				_megaMazelsEarned = int.Parse(GetActivitySpecific("MegaMazelsEarned", (Convert.ToInt32((DataSet - 1) / 11)).ToString(CultureInfo.InvariantCulture)));
				FixOverachieverMazels();

				// A shuffled list of 0..count-1 gives distinct names in random order. The count
				// must not exceed the length of the name list, or the lookup overruns it.
				var normalIndices = Enumerable.Range(0, _mazelsEarned).ToList();
				normalIndices.Shuffle(RandomFactory);
				_mazelsEarnedNames = new string[_mazelsEarned];
				for (var i = 0; i < _mazelsEarnedNames.Length; i++)
				{
					_mazelsEarnedNames[i] = _mazelNames[normalIndices[i]];
				}

				var megaIndices = Enumerable.Range(0, _megaMazelsEarned).ToList();
				megaIndices.Shuffle(RandomFactory);
				_megaMazelsEarnedNames = new string[_megaMazelsEarned];
				for (var i = 0; i < _megaMazelsEarnedNames.Length; i++)
				{
					_megaMazelsEarnedNames[i] = _megaMazelNames[megaIndices[i]];
				}
			}

			_greenFillEffect = new FillEffect { FillColor = _greenHighlightColor };
			_whiteFillEffect = new FillEffect { FillColor = Colors.White };
		}

		/// <summary>
		/// For every mega mazel above the number of mega names, adds NumMazelsForMega normals back,
		/// then caps the mega count. With 5 earned and 3 names, the loop runs for i = 5 and 4,
		/// adding 44 normals and leaving 3 megas.
		/// </summary>
		private void FixOverachieverMazels()
		{
			for (var i = _megaMazelsEarned; i > _megaMazelNames.Length; i--)
			{
				_mazelsEarned += NumMazelsForMega;
			}
			_megaMazelsEarned = Math.Min(_megaMazelsEarned, _megaMazelNames.Length);
		}

		/// <summary>
		/// Sets the Normal, Mega, and release-specific (_mazelNames, _megaMazelNames) arrays.
		/// </summary>
		protected virtual void InitializeData()
		{
			var provider = GetDataProvider();
			_data = provider.GetWordsForDataSet (DataSet);
			_normalMazelPositions = provider.NormalMazelPositions;
			_megaMazelPositions = provider.MegaMazelPositions;
			_mazelNames = provider.MazelNames;
			_megaMazelNames = provider.MegaMazelNames;
		}

		/// <summary>
		/// Overridable so a subclass can supply a different word and position source.
		/// </summary>
		protected virtual MegaMazelsDataProvider GetDataProvider()
		{
			return new MegaMazelsDataProvider(DynamicDataProvider);
		}

		/// <summary>
		/// Read-only views of internal state for subclasses.
		/// </summary>
		protected MegaMazelsData[] Test_Data
		{
			get
			{
				return _data;
			}
		}
		protected MegaMazelsData Test_CurrentWordData
		{
			get
			{
				return _currentWordData;
			}
		}

		protected Mazel Test_SelectedMazel
		{
			get
			{
				return _selectedMazel;
			}
		}

		protected IGraphic Test_Target
		{
			get
			{
				return _target;
			}
		}

		protected List<Mazel> Test_MazelChoices
		{
			get
			{
				return _mazelChoices;
			}
		}

		protected int Test_mazelsEared
		{
			get
			{
				return _mazelsEarned;
			}
		}

		protected int Test_megaMazelsEarned
		{
			get
			{
				return _megaMazelsEarned;
			}
		}

		protected int Test_overallIncorrectCount
		{
			get
			{
				return _overallIncorrectCount;
			}
		}



		#region Introduction

		[State(IntroductionState)]
		public void State1_Introduction()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_progressDots = _progressDotsFactory.Create(_data.Length, 5);
					StateManager.WaitFor(_progressDots.Download());

					_background = InitializeGraphic("background");
					_mazelSection = InitializeGraphic("mazel_section");
					_wordBox = InitializeGraphic("word_box");
					_titleScreen = InitializeGraphic("title_screen");

					InitializeIntroAudios();

					_intro = InitializeAudio("intro", AudioType.Instruction, AudioRequirement.Mandatory);
					break;
				case 1:
					InitializeProgressDots();
					_titleScreen.Location = new Point(0, 0);
					_background.Location = new Point(0, 0);
					// Hooked once here, so the target flashes whenever the general instruction
					// plays for any later word; the handlers use whichever _target Blending most
					// recently created.
					_generalInstructAudio.Started += GeneralInstructAudioOnStarted;
					_generalInstructAudio.Stopped += GeneralInstructAudioOnStopped;

					StateManager.WaitFor(AudioManager.PlayInstruction(_intro));
					// Both waits are registered, so the state does not advance until the intro has
					// played and WaitTime ms have passed.
					StateManager.WaitFor(Delay(WaitTime));
					break;
				case 2:
					_titleScreen.Dispose();
					break;
				case 3:
					// Subclasses can turn off the first spoken instruction; the layout below still
					// happens.
					if (_playIntroInstruction)
					{
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
					}
					PlaceProgressDots();
					_mazelSection.Location = new Point(0, 0);
					_wordBox.Location = new Point(200, 100);
					break;
				case 4:
					StateManager.GoToState(BlendingState);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		protected virtual void InitializeProgressDots()
		{
			_progressDots.Initialize();
		}

		protected virtual void PlaceProgressDots()
		{
			// Centers the dots in the space right of the mazel section at y 560. With a 200-wide
			// section and 100-wide dots: 200 + (600 / 2 - 50) = 450.
			_progressDots.Location = new Point(_mazelSection.Width + (((AppWidth - _mazelSection.Width) / 2) - (_progressDots.Width / 2)), 560);
		}

		protected void GeneralInstructAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
		{
			_target.StopFlashing();
		}

		protected void GeneralInstructAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
		{
			_target.HighlightEffect = _whiteFillEffect;
			_target.StartFlashing();
		}

		protected virtual void InitializeIntroAudios()
		{
			_instruct1 = InitializeAudio("instruct1", AudioType.Instruction, AudioRequirement.Mandatory);
			_generalInstructAudio = InitializeAudio(_generalInstructAudioName, AudioType.Instruction, AudioRequirement.Mandatory);
		}

		#endregion



		#region Blending an object

		[State(BlendingState)]
		public void State2_Blending()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_highlightSyllables = true;
					InitializeReadWordAudio();

					// _wordCounter is one-based, so the first question reads _data[0].
					_currentWordData = _data[_wordCounter - 1];
					_word = InitializeText(_currentWordData.TargetWord, _wordBox);
					// Syllables are hyphen separated in the data: "bas-ket" gives ["bas", "ket"].
					_syllables = _data[_wordCounter - 1].Syllables.Split('-');

					// A commercial plays only when the word names one and the media set actually
					// holds that video.
					if (_currentWordData.Commercial.HasValue && MediaSet.Videos.ContainsKey(String.Format("commercial{0}", _currentWordData.Commercial.Value)))
						_commercial = InitializeVideo(String.Format("commercial{0}", _currentWordData.Commercial.Value));

					SetUpQuestionMazels();

					_target = InitializeGraphic("target");
					break;
				case 1:
					// The dots are hidden while the commercial plays full screen and shown again
					// in case 2.
					if (_commercial != null)
					{
						_commercial.Location = new Point(0, 0);

						_progressDots.Hide();

						StateManager.WaitFor(_commercial.Play());
					}
					break;
				case 2:
					if (_commercial != null)
					{
						_commercial.Dispose();
						_commercial = null;
						_progressDots.Show();
					}

					_word.SetHighlightColor(_orangeHighlightColor);

					// The word text fills the word box and is centered in it; the -8 y offset
					// shifts the text up slightly.
					_word.Location = new Point(0, -8);
					_word.FontSize = 80;
					_word.Width = _wordBox.Width;
					_word.Height = _wordBox.Height;
					_word.TextAlignment = TextAlignment.Center;
					_word.VerticalContentAlignment = VerticalContentAlignment.Middle;

					for (var i = 0; i < _mazelChoices.Count; i++)
					{
						// Event handlers receive the button as sender, so the Mazel is stored in
						// its Vars for them to recover.
						_mazelChoices[i].ButtonSprite.Vars["mazel"] = _mazelChoices[i];
						_mazelChoices[i].ZIndex = 99;
						_mazelChoices[i].Location = _mazelChoices[i].StartLocation;
						// This tint appears when a drag moves more than 80 px from the start.
						_mazelChoices[i].HighlightEffect = new TintEffect { TintColor = _orangeHighlightColor };

						_mazelChoices[i].PressBegan += MazelChoicePressBegan;
						_mazelChoices[i].PressMoved += MazelChoicePressMoved;
						_mazelChoices[i].PressEnded += MazelChoicePressEnded;
						_mazelChoices[i].Dragging.IsEnabled = true;
						_mazelChoices[i].Enable();
					}
					_target.Location = _targetPoint;
					// On the first word of a first-ever run, dragging is switched off and each
					// press grays that choice instead.
					if (RequiresTutorial && _activityUsesTutorial)
					{
						SetUpMazelsForTutorial();
					}
					break;
				case 3:
					StateManager.WaitFor(AudioManager.PlayInstruction(_readWordAudio));
					break;
				case 4:
					// Either enters the syllable loop, which returns to case 5, or highlights the
					// whole word for one second.
					if (_highlightSllyablesAtBeginning)
					{
						StateManager.GoToState(HighlightSyllablesState);
					}
					else
					{
						_word.Highlight();
						StateManager.WaitFor(Delay(1000));
					}
					break;
				case 5:
					// Re-enters the loop until every syllable has been shown. A drag clears
					// _highlightSyllables and ends it early.
					if (_syllableIndex < _syllables.Length && _highlightSyllables && _highlightSllyablesAtBeginning)
					{
						StateManager.GoToState(HighlightSyllablesState);
					}
					break;
				case 6:
					// Clears the highlighting state so the next pass or word starts at the first
					// syllable.
					_syllableIndex = 0;
						_syllableCount.Clear();
					_word.UnHighlightAllText();
					_word.Unhighlight();
					// A first-ever run gets the full tutorial, otherwise the first word gets the
					// partial one, and later words go straight to the question.
					if (RequiresTutorial && _activityUsesTutorial)
					{
						StateManager.GoToState(FullTutorialState);
					}
					else if (_wordCounter == 1)
					{
						StateManager.GoToState(PartialTutorialState);
					}
					else
					{
						StateManager.GoToState(ChooseTheMazelState);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		protected virtual void InitializeReadWordAudio()
		{
			_readWordAudio = InitializeAudio(_readWordAudioName, AudioType.Instruction, AudioRequirement.Mandatory);
		}

		/// <summary>
		/// In the full tutorial choices can only be pressed to hear them. Each press grays that
		/// choice once, and the handler detaches itself after the first press.
		/// </summary>
		protected virtual void SetUpMazelsForTutorial()
		{
			_mazelChoices.ForEach(new Action<Mazel>(delegate(Mazel mazel)
			{
				mazel.Dragging.IsEnabled = false;
				mazel.PressEnded += MazelOnPressEnded;
			}));
		}

		/// <summary>
		/// Pressing a choice stops its flashing and speaks its word.
		/// </summary>
		private void MazelChoicePressBegan(object sender, PressEventArgs args)
		{
			var button = sender as IButtonSprite;
			if (button == null)
				return;
			var mazel = button.Vars["mazel"] as Mazel;
			if (mazel == null)
				return;
			mazel.StopFlashing();
			AudioManager.Play(mazel.Audio);
		}

		private void MazelChoicePressMoved(object sender, PressEventArgs args)
		{
			var button = sender as IButtonSprite;
			if (button == null)
				return;
			var mazel = button.Vars["mazel"] as Mazel;
			if (mazel == null)
				return;
			// Any drag movement ends the syllable highlight loop.
			_highlightSyllables = false;
			// The tint shows once the mazel is more than 80 px from its start, and the target is
			// filled white while the mazel's center is inside it.
			if (mazel.ScreenRect.TopLeft.DistanceFrom(mazel.StartLocation) > 80)
			{
				mazel.Highlight();
			}
			else
			{
				mazel.Unhighlight();
			}

			if(IsMazelInsideTarget(mazel))
			{
				HighlightTarget(_whiteFillEffect);
			}
			else
			{
				_target.Unhighlight();
			}

		}

		/// <summary>
		/// On release the mazel is disabled and marked pressed, then either animated onto the
		/// target center or back to its start in 250 ms. Syllable highlighting is reset in both
		/// cases.
		/// </summary>
		private void MazelChoicePressEnded(object sender, PressEventArgs args)
		{
			var button = sender as IButtonSprite;
			if (button == null)
				return;

			var mazel = button.Vars["mazel"] as Mazel;
			if (mazel == null)
				return;
			mazel.Disable();
			mazel.WasPressed = true;
			mazel.Unhighlight();
			if (mazel.ButtonNormal.IsBlinking)
				_selectedMazel.ButtonNormal.StopBlinking();
			_selectedMazel = mazel;

			if (IsMazelInsideTarget(mazel))
			{
				// Input is blocked while the mazel moves onto the target; MazelMovedToTarget then
				// scores the drop.
				DisableUserInput(true);
				mazel.MoveCompleted += MazelMovedToTarget;
				// Target top-left plus half its size, minus half the mazel's size, centers the
				// mazel. A 200x200 target at (400, 280) and a 100x100 mazel give (450, 330).
				mazel.MoveTo(_target.ScreenRect.TopLeft.Add(new Point(_target.Width / 2, _target.Height / 2)).Subtract(new Point(mazel.Width / 2, mazel.Height / 2)), 250);

			}
			else
			{
				mazel.MoveCompleted += MazelMovedToStart;
				mazel.MoveTo(mazel.StartLocation, 250);
			}

			_syllableIndex = 0;
				_syllableCount.Clear();
			_word.UnHighlightAllText();
		}

		/// <summary>
		/// Tutorial-only press handler. It grays the pressed choice and unsubscribes, so the
		/// graying happens once per choice.
		/// </summary>
		private void MazelOnPressEnded(object sender, PressEventArgs pressEventArgs)
		{
			var button = sender as IButtonSprite;
			if (button == null)
				return;
			var mazel = button.Vars["mazel"] as Mazel;
			if (mazel == null)
				return;
			mazel.DisableAndGray();
			mazel.PressEnded -= MazelOnPressEnded;
		}

		/// <summary>
		/// Returns the syllables joined into one word, with the given occurrence of the syllable
		/// wrapped in a color tag. For "ba-na-na", syllable "na" and instance 2, the word is
		/// "banana", start is 4, and the result is "bana&lt;color=...&gt;na&lt;/color&gt;".
		/// </summary>
		private string HighlightSyllable(string syllable, int instance, Color highlightColor, Color grayColor)
		{
			var targetWord = _currentWordData.Syllables.Replace("-", string.Empty);
			var start = targetWord.NthIndexOf(syllable, instance, true);

			// When the occurrence is not found, the plain word is returned with no highlight.
			if (start == -1)
				return targetWord;

			var highlightedWord = String.Format("{0}<color={1}>{2}</color>{3}",
				targetWord.Substring(0, start),
				syllable.Contains(SilentOpenTag) ? grayColor.ToHexColor() : highlightColor.ToHexColor(),
				targetWord.Substring(start, syllable.Length),
				(targetWord.NthIndexOf(syllable, instance, true) + syllable.Length >= targetWord.Length) ?
					string.Empty : targetWord.Substring(start + syllable.Length));

			highlightedWord = highlightedWord.Replace(SilentOpenTag, string.Empty);
			highlightedWord = highlightedWord.Replace(SilentCloseTag, string.Empty);

			return highlightedWord;
		}

		/// <summary>
		/// True only for the first word of a student's first-ever run.
		/// </summary>
		protected virtual bool RequiresTutorial
		{
			get
			{
				return IsFirstTimeEver && _wordCounter == 1;
			}
		}

		#endregion



		#region Full Tutorial

		[State(FullTutorialState)]
		public void State30_FullTutorialForChoosingTheMazel()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_instruct3 = InitializeAudio("instruct3", AudioType.Instruction, AudioRequirement.Mandatory);
					break;
				case 1:
					_instruct3.Started += (s, e) => _mazelChoices.ForEach(mazel => mazel.StartFlashing());
					_instruct3.Stopped += (s, e) => _mazelChoices.ForEach(mazel => mazel.StopFlashing());
					break;
				case 2:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
					break;
				case 3:
					EnableUserInput(15000);
					break;
				case 4:
					// This keeps repeating interaction 4 until both conditions hold.
					if (!_mazelChoices.All(mazel => mazel.WasPressed) || !AudioManager.IsFinished)
					{
						StateManager.RepeatInteraction();
					}
					break;
				case 5:
					// Input is blocked so the general instruction in case 6 plays without
					// interruption.
					DisableUserInput(true);
					break;
				case 6:
					StateManager.WaitFor(AudioManager.PlayInstruction(_generalInstructAudio));
					break;
				case 7:
					StateManager.GoToState(ChooseTheMazelState); 
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}


		#endregion



		#region Partial Tutorial

		[State(PartialTutorialState)]
		public void State31_PartialTutorialForChoosingTheMazel()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_mazelChoices.ForEach(delegate(Mazel x)
					{
						x.PressMoved += InterruptOnPressMoved;
					});

					var tutorialInstructAudioName = "instruct22";

					// Without the tutorial the general instruction is used here and instruct19 is
					// neither loaded nor played.
					if (!_activityUsesTutorial)
						tutorialInstructAudioName = _generalInstructAudioName;
					else
						InitializeInstruct19();

					InitializeTutorialInstruct(tutorialInstructAudioName);
					_tutorialInstructAudio.Started += (s, e) =>
					{
						_target.HighlightEffect = _whiteFillEffect;
						_target.StartFlashing();
					};
					_tutorialInstructAudio.Stopped += (s, e) => _target.StopFlashing();
					break;
				case 1:
					if(_activityUsesTutorial)
						StateManager.WaitFor(AudioManager.Play(_instruct19));
					break; 
				case 2:
					EnableUserInput(15000);
					// Not waited on, so case 3 follows at once while the audio is still playing.
					AudioManager.PlayInstruction(_tutorialInstructAudio);
					break;
				case 3:
					StateManager.GoToState(ChooseTheMazelState);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		protected virtual void InitializeTutorialInstruct(string tutorialInstructAudioName)
		{
			_tutorialInstructAudio = InitializeAudio(tutorialInstructAudioName, AudioType.Instruction, AudioRequirement.Mandatory);
		}

		protected virtual void InitializeInstruct19()
		{
            _instruct19 = InitializeAudio("instruct19", AudioType.Instruction, AudioRequirement.Mandatory);
		}
		#endregion



		#region Highlight Syllables // with incorrect (subclasses)

		[State(HighlightSyllablesState)]
		public void State32_HighlightSyllables()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					var syllable = _syllables[_syllableIndex];

					// The occurrence number passed to HighlightSyllable comes from these counts.
					if (!_syllableCount.ContainsKey(syllable.ToLowerInvariant()))
						_syllableCount.Add(syllable.ToLowerInvariant(), 1);
					else
						_syllableCount[syllable.ToLowerInvariant()] += 1;

					// Letters of multi-letter syllables are counted too, so a later single-letter
					// syllable skips text already used. For "ab-a": "ab" sets a=1 and b=1, then
					// "a" becomes occurrence 2 and colors index 2, not index 0.
					if (syllable.Length > 1)
					{
						foreach (var letter in syllable.ToCharArray().Select(c => c.ToString()))
						{
							if (_syllableCount.ContainsKey(letter.ToLowerInvariant()))
								_syllableCount[letter.ToLowerInvariant()] += 1;
							else
								_syllableCount.Add(letter.ToLowerInvariant(), 1);
						}
					}

					var word = HighlightSyllable(syllable, _syllableCount[syllable.ToLowerInvariant()], _orangeHighlightColor, Colors.Gray);

					// The markup is built from Syllables, while the apostrophe position comes from
					// TargetWord. This loop reinserts the apostrophe after the same number of
					// visible letters, skipping tag characters.
					if (_currentWordData.TargetWord.Contains("'"))
					{
						var apostropheLocation = _currentWordData.TargetWord.IndexOf("'", StringComparison.Ordinal);

						var letterCount = 0;
						var count = 0;

						var wordEnumerator = word.ToCharArray().GetEnumerator();
						while (wordEnumerator.MoveNext())
						{
							if ((char)wordEnumerator.Current == '<')
							{
								// Inside a tag, characters are counted but not treated as letters,
								// up to and including '>'.
								for (; (char)wordEnumerator.Current != '>'; wordEnumerator.MoveNext())
									count++;
								count++;
							}
							else
							{
								letterCount++;
								count++;
								// apostropheLocation equals the number of letters before the
								// apostrophe. For "can't" it is 3, so the apostrophe goes in after
								// the third visible letter.
								if (letterCount == apostropheLocation)
								{
									// If a closing tag follows at once, the apostrophe goes after
									// it so it stays outside the colored part.
									if (count + 8 < word.Length && word.Substring(count, 8) == "</color>")
									{
										count += 8;
									}
									word = word.Insert(count, "'");
									break;
								}
							}
						}
					}

					_word.SetText(word);

					StateManager.WaitFor(Delay(_highlightSllyableTime));
					break;
				case 1:
					_syllableIndex++;

					StateManager.GoToState(_highlightSllyableState, _highlightSllyableInteraction);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(IncorrectHighlightSyllableState)]
		public virtual void State33_IncorrectHighlightSyllable()
		{
		}

		/// <summary>
		/// Unsubscribes from every choice first, so only the first movement triggers the jump.
		/// </summary>
		private void InterruptOnPressMoved(object sender, PressEventArgs pressEventArgs)
		{
			_mazelChoices.ForEach(x => x.PressMoved -= InterruptOnPressMoved);
			StateManager.GoToState(ChooseTheMazelState);
		}

		#endregion



		#region Select object matching word

		[State(ChooseTheMazelState)]
		public void State3_ChooseTheMazel()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					AudioManager.SetLastInstruction(_generalInstructAudio);
					// Dragging comes back on after the first tutorial switched it off.
					_mazelChoices.ForEach(mazel => { mazel.Dragging.IsEnabled = true; mazel.Enable(); });
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion



		#region Correct

		/// <summary>
		/// Re-enables a returned mazel only while dragging is on and the state is not Correct.
		/// Otherwise, as in the full tutorial, it stays disabled and keeps this handler attached.
		/// </summary>
		private void MazelMovedToStart(object sender, EventArgs e)
		{
			var button = sender as IButtonSprite;
			if (button == null)
				return;
			var mazel = button.Vars["mazel"] as Mazel;
			if (mazel == null)
				return;
			if (mazel.Dragging.IsEnabled && StateManager.State != CorrectState)
			{
				mazel.MoveCompleted -= MazelMovedToStart;
				mazel.Enable();
			}
		}

		/// <summary>
		/// Runs when a dropped mazel reaches the target center. Choice 0 is correct; any other
		/// choice counts a wrong drop and marks the dot red.
		/// </summary>
		private void MazelMovedToTarget(object sender, EventArgs e)
		{
			_selectedMazel.MoveCompleted -= MazelMovedToTarget;
			ScoreQuestionPercentage();
			if (_mazelChoices.IndexOf(_selectedMazel) == 0)
			{
				AddBoosterBit();
				StateManager.GoToState(CorrectState);
			}
			else
			{
				_incorrectCount++;
				SetProgressDotStatusToRed();
				// The first wrong drop on a word leads to FirstIncorrect and every later one to
				// SecondIncorrect.
				StateManager.GoToState(_incorrectCount <= 1 ? FirstIncorrectState : SecondIncorrectState); 
			}
		}

		protected virtual void SetProgressDotStatusToRed()
		{
			_progressDots.SetStatus(ProgressStatus.Incorrect, _wordCounter - 1);
		}

		/// <summary>
		/// Booster color and dot status depend on how many wrong drops came before the correct one.
		/// Three or more add nothing here.
		/// </summary>
		protected virtual void AddBoosterBit()
		{
			switch (_incorrectCount)
			{
				case 0:
					_progressDots.SetStatus(ProgressStatus.Correct, _wordCounter - 1);
					RewardManager.AddBoosterBit(BoosterBitColor.Violet);
					break;
				case 1:
					RewardManager.AddBoosterBit(BoosterBitColor.Orange);
					_progressDots.SetStatus(ProgressStatus.Correct2, _wordCounter - 1);
					break;
				case 2:
					_progressDots.SetStatus(ProgressStatus.Incorrect, _wordCounter - 1);
					RewardManager.AddBoosterBit(BoosterBitColor.Green);
					break;
			}
		}

		/// <summary>
		/// Called for each choice hidden in SecondIncorrect; empty by default.
		/// </summary>
		protected virtual void hideMazel(Mazel mazel = null){}

		/// <summary>
		/// Only the mazel's center point has to lie inside the target rectangle.
		/// </summary>
		private bool IsMazelInsideTarget(Mazel mazel)
		{
			return _target.ScreenRect.Contains(mazel.ScreenRect.Center);
		}

		[State(CorrectState)]
		public void State4_Correct()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_instruct5 = InitializeAudio(_correctAnswerAudioName, AudioType.Instruction, AudioRequirement.Mandatory);
					_selectedMazel.ZIndex = 200;
					// The translate button is created once and reused for later words.
					if (Student.L1 != Language.English && _translateButton == null && _activityUsesTranslation)
					{
						_translateButton = InitializeButtonSprite("translate_button", "translate_button_clicked", "translate_button_clicked");
					}
					break;
				case 1:
					if (Student.L1 != Language.English && _activityUsesTranslation)
					{
						_translateButton.Location = new Point(600, 100);
						_translateButton.Visible = true;

						_translateButton.Pressed += (sender, args) =>
													{
														_translateButton.StopFlashing();
														StateManager.GoToState(TranslationButtonState);
													};
					}

					HighlightTarget(_greenFillEffect);
					CorrectEffect();

					StateManager.WaitFor(AudioManager.PlayInstruction(GetCorrectAudioSequence()));

					break;
				case 2:
					_target.Unhighlight();
					break;
				case 3:
					// Markup is stripped so the score and mastered list use the plain word.
					var highlightedText = _word.GetText().StripHtmlFormatting();
					if (_incorrectCount == 0)
					{
						_masteredWords.Add(highlightedText);
						UpdateScore(highlightedText, _incorrectCount);
					}
					else
					{
						UpdateScore(highlightedText, _incorrectCount);
					}
					break;
				case 4:
					if (Student.L1 != Language.English && _activityUsesTranslation)
					{
						// Only the chosen mazel keeps its look; the others are grayed while the
						// student decides on translation.
						_mazelChoices.ForEach(mazel =>
						{
							if (mazel == _selectedMazel)
							{
							  	mazel.Disable();
							}
							else
							{
								mazel.DisableAndGray();
							}
						});

						_translateButton.Enable();
						_translateButton.StartFlashing();

						EnableUserInput(15000);
					}
					else
					{
						StateManager.GoToState(WrapUpQuestionState);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Mastery is true only with no wrong drop; a repeated word overwrites its earlier entry.
		/// </summary>
		protected virtual void UpdateScore(string word, int incorrectCount)
		{
			if(incorrectCount == 0)
				_masteryData[GetSkillName(word)] = true;
			else
				_masteryData[GetSkillName(word)] = false;
		}

		protected virtual void CorrectEffect(){}

		/// <summary>
		/// Praise followed by the correct choice's word audio.
		/// </summary>
		protected virtual AudioSequence GetCorrectAudioSequence()
		{
			return InitializeAudioSequence(_instruct5, _mazelChoices[0].Audio);
		}

		/// <summary>
		/// During Correct, for non-English first-language students, the listen button is ignored so
		/// the wait for the translate button is not interrupted.
		/// </summary>
		public override void OnListenButton()
		{
			if (StateManager.State == CorrectState && Student.L1 != Language.English)
				return;

			base.OnListenButton();
		}

		public override void TimedOut(int timedOutTimes)
		{
			// Timeouts in that same wait are passed to the base class only once timedOutTimes
			// reaches 3.
			if(StateManager.State == CorrectState && Student.L1 != Language.English && timedOutTimes < 3)
				return;

			base.TimedOut(timedOutTimes);
		}

		public override void TimedIn()
		{
			if (StateManager.State == CorrectState && Student.L1 != Language.English)
				return;

			base.TimedIn();
		}

		#endregion



		#region Wrap up question
		[State(WrapUpQuestionState)]
		public void State5_WrapUpQuestion()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_wordCounter++;
					DisposeMazels();
					if (_wordCounter > _data.Length)
					{
						StateManager.GoToState(ReviewWordsState);
					}
					else
					{
						StateManager.GoToState(BlendingState);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Disposes the choices, target and word, and resets the per-word wrong-drop count.
		/// </summary>
		private void DisposeMazels()
		{
			foreach (var mazel in new List<Mazel>(_mazelChoices))
			{
				mazel.Dispose();
			}
			_mazelChoices.Clear();

			_target.Dispose();
			_word.Dispose();

			_incorrectCount = 0;
		}

		#endregion


		#region Translation Button

		[State(TranslationButtonState)]
		public void State9_Translation()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					if (Student.L1 != Language.English && _activityUsesTranslation)
					{
						_translation = InitializeAudio(string.Format("WordTranslation{0}", _wordCounter), AudioType.StudentSpeaking, AudioRequirement.Mandatory);

						DisableUserInput(true);
					}
					break;
				case 1:
					if (Student.L1 != Language.English && _activityUsesTranslation)
					{
						StateManager.WaitFor(AudioManager.Play(_translation));
					}
					break;
				case 2:
					_translateButton.Visible = false;
					StateManager.GoToState(WrapUpQuestionState);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion



		#region 1st Incorrect

		[State(FirstIncorrectState)]
		public virtual void State6_1stIncorrect()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_overallIncorrectCount++;
					_firstIncorrectAudioSequence = GetFirstAudioSequenceIncorrect();
					break;
				case 1:
					// The wrong choice is grayed before it returns, so it cannot be picked again.
					_selectedMazel.DisableAndGray();
					StateManager.WaitFor(_selectedMazel.MoveTo(_selectedMazel.StartLocation, 250));
					break;
				case 2:
					_word.Highlight();
					StateManager.WaitFor(AudioManager.PlayInstruction(_firstIncorrectAudioSequence));
					break;
				case 3:
					_target.Unhighlight();
					_word.Unhighlight();

					AudioManager.SetLastInstruction(_generalInstructAudio);
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Loads instruct6, instruct15 and the stretched reading of the current word, and plays
		/// them in that order.
		/// </summary>
		protected virtual AudioSequence GetFirstAudioSequenceIncorrect()
		{
			_instruct6 = InitializeAudio("Instruct6", AudioType.Instruction, AudioRequirement.Mandatory);
			_instruct15 = InitializeAudio("Instruct15", AudioType.Instruction, AudioRequirement.Mandatory);
			_wordStretch = InitializeAudio(string.Format("Word{0}_Stretch", _wordCounter), AudioType.Instruction, AudioRequirement.Mandatory);
			return InitializeAudioSequence(_instruct6, _instruct15, _wordStretch);
		}

		#endregion



		#region 2nd Incorrect

		[State(SecondIncorrectState)]
		public void State7_2ndIncorrect()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_instruct7 = InitializeAudio("Instruct7", AudioType.Instruction, AudioRequirement.Mandatory);
					break;
				case 1:

					// The loop starts at 1, so the correct choice stays visible.
					for (var i = 1; i < _mazelChoices.Count(); i++)
					{
						var mazel = _mazelChoices[i];
						mazel.DisableAndGray();
						mazel.Visible = false;
						hideMazel(mazel);
					}

					StateManager.WaitFor(_selectedMazel.MoveTo(_selectedMazel.StartLocation, 250));
					_instruct7.Started += (s, e) =>
						_mazelChoices[0].ButtonNormal.BlinkAction = blink =>
						{
							if (blink)
							{
								_mazelChoices[0].ButtonNormal.Effect = new TintEffect { TintColor = _orangeHighlightColor };
							}
							else
							{
								_mazelChoices[0].ButtonNormal.Effect = null;
							}
						};

					_instruct7.Started += (s, e) => _mazelChoices[0].ButtonNormal.StartBlinking();
					_instruct7.Stopped += (s, e) => _mazelChoices[0].ButtonNormal.StopBlinking();
					break;
				case 2:
					StateManager.WaitFor(AudioManager.Play(GetSecondAudioSequenceIncorrect()));
					break;
				case 3:
					_target.Unhighlight();
					_word.Unhighlight();

					AudioManager.SetLastInstruction(_instruct7);
					// Both the time-out manager and input wait are started with 15 seconds.
					TimeOutManager.Start(15000);
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		protected virtual AudioSequence GetSecondAudioSequenceIncorrect()
		{
			return InitializeAudioSequence(_instruct7);
		}

		#endregion



		#region Corrects and Incorrects

		[State(ReviewWordsState)]
		public virtual void State8_ReviewWords()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_mazelSection.Dispose();
					_wordBox.Dispose();

					HideProgressDots();

					// Mastered words come first, then the rest, each on its own line.
					var sb = new StringBuilder();
					for (var i = 0; i < _data.Length; i++)
					{
						if (_masteredWords.Contains(_data[i].TargetWord))
							sb.Append(_data[i].TargetWord + Environment.NewLine);
					}

					for (var i = 0; i < _data.Length; i++)
					{
						if (!_masteredWords.Contains(_data[i].TargetWord))
							sb.Append(_data[i].TargetWord + Environment.NewLine);
					}

					_finalWords = InitializeText(sb.ToString());
					_finalWords.Location = new Point(0, 0);
					_finalWords.ZIndex = 50;
					_finalWords.FontSize = 80;
					_finalWords.Width = AppWidth;
					_finalWords.Height = AppHeight;
					_finalWords.TextAlignment = TextAlignment.Center;
					_finalWords.VerticalContentAlignment = VerticalContentAlignment.Middle;

					_readWordsSequence = BuildReviewAndRewardSequence();
					break;
				case 1:
					StateManager.WaitFor(AudioManager.PlayInstruction(_readWordsSequence));
					break;
				case 2:
					StateManager.WaitFor(Delay(2000));
					break;
				case 3:
					_finalWords.Dispose();

					DisposeProgressDots();

					_background.Dispose();
					StateManager.GoToState(MazelShelfState);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		protected virtual void HideProgressDots()
		{
			_progressDots.Hide();
		}

		protected virtual void DisposeProgressDots()
		{
			_progressDots.Dispose();
		}

		protected enum ReviewState
		{
			SingleQuestionCorrect,
			SingleQuestionIncorrect,
			MutlipleQuestionsAllCorrect,
			MultipleQeustionsAllIncorrect,
			MultipleQuestionsOneIncorrect,
			MultipleQuestionsOneOrMoreIncorrect,
			OneCorrect,
			TwoCorrect,
			TwoIncorrect,
			OneCorrectOneIncorrect,
			OneCorrectOneNotCompleted,
			TwoCorrectOutOfFourTries
		}

		/// <summary>
		/// Because _overallIncorrectCount counts missed words, equality with the word count means
		/// every word was missed. With 5 words, 2 misses give OneOrMoreIncorrect and 5 give
		/// AllIncorrect.
		/// </summary>
		private ReviewState GetReviewState()
		{
			if (_data.Length == 1)
			{
				return _overallIncorrectCount == 0 ? ReviewState.SingleQuestionCorrect : ReviewState.SingleQuestionIncorrect;
			}

			switch (_overallIncorrectCount)
			{
				case 0:
					return ReviewState.MutlipleQuestionsAllCorrect;
				case 1:
					return ReviewState.MultipleQuestionsOneIncorrect;
				default:
					return _data.Length == _overallIncorrectCount ? ReviewState.MultipleQeustionsAllIncorrect : ReviewState.MultipleQuestionsOneOrMoreIncorrect;
			}
		}

		/// <summary>
		/// The order is praise for correct words, those words, the line for missed words, those
		/// words, then the reward line.
		/// </summary>
		private AudioSequence BuildReviewAndRewardSequence()
		{
			var reviewState = GetReviewState();

			var audio = InitializeAudioSequence();

			AddCorrectAudio(reviewState, audio);
			AddCorrectWords(audio);
			AddIncorrectAudio(reviewState, audio);
			AddIncorrectWords(audio);
			AddRewardAudio(reviewState, audio);

			return audio;
		}

		/// <summary>
		/// Each mastered word's audio Word1_n highlights that word green while it plays and clears
		/// the highlight when it stops.
		/// </summary>
		private void AddCorrectWords(AudioSequence audioSequence)
		{
			for (var i = 0; i < _data.Length; i++)
			{
				var targetWord = _data[i].TargetWord;

				if (_masteredWords.Contains(targetWord))
				{
					var audio = InitializeAudio(string.Format("Word1_{0}", i + 1), AudioType.Instruction, AudioRequirement.Mandatory);
					audio.Started += (sender, args) =>
					{
						_finalWords.SetHighlightColor(_greenHighlightColor);
						_finalWords.HighlightText(targetWord, 1, false, true, true);
					};

					audio.Stopped += (sender, args) => _finalWords.UnHighlightText(targetWord);
					audioSequence.Audios.Add(audio);
				}
			}
		}

		/// <summary>
		/// The same for missed words, in orange.
		/// </summary>
		private void AddIncorrectWords(AudioSequence audioSequence)
		{
			for (var i = 0; i < _data.Length; i++)
			{
				var targetWord = _data[i].TargetWord;

				if (!_masteredWords.Contains(targetWord))
				{
					var audio = InitializeAudio(string.Format("Word1_{0}", i + 1), AudioType.Instruction, AudioRequirement.Mandatory);
                    audio.Started += (sender, args) =>
                    {
                        _finalWords.SetHighlightColor(_orangeHighlightColor);
                        _finalWords.HighlightText(targetWord, 1, false, true, true);
                    };

                    audio.Stopped += (sender, args) => _finalWords.UnHighlightText(targetWord);
					audioSequence.Audios.Add(audio);
				}
			}
		}

		/// <summary>
		/// Praise line by outcome; single wrong and all wrong add none.
		/// </summary>
		protected virtual void AddCorrectAudio(ReviewState reviewState, AudioSequence sequence)
		{
			IAudio audio = null;

			switch (reviewState)
			{
				case ReviewState.SingleQuestionCorrect:
					audio = InitializeAudio("instruct20", AudioType.Instruction, AudioRequirement.Mandatory);
					break;
				case ReviewState.MutlipleQuestionsAllCorrect:
					audio = InitializeAudio("instruct14", AudioType.Instruction, AudioRequirement.Mandatory);
					break;
				case ReviewState.MultipleQuestionsOneIncorrect:
				case ReviewState.MultipleQuestionsOneOrMoreIncorrect:
					audio = InitializeAudio("instruct13", AudioType.Instruction, AudioRequirement.Mandatory);
					break;
			}

			if (audio != null)
			{
				sequence.Audios.Add(audio);
			}
		}

		/// <summary>
		/// Only outcomes with a miss get a line; single and one-miss share instruct21.
		/// </summary>
		protected virtual void AddIncorrectAudio(ReviewState reviewState, AudioSequence sequence)
		{
			IAudio audio = null;

			switch (reviewState)
			{
				case ReviewState.SingleQuestionIncorrect:
				case ReviewState.MultipleQuestionsOneIncorrect:
					audio = InitializeAudio("instruct21", AudioType.Instruction, AudioRequirement.Mandatory);
					break;
				case ReviewState.MultipleQeustionsAllIncorrect:
				case ReviewState.MultipleQuestionsOneOrMoreIncorrect:
					audio = InitializeAudio("instruct10", AudioType.Instruction, AudioRequirement.Mandatory);
					break;
			}

			if (audio != null)
			{
				sequence.Audios.Add(audio);
			}
		}

		/// <summary>
		/// Reward line only for all correct or at most one miss. For OneOrMoreIncorrect the
		/// sequence is instruct13, correct words, instruct10, missed words, with no reward line.
		/// </summary>
		protected virtual void AddRewardAudio(ReviewState reviewState, AudioSequence sequence)
		{
			IAudio audio = null;

			switch (reviewState)
			{
				case ReviewState.SingleQuestionCorrect:
				case ReviewState.MutlipleQuestionsAllCorrect:
					audio = InitializeAudio("instruct9", AudioType.Instruction, AudioRequirement.Mandatory);
					break;
				case ReviewState.SingleQuestionIncorrect:
				case ReviewState.MultipleQuestionsOneIncorrect:
					audio = InitializeAudio("instruct8", AudioType.Instruction, AudioRequirement.Mandatory);
					break;
			}

			if (audio != null)
			{
				sequence.Audios.Add(audio);
			}
		}

		#endregion



		#region Mazel Shelf

		[State(MazelShelfState)]
		public void State10_MazelShelf()
		{
			switch (StateManager.Interaction)
			{
				case 0:

					_instruct16 = InitializeAudio("instruct16", AudioType.Instruction, AudioRequirement.Mandatory);
					InitializeLevelUpAudio();
					_flyinLeftRight = InitializeAudio("flyin_leftright", AudioType.Sfx, AudioRequirement.Mandatory);
					_flyinRightLeft = InitializeAudio("flyin_rightleft", AudioType.Sfx, AudioRequirement.Mandatory);

					_environment = InitializeGraphic("mazel_environment");
					break;
				case 1:
					for (var i = 0; i < _mazelsEarnedNames.Length; i++)
					{
						_mazelsInEnvironment.Add(InitializeMazel(new MazelOptions(
							_mazelsEarnedNames[i] + "_normal",
							_mazelsEarnedNames[i] + "_drag",
							_mazelsEarnedNames[i] + "_mousedown",
							InitializeGraphic("mazel_shadow"),
							null,
							_normalMazelPositions[i.Clamp(0, _normalMazelPositions.Length - 1)])));
					}

					for (var i = 0; i < _megaMazelsEarned; i++)
					{
						var shadow = InitializeGraphic("mazel_shadow");
						// Mega mazels show no shadow.
						shadow.Visible = false;
						_megaMazelsInEnvironment.Add(InitializeMazel(new MazelOptions(
							_megaMazelsEarnedNames[i] + "_normal",
							_megaMazelsEarnedNames[i] + "_drag",
							_megaMazelsEarnedNames[i] + "_mousedown",
							shadow,
							null,
							_megaMazelPositions[i.Clamp(0, _megaMazelPositions.Length - 1)])));
					}

					if (_overallIncorrectCount < 2)
					{
						// Adds 2 new normals minus the missed-word count: 0 misses give 2, 1 miss
						// gives 1, 2 or more give none.
						for (var i = _overallIncorrectCount; i < 2; i++)
						{
							var index = _mazelsEarned + i;
							// The upper bound is exclusive and draws are independent, so new names
							// can repeat.
							var randomMazelIndex = RandomFactory.Next(0, _mazelNames.Length);
							_newMazelsInEnvironment.Add(InitializeMazel(new MazelOptions(
								_mazelNames[randomMazelIndex] + "_normal",
								_mazelNames[randomMazelIndex] + "_drag",
								_mazelNames[randomMazelIndex] + "_mousedown",
								InitializeGraphic("mazel_shadow"),
								null,
								_normalMazelPositions[index.Clamp(0, _normalMazelPositions.Length - 1)])));
						}

						// The count is raised now so the level-up check in AnimateNewMazels
						// includes the new mazels.
						_mazelsEarned += 2 - _overallIncorrectCount;
					}
					break;
				case 2:
					_environment.Location = new Point(0, 0);

					foreach (var mazel in _megaMazelsInEnvironment)
					{
						mazel.Location = mazel.StartLocation;
						mazel.Animate(Factory.ActivityTimerFactory, RandomFactory);
					}

					foreach (var mazel in _mazelsInEnvironment)
					{
                        mazel.Resize(.6f);
						mazel.Location = mazel.StartLocation;
						mazel.CenterRegPoint();
						mazel.Animate(Factory.ActivityTimerFactory, RandomFactory);
					}

					foreach (var mazel in _newMazelsInEnvironment)
					{
                        mazel.Resize(.6f);
						// New mazels start above the screen at y -200 and fly in during
						// AnimateNewMazels.
						mazel.Location = new Point(mazel.StartLocation.X, -200);
						mazel.CenterRegPoint();
						mazel.Animate(Factory.ActivityTimerFactory, RandomFactory);
					}

					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct16));
					break;
				case 3:
					if(_overallIncorrectCount < 2)
						StateManager.GoToState(AnimateNewMazelsState);
					else
						StateManager.GoToState(LetsGoState);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		protected virtual void InitializeLevelUpAudio()
		{
			_instruct18 = InitializeAudio("instruct18", AudioType.Instruction, AudioRequirement.Mandatory);
		}

		#endregion



		#region Animate New Mazels

		[State(AnimateNewMazelsState)]
		public void State11_AnimateNewMazels()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateManager.WaitFor(_newMazelsInEnvironment[_newMazelsAnimated].MoveTo(_newMazelsInEnvironment[_newMazelsAnimated].StartLocation.Add(_newMazelsInEnvironment[_newMazelsAnimated].RegPoint), 1500, EaseType.EaseOutBack));
					StateManager.WaitFor((_newMazelsAnimated == 0) ?
						AudioManager.PlaySfx(_flyinLeftRight, 0.5f) :
						AudioManager.PlaySfx(_flyinRightLeft, 0.5f));
					_newMazelsAnimated++;
					break;
				case 1:
					if (_newMazelsAnimated < _newMazelsInEnvironment.Count)
						StateManager.GoToInteraction(0);
					break;
				case 2:
					// Levels up at 22 or more normals while megas are under 22 / 3 = 7 by integer
					// division.
					StateManager.GoToState((_mazelsEarned >= NumMazelsForMega && _megaMazelsEarned < NumMazelsForMega/3) ? LevelUpState : LetsGoState);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion



		#region Level Up

		[State(LevelUpState)]
		public void State12_LevelUp()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_morph = InitializeAudio("morph", AudioType.Sfx, AudioRequirement.Mandatory);

					var blankShadow = InitializeGraphic("mazel_shadow");
					blankShadow.Visible = false;

					var randomMegaIndex = RandomFactory.Next(0, _megaMazelNames.Length);
					_newMegaMazel = InitializeMazel(new MazelOptions(
						_megaMazelNames[randomMegaIndex] + "_normal",
						_megaMazelNames[randomMegaIndex] + "_drag",
						_megaMazelNames[randomMegaIndex] + "_mousedown",
						blankShadow,
						null,
						_megaMazelPositions[_megaMazelsEarned]));
					_megaMazelsInEnvironment.Add(_newMegaMazel);

					break;
				case 1:
					foreach (var mazel in _newMazelsInEnvironment.Union(_mazelsInEnvironment))
					{
						mazel.Twirl(InitializeParticleSystem("MazelWhirl", mazel));
						StateManager.WaitFor(mazel.FadeOut(2000));
					}
					break;
				case 2:
					AudioManager.PlaySfx(_morph, 0.5f);
					foreach (var mazel in _newMazelsInEnvironment.Union(_mazelsInEnvironment))
					{ 
						// Each normal moves to the new mega's center: its position plus half the
						// mega's width and height.
						StateManager.WaitFor(mazel.MoveTo(_megaMazelPositions[_megaMazelsEarned].Add(new Point((double)_newMegaMazel.Width / 2,(double)_newMegaMazel.Height / 2)),1000));
					}
					break;
				case 3:
					_newMegaMazel.Opacity = 0;
					_newMegaMazel.Location = _newMegaMazel.StartLocation;
					_newMegaMazel.ZIndex = 99;
					_newMegaMazel.Animate(Factory.ActivityTimerFactory, RandomFactory);
					StateManager.WaitFor(_newMegaMazel.FadeIn(1000));
					foreach(var mazel in _newMazelsInEnvironment.Union(_mazelsInEnvironment))
					{
						mazel.StopTwirl();
					}
					break;
				case 4:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct18));
					StateManager.WaitFor(Delay(1500));
					break;
				case 5:
					// The faded-out normals were consumed into the new mega mazel.
					_mazelsInEnvironment.Clear();
					_newMazelsInEnvironment.Clear();
					StateManager.GoToState(LetsGoState);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion



		#region Lets Go

		[State(LetsGoState)]
		public void State13_LetsGo()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					NavBar.EnableButton(NavBarButton.LetsGo, false);
					// Created once, so a repeat entry reuses the same audio.
					if (_letsGoAudio == null)
						_letsGoAudio = InitializeAudio(_letsGoAudioName, AudioType.Instruction, AudioRequirement.Mandatory);
					break;
				case 1:
					_letsGoAudio.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGo);
					_letsGoAudio.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.LetsGo);
					AudioManager.PlayInstruction(_letsGoAudio);
					SaveActivityData();
					break;
				case 2:
					EnableUserInput(15000);
					_rewardTimer = InitializeActivityTimer(3000, LetsGoTimerHandler);
					_rewardTimer.Start();
					break;	
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		void LetsGoTimerHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
		{
			AudioManager.InterruptAllAudio();
			LetsGo();
		}
		
		/// <summary>
		/// Stores names taken from each shelf mazel's media name without "_normal", plus counts
		/// taken from the list sizes. After a level-up the normal lists are empty, so 0 normals are
		/// saved.
		/// </summary>
		protected virtual void SaveActivityData()
		{

			var mazelsEarnedNames = new StringBuilder();
			// Repeated creatures are saved once per mazel, so the names match the count below.
			foreach (var mazelName in
				_mazelsInEnvironment.Select(mazel => mazel.ButtonNormal.MediaName.Replace("_normal", ""))
					.Concat(_newMazelsInEnvironment.Select(mazel => mazel.ButtonNormal.MediaName.Replace("_normal", ""))))
			{
				mazelsEarnedNames.AppendFormat("{0},", mazelName);
			}
			var megaMazelsEarnedNames = new StringBuilder();
			foreach (var mazelName in _megaMazelsInEnvironment.Select(mazel => mazel.ButtonNormal.MediaName.Replace("_normal", "")))
			{
				megaMazelsEarnedNames.AppendFormat("{0},", mazelName);
			}

			SendScores();

			var dictionary = new Dictionary<string, string>();
			// The count is saved from the normals still on the shelf.
			dictionary.Add("MazelsEarned", (_mazelsInEnvironment.Count + _newMazelsInEnvironment.Count).ToString(CultureInfo.InvariantCulture));
			// Trailing commas are trimmed, so three names save as "a,b,c".
			dictionary.Add("MazelsEarnedNames", mazelsEarnedNames.ToString().TrimEnd(','));
			dictionary.Add("MegaMazelsEarned", _megaMazelsInEnvironment.Count.ToString());
			dictionary.Add("MegaMazelsEarnedNames", megaMazelsEarnedNames.ToString().TrimEnd(','));
			SetSavedData(dictionary);
		}

		protected virtual void SendScores()
		{
			SetMasteryScoresData(_masteryData);
		}

		#endregion


		#region Other

		private void HighlightTarget(IEffect fill)
		{
			_target.Unhighlight();
			_target.HighlightEffect = fill;
			_target.Highlight();
		}
		
		/// <summary>
		/// Trims, turns spaces into underscores and drops apostrophes: "ice cream" becomes
		/// "ice_cream_decodable" and "can't" becomes "cant_decodable". Only the exact word "Miss"
		/// is lowercased.
		/// </summary>
		protected virtual string GetSkillName(string word)
		{
			word = word.Trim();
			word = word.Replace(" ", "_");
			word = word.Replace("'", "");
			if (word == "Miss")
			{
				word = word.ToLower();
			}
			return word + "_decodable";
		}

		/// <summary>
		/// Wraps a button built from the three media names in a Mazel with the given shadow, audio
		/// and start location.
		/// </summary>
		private Mazel InitializeMazel(MazelOptions options, ISprite parent = null)
		{
			var button = InitializeButtonSprite(MediaSet, options.MediaNameNormal, options.MediaNameDrag, options.MediaNameDepressed, parent);
			return new Mazel(button, options.Shadow, options.IAudio, options.StartLocation);
		}

        /// <summary>
        /// Places the choices at shuffled slots with distinct random names. Choice i gets audio
        /// Word{i+1}_{word}, so choice 0, the correct one, gets Word1_n.
        /// </summary>
        private void SetUpQuestionMazels()
        {
			var newPoints = new List<Point>();

            for (var i = 0; i < _numMazelOptions; i++)
			{
				newPoints.Add(new Point(30, i * _choicePixelBuffer + _choiceYPixelStart));
			}
			newPoints.Shuffle(RandomFactory);

			// -1 never matches a value from Next(0, n), so unfilled slots cannot block a pick.
			var indices = new[] { -1, -1, -1 };
			if (_numMazelOptions == 4)
				indices = new[] { -1, -1, -1, -1 };

			for (var i = 0; i < _numMazelOptions; i++)
			{
				// The retry loop needs at least _numMazelOptions names to finish.
				while (true)
				{
					var mazelIndex = RandomFactory.Next(0, _mazelNames.Length);
					if (indices.Contains(mazelIndex)) continue;
					indices[i] = mazelIndex;
					break;
				}
			}

			for (var i = 0; i < _numMazelOptions; i++)
			{
				var j = indices[i];
				_mazelChoices.Add(InitializeMazel(
					new MazelOptions(
						_mazelNames[j] + "_normal", 
						_mazelNames[j] + "_drag", 
						_mazelNames[j] + "_mousedown", 
						InitializeGraphic("mazel_shadow"), 
						InitializeAudio(String.Format("Word{0}_{1}", i + 1, _wordCounter), AudioType.Instruction, AudioRequirement.Mandatory),
                        newPoints[i])));
			}
		}

		/// <summary>
		/// Called on every drop onto the target before it is judged; empty by default.
		/// </summary>
		protected virtual void ScoreQuestionPercentage()
		{
		}

		/// <summary>
		/// The reward timer exists only once LetsGo has started it.
		/// </summary>
		public override void Dispose()
		{
			if(_rewardTimer != null)
			{
				_rewardTimer.Dispose();
			}
			base.Dispose();
		}

		#endregion
	}
}
