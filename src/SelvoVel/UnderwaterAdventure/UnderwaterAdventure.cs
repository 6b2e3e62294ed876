/*
 * Runs a timed letter-recognition game with a five-state machine that the framework drives by
 * calling the [State] methods once per interaction. State 1 loads and places media, plays the
 * spoken instructions and starts three timers. State 2 then idles while timer and input events run
 * the game: the blow timer makes idle creatures blow letter bubbles, a press on a bubble is
 * checked against the current target letter, and correct presses fill the treasure. A full
 * treasure leads to State 3, which plays the outro video. Running out of time leads to State 4,
 * which plays the losing lines. Both end in State 5, where the nav bar offers play again or
 * results, and play again re-enters State 1 at interaction 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.UnderwaterAdventure
{
    // ReSharper disable once InconsistentNaming					
    [ActivityVisibility(ReleaseLevel.TwentyThirteen, ReleaseVisibility.Public)]	
    [ProductFeature(Product.TeachersOnline)]
    public class UnderwaterAdventure : Activity
    {
        /// <summary>
        /// Width and height in pixels that every bubble-pop animation is resized to in State 1,
        /// interaction 1.
        /// </summary>
        private const int BubbleDiameter = 102;
        private const int InitialTreasureYOffset = 555;

        /// <summary>
        /// Length of one round: 90 * 1000 = 90000 ms, or 90 seconds, before TimeRanOut ends the
        /// game as a loss.
        /// </summary>
        private const int TotalGamePlayTimeInMillis = 90*1000;
        /// <summary>
        /// Repeating interval of 8000 ms for the reminder timer. BubblePressBegan restarts this
        /// timer, so the target-letter prompt is repeated only after 8 seconds pass with no bubble
        /// press.
        /// </summary>
        private const int RepeatLetterAudioTimeInMillis = 8*1000;

        /// <summary>
        /// Upper bound for the CurrentBubble counter; its setter wraps values modulo this number.
        /// </summary>
        private const int MaxBubbles = 32;

        #region Variables

        /// <summary>
        /// Start position of each creature animation. This list, _bubbleOffsets and _creatureNames
        /// are parallel: entry i of each belongs to the creature whose CreatureIndex is i, so all
        /// three must keep the same length and order.
        /// </summary>
        private readonly List<Point> _creatureLocs = new List<Point>
		{
			new Point(337, 275),
			new Point(0, 329),
			new Point(197, 423),
            new Point(441, 275),
            new Point(9, 264)
		};

		/// <summary>
		/// Bubble start position for each creature. It is local to the creature animation because
		/// the Creature constructor parents the bubble to that animation. CreateBubble and the
		/// pop-out branch of BlowBubbleCompleted reset the bubble here.
		/// </summary>
		private readonly List<Point> _bubbleOffsets = new List<Point>
		{
			new Point(19, 11),
			new Point(145, 32),
			new Point(69, 1),
            new Point(43, 6),
            new Point(32, 9)
		};

		/// <summary>
		/// Animation media names, one per creature. The count of this list defines TotalCreatures,
		/// which bounds the creature loops and the turn wrap-around.
		/// </summary>
		private readonly List<string> _creatureNames = new List<string>
		{
			"lionfish_anim",
			"lobster_anim",
			"clam_anim",
			"octopus_anim",
			"starfish_anim"
		};

        /// <summary>
        /// Order in which BlowBubble offers creatures a turn. It holds each creature index 0 to 4
        /// once, so a full cycle visits every creature.
        /// </summary>
        private readonly List<int> _creatureTurnOrder = new List<int>
		{
			0,
            4,
			2,
			3,
		    1
		};

        private int TotalCreatures
        {
            get { return _creatureNames.Count; }
        }

        private int creatureTurn;
        /// <summary>
        /// Position in _creatureTurnOrder, wrapped modulo TotalCreatures on every set. With five
        /// creatures, _creatureTurn++ at value 4 stores 5 % 5 = 0, so indexing _creatureTurnOrder
        /// never goes out of range.
        /// </summary>
        private int _creatureTurn
        {
            get { return creatureTurn; }
            set
            {
                creatureTurn = value % TotalCreatures;
            }
        }

        private int curBubble;
        /// <summary>
        /// Setter wraps the stored value into 0..31. For example, assigning 33 stores 1.
        /// </summary>
        private int CurrentBubble
        {
            get { return curBubble; }
            set
            {
                curBubble = value % MaxBubbles;
            }
        }

        /// <summary>
        /// Treats the round as running exactly while the bubble-blow timer exists and is playing.
        /// After CleanUp disposes and nulls that timer, this returns false, which makes
        /// BlowBubbleCompleted pop a finished blow instead of launching a bubble.
        /// </summary>
        private bool gameRunning
        {
            get
            {
                if (_bubbleBlowTimer == null)
                    return false;
                return _bubbleBlowTimer.IsPlaying;
            }
        }

        /// <summary>
        /// Letter audio keyed by each letter set's TargetAudio name. It is filled once in State 1,
        /// interaction 0, and looked up whenever a prompt must speak the current target letter.
        /// </summary>
        protected readonly Dictionary<string, IAudio> _letterAudios = new Dictionary<string, IAudio>();

        #region ADDED-UWAC

        /// <summary>
        /// These protected read-only properties expose game state to derived classes without
        /// letting them reassign the backing fields.
        /// </summary>
        protected UnderwaterAdventureDatasetData CurrDataset
        {
            get { return _datasetData; }
        }

        protected UnderwaterAdventureLetterSetData CurrLetterSet
        {
            get { return _currLetterSet; }
        }

        protected List<Creature> SCreatures
        {
            get { return _sCreatures; }
        }

        protected Treasure STreasure
        {
            get { return _sTreasure; }
        }

        protected int CorrectClicks
        {
            get { return _correctClicks; }
        }

        /// <summary>
        /// Reports AudioManager.IsFinished at the moment it is read, with no caching.
        /// </summary>
        protected bool IsAudioFinishedPlaying
        {
            get { return AudioManager.IsFinished; }
        }

        #endregion

        private IGraphic _background;

        private IGraphic _goldchestfront;

        //Sparkles and treasure
        protected Treasure _sTreasure;
        /// <summary>
        /// Sparkle effect created with the gold graphic as its second argument and started in State
        /// 1, interaction 1.
        /// </summary>
        private IParticleSystem _sSparkles;

        //Creatures
        private List<Creature> _sCreatures;

        //Outro
        protected IVideo _outroVid;
        /// <summary>
        /// Download wait for the outro video. State 3 waits on it before the video is played.
        /// </summary>
        protected DownloadWaitEvent _vidWait;

        private IAudio _bubble, _ambience, _correctSfx;
        private IAudio _lg310B, _lg3_9B, _lg3_7B;

        protected IAudio _incorrectSfx;

        protected IAudio _lg31, _lg32, _lg310, _lg33, _lg39;
        /// <summary>
        /// These sequences are rebuilt from the current target letter each time their Initialize
        /// methods run. Building them once would keep naming an older letter.
        /// </summary>
        protected AudioSequence IncorrectAudioSequence, ClickAudioSequence, ClickBubbleAudioSequence, LetsGoAudioSequence;
        protected IAudio _lg311, _lg312, _lg37, _letsgo, _lg313;
        /// <summary>
        /// Three-part target prompt (LG3_9, the letter, LG3_9b). InitializeBubblePressAudio
        /// rebuilds it for the current letter set on every press and again after a target change.
        /// </summary>
        protected IAudio[] _lg3_9;

        private UnderwaterAdventureDatasetData _datasetData;
        protected UnderwaterAdventureLetterSetData _currLetterSet;

        /// <summary>
        /// Target letter of the set that was just replaced. GetLetterSet sets it and
        /// correctSeq_Stopped clears it to "". While it is non-empty, bubbles that still show the
        /// old letter also count as correct.
        /// </summary>
        private String _prevLetter;
        /// <summary>
        /// Weighted pool that bubble letters are drawn from. GetLetterSet rebuilds it with 14
        /// entries whenever the target set changes.
        /// </summary>
        private List<string> _lettersInSet;

        /// <summary>
        /// Correct presses so far. Init sets it to zero and OnPlayAgainButton leaves it alone. The
        /// value decides whether a target change speaks the full prompt or only the new letter.
        /// </summary>
        private int _correctClicks;
        /// <summary>
        /// Completed plays. State 5 uses zero to choose the first-time closing lines;
        /// OnPlayAgainButton increments it.
        /// </summary>
        protected int _timesThrough;
        /// <summary>
        /// Round timer (one-shot), bubble-blow timer and reminder timer. State 1, interaction 5
        /// creates and starts them; CleanUp disposes them and sets them to null.
        /// </summary>
        private IActivityTimer _gameStartTimer, _bubbleBlowTimer, _lastLetterAudioTimer;

        private IParticleSystem _littleBubbles;

        #endregion

        public UnderwaterAdventure(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        /// <summary>
        /// Resets the outro video fields, loads the dataset for DataSet and picks a first letter
        /// set. _currLetterSet is still null on that first GetLetterSet call, so _prevLetter is not
        /// set.
        /// </summary>
        protected override void Init()
        {
            _vidWait = null;
            _outroVid = null;

            _datasetData = new UnderwaterAdventureDataProvider(DynamicDataProvider).GetDatasetData(DataSet);

            _currLetterSet = GetLetterSet();
            _correctClicks = 0;
            _timesThrough = 0;

            CurrentBubble = 0;
        }

        #region State 1 - Setup

        #region ADDED-UWAC

        /// <summary>
        /// Setup script. Each interaction is one step and waits on the audio or video it starts.
        /// Interactions 0 and 1 build and place media, 2 and 3 play LG3_2 and LG3_3 with the chest
        /// highlighted, 4 speaks the click instructions and 5 starts the timers and hands over to
        /// State 2. Play again re-enters at interaction 4.
        /// </summary>
        [State(1)]
        public void State1Initialize()
        {
            switch (StateManager.Interaction)
            {
                // Creates every graphic, animation, text, sound and the outro video. Depth order:
                // background 0, gold 20, chest front 25, creatures 30+, bubbles 40+, small bubbles
                // 999.
                case 0:
                    #region Making media

                    _background = InitializeGraphic("background");
                    _sTreasure = new Treasure(
                        InitializeGraphic("gold"));
                    _goldchestfront = InitializeGraphic("goldchestfront");

                    _background.ZIndex        = 0;
                    _sTreasure.Gold.ZIndex    = 20;
                    _goldchestfront.ZIndex    = 25;

                    _littleBubbles = InitializeParticleSystem("Bubbles");
                    _littleBubbles.ZIndex = 999;

                    #region Particle Systems

                    _sSparkles = InitializeParticleSystem(
                        "GoldPileSparkles", _sTreasure.Gold);

                    #endregion

                    #region Creatures

                    // Builds one Creature per name. Each gets its own letterbubble graphic,
                    // bubble_pop animation and empty text, and the Creature constructor parents
                    // these to the creature animation.
                    _sCreatures = new List<Creature>();
                    for (var i = 0; i < TotalCreatures; i++)
                    {
                        var creature = InitializeAnimation(_creatureNames[i]);
                        var bubble = InitializeGraphic("letterbubble");
                        var pop = InitializeAnimation("bubble_pop");
                        var txt = InitializeText(string.Empty);
                        var c = new Creature(creature, bubble, pop, txt, i);
                        _sCreatures.Add(c);
                    }

                    #endregion

                    #region Audio

                    _bubble =
                        InitializeAudio("Bubble", 
                            AudioType.Activity, AudioRequirement.NotRequired, true);

                    _ambience =
                        InitializeAudio("Ambience",
                            AudioType.Activity, AudioRequirement.NotRequired, true);

                    _correctSfx =
                        InitializeAudio("CorrectSfx",
                            AudioType.Activity, AudioRequirement.NotRequired, true);

                    _incorrectSfx =
                        InitializeAudio("IncorrectSfx",
                            AudioType.Activity, AudioRequirement.NotRequired, true);

                    // Several letter sets may share a TargetAudio name. The ContainsKey check
                    // loads each name once and avoids the exception Dictionary.Add throws on a
                    // duplicate key.
                    foreach (UnderwaterAdventureLetterSetData lset in _datasetData.LetterSets)
                    {
                        if (!_letterAudios.ContainsKey(lset.TargetAudio))
                            _letterAudios.Add(lset.TargetAudio,
                                InitializeAudio(lset.TargetAudio, AudioType.Letter,
                                    AudioRequirement.NotRequired, true));
                    }

                    // Loads the outro video only when none exists, so a video already loading or
                    // loaded is reused.
                    if (_outroVid == null)
                    {
                        _outroVid = InitializeVideo("outro_anim", null, false);
                        _vidWait = _outroVid.Download();
                    }

                    State1InitializeAudio();

                    #endregion

                    #endregion

                    break;

                // Places and starts the media and wires the event handlers. The handlers are
                // attached only here, so running this interaction twice would attach them twice.
                case 1:
                    #region Positioning media

                    _littleBubbles.Location = new Point(400, 600);
                    _littleBubbles.Play();

                    // Passes InitialTreasureYOffset (555) as the treasure's first setup argument.
                    _sTreasure.Initialize(InitialTreasureYOffset,
                        643);

                    _background.Location = new Point(0, 0);
                    _goldchestfront.Location = new Point(620, 527);

                    // Sets the sparkles to half the gold's width and height, the centre of a box
                    // the gold's size.
                    _sSparkles.Location = new Point(
                        _sTreasure.Gold.Width/2,
                        _sTreasure.Gold.Height/2);
                    _sSparkles.Play();

                    #region Creatures

                    for (var i = 0; i < TotalCreatures; i++)
                    {
                        var c = _sCreatures[i];
                        c.Location = _creatureLocs[i];

                        // With looping off, the creature animation ends and raises Completed,
                        // which BlowBubbleCompleted needs in order to launch the bubble.
                        c.Loop = false;

                        //Bubble Blowing
                        c.CreatureAnim.Completed += BlowBubbleCompleted;

                        //Bubble Text
                        var bubble = c.BubbleGraphic;
                        // Pressing the bubble graphic checks its letter. Finishing its upward move
                        // hides it.
                        bubble.PressBegan += BubblePressBegan;
                        bubble.Enable();
                        bubble.MoveCompleted += BubbleMoveCompleted;

                        //Bubble Popping
                        var pop = c.BubblePopAnim;
                        // Sizes the pop animation to the 102-pixel bubble. With looping off it
                        // raises Completed, and BubblePopCompleted then hides it.
                        pop.Resize(BubbleDiameter, BubbleDiameter,
                                   true, true, false);
                        pop.Loop = false;
                        pop.Completed += BubblePopCompleted;

                        //Bubble Text
                        var txt = c.BubbleText;
                        txt.FontSize = 48;
                    }

                    #endregion

                    #endregion

                    AudioManager.PlaySfx(_ambience, 1f, true, false);

                    PlayInstructionAudio();

                    break;

                // Highlights the chest front while LG3_2 plays. Interaction 3 removes the
                // highlight during LG3_3.
                case 2:
                    #region Game loop

                    #region Animation
                    _goldchestfront.Highlight();
                    #endregion

                    #region Script

                    #region LG3_2

                    StateManager.WaitFor(AudioManager.Play(_lg32, false));
                    break;

                    #endregion

                    #endregion

                    #endregion

                case 3:
                    #region Saving my butt near the end!!
                    #region Animation
                    _goldchestfront.Unhighlight();
                    #endregion

                    #region Script

                    #region LG3_3

                    StateManager.WaitFor(AudioManager.Play(_lg33, false));
                    break;

                    #endregion

                    #endregion

                    #endregion

                // Rebuilds the click prompts first, so they name the current target, including
                // after play again. A learner on the first-ever run hears the LG3_10 version;
                // others hear the LG3_9 version.
                case 4:
                    #region In play
                    InitializeClickAudio();
                    if (IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(ClickBubbleAudioSequence, false));
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(ClickAudioSequence, false));
                    }
                    break;

                    #endregion

                // Starts the three timers, enables input and switches to State 2, where events
                // drive the game from here on.
                case 5:
                    #region Set up everything before the game starts
                    _gameStartTimer = InitializeActivityTimer(TotalGamePlayTimeInMillis, TimeRanOut, false);
                    _gameStartTimer.Start();

                    // The first blow fires after 300 + Next(300) ms. If Next(300) returns 0..299,
                    // as the random call suggests, that is 300 to 599 ms; BlowBubble redraws this
                    // interval after each successful blow.
                    _bubbleBlowTimer = InitializeActivityTimer(300 + RandomFactory.Next(300), BlowBubble, true);
                    _bubbleBlowTimer.Start();

                    // Reminder timer that replays the target prompt; BubblePressBegan restarts it
                    // on each press.
                    _lastLetterAudioTimer = InitializeActivityTimer(RepeatLetterAudioTimeInMillis, LastLetterTimedOut, true);
                    _lastLetterAudioTimer.Start();

                    UserInput.Enable();

                    // State 2 only repeats its interaction, so the timers and input handlers carry
                    // the game from this point.
                    StateManager.GoToState(2);
                    break;

                    #endregion

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Loads the State 1 voice-overs and builds the click sequences.
        /// </summary>
        protected virtual void State1InitializeAudio()
        {
            _lg31 = InitializeAudio("LG3_1",
                                    AudioType.YesNoQuestion, AudioRequirement.NotRequired, true);
            // LG3_10 and LG3_10b load only on the first-ever run. The sequence that uses them is
            // played only in the IsFirstTimeEver branch of interaction 4.
            if (IsFirstTimeEver)
            {
                _lg310 = InitializeAudio("LG3_10",
                                            AudioType.VoiceOver, AudioRequirement.Required, true);
                _lg310B = InitializeAudio("LG3_10b",
                                            AudioType.VoiceOver, AudioRequirement.Required, true);
            }
            _lg39 = InitializeAudio("LG3_9",
                                    AudioType.VoiceOver, AudioRequirement.Required, true);
            _lg3_9B = InitializeAudio("LG3_9b",
                                        AudioType.VoiceOver, AudioRequirement.Required, true);
            _lg32 = InitializeAudio("LG3_2",
                                    AudioType.VoiceOver, AudioRequirement.NotRequired, true);
            _lg33 = InitializeAudio("LG3_3",
                                    AudioType.VoiceOver, AudioRequirement.NotRequired, true);

            // Runs last because both click sequences need _lg39, _lg3_9B and, on the first run,
            // _lg310 and _lg310B loaded above.
            InitializeClickAudio();
        }

        /// <summary>
        /// Both sequences name the current target letter; State 1, interaction 4 rebuilds them, so
        /// a play again names the letter set chosen during the last game.
        /// </summary>
        protected virtual void InitializeClickAudio()
        {
            ClickBubbleAudioSequence = new AudioSequence(
                _lg310,
                _letterAudios[_currLetterSet.TargetAudio],
                _lg310B);
            ClickAudioSequence = new AudioSequence(
                _lg39,
                _letterAudios[_currLetterSet.TargetAudio],
                _lg3_9B);
        }

        /// <summary>
        /// Plays LG3_1 only on the first-ever run; otherwise interaction 1 waits on nothing.
        /// </summary>
        protected virtual void PlayInstructionAudio()
        {
            if (IsFirstTimeEver)
                StateManager.WaitFor(AudioManager.Play(_lg31, false));
        }

        #endregion

        #region State 2 - Game Loop

        #region ADDED-UWAC

        /// <summary>
        /// Idle loop. Gameplay happens in the timer callbacks and bubble press handlers, which
        /// leave this state by calling GoToState(3) or GoToState(4).
        /// </summary>
        [State(2)]
        public void State2GameLoop()
        {
            StateManager.RepeatInteraction();
        }

        #endregion

        #endregion

        #region State 3 - Game Won

        /// <summary>
        /// Win sequence: wait for the video download plus one second, highlight the gold, play the
        /// outro, then dispose of the video and go to State 5.
        /// </summary>
        [State(3)]
        public virtual void State3PlayerWon()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    #region Wait for loading

                    // Both waits are registered in one interaction, so the step ends only after
                    // the outro download and the one-second delay have both finished.
                    StateManager.WaitFor(_vidWait);
                    StateManager.WaitFor(Delay(1000, true));
                    break;

                    #endregion

                case 1:
                    #region Flash the chest

                    #region Animation

                    _sTreasure.Gold.Highlight();

                    #endregion

                    break;

                    #endregion

                case 2:
                    #region Move onto the video player and play it

                    _outroVid.Location = new Point(0, 0);
                    _outroVid.ZIndex = 10;

                    #region Script

                    StateManager.WaitFor(_outroVid.Play());

                    break;

                    #endregion

                    #endregion

                case 3:
                    #region Get rid of it and move onto next activity

                    _sTreasure.Gold.Unhighlight();

                    // Disposes of the video and sets it to null. OnPlayAgainButton sees the null
                    // and loads a new copy before the next win.
                    _outroVid.Dispose();
                    _outroVid = null;
                    StateManager.GoToState(5);
                    break;

                    #endregion

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 4 - Game Lost

        /// <summary>
        /// Loss sequence: load LG3_11 and LG3_12, wait one second, highlight the gold during
        /// LG3_11, play LG3_12, then unhighlight and go to State 5.
        /// </summary>
        [State(4)]
        public virtual void State4_PlayerLost()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    #region Setup

                    _lg311 = InitializeAudio("LG3_11",
                                                AudioType.VoiceOver, AudioRequirement.NotRequired, true);
                    _lg312 = InitializeAudio("LG3_12",
                                                AudioType.VoiceOver, AudioRequirement.NotRequired, true);

                    StateManager.WaitFor(Delay(1000, true));
                    break;

                    #endregion

                case 1:
                    #region Flash the chest

                    #region Animation

                    _sTreasure.Gold.Highlight();

                    #endregion

                    #region Script

                    #region LG3_11

                    StateManager.WaitFor(AudioManager.Play(_lg311, false));
                    break;

                    #endregion

                    #endregion

                    #endregion

                case 2:
                    #region Final line, Game OVARRR!!

                    #region LG3_12

                    StateManager.WaitFor(AudioManager.Play(_lg312, false));
                    break;

                    #endregion

                    #endregion

                case 3:
                    #region Get rid of it and move onto next activity

                    _sTreasure.Gold.Unhighlight();
                    StateManager.GoToState(5);
                    break;

                    #endregion

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State 5 - Final

        /// <summary>
        /// Closing menu. Interaction 0 loads the audio for this visit, and interaction 1 speaks it,
        /// shows the nav bar, enables input so its buttons work and starts a 15000 timeout.
        /// </summary>
        [State(5)]
        public void State5Final()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    State5InitializeAudio();
                    break;

                case 1:
                    #region Let's go!
                    // The first completed play speaks the three-part LetsGo sequence, which
                    // highlights nav buttons as each line plays. Later plays speak only LG3_13.
                    if (_timesThrough == 0)
                    {
                        NavBar.EnableButton(NavBarButton.PlayAgain, false);
                        StateManager.WaitFor(AudioManager.PlayInstruction(LetsGoAudioSequence, false));
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_lg313, false));
                    }

                    NavBar.EnableButton(NavBarButton.SeeResults, false);
                    NavBar.LegacyShow(false, false);

                    // Enable user input so the user can press the nav bar buttons.
                    UserInput.Enable();
                    TimeOutManager.Start(15000);
                    break;

                #endregion

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Builds the closing audio for the path State5Final will take. Each branch loads exactly
        /// the clips that the same _timesThrough test in interaction 1 plays.
        /// </summary>
        protected virtual void State5InitializeAudio()
        {
            if (_timesThrough == 0)
            {
                #region Setup
                _lg37 = InitializeAudio("LG3_7",
                                        AudioType.VoiceOver, AudioRequirement.Required, true);
                // The Started and Stopped handlers make each nav button glow only while its own
                // line is spoken: Play Again during LG3_7, See Results during letsgo.
                _lg37.Started += (s, e) => NavBar.Highlight(NavBarButton.PlayAgain);
                _lg37.Stopped += (s, e) => NavBar.Unhighlight(NavBarButton.PlayAgain);
                _letsgo = InitializeAudio("letsgo",
                                        AudioType.VoiceOver, AudioRequirement.NotRequired, true);
                _letsgo.Started += (s, e) => NavBar.Highlight(NavBarButton.SeeResults);
                _letsgo.Stopped += (s, e) => NavBar.Unhighlight(NavBarButton.SeeResults);
                _lg3_7B = InitializeAudio("LG3_7b",
                                            AudioType.VoiceOver, AudioRequirement.Required, true);
                LetsGoAudioSequence = new AudioSequence(_lg37, _letsgo, _lg3_7B);
                #endregion
            }
            else
            {
                #region Setup
                _lg313 = InitializeAudio("LG3_13",
                                        AudioType.VoiceOver, AudioRequirement.NotRequired, true);
                _lg313.Started += (s, e) => NavBar.Highlight(NavBarButton.SeeResults);
                _lg313.Stopped += (s, e) => NavBar.Unhighlight(NavBarButton.SeeResults);
                #endregion
            }
        }

        #endregion

        /// <summary>
        /// Shuffles the dataset's letter sets in place and takes the first one as the new target.
        /// The shuffle can pick the same set again. The old target letter is recorded first, and
        /// the bubble-letter pool is rebuilt from the chosen set.
        /// </summary>
        private UnderwaterAdventureLetterSetData GetLetterSet()
        {
            // The shuffle reorders the dataset's own list, so each call changes which set is at
            // index 0.
            _datasetData.LetterSets.Shuffle(RandomFactory);
            _lettersInSet = new List<string>();

            // On the first call from Init there is no current set yet, so _prevLetter keeps its
            // earlier value.
            if (_currLetterSet != null)
                _prevLetter = _currLetterSet.TargetLetter;

            // Weights the pool toward the target: 6 target copies plus 2 of each of the 4
            // distractors give 14 entries. Each bubble therefore shows the target with probability
            // 6/14, about 43%, and each distractor with 2/14.
            for (int i = 0; i < 6; i++)
                _lettersInSet.Add(_datasetData.LetterSets[0].TargetLetter);

            for (int i = 0; i < 2; i++)
            {
                _lettersInSet.Add(_datasetData.LetterSets[0].Distractor1);
                _lettersInSet.Add(_datasetData.LetterSets[0].Distractor2);
                _lettersInSet.Add(_datasetData.LetterSets[0].Distractor3);
                _lettersInSet.Add(_datasetData.LetterSets[0].Distractor4);
            }

            return _datasetData.LetterSets[0];
        }

        /// <summary>
        /// Shuffles the pool and returns its first entry, which draws one entry uniformly from the
        /// weighted list.
        /// </summary>
        private string GetRandomLetter()
        {
            _lettersInSet.Shuffle(RandomFactory);
            return _lettersInSet[0];
        }

        /// <summary>
        /// Launches a bubble from a creature that has just finished blowing. It shows the bubble at
        /// the creature's offset with the pop hidden, gives it a fresh ungrayed letter centred in
        /// the bubble, and starts a 3500 ms upward move. BubbleMoveCompleted hides the bubble when
        /// the move ends.
        /// </summary>
        private void CreateBubble(Creature creature)
        {
            // Bubble Graphic
            var bubbleGraphic = creature.BubbleGraphic;
            bubbleGraphic.ElementVisible = true;
            bubbleGraphic.Location = _bubbleOffsets[creature.CreatureIndex];

            // Bubble Animation
            var popAnim = creature.BubblePopAnim;
            popAnim.Location = new Point(0, 0);
            popAnim.Visible = false;

            // Bubble Text
            var txt = creature.BubbleText;
            txt.Visible = true;
            txt.Ungray();

            // The registration point is centred before the location is set, so the letter's
            // centre, not its corner, lands at the bubble's midpoint.
            txt.SetText(GetRandomLetter());
            txt.CenterRegPoint(false, true);
            txt.Location = new Point(bubbleGraphic.Width/2,
                                     bubbleGraphic.Height/2);

            // Keeps the x position and moves y to minus (parent offset + bubble height). For
            // example, with an offset of 275 and a height of 102 the target y is -377, so offset
            // plus y equals minus the height.
            var b = new Point(bubbleGraphic.X,
                              -(bubbleGraphic.OffsetFromParentsY + bubbleGraphic.Height));

            // Move the bubble
            bubbleGraphic.MoveTo(b, 3500);
        }

        /// <summary>
        /// Ends a round: disposes of and nulls all three timers, then pops every visible bubble.
        /// Nulling the blow timer makes gameRunning false, so creatures still mid-blow pop their
        /// bubble on completion instead of launching it.
        /// </summary>
        private void CleanUp()
        {
            if (_gameStartTimer != null)
            {
                _gameStartTimer.Dispose();
                _gameStartTimer = null;
            }

            if (_bubbleBlowTimer != null)
            {
                _bubbleBlowTimer.Dispose();
                _bubbleBlowTimer = null;
            }

            if (_lastLetterAudioTimer != null)
            {
                _lastLetterAudioTimer.Dispose();
                _lastLetterAudioTimer = null;
            }

            foreach (var creature in _sCreatures)
            {
                var bubbleGraphic = creature.BubbleGraphic;
                // Only bubbles still on screen get a pop; hidden ones are left unchanged.
                if (bubbleGraphic.ElementVisible)
                {
                    var txt = creature.BubbleText;
                    var pop = creature.BubblePopAnim;
                    bubbleGraphic.ElementVisible = false;
                    txt.Visible = false;
                    pop.Visible = true;

                    pop.Play();
                    pop.Resume();
                }
            }

            // Plays the correct sound once for the whole cleanup, even when no bubble was visible.
            AudioManager.PlaySfx(_correctSfx, .5f, false, false);
        }

        #region Timers

        /// <summary>
        /// Fires once after 90 seconds. It stops bubbles, disables input, clears the board and goes
        /// to the loss state.
        /// </summary>
        private void TimeRanOut(object sender, ActivityTimerEventArgs e)
        {
            LoggingManager.Debug("Time ran out");

            // The blow timer is stopped before CleanUp disposes of it, so no blow starts during
            // the cleanup.
            _bubbleBlowTimer.Stop();
            UserInput.Disable();
            CleanUp();

            StateManager.GoToState(4);
        }

        /// <summary>
        /// Reminder that repeats the three-part prompt naming the current target letter.
        /// </summary>
        protected virtual void LastLetterTimedOut(object sender, ActivityTimerEventArgs e)
        {
            AudioManager.Play(new AudioSequence(
                _lg39, _letterAudios[_currLetterSet.TargetAudio],
                _lg3_9B), false);
        }

        #endregion

        /// <summary>
        /// Offers a turn to at most every creature, starting after the last one tried. The first
        /// creature whose Waiting is true plays its blow animation up to TotalFrames - 2, triggers
        /// the bubble sound, and redraws the timer interval. If none is waiting, nothing happens
        /// and the turn pointer has moved on by five places.
        /// </summary>
        private void BlowBubble(object sender, ActivityTimerEventArgs e)
        {
            for (var i = 0; i < _sCreatures.Count; i++)
            {
                // The postfix ++ goes through the wrapping setter, so every creature examined
                // moves the turn on, whether or not it blows.
                var c = _sCreatures[_creatureTurnOrder[_creatureTurn++]];
                if (c.Waiting)
                {
                    //Set the timer back time to blow another bubble
                    _bubbleBlowTimer.Interval = 300 + RandomFactory.Next(300);

                    // Start blowing bubble
                    c.CreatureAnim.Play(true, 0, c.CreatureAnim.TotalFrames - 2);
                    c.CreatureAnim.Resume();

                    AudioManager.PlaySfx(_bubble, .5f, false, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs when a creature's blow animation ends. While the round runs it launches that
        /// creature's bubble; after the round, it pops the bubble at its start position instead.
        /// </summary>
        private void BlowBubbleCompleted(object sender, EventArgs e)
        {
            var animation = (IAnimation)sender;

            // Stop the creature animation
            var creature = _sCreatures.First(c => c.CreatureAnim == animation);
            animation.Stop();

            // gameRunning is false once CleanUp has nulled the blow timer, which covers a blow
            // that ends after a win or loss.
            if (gameRunning)
            {
                CreateBubble(creature);
            }
            else
            {
                #region Normally resets the bubbles now. Make the bubble pop animation.

                var bubbleGraphic = creature.BubbleGraphic;
                bubbleGraphic.Location = _bubbleOffsets[creature.CreatureIndex];

                var popAnim = creature.BubblePopAnim;
                bubbleGraphic.ElementVisible = false;
                popAnim.Visible = true;

                popAnim.Play();
                popAnim.Resume();

                AudioManager.PlaySfx(_correctSfx, .5f, false, false);
                #endregion
            }
        }

        /// <summary>
        /// A bubble that reaches the top unpressed is only hidden. With its pop and creature idle,
        /// that creature becomes Waiting again.
        /// </summary>
        private void BubbleMoveCompleted(object sender, EventArgs e)
        {
            var bubble = (IGraphic)sender;
            bubble.ElementVisible = false;
        }

        /// <summary>
        /// Checks a pressed bubble's letter. The current target, or the previous target while
        /// _prevLetter is set, counts as correct: the bubble pops, grays are cleared, the treasure
        /// advances and may end the game. Pressing the target itself picks a new target set and
        /// announces it. Any other letter grays the text, counts a miss and replays the prompt
        /// after the incorrect sound.
        /// </summary>
        protected void BubblePressBegan(object sender, PressEventArgs e)
        {
            var bubble = (IGraphic)sender;
            var creature = _sCreatures.First(c => c.BubbleGraphic == bubble);

            var txt = creature.BubbleText;
            var text = txt.GetText();
            // Restarting the reminder here means the 8-second prompt plays only after a gap with
            // no presses.
            _lastLetterAudioTimer.Restart();

            // Rebuilt on every press so the prompt and miss sequences name the current target
            // letter.
            InitializeBubblePressAudio();
            InitializeIncorrectPressAudio();

            // Matching _prevLetter gives a grace period: bubbles made before a target change still
            // count while the change is being announced.
            if (text == _currLetterSet.TargetLetter || text == _prevLetter)
            {
                _correctClicks++;

                // Get the pop animation
                var pop = creature.BubblePopAnim;

                // Make it invisisible, make the pop animation visible and then play and resume animation
                bubble.ElementVisible = false;
                txt.Visible = false;
                pop.Visible = true;
                pop.Play();
                pop.Resume();

                // Ungrays every letter, so misses grayed before a correct press are cleared.
                foreach (var c in _sCreatures)
                    c.BubbleText.Ungray();

                _sTreasure.Correct();

                // A full treasure ends the round as a win. Input is disabled before CleanUp so no
                // further presses arrive.
                if (_sTreasure.IsFull())
                {
                    UserInput.Disable();
                    CleanUp();
                    StateManager.GoToState(3);
                }
                else
                {
                    AudioManager.PlaySfx(_correctSfx, .5f, false, false);

                    // An empty _prevLetter means no target change is being announced.
                    if (string.IsNullOrEmpty(_prevLetter))
                    {
                        // Stopped on this sequence clears _prevLetter, which ends the grace period
                        // for the old letter when the announcement finishes.
                        AudioSequence interrupt = new AudioSequence();
                        interrupt.Stopped += correctSeq_Stopped;

                        if (text == _currLetterSet.TargetLetter)
                        {
                            // GetLetterSet stores the old target in _prevLetter before choosing
                            // the new set, and _lg3_9 is rebuilt next so it names the new letter.
                            _currLetterSet = GetLetterSet();

                            //initialize new target letter + distractors audios so they can be played
                            InitializeBubblePressAudio();

                            // After the first correct press only the new letter is spoken. On the
                            // first correct press (_correctClicks is 1) the full LG3_9, letter,
                            // LG3_9b prompt plays, and it is also stored as the last instruction.
                            if (_correctClicks > 1)
                            {
                                interrupt.Audios.Add(_letterAudios[_currLetterSet.TargetAudio]);
                            }
                            else
                            {
                                interrupt.Audios.AddRange(_lg3_9);
                            }
                            AudioManager.Play(interrupt, false);
                            AudioManager.SetLastInstruction(new AudioSequence(_lg3_9));
                        }
                        else
                        {
                            AudioManager.Play(interrupt, false);
                        }

                    }
                    else
                    {
                        // Here a previous target is still set, because an earlier change's
                        // announcement has not stopped yet.
                        AudioSequence interrupt = new AudioSequence();
                        interrupt.Stopped += correctSeq_Stopped;

                        // Pressing the new target again moves to yet another set, with the same
                        // short-or-full announcement rule as above.
                        if (text == _currLetterSet.TargetLetter)
                        {
                            _currLetterSet = GetLetterSet();

                            //initialize new target letter + distractors audios so they can be played
                            var audios = new IAudio[]
                                {
                                    _lg39, _letterAudios[_currLetterSet.TargetAudio],
                                     _lg3_9B
                                };
                            if (_correctClicks > 1)
                            {
                                interrupt.Audios.Add(_letterAudios[_currLetterSet.TargetAudio]);
                            }
                            else
                            {
                                interrupt.Audios.AddRange(audios);
                            }
                            AudioManager.Play(interrupt, false);
                            AudioManager.SetLastInstruction(new AudioSequence(audios));
                        }
                    }
                }
            }
            else
            {
                // A miss grays only the pressed bubble's letter, leaves the bubble on screen, and
                // plays the incorrect sound followed by the prompt.
                txt.Gray();
                _sTreasure.Incorrect();

                AudioManager.Play(
                    IncorrectAudioSequence, false);
            }
        }

        /// <summary>
        /// Builds the three-part prompt array from the current target's audio; it needs
        /// _currLetterSet and a matching _letterAudios entry.
        /// </summary>
        protected virtual void InitializeBubblePressAudio()
        {
            _lg3_9 = new IAudio[]
                                        {
                                            _lg39, _letterAudios[_currLetterSet.TargetAudio],
                                            _lg3_9B
                                        };
        }

        /// <summary>
        /// Miss sequence: the incorrect sound, then the same three-part prompt.
        /// </summary>
        protected virtual void InitializeIncorrectPressAudio()
        {
            IncorrectAudioSequence = new AudioSequence(new IAudio[]
                                        {
                                            _incorrectSfx, _lg39, _letterAudios[_currLetterSet.TargetAudio],
                                            _lg3_9B
                                        });
        }

        /// <summary>
        /// Clearing _prevLetter to "" ends the old-letter grace period and makes the next correct
        /// press take the empty-_prevLetter path.
        /// </summary>
        private void correctSeq_Stopped(object sender, AudioSequenceEventArgs e)
        {
            _prevLetter = "";
        }

        /// <summary>
        /// Finds the creature that owns the finished pop, hides the pop, stops the bubble's upward
        /// move and stops the pop. The creature can be Waiting again once its bubble is hidden.
        /// </summary>
        private void BubblePopCompleted(object sender, EventArgs e)
        {
            var popAnim = (IAnimation)sender;
            var creature = _sCreatures.First(c => c.BubblePopAnim == popAnim);
            var bubble = creature.BubbleGraphic;

            popAnim.Visible = false;
            //need to stop the movement of the bubble graphic the creature has
            bubble.StopMovement();
            // Stop the pop animation
            popAnim.Stop();
        }

        /// <summary>
        /// Resets the end-of-game menu, interrupts audio, empties the treasure and counts another
        /// play. It reloads the outro if State 3 disposed of it, then re-enters State 1 at
        /// interaction 4 to repeat the click instructions and restart the timers. The letter set
        /// and the correct-press count carry over.
        /// </summary>
        public override void OnPlayAgainButton()
        {
            base.OnPlayAgainButton();

            UserInput.Disable();
            TimeOutManager.Stop();
            NavBar.DisableButton(NavBarButton.PlayAgain, true);
            NavBar.DisableButton(NavBarButton.SeeResults, true);
            NavBar.LegacyHide(false);

            // Interrupting audio stops any closing line that is still playing before the
            // instructions restart.
            AudioManager.InterruptAudioSequence();

            // Reset the gold
            _sTreasure.Reset();

            // In play again we are going to skip video and go back to state 1
            _timesThrough++;

            // State 3 sets _outroVid to null after playing it, so a win in the next play needs a
            // fresh download.
            if (_outroVid == null)
            {
                _outroVid = InitializeVideo("outro_anim", null, false);
                _vidWait = _outroVid.Download();
            }

            // Jumping to interaction 4 skips media creation and handler wiring, which interactions
            // 0 and 1 already did and which would otherwise attach duplicate handlers.
            StateManager.GoToState(1);
            StateManager.GoToInteraction(4);
        }

        #region Creature
        /// <summary>
        /// Groups one creature's animation with its bubble, pop animation and letter text. The
        /// constructor parents the bubble to the creature, and the pop and text to the bubble, so
        /// moving the creature or bubble carries its children with it.
        /// </summary>
        public class Creature
        {
            public IAnimation CreatureAnim;
            public string CreatureName;
            public IGraphic BubbleGraphic;
            public IAnimation BubblePopAnim;
            public IText BubbleText;
            public int CreatureIndex;

            /// <summary>
            /// A creature may blow only when its bubble is hidden, its pop is not playing and its
            /// own animation is idle.
            /// </summary>
            public bool Waiting
            {
                get
                {
                    return !BubbleGraphic.ElementVisible &&
                        !BubblePopAnim.IsPlaying &&
                        !CreatureAnim.IsPlaying;
                }
            }

            public Point Location
            {
                get { return CreatureAnim.Location; }
                set { CreatureAnim.Location = value; }
            }

            public bool Loop
            {
                get { return CreatureAnim.Loop; }
                set { CreatureAnim.Loop = value; }
            }

            public Creature(IAnimation creature, IGraphic bubble, IAnimation bubblePop, IText bubbleText, int index)
            {
                CreatureAnim = creature;
                CreatureName = CreatureAnim.MediaName;
                BubbleGraphic = bubble;
                BubblePopAnim = bubblePop;
                BubbleText = bubbleText;

                // The parenting order sets the coordinate frames: bubble offsets are relative to
                // the creature, and the pop at (0,0) and the centred text are relative to the
                // bubble.
                BubbleGraphic.ChangeParentTo(CreatureAnim);
                BubblePopAnim.ChangeParentTo(BubbleGraphic);
                BubbleText.ChangeParentTo(BubbleGraphic);

                BubbleGraphic.ElementVisible = false;
                CreatureIndex = index;

                // Bubbles (40 to 44) draw above all creatures (30 to 34), and both draw above the
                // gold (20) and chest front (25).
                BubbleGraphic.ZIndex = 40 + index;
                CreatureAnim.ZIndex = 30 + index;
            }
        }
        #endregion
    }
}
