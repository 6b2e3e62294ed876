/*
 * A sound-and-button sequence game: the buttons are labelled with dataset text, a growing prefix
 * of a pattern is played as spoken sounds, and the player repeats it by pressing buttons in order.
 * Each method runs one step per StateManager.Interaction value. The flow is IntroPart1 →
 * LightUpPart1 → IntroPart2 → Listen → Play, then CheckPattern sends play back to Play, on to
 * Listen with a longer prefix, or to Win or Incorrect. Win and Incorrect both call
 * IsThereMorePatterns, which moves to the next of the four patterns through a light show, or
 * finishes through LightUpPart2 and End, where the score is recorded. The shared counters
 * _pattern, _target, _clickCount and _textButtonSet tie these steps together. When DatasetNum is
 * 5, a three-button layout with no green button is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix.DynamicDataPOCOs;
using AudioType = ValneRex.Enum.AudioType;

namespace SelvoVel.SilabasPracticaAvanzada
{
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Imagination)]
    [ProductFeature(Product.LanvaniaCreate)]
    public class SilabasPracticaAvanzada : Activity
    {
        #region States
        /// <summary>
        /// Numeric state ids, used both by the [State] attributes on the state methods and by
        /// StateManager.GoToState calls.
        /// </summary>
        protected const int IntroPart1 = 1;
        protected const int IntroPart2 = 2;
        protected const int LightUpPart1 = 3;
        protected const int Listen = 4;
        protected const int Play = 5;
        protected const int Incorrect = 6;
        protected const int LightUpPart2 = 7;
        protected const int End = 8;
        protected const int Win = 9;
        #endregion

        #region Fields
        /// <summary>
        /// Passed to TimeOutManager.Start at the end of Listen and on every entry to Play, so each
        /// press restarts the wait.
        /// </summary>
        private const int TIMEOUT = 7000;

        private const int numOfQuestions = 4;
        /// <summary>
        /// Dataset rows for this activity. Data[0]..Data[3] must all exist, because the pattern
        /// list reads four rows and the second button set reads Data[3].
        /// </summary>
        private readonly SilabasPracticaAvanzadaDatasetData _data;

        private IButtonSprite _redButton;
        private IButtonSprite _yellowButton;
        private IButtonSprite _blueButton;
        private IButtonSprite _greenButton;

        /// <summary>
        /// Highest pattern index the player must reproduce in the current round. Round n plays and
        /// checks entries 0..n, so 0 means one entry.
        /// </summary>
        private int _target = 0;
        /// <summary>
        /// Row of _patternList currently being played, from 0 to _patternList.Count - 1.
        /// </summary>
        private int _pattern = 0;
        /// <summary>
        /// Selects which inner list of _buttonTextList and _buttonSoundsList is active. It switches
        /// from 0 to 1 at pattern 2 when DatasetNum is 6 or less.
        /// </summary>
        private int _textButtonSet = 0;
        /// <summary>
        /// Counts extra passes of a light-up state. 0 means the sequence replays once more, and 1
        /// means move on, so each light show runs twice.
        /// </summary>
        private int _repeatLights = 0;
        /// <summary>
        /// Presses made so far in the current round. It doubles as the index of the next expected
        /// pattern entry.
        /// </summary>
        private int _clickCount = 0;
        /// <summary>
        /// _firstTime and _secondTime make the _instruct2 prompt precede the pattern on the first
        /// two Listen passes after a reset. Incorrect sets _firstTime again.
        /// </summary>
        private bool _firstTime = true;
        private bool _secondTime = false;
        /// <summary>
        /// Set once all patterns are done, so that LightUpPart2 leads to End instead of IntroPart2.
        /// </summary>
        private bool _endTime = false;

        /// <summary>
        /// Four rows, one per dataset row, each holding eight target strings that are matched
        /// against button text.
        /// </summary>
        private List<List<String>> _patternList;
        /// <summary>
        /// Outer index is the button set (_textButtonSet) and inner index is the button position:
        /// red 0, yellow 1, blue 2, green 3. The position must line up with the index passed to
        /// CheckPattern and with _buttonSoundsList.
        /// </summary>
        private List<List<IText>> _buttonTextList;
        /// <summary>
        /// Parallel to _buttonTextList, so the sound at [set][i] belongs to the text at [set][i].
        /// </summary>
        private List<List<IAudio>> _buttonSoundsList;

        /// <summary>
        /// Sounds for the current round, built in Listen. Its Count (_target + 1) also decides
        /// timeout and Listen-button behaviour.
        /// </summary>
        private List<IAudio> _audioPattern;

        private IAudio _incorrectAudio;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _redTone;
        private IAudio _yellowTone;
        private IAudio _blueTone;
        private IAudio _greenTone;
        private IAudio _instruct5;
        private IAudio _greatJob;
        private IAudio _title;
        private IAudio _winningTone;
        private IAudio _letsgo;

        /// <summary>
        /// Incremented at most once per pattern, for a correct first press right after a light
        /// show.
        /// </summary>
        private short _numCorrect;
        /// <summary>
        /// Set to _patternList.Count (four) in IntroPart1, and stored with _numCorrect as the score
        /// pair in End.
        /// </summary>
        private short _numPossible;

        private IGraphic _background;
        private IGraphic _splashScreen;
        /// <summary>
        /// Outline graphic shown at the origin while audio plays and moved off-screen to hide it.
        /// </summary>
        private IGraphic _buttonGlow;

        /// <summary>
        /// Set by each light-up state and cleared by the first correct press in CheckPattern, which
        /// limits _numCorrect to one point per pattern.
        /// </summary>
        private bool _beginningSequence;

        /// <summary>
        /// Skill name mapped to {correct, possible}, filled once in End and handed to
        /// SetPercentageScoresData.
        /// </summary>
        private readonly Dictionary<string, short[]> _scoringData;

        #endregion

        #region Constructor

        public SilabasPracticaAvanzada(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // Loads the dataset for the current DataSet through the dynamic data provider. Every
            // later setup method reads _data.
            _data = new SilabasPracticaAvanzadaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _scoringData = new Dictionary<string, short[]>();
        }

        #endregion
        #region "Test" Getters
        /// <summary>
        /// Read-only protected access to private state, so a subclass can inspect buttons, lists
        /// and counters.
        /// </summary>
        protected IButtonSprite test_redButton
        {
            get { return _redButton; }
        }
        protected IButtonSprite test_yellowButton
        {
            get { return _yellowButton; }
        }
        protected IButtonSprite test_blueButton
        {
            get { return _blueButton; }
        }
        protected IButtonSprite test_greenButton
        {
            get { return _greenButton; }
        }
        protected List<List<String>> test_patternList
        {
            get { return _patternList; }
        }
        protected List<List<IText>> test_buttonTextList
        {
            get { return _buttonTextList; }
        }
        protected int test_pattern
        {
            get { return _pattern; }
        }
        protected int test_textButtonSet
        {
            get { return _textButtonSet; }
        }
        protected int test_clickCount
        {
            get { return _clickCount; }
        }
        #endregion
        #region States Methods

        #region IntroPart1 State

        /// <summary>
        /// Loads assets, lays out the screen and wires button handlers over several interactions,
        /// then fades the splash and starts the first light show.
        /// </summary>
        [State(IntroPart1)]
        public void IntroPart1_State()
        {
            switch (StateManager.Interaction)
            {
                // Buttons must exist before their highlight graphics are attached in the next
                // step, and text must exist before sounds are looked up by position.
                case 0: // Start of State
                    InitIntroGraphics();
                    InitButtonsPart1();
                    PopulateButtonTextList();
                    PopulateButtonSounds();
                    InitIntroAudio();
                    break;

                // Attaches the depressed and highlight graphics to the sprites created in the
                // previous interaction.
                case 1:
                    InitButtonsPart2();
                    break;

                // Styles and lays out what was loaded. The pattern list is built here, after the
                // text list, from the same dataset rows.
                case 2:
                    SetUpIntroGraphics();
                    SetUpButtons();
                    SetUpButtonText();
                    PopulatePatternList();
                    break;

                // Handlers are subscribed only here, once per activity. Re-entering this case
                // would add duplicate handlers and double-count presses.
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_title));
                    EnableButtons();
                    ClickedRedButton();
                    ClickedYellowButton();
                    ClickedGreenButton();
                    ClickedBlueButton();
                    break;

                case 4:
                    // Fixed at four patterns, because PopulatePatternList always adds four rows.
                    _numPossible = (short)_patternList.Count;
                    StateManager.WaitFor(_splashScreen.FadeOut(1000, 0));
                    break;

                case 5:
                    // The splash is disposed only after its fade finishes, because case 4 waited
                    // on FadeOut.
                    _splashScreen.Dispose();
                    StateManager.GoToState(LightUpPart1);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region IntroPart2 State

        /// <summary>
        /// Pauses, shows the glow and plays the _instruct1 prompt, then hands over to Listen.
        /// </summary>
        [State(IntroPart2)]
        public void IntroPart2_State()
        {
            switch (StateManager.Interaction)
            {
                case 0: // Start of the State, runs once
                    // Give the layout a moment before the prompt starts.
                    StateManager.WaitFor(Delay(1500));
                    break;

                case 1:
                    // Glow shows while the instruction plays. Listen hides it again once its own
                    // audio ends.
                    ShowAudioButtonHighlight();
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;

                case 2:
                    StateManager.GoToState(Listen);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region LightUpPart1 State

        /// <summary>
        /// Lights the first-set light show (red, green or blue, blue, yellow, yellow) with each
        /// button's tone, twice, with input disabled. It then shows the button text and goes to
        /// IntroPart2.
        /// </summary>
        [State(LightUpPart1)]
        public void LightUpPart1_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Marks the start of a pattern, so the next correct first press can score.
                    _beginningSequence = true;
                    DisableUserInput();

                    _redButton.Highlight();
                    AudioManager.Play(_redTone);
                    StateManager.WaitFor(Delay(100));
                    break;

                case 1:
                    _redButton.Unhighlight();

                    // The three-button layout has no green sprite or tone, so blue stands in for
                    // it.
                    if (_data.DatasetNum == 5)
                    {
                        _blueButton.Highlight();
                        AudioManager.Play(_blueTone);
                    }
                    else
                    {
                        _greenButton.Highlight();
                        AudioManager.Play(_greenTone);
                    }

                    StateManager.WaitFor(Delay(100));
                    break;

                case 2:
                    // Turns off whichever button case 1 lit before lighting blue. With DatasetNum
                    // 5 this turns blue off and immediately back on.
                    if (_data.DatasetNum == 5)
                    {
                        _blueButton.Unhighlight();
                    }
                    else
                    {
                        _greenButton.Unhighlight();
                    }
                    _blueButton.Highlight();
                    AudioManager.Play(_blueTone);
                    StateManager.WaitFor(Delay(100));
                    break;

                case 3:
                    _blueButton.Unhighlight();

                    _yellowButton.Highlight();
                    AudioManager.Play(_yellowTone);
                    StateManager.WaitFor(Delay(100));
                    break;

                // Yellow is lit a second time without being turned off in between, and case 5 ends
                // it.
                case 4:
                    _yellowButton.Highlight();
                    AudioManager.Play(_yellowTone);
                    StateManager.WaitFor(Delay(100));
                    break;

                case 5:
                    _yellowButton._Unhighlight();
                    break;

                case 6:
                    // First pass: _repeatLights goes from 0 to 1 and the state restarts. Second
                    // pass: text is placed and play continues. The counter is reset only in
                    // IsThereMorePatterns.
                    if (_repeatLights < 1)
                    {
                        _repeatLights++;
                        StateManager.GoToState(LightUpPart1);
                    }
                    else
                    {
                        PositionTextOnButtons();
                        StateManager.GoToState(IntroPart2);
                    }

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region LightUpPart2 State

        /// <summary>
        /// Second-set light show (green or blue, red, blue, yellow, red), run twice like
        /// LightUpPart1. It also serves as the closing show before End once _endTime is set.
        /// </summary>
        [State(LightUpPart2)]
        public void LightUpPart2_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _beginningSequence = true;
                    DisableUserInput();

                    if (_data.DatasetNum == 5)
                    {
                        _blueButton.Highlight();
                        AudioManager.Play(_blueTone);
                    }
                    else
                    {
                        _greenButton.Highlight();
                        AudioManager.Play(_greenTone);
                    }
                    StateManager.WaitFor(Delay(100));
                    break;

                case 1:
                    if (_data.DatasetNum == 5)
                    {
                        _blueButton.Unhighlight();
                    }
                    else
                    {
                        _greenButton.Unhighlight();
                    }
                    _redButton.Highlight();
                    AudioManager.Play(_redTone);
                    
                    StateManager.WaitFor(Delay(100));
                    break;

                case 2:
                    _redButton.Unhighlight();
                    _blueButton.Highlight();
                    AudioManager.Play(_blueTone);

                    StateManager.WaitFor(Delay(100));
                    break;

                case 3:
                    _blueButton.Unhighlight();

                    _yellowButton.Highlight();
                    AudioManager.Play(_yellowTone);
                    StateManager.WaitFor(Delay(100));
                    break;

                case 4:
                    _yellowButton.Unhighlight();

                    _redButton.Highlight();
                    AudioManager.Play(_redTone);
                    StateManager.WaitFor(Delay(100));
                    break;

                case 5:
                    _redButton.Unhighlight();
                    break;

                case 6:
                    // The repeat check comes first, so even the closing show runs twice before
                    // End. Otherwise the current set's text is placed and the intro prompt plays
                    // again.
                    if (_repeatLights < 1)
                    {
                        _repeatLights++;
                        StateManager.GoToState(LightUpPart2);
                    }
                    else if (_endTime)
                    {
                        StateManager.GoToState(End);
                    }
                    else
                    {
                        PositionTextOnButtons();
                        StateManager.GoToState(IntroPart2);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Listen State

        /// <summary>
        /// Plays the prefix of the current pattern up to _target, sometimes after an instruction
        /// prompt, then starts the timer and enters Play.
        /// </summary>
        [State(Listen)]
        public void Listen_State()
        {
            switch (StateManager.Interaction)
            {
                case 0: // Start of the State, runs once
                    DisableUserInput(true);
                    StateManager.WaitFor(Delay(100));
                    // After the first pass, a second wait is queued, giving a longer pause before
                    // later rounds.
                    if (!_firstTime)
                    {
                        StateManager.WaitFor(Delay(1400));
                    }
                    
                    break;

                case 1:
                    ShowAudioButtonHighlight();
                    AudioSequence audioSequence = new AudioSequence();
                    _audioPattern = GetPatternToPlay();

                    // audioSequence is replaced in both branches, so the instance created above is
                    // never played.
                    if (_secondTime || _firstTime)
                    {
                        List<IAudio> sequence = new List<IAudio>();
                        sequence.Add(_instruct2);
                        sequence.AddRange(_audioPattern);
                        audioSequence = new AudioSequence(sequence.ToArray());
                    }
                    else
                        audioSequence = new AudioSequence(_audioPattern.ToArray());

                    // Advances the prompt flags: first → second → neither. Only Incorrect resets
                    // them, so a pattern reached through Win gets no prompt.
                    if (_firstTime)
                    {
                        _firstTime = false;
                        _secondTime = true;
                    }
                    else if (_secondTime)
                        _secondTime = false;

                    // For a single-entry round, the replayable last instruction is the full
                    // sequence and the Listen nav button is enabled. For longer rounds, replaying
                    // gives the incorrect sound instead.
                    if (_audioPattern.Count == 1)
                    {
                        AudioManager.SetLastInstruction(audioSequence);
                        NavBar.EnableButton(NavBarButton.Listen, false);
                    }
                    else
                        AudioManager.SetLastInstruction(_incorrectAudio);

                    StateManager.WaitFor(AudioManager.Play(audioSequence));
                    break;

                case 2:
                    // The timer starts here and again on every Play entry. Only Play's handler
                    // reacts when it fires.
                    TimeOutManager.Start(TIMEOUT);
                    HideAudioButtonHighlight();
                    StateManager.GoToState(Play);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Play State

        /// <summary>
        /// Opens input for presses and restarts the timer. It is re-entered after every correct
        /// press that does not finish the round.
        /// </summary>
        [State(Play)]
        public void Play_State()
        {
            switch (StateManager.Interaction)
            {
                case 0: // Start of the State, runs once
                    // Allows input for 15000, longer than TIMEOUT, so the 7000 timeout normally
                    // fires first.
                    EnableUserInput(15000);
                    TimeOutManager.Start(TIMEOUT);
                    // The Listen nav button is disabled only for rounds longer than one entry,
                    // matching the last-instruction choice in Listen.
                    if (_audioPattern.Count > 1)
                    {
                        NavBar.DisableButton(NavBarButton.Listen, true);
                        NavBar.LegacyShow(false, true);
                    }

                    break;

                case 1:
                    // Unsubscribing before subscribing keeps exactly one handler attached, even
                    // though Play is entered many times.
                    TimeOutManager.TimedOut -= TimeOutManagerOnTimedOut;
                    TimeOutManager.TimedOut += TimeOutManagerOnTimedOut;
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Incorrect State

        /// <summary>
        /// Plays the incorrect sound, then abandons the current pattern and moves on. A wrong press
        /// or a timeout never retries the same pattern.
        /// </summary>
        [State(Incorrect)]
        public void Incorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0: // Start of the State, runs once
                    DisableUserInput();
                    AudioManager.Play(_incorrectAudio);
                    StateManager.WaitFor(Delay(1500));
                    break;

                case 1:
                    // Restores the two-prompt start for whichever pattern comes next.
                    _firstTime = true;
                    IsThereMorePatterns();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Win State

        /// <summary>
        /// Flashes all buttons with the winning tone after a full pattern is reproduced, then moves
        /// to the next pattern or the finish.
        /// </summary>
        [State(Win)]
        public void Win_State()
        {
            switch (StateManager.Interaction)
            {
                case 0: // Start of the State, runs once
                    DisableUserInput();
                    StateManager.WaitFor(Delay(500));
                    break;

                case 1:
                    LightUpAllButtons();
                    StateManager.WaitFor(AudioManager.PlaySfx(_winningTone, 0.5f));
                    break;

                case 2:
                    LightOffAllButtons();
                    // Buttons must be unlit before IsThereMorePatterns starts the next light show.
                    IsThereMorePatterns();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region End State

        /// <summary>
        /// Records the score, then lights all buttons and prompts the player to press the Let's Go
        /// button to leave.
        /// </summary>
        [State(End)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                case 0: // Start of the State, runs once
                    DisableUserInput();
                    // Removed so that a pending timeout cannot send the activity back to Incorrect
                    // after scoring.
                    TimeOutManager.TimedOut -= TimeOutManagerOnTimedOut;
                    var scoreData = new short[] { _numCorrect, _numPossible };
                    // The score is keyed by the first row's skill name. If the key already exists,
                    // the earlier pair is kept.
                    if (!_scoringData.ContainsKey(_data.Data[0].SkillName))
                    {
                        _scoringData.Add(_data.Data[0].SkillName, scoreData);
                    }
                    SetPercentageScoresData(_scoringData);

                    LoggingManager.Debug("END STATE!");
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 1:
                    LightUpAllButtons();
                    // The Let's Go prompt is _letsgo, the SPA_instruct_6 asset whose start and
                    // stop events toggle the LetsGo flashing below.
                    AudioManager.Play(new AudioSequence(_instruct5, _letsgo));
                    AudioManager.SetLastInstruction(_letsgo);
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    // Game buttons are disabled while input is re-enabled, so only the nav bar
                    // responds. Green exists only outside dataset 5.
                    _redButton.Disable();
                    _yellowButton.Disable();
                    _blueButton.Disable();
                    if (_data.DatasetNum != 5)
                        _greenButton.Disable();
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region State Functions

        /// <summary>
        /// Runs when the Play timer expires. A single-entry round keeps waiting, and any longer
        /// round counts as wrong.
        /// </summary>
        private void TimeOutManagerOnTimedOut(object sender, TimedOutEventArgs timedOutEventArgs)
        {
            if (_audioPattern.Count != 1)
            {
                StateManager.GoToState(Incorrect);
            }
        }

        /// <summary>
        /// Maps each pattern entry 0.._target to the sound of the button showing the same text in
        /// the current set. For example, _target 2 yields three sounds for entries 0, 1 and 2.
        /// </summary>
        private List<IAudio> GetPatternToPlay()
        {
            List<IAudio> pattern = new List<IAudio>();
            for (int i = 0; i <= _target; i++)
            {
                String str = _patternList[_pattern][i];
                int index = -1;
                // There is no early exit, so if two buttons share the text, the last match is
                // used.
                for (int j = 0; j < _buttonTextList[_textButtonSet].Count; j++)
                    if (_buttonTextList[_textButtonSet][j].GetText().Equals(str))
                        index = j;
                // Each entry must match some button text. Otherwise index stays -1 and the list
                // indexer throws.
                pattern.Add(_buttonSoundsList[_textButtonSet][index]);
            }
            return pattern;
        }

        /// <summary>
        /// Scores one press at button position clickedButton against the expected entry at
        /// _clickCount, then chooses the next state.
        /// </summary>
        private void CheckPattern(int clickedButton)
        {
            // Presses beyond the current round are ignored. After the final press of a pattern,
            // _clickCount stays at _target + 1 until IsThereMorePatterns resets it.
            if (_clickCount <= _target)
            {
                String str = _patternList[_pattern][_clickCount];
                String text = _buttonTextList[_textButtonSet][clickedButton].GetText();
                _clickCount++;

                // The point is awarded only when _clickCount has just become 1 and no point was
                // taken since the last light show.
                if (text.Equals(str))
                    if (_clickCount == 1 && _beginningSequence)
                    {
                        _numCorrect++;
                        _beginningSequence = false;
                    }


                // With eight targets, the pattern is won when round _target 7 receives its eighth
                // press. A full pattern therefore takes 1+2+…+8 = 36 correct presses.
                if (_clickCount == (_target + 1) && _target == (_patternList[_pattern].Count - 1))
                    StateManager.GoToState(Win);
                else if (_clickCount == (_target + 1))
                {
                    // Round complete but pattern not finished. The next round begins one entry
                    // longer, for example from 2 presses to 3.
                    _clickCount = 0;
                    _target++;
                    StateManager.GoToState(Listen);
                }
                else
                {
                    // Mid-round: re-entering Play restarts the timeout for the next press.
                    StateManager.GoToState(Play);
                }

                // A wrong press still went through the branch above, so counters may already have
                // moved. Incorrect is then requested after that transition.
                if (!text.Equals(str))
                    StateManager.GoToState(Incorrect);
            }
        }

        /// <summary>
        /// Moves to the next pattern with fresh counters and picks the light show for the active
        /// button set, or, after the last pattern, starts the closing show that leads to End.
        /// </summary>
        private void IsThereMorePatterns()
        {
            // With four rows, this advances through patterns 1, 2 and 3. Finishing pattern 3 takes
            // the else branch.
            if (_pattern < _patternList.Count - 1)
            {
                _pattern++;
                _target = 0;
                _clickCount = 0;
                _repeatLights = 0;

                // The second text set exists only when DatasetNum is 6 or less, so only then do
                // patterns 2 and 3 switch to it. _textButtonSet must be set first, because
                // ClearCurrentTextOnButtons hides set _textButtonSet - 1.
                if (_pattern == 2 && _data.DatasetNum <= 6)
                {
                    _textButtonSet = 1;
                    ClearCurrentTextOnButtons();
                }
                
                // Set 0 uses the LightUpPart1 show and set 1 the LightUpPart2 show.
                if (_textButtonSet == 0)
                    StateManager.GoToState(LightUpPart1);
                else if (_textButtonSet == 1)
                    StateManager.GoToState(LightUpPart2);
            }
            else
            {
                // Resetting the counter lets the closing LightUpPart2 run its two passes.
                _repeatLights = 0;
                _endTime = true;
                StateManager.GoToState(LightUpPart2);
            }
        }

        #endregion
        #endregion
        #region Button Press Functions

        /// <summary>
        /// Each handler plays its button's tone and passes the button's fixed position to
        /// CheckPattern. The position must match the text index order set in
        /// PopulateButtonTextList.
        /// </summary>
        private void ClickedRedButton()
        {
            _redButton.Pressed += (sender, args) => // Red Button 
                                  {
                                      AudioManager.PlaySfx(_redTone, 0.5f);
                                      CheckPattern(0);
                                  };
        }

        private void ClickedYellowButton()
        {
            _yellowButton.Pressed += (sender, args) => // Yellow Button 
                                     {
                                         AudioManager.PlaySfx(_yellowTone, 0.5f);
                                         CheckPattern(1);
                                     };
        }

        private void ClickedBlueButton()
        {
            _blueButton.Pressed += (sender, args) => // Blue Button 
                                   {
                                       AudioManager.PlaySfx(_blueTone, 0.5f);
                                       CheckPattern(2);
                                   };
        }

        private void ClickedGreenButton()
        {
            // No green sprite exists in the three-button layout, so no handler is attached.
            if (_data.DatasetNum != 5)
            {
                _greenButton.Pressed += (sender, args) => // Green Button 
                                      {
                                          AudioManager.PlaySfx(_greenTone, 0.5f);
                                          CheckPattern(3);
                                      };
            }
        }
        #endregion
        #region Sprite Methods

        /// <summary>
        /// Hides the pressed and highlight overlays and places every button and overlay.
        /// Three-button overlays sit 15 left and 15 up from their buttons, while four-button
        /// overlays share the button location.
        /// </summary>
        private void SetUpButtons()
        {
            _redButton.ButtonHighlight.Visible = false;
            _yellowButton.ButtonHighlight.Visible = false;
            _blueButton.ButtonHighlight.Visible = false;

            _redButton.ButtonDepressed.Visible = false;
            _yellowButton.ButtonDepressed.Visible = false;
            _blueButton.ButtonDepressed.Visible = false;

            // Three-button layout: buttons at x 30, 283 and 538, about 254 apart. The four-button
            // layout steps by 191, from x 10 to 583.
            if (_data.DatasetNum == 5)
            {
                _redButton.Location = new Point(30, 27);
                _yellowButton.Location = new Point(283, 27);
                _blueButton.Location = new Point(538, 27);

                _redButton.ButtonDepressed.Location = new Point(15, 12);
                _yellowButton.ButtonDepressed.Location = new Point(269, 12);
                _blueButton.ButtonDepressed.Location = new Point(523, 12);

                _redButton.ButtonHighlight.Location = new Point(15, 12);
                _yellowButton.ButtonHighlight.Location = new Point(269, 12);
                _blueButton.ButtonHighlight.Location = new Point(523, 12);
            }
            else
            {
                // The green overlays exist only in the four-button layout.
                _greenButton.ButtonHighlight.Visible = false;
                _greenButton.ButtonDepressed.Visible = false;

                _redButton.Location = new Point(10, 10);
                _yellowButton.Location = new Point(201, 10);
                _blueButton.Location = new Point(392, 10);
                _greenButton.Location = new Point(583, 10);

                _redButton.ButtonDepressed.Location = new Point(10, 10);
                _yellowButton.ButtonDepressed.Location = new Point(201, 10);
                _greenButton.ButtonDepressed.Location = new Point(583, 10);
                _blueButton.ButtonDepressed.Location = new Point(392, 10);

                _redButton.ButtonHighlight.Location = new Point(10, 10);
                _yellowButton.ButtonHighlight.Location = new Point(201, 10);
                _greenButton.ButtonHighlight.Location = new Point(583, 10);
                _blueButton.ButtonHighlight.Location = new Point(392, 10);
            }
        }

        /// <summary>
        /// Places the background and splash at the origin. ZIndex 3 keeps the splash above the glow
        /// at 2 until the splash fades.
        /// </summary>
        private void SetUpIntroGraphics()
        {
            _background.Location = new Point();
            _splashScreen.Location = new Point();

            _splashScreen.ZIndex = 3;
            _buttonGlow.ZIndex = 2;
        }

        /// <summary>
        /// Creates the button sprites for the layout chosen by DatasetNum. Green is created only
        /// outside dataset 5, and EnableButtons relies on that by checking for null.
        /// </summary>
        private void InitButtonsPart1()
        {
            if (_data.DatasetNum == 5)
            {
                _redButton = InitializeButtonSprite("SPA_red_3btn");
                _yellowButton = InitializeButtonSprite("SPA_yellow_3btn");
                _blueButton = InitializeButtonSprite("SPA_blue_3btn");
            }
            else
            {
                _redButton = InitializeButtonSprite("SPA_red");
                _yellowButton = InitializeButtonSprite("SPA_yellow");
                _blueButton = InitializeButtonSprite("SPA_blue");
                _greenButton = InitializeButtonSprite("SPA_green");
            }
        }

        /// <summary>
        /// The depressed and highlight overlays come from the same image asset, but each gets its
        /// own graphic instance.
        /// </summary>
        private void InitButtonsPart2()
        {
            if (_data.DatasetNum == 5)
            {
                _redButton.ButtonDepressed = InitializeGraphic("SPA_red_hi_3btn");
                _yellowButton.ButtonDepressed = InitializeGraphic("SPA_yellow_hi_3btn");
                _blueButton.ButtonDepressed = InitializeGraphic("SPA_blue_hi_3btn");

                _redButton.ButtonHighlight = InitializeGraphic("SPA_red_hi_3btn");
                _yellowButton.ButtonHighlight = InitializeGraphic("SPA_yellow_hi_3btn");
                _blueButton.ButtonHighlight = InitializeGraphic("SPA_blue_hi_3btn");
            }
            else
            {
                _redButton.ButtonDepressed = InitializeGraphic("SPA_red_hi");
                _yellowButton.ButtonDepressed = InitializeGraphic("SPA_yellow_hi");
                _greenButton.ButtonDepressed = InitializeGraphic("SPA_green_hi");
                _blueButton.ButtonDepressed = InitializeGraphic("SPA_blue_hi");

                _redButton.ButtonHighlight = InitializeGraphic("SPA_red_hi");
                _yellowButton.ButtonHighlight = InitializeGraphic("SPA_yellow_hi");
                _greenButton.ButtonHighlight = InitializeGraphic("SPA_green_hi");
                _blueButton.ButtonHighlight = InitializeGraphic("SPA_blue_hi");
            }
        }

        /// <summary>
        /// Loads prompts, sound effects and button tones. _letsgo loads SPA_instruct_6, the name
        /// the audio event handlers react to.
        /// </summary>
        private void InitIntroAudio()
        {
            _title = InitializeAudio("SPA_instruct_1", AudioType.Dialogue);
            _incorrectAudio = InitializeAudio("SPA_incorrect", AudioType.SFX);
            _instruct1 = InitializeAudio("SPA_instruct_2", AudioType.Instruction);
            _instruct2 = InitializeAudio("SPA_instruct_3", AudioType.Instruction);
            _greatJob = InitializeAudio("SPA_instruct_4", AudioType.Dialogue);
            _instruct5 = InitializeAudio("SPA_instruct_5", AudioType.Instruction);
            _winningTone = InitializeAudio("SPA_winning_tone", AudioType.SFX);
            _letsgo = InitializeAudio("SPA_instruct_6", AudioType.Instruction);

            _redTone = InitializeAudio("SPA_red_tone", AudioType.SFX);
            _yellowTone = InitializeAudio("SPA_yellow_tone", AudioType.SFX);
            _blueTone = InitializeAudio("SPA_blue_tone", AudioType.SFX);

            // The green tone exists only in the four-button layout, matching the green checks in
            // the light-up states and DisposeAll.
            if (_data.DatasetNum != 5)
                _greenTone = InitializeAudio("SPA_green_tone", AudioType.SFX);
        }

        /// <summary>
        /// Background and glow come in three-button or four-button variants, and the splash is
        /// shared.
        /// </summary>
        private void InitIntroGraphics()
        {
            if (_data.DatasetNum == 5)
            {
                _background = InitializeGraphic("SPA_background_3btn");
                _buttonGlow = InitializeGraphic("SPA_button_outline_3btn");
            }
            else
            {
                _background = InitializeGraphic("SPA_background");
                _buttonGlow = InitializeGraphic("SPA_button_outline");
            }

            _splashScreen = InitializeGraphic("SPA_splashscreen");
        }

        /// <summary>
        /// Green is enabled only if it was created in InitButtonsPart1.
        /// </summary>
        private void EnableButtons()
        {
            _redButton.Enable();
            _yellowButton.Enable();
            _blueButton.Enable();

            if (_greenButton != null)
                _greenButton.Enable();
        }

        /// <summary>
        /// Applies the same font, size, box and ZIndex 3 to every label in every set, whether or
        /// not that set is currently shown.
        /// </summary>
        private void SetUpButtonText()
        {
            for (int i = 0; i < _buttonTextList.Count; i++)
            {
                for (int j = 0; j < _buttonTextList[i].Count; j++)
                {
                    _buttonTextList[i][j].TextAlignment = TextAlignment.Center;
                    _buttonTextList[i][j].Resize(125, 110);
                    _buttonTextList[i][j].FontFamily = FontFamily.SansSerif;
                    _buttonTextList[i][j].FontSize = 90;
                    _buttonTextList[i][j].ZIndex = 3;
                }
            }
        }

        /// <summary>
        /// Moves the active set's labels onto the buttons at y 165. Their x positions follow the
        /// button spacing of the chosen layout.
        /// </summary>
        private void PositionTextOnButtons()
        {
            int index = _textButtonSet;
            if (_data.DatasetNum == 5)
            {
                _buttonTextList[index][0].Location = new Point(83, 165);
                _buttonTextList[index][1].Location = new Point(340, 165);
                _buttonTextList[index][2].Location = new Point(588, 165);
            }
            else
            {
                _buttonTextList[index][0].Location = new Point(50, 165);
                _buttonTextList[index][1].Location = new Point(245, 165);
                _buttonTextList[index][2].Location = new Point(430, 165);
                _buttonTextList[index][3].Location = new Point(625, 165);
            }
        }

        /// <summary>
        /// Parks the previous set's labels at (-1000, -1000), off-screen. It must be called only
        /// after _textButtonSet has been incremented.
        /// </summary>
        private void ClearCurrentTextOnButtons()
        {
            int index = _textButtonSet;
            _buttonTextList[index - 1][0].Location = new Point(-1000, -1000);
            _buttonTextList[index - 1][1].Location = new Point(-1000, -1000);
            _buttonTextList[index - 1][2].Location = new Point(-1000, -1000);
            if (_data.DatasetNum != 5)
                _buttonTextList[index - 1][3].Location = new Point(-1000, -1000);
        }

        /// <summary>
        /// Builds button labels from the dataset: set 0 from Data[0], and set 1 from Data[3] when
        /// DatasetNum is 6 or less. Button4 is added only for the four-button layout.
        /// </summary>
        private void PopulateButtonTextList()
        {
            _buttonTextList = new List<List<IText>>();
            _buttonTextList.Add(new List<IText>{
                InitializeText(_data.Data[0].Button1),
                InitializeText(_data.Data[0].Button2),
                InitializeText(_data.Data[0].Button3)
            });
            if (_data.DatasetNum != 5)
                _buttonTextList[0].Add(InitializeText(_data.Data[0].Button4));

            // Datasets above 6 get a single set, so _textButtonSet stays 0 for all four patterns.
            if (_data.DatasetNum <= 6)
            {
                _buttonTextList.Add(new List<IText>{
                    InitializeText(_data.Data[3].Button1),
                    InitializeText(_data.Data[3].Button2),
                    InitializeText(_data.Data[3].Button3)
                });
                if (_data.DatasetNum != 5)
                    _buttonTextList[1].Add(InitializeText(_data.Data[3].Button4));
            }
        }

        /// <summary>
        /// Builds four rows of eight targets from Data[0] through Data[3]. The round logic in
        /// CheckPattern relies on each row's Count being 8.
        /// </summary>
        private void PopulatePatternList()
        {
            _patternList = new List<List<String>>();

            int i = 0;
            List<string> row1 = new List<string>() 
            { 
                _data.Data[i].Target1,
                _data.Data[i].Target2, 
                _data.Data[i].Target3,
                _data.Data[i].Target4, 
                _data.Data[i].Target5,
                _data.Data[i].Target6, 
                _data.Data[i].Target7,
                _data.Data[i].Target8
            };

            i++;
            List<string> row2 = new List<string>() 
            { 
                _data.Data[i].Target1,
                _data.Data[i].Target2, 
                _data.Data[i].Target3,
                _data.Data[i].Target4, 
                _data.Data[i].Target5,
                _data.Data[i].Target6, 
                _data.Data[i].Target7,
                _data.Data[i].Target8
            };

            i++;
            List<string> row3 = new List<string>() 
            { 
                _data.Data[i].Target1,
                _data.Data[i].Target2, 
                _data.Data[i].Target3,
                _data.Data[i].Target4, 
                _data.Data[i].Target5,
                _data.Data[i].Target6, 
                _data.Data[i].Target7,
                _data.Data[i].Target8
            };

            i++;
            List<string> row4 = new List<string>() 
            { 
                _data.Data[i].Target1,
                _data.Data[i].Target2, 
                _data.Data[i].Target3,
                _data.Data[i].Target4, 
                _data.Data[i].Target5,
                _data.Data[i].Target6, 
                _data.Data[i].Target7,
                _data.Data[i].Target8
            };

            // Row order sets pattern order, and _numPossible counts these rows.
            _patternList.Add(row1);
            _patternList.Add(row2);
            _patternList.Add(row3);
            _patternList.Add(row4);
        }

        /// <summary>
        /// Loads one voiced sound per label. Each asset name is built from the label text and its
        /// position, so Button1 text X gives "SPA_target_X_1". The sets mirror
        /// PopulateButtonTextList.
        /// </summary>
        private void PopulateButtonSounds()
        {
            _buttonSoundsList = new List<List<IAudio>>();
            List<IAudio> firstRow = new List<IAudio>()
            {
                InitializeAudio("SPA_target_" + _data.Data[0].Button1 + "_1", AudioType.Dialogue),
                InitializeAudio("SPA_target_" + _data.Data[0].Button2 + "_2", AudioType.Dialogue),
                InitializeAudio("SPA_target_" + _data.Data[0].Button3 + "_3", AudioType.Dialogue)
            };

            _buttonSoundsList.Add(firstRow);
            if (_data.DatasetNum != 5)
                _buttonSoundsList[0].Add(InitializeAudio("SPA_target_" + _data.Data[0].Button4 + "_4", AudioType.Dialogue));

            if (_data.DatasetNum <= 6)
            {
                List<IAudio> secondRow = new List<IAudio>()
                {
                    InitializeAudio("SPA_target_" + _data.Data[3].Button1 + "_1", AudioType.Dialogue),
                    InitializeAudio("SPA_target_" + _data.Data[3].Button2 + "_2", AudioType.Dialogue),
                    InitializeAudio("SPA_target_" + _data.Data[3].Button3 + "_3", AudioType.Dialogue)
                };

                _buttonSoundsList.Add(secondRow);
                if (_data.DatasetNum != 5)
                    _buttonSoundsList[1].Add(InitializeAudio("SPA_target_" + _data.Data[3].Button4 + "_4", AudioType.Dialogue));
            }
        }
        #endregion
        #region Highlight Methods

        /// <summary>
        /// Lights every button that exists in the current layout. It is used for the Win flash and
        /// the End screen.
        /// </summary>
        private void LightUpAllButtons()
        {
            _redButton.Highlight();
            _yellowButton.Highlight();
            _blueButton.Highlight();

            if (_data.DatasetNum != 5)
                _greenButton.Highlight();
        }

        /// <summary>
        /// Counterpart of LightUpAllButtons, with the same dataset check for green.
        /// </summary>
        private void LightOffAllButtons()
        {
            _redButton.Unhighlight();
            _yellowButton.Unhighlight();
            _blueButton.Unhighlight();

            if (_data.DatasetNum != 5)
                _greenButton.Unhighlight();
        }

        /// <summary>
        /// Shows the glow by moving it to the origin. It is hidden by moving it off-screen rather
        /// than toggling visibility.
        /// </summary>
        private void ShowAudioButtonHighlight()
        {
            _buttonGlow.Location = Point.Origin;
        }

        /// <summary>
        /// Same off-screen coordinates as ClearCurrentTextOnButtons.
        /// </summary>
        private void HideAudioButtonHighlight()
        {
            _buttonGlow.Location = new Point(-1000, -1000);
        }
        #endregion

        #region Dispose Methods

        /// <summary>
        /// Disposes the listed audio, the background and every sound and label in both nested
        /// lists. Green's tone is disposed only when the layout created it.
        /// </summary>
        private void DisposeAll()
        {
            _incorrectAudio.Dispose();
            _instruct1.Dispose();
            _instruct2.Dispose();
            _redTone.Dispose();
            _yellowTone.Dispose();
            _blueTone.Dispose();
            _instruct5.Dispose();
            _greatJob.Dispose();
            _title.Dispose();
            _background.Dispose();

            for(int i = 0; i < _buttonSoundsList.Count; i++)
            {
                for(int j = 0; j < _buttonSoundsList[i].Count; j++)
                {
                    _buttonSoundsList[i][j].Dispose();
                }
            }
            for (int i = 0; i < _buttonTextList.Count; i++)
            {
                for (int j = 0; j < _buttonTextList[i].Count; j++)
                {
                    _buttonTextList[i][j].Dispose();
                }
            }

            if (_data.DatasetNum != 5)
                _greenTone.Dispose();
        }
        
        /// <summary>
        /// Releases assets before the base class handles the Let's Go button.
        /// </summary>
        public override void OnLetsGoButton()
        {
            DisposeAll();
            base.OnLetsGoButton();
        }

        /// <summary>
        /// Stops the LetsGo flashing once the SPA_instruct_6 prompt from End finishes playing.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            base.AudioManager_AudioStopped(sender, e);

            var name = e.Audio.AudioName;

            if (name != null)
            {
                switch (name)
                {
                    /* Let's go button */
                    case ("SPA_instruct_6"):
                        NavBar.StopFlashing(NavBarButton.LetsGo);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Starts flashing the LetsGo button as soon as the SPA_instruct_6 prompt begins, so it
        /// flashes for the length of the prompt.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            var name = e.Audio.AudioName;
            switch (name)
            {
                /* Lets go button */
                case ("SPA_instruct_6"):
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
            }
        }
        #endregion
    }
}
