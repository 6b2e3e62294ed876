/*
 * Runs the listening activity as an automated test. Each state method first runs the activity's
 * own state logic, then sends mouse input through the automation controller based on the current
 * interaction and the test mode. Clicks are spread across ticks: a press on one call and a release
 * on a later one. Which half runs is decided by the mouse-button state and by shared fields such
 * as audioSwitchCount, _runMeOnce, _startTime and the two word lists. In Answer mode the first
 * attempts pick wrong answers; in ForceCorrect mode they pick the correct ones. The outcome states
 * compare where the run landed with _correctAnswerExpected, and the outro checks the flow
 * registered by setFlow and posts the result once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelvoVel.ListeningWithAPurpose;
using SelvoVel.Sprites;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Sprites;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Factory;
using QuaviTix;
using SelvoVel;
using Xml = System.Xml;

namespace SelvoVel.Test_ListeningWithAPurpose
{
    /// <summary>
    /// The class carries mode attributes for Answer and ForceCorrect. These are the two TestModes
    /// values that setFlow and the state methods branch on. Any other mode gets only the common
    /// flow keys in setFlow.
    /// </summary>
    [AutomationModeAttribute(TestModes.Answer, true)]
    [AutomationActivityTestAttribute]
    [AutomationModeAttribute(TestModes.ForceCorrect, true)]
    public class Test_ListeningWithAPurpose : ListeningWithAPurpose.ListeningWithAPurpose
    {
        /// <summary>
        /// Every input goes through this object. Its Controller presses, releases, drags and
        /// reports the button state. Flow holds the expected state keys. It also logs activity and
        /// automation errors and receives the final result.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;
        /// <summary>
        /// Screen point of the word being targeted in the selectable sentence. It is computed on
        /// one tick and clicked on a later tick, so it has to keep its value between the press and
        /// the release.
        /// </summary>
        private Point _wordInSentence;
        /// <summary>
        /// Injected clock. Every timed wait in this class measures elapsed time against Now from
        /// this source, not from the system clock directly.
        /// </summary>
        private IDateTime _dateTime;
        /// <summary>
        /// Start of the current timed wait (1000, 2000 or 4000 ms). It is set in the constructor,
        /// on each sprite or Play release, after the slider drag, and on entry to question one.
        /// </summary>
        private DateTime _startTime;

        /// <summary>
        /// Chooses which incorrect answer is clicked. It is created with the default constructor,
        /// so the wrong answer picked can differ from one run to the next.
        /// </summary>
        private Random rnd = new Random();

        /// <summary>
        /// Holds the full sentence text read by setWordsToUse. It is only used in debug logging.
        /// </summary>
        private string paragraphTxt;
        /// <summary>
        /// The WORD question's target word, set by setWordsToUse. The key word states set it to an
        /// empty string before sorting again.
        /// </summary>
        private string correctFirstWord;
        /// <summary>
        /// Wrong word chosen for a first attempt. It keeps its earlier value when no choice
        /// qualifies in the picking loops, and starts as null.
        /// </summary>
        private string incorrectFirstWord;
        /// <summary>
        /// Copy of the interaction taken before the base state runs. The switch therefore acts on
        /// the interaction the tick started with, even if the base logic changes
        /// StateManager.Interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Set once Play has been released after the slider drag. After that, the slider tutorial
        /// stops calling walkSliderToTheEnd and only the answer branches run.
        /// </summary>
        private bool _walkMe = false;
        /// <summary>
        /// Outcome the driver expects next: true after it picks a correct answer, false after a
        /// wrong one or a reset. The outcome states log a failure and clear _passed when the state
        /// reached does not match.
        /// </summary>
        private bool _correctAnswerExpected = false;
        /// <summary>
        /// Tells the main idea passage whether Play has been clicked. clickOnASprite sets it on any
        /// completed release. The main idea intro and question one clear it on every tick of their
        /// interactions.
        /// </summary>
        private bool _playAudioForMainIdea = false;
        /// <summary>
        /// Starts true. The outcome checks can only set it to false. The outro hands it to
        /// VerifyFlowAtEnd and posts whatever comes back.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Guards the outro so VerifyFlowAtEnd and PostFinalResult run on a single tick only.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Set when the slider is first pressed in walkSliderToTheEnd. It also stops the play/pause
        /// tutorial's pause step once set.
        /// </summary>
        private bool _showMeOnce = false;
        /// <summary>
        /// Lets the key word states recompute their target point. KeyWordsState in Answer mode
        /// clears it after picking a word. The incorrect and correct key word states set it again
        /// on entry and after each release.
        /// </summary>
        private bool _runMeOnce = false;
        /// <summary>
        /// Set when the single slider click in the main idea passage is released. Question one
        /// clears it on entry.
        /// </summary>
        private bool _audioSliderClickedAndReleased = false;
        /// <summary>
        /// Slider click target for the main idea passage, computed on that state's interaction 0.
        /// </summary>
        private Point sliderlocation = new Point();
        /// <summary>
        /// Drag target for the slider tutorial. walkSliderToTheEnd recomputes it on every call.
        /// </summary>
        private Point endOfsliderlocation = new Point();
        /// <summary>
        /// Current drag point. ClickOnSprite sets it on the first slider press, and WalkToPoint
        /// then moves it by reference toward endOfsliderlocation.
        /// </summary>
        private Point movedsliderlocation = new Point();
        /// <summary>
        /// Slider position captured when Play is pressed in the play/pause tutorial. It is shown in
        /// walkSliderToTheEnd's debug line.
        /// </summary>
        private Point currentsliderlocation = new Point();

        /// <summary>
        /// Step counter shared by several states and helpers. Its meaning depends on the state:
        /// play/pause steps in the tutorial, 3 and 4 in the slider tutorial, and the
        /// sort/pick/press/release steps of the question word.
        /// </summary>
        private int audioSwitchCount = 0;

        //lists for the selectable words in the sentence
        private List<string> _wrongSelectableWords = new List<string>();
        /// <summary>
        /// Both lists are filled in choice order by setWordsToUse. The key word states consume them
        /// from index 0, one word per press-and-release.
        /// </summary>
        private List<string> _rightSelectableWords = new List<string>();

        /// <summary>
        /// While false, every debug warning, the grid and the mouse indicator are skipped. Info and
        /// error logs are not affected.
        /// </summary>
        private bool printDebug = false;

        /// <summary>
        /// Marks that the sprite passed to clickOnASprite is a tile from _tilesToClickOn. That way
        /// the release can record the tile as visited. It stays true from the press tick until the
        /// release clears it.
        /// </summary>
        private bool _useMyDictionary = false;

        //dictionary for the left list tiles
        private Dictionary<ISprite, bool> _tilesToClickOn = new Dictionary<ISprite,bool>();

        /// <summary>
        /// Takes the activity's dependencies for the base class, plus the automation, clock and
        /// detector objects this driver uses. The text, audio and camera factories are passed on or
        /// ignored as shown.
        /// </summary>
        public Test_ListeningWithAPurpose(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector, ISelectableTextFactory selTextFactory, IAudioPlayerFactory audioPlayerFactory, ICameras cameras)
            : base( dependencies, selTextFactory, audioPlayerFactory)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            // Registration comes first, with this activity as the target. The state is then set to
            // 0 and setFlow fills Flow. setFlow reads TestMode, so the mode must already be set on
            // _automation when this constructor runs.
            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            _dateTime = datetime;
            // Gives _startTime a value before any state runs. Without it, the first timed
            // comparison would measure from DateTime's default value.
            _startTime = _dateTime.Now;
            // Flow is built once, here. A mode change after construction would not change the
            // states expected at the end.
            setFlow();
        }

        //Introduction
        [State((int)States.STATE_INTRO)]
        public void IntroState()
        {
            // Every state checks first whether automation wants the activity ended. If it does,
            // the activity exits instead of driving this state.
            if (_automation.CheckToEndActivity())
            {
                // Ending takes priority over this state's logic. No base call and no driver clicks
                // happen on this tick.
                LetsGo();
            }
            else
            {
                try
                {
                    // This assignment pattern repeats in every state method below. The value is
                    // captured before base.IntroState, so the switch sees the interaction the tick
                    // began with.
                    _currentInteraction = StateManager.Interaction;

                    // The base state runs in its own try block, so an error in the activity is
                    // logged as an activity error and the driver's own steps still run this tick.
                    // The outer catch logs only errors from the driver itself.
                    try
                    {
                        base.IntroState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // The state entry is where VerifyFlow marks the key "state.0" that setFlow
                        // registered for this state.
                        case (int)DefaultStateInteractions.INTERACTION_STATEENTER:
                            // This marks the state as reached for the flow check set up in
                            // setFlow.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The grid and mouse indicator are drawn only when debug output is on.
                            if (printDebug)
                            {
                                // Verbose output and the on-screen helpers are turned on together,
                                // and only on the intro's entry tick, so they stay for the rest of
                                // the run.
                                _automation.Verbose = true;
                                _automation.Controller.CreateGrid(this);
                                _automation.Controller.CreateMouseIndicator(this);
                            }
                            break;

                        // Unlike the other states, this log line is not behind printDebug, so it
                        // is written on each tick of this interaction.
                        case (int)States.INTERACTION_WAIT0:
                            _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        /// <summary>
        /// Clicks through the type tiles one at a time. Each tile is recorded as visited in
        /// _tilesToClickOn when its release completes.
        /// </summary>
        [State((int)States.STATE_CLICKTYPES)]
        public void ClickTypesState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.ClickTypesState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)DefaultStateInteractions.INTERACTION_STATEENTER:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Each tick of this interaction first adds any tiles not yet in the
                        // dictionary, then moves the click on the first unvisited tile forward by
                        // one half.
                        case (int)States.INTERACTION_KEYTILE:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }

                            //add all tiles into the list
                            for (int i = 0; i < Test_typeButtonsBack.Count; i++)
                            {
                                // The ContainsKey test lets this loop run on every tick without
                                // adding a tile twice. Dictionary.Add throws on a duplicate key.
                                if (!_tilesToClickOn.ContainsKey(Test_typeButtonsBack[i]))
                                    _tilesToClickOn.Add(Test_typeButtonsBack[i], false);
                            }
                            if (printDebug)
                            {
                                _logger.Warning(string.Format(" #=#=#=#=#=#=#=# Click on a tile #=#=#=#=#=#=#=#\t"));
                            }

                            //check list for untouched tiles
                            foreach (KeyValuePair<ISprite, bool> kvp in _tilesToClickOn)
                            {
                                if (!kvp.Value)
                                {
                                    // The flag is set before every call, on both the press tick
                                    // and the release tick. clickOnASprite only uses and clears it
                                    // on the release.
                                    _useMyDictionary = true;
                                    clickOnASprite(kvp.Key);
                                    // The break ends the enumeration straight after the call.
                                    // clickOnASprite may write into this same dictionary, and the
                                    // foreach takes no further step afterwards.
                                    break;
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        /// <summary>
        /// Carries on the tile clicks begun in the click-types state. No tiles are added here, so
        /// only tiles added there are clicked.
        /// </summary>
        [State((int)States.STATE_PLAYEXPLAIN)]
        public void PlayTypeState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {                        
                        base.PlayTypeState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)DefaultStateInteractions.INTERACTION_STATEENTER:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // The same first-unvisited-tile rule as in the click-types state. Any tile
                        // left unvisited there is finished here.
                        case (int)States.INTERACTION_KEYDRAG:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            //check for click on the list tiles
                            foreach (KeyValuePair<ISprite, bool> kvp in _tilesToClickOn)
                            {
                                if (!kvp.Value)
                                {
                                    _useMyDictionary = true;
                                    clickOnASprite(kvp.Key);
                                    break;
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        /// <summary>
        /// Adds no input of its own; the base audio player state does the work. This driver only
        /// marks the flow and writes a debug line.
        /// </summary>
        [State((int)States.STATE_PLAYICONFIRSTTIME)]
        public void AudioPlayerState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.AudioPlayerState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)DefaultStateInteractions.INTERACTION_STATEENTER:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)States.INTERACTION_KEYDRAG:                            
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        /// <summary>
        /// Presses Play, waits, then presses Play again to pause. audioSwitchCount carries the step
        /// from tick to tick.
        /// </summary>
        [State((int)States.STATE_TUTORIALPLAYPAUSE)]
        public void TutorialPlayPauseState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.TutorialPlayPauseState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)DefaultStateInteractions.INTERACTION_STATEENTER:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)States.INTERACTION_DRAG:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            // The counter is a small step machine shared across states. Here, 0
                            // means press Play, 1 means pause after playback, and 2 means paused.
                            // Later states reset it or move it on.
                            switch (audioSwitchCount)
                            {
                                case 0:
                                    // The slider's position is recorded before playback starts,
                                    // but it is only used in debug logging.
                                    currentsliderlocation = Test_audioPlayer.Slider.ScreenLocation;
                                    if (printDebug)
                                    {
                                        _logger.Warning(string.Format(" ======Click on the play button======"));
                                    }
                                    // Logged at info level on each step-0 tick, so the Play
                                    // button's size and location appear once for the press and
                                    // once for the release.
                                    _logger.Info(string.Format("\t----- Play/pause button location ({2}), Play/pause button Height ({0}), Play/pause button Width ({1})", Test_audioPlayer.PlayButton.Height, Test_audioPlayer.PlayButton.Width, Test_audioPlayer.PlayButton.Location), false);

                                    // clickAudioPlayerPlayBtn returns false on the press tick and
                                    // true on the release tick. This lets one branch handle both
                                    // halves.
                                    if (!clickAudioPlayerPlayBtn(Test_audioPlayer.PlayButton))
                                    {
                                        // The counter stays at 0 until the release tick, so the
                                        // press and the release of Play both happen in step 0.
                                        audioSwitchCount = 0;
                                    }
                                    else
                                    {
                                        audioSwitchCount = 1;
                                        // This reset happens on the same tick as the one inside
                                        // clickAudioPlayerPlayBtn. Either way, the 4000 ms wait
                                        // counts from the Play release.
                                        _startTime = _dateTime.Now;
                                    }
                                    break;
                                case 1:
                                    // Once the slider drag has started, this flag stops any
                                    // further pause clicks.
                                    if (!_showMeOnce)
                                    {
                                        // Playback runs for 4000 ms after the Play release before
                                        // the button is pressed again to pause.
                                        if ((_dateTime.Now - _startTime).TotalMilliseconds > 4000)
                                        {
                                            // Pause is also two ticks, press then release.
                                            // Reaching step 2 after the release ends this state's
                                            // work.
                                            if (_automation.Controller.IsMouseButtonPressed(0))
                                            {
                                                if (printDebug)
                                                {
                                                    _logger.Warning(string.Format(" ============ Release the pause button click\t============"));
                                                }
                                                _automation.Controller.ReleaseMouseButton(0, true);
                                                audioSwitchCount = 2;
                                            }
                                            else
                                            {
                                                if (printDebug)
                                                {
                                                    _logger.Warning(string.Format(" ============ Press pause ============\t"));
                                                }
                                                // ClickOnSprite targets the same Play button sprite.
                                                // The pause is a second click on Play, not a click
                                                // on a separate control.
                                                _automation.Controller.ClickOnSprite(Test_audioPlayer.PlayButton, true);
                                            }
                                        }
                                        else
                                        {
                                            if (printDebug)
                                            {
                                                _logger.Warning(string.Format("========================\t\tTimer:  ({0})\t", (_dateTime.Now - _startTime).TotalMilliseconds));
                                            }
                                        }
                                    }
                                    break;
                            }
                            // The inner switch has no case for 2 or higher. Once the pause is
                            // released, further ticks of this interaction send no input.
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        //Tutorial with slider state
        [State((int)States.STATE_TUTORIALSLIDER)]
        public void TutorialSliderState()
        {
            // Drags the slider to the end, plays the audio, and then answers. The choice of answer
            // depends on the test mode.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.TutorialSliderState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)DefaultStateInteractions.INTERACTION_STATEENTER:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Interaction 4 is the slider tutorial's interactive step. The slider is
                        // dragged first, then Play is pressed, and only after that is an answer
                        // given.
                        case 4:                            
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% TestMode: ({0}) %%%%%%%%%%%%%%%%%%%%", _automation.TestMode));
                            }
                            //call the sentence (narrator)
                            if (audioSwitchCount == 3)
                            {
                                // The 1000 ms counts from the drag release, where
                                // walkSliderToTheEnd sets the counter to 3 and restarts
                                // _startTime.
                                if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
                                {
                                    if (_automation.Controller.IsMouseButtonPressed(0))
                                    {
                                        if (printDebug)
                                        {
                                            _logger.Warning(string.Format(" ============ Release the play button, after playing audio to the end\t============"));
                                        }
                                        // This release happens on the tick after the Play press,
                                        // because the press leaves mouse button 0 held.
                                        _automation.Controller.ReleaseMouseButton(0, true);
                                        // Step 4 and this flag unlock the answer branches below
                                        // and stop the drag from running again.
                                        audioSwitchCount = 4;
                                        _walkMe = true;
                                    }
                                    else
                                    {
                                        if (printDebug)
                                        {
                                            _logger.Warning(string.Format(" ============ Press play, play audio to the end ============\t"));
                                        }
                                        // This press is repeated only while button 0 is up. The
                                        // next tick after it takes the release branch above.
                                        _automation.Controller.ClickOnSprite(Test_audioPlayer.PlayButton, true);
                                    }
                                }                                
                            }
                            else if (!_walkMe)
                            {
                                //move the slider to the end to get the play button to gray
                                walkSliderToTheEnd();                                
                            }
                            //check the check button
                            //force correct answers
                            if (_automation.TestMode == TestModes.ForceCorrect && audioSwitchCount >= 4)
                            {
                                // While Check is disabled, an answer has not been selected yet, so
                                // the driver selects one. Once Check is enabled, it presses and
                                // releases Check over two ticks.
                                if (!Test_checkBtn.IsEnabled)
                                {
                                    // While Check is disabled, each tick moves the correct-answer
                                    // click on by one half through clickOnASprite. The expectation
                                    // is set to true on both ticks.
                                    clickOnASprite(Test_correctAnswer);             
                                    // This sets the expectation that the correct outcome state
                                    // follows. The correct and incorrect states test this flag.
                                    _correctAnswerExpected = true;
                                }
                                else
                                {
                                    // The Check click decides its half by IsProcessingClick, while
                                    // clickOnASprite decides by IsMouseButtonPressed.
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _logger.Info("            ##################    Release mouse after clicking on the check button    #################", false);
                                        _automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    { 
                                        _logger.Info("            ##################    Click on the check button    #################", false);
                                        _automation.Controller.ClickOnSprite(this.Test_checkBtn, true);
                                    }
                                }
                            }
                            //wrong first answer then correct
                            if (_automation.TestMode == TestModes.Answer && audioSwitchCount >= 4)
                            {
                                // This branch leaves _correctAnswerExpected untouched. In Answer
                                // mode nothing before it sets the flag to true, so it is still
                                // false when the incorrect tutorial state checks it.
                                if (!Test_checkBtn.IsEnabled)
                                {
                                    // The random index runs from 0 to Count-1. An empty incorrect
                                    // answer list would make the indexing throw, and the outer
                                    // catch would log it.
                                    int rand = rnd.Next(0, Test_incorrectAnswers.Count);
                                    if (printDebug)
                                    {
                                        _logger.Warning(string.Format("TutorialSliderState ============ FIRST ATTEMPT --narrator word\t"));
                                        // The debug text indexes the answer texts with the same
                                        // random number. That list may not line up with the
                                        // incorrect answers.
                                        _logger.Warning(string.Format("TutorialSliderState ============ Click on the word: ({0})\t", Test_answerTexts[rand].GetText()));
                                    }
                                    // A new index is rolled on every tick. The release half of
                                    // clickOnASprite does not depend on the sprite passed in, so a
                                    // different roll on the release tick does not change what was
                                    // pressed.
                                    clickOnASprite(Test_incorrectAnswers[rand]);
                                }
                                else
                                {
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _logger.Info("            ##################    Release mouse after clicking on the check button    #################", false);
                                        _automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    {
                                        _logger.Info("            ##################    Click on the check button    #################", false);
                                        _automation.Controller.ClickOnSprite(this.Test_checkBtn, true);
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        //Tutorial - incorrect or wrong chosen 
        //answer was correct - congrats
        [State((int)States.STATE_TUTORIALCORRECT)]
        public void TutorialCorrectState()
        {
            // Checks the outcome only. If this state is reached without a correct answer being
            // expected, the run fails.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.TutorialCorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)DefaultStateInteractions.INTERACTION_STATEENTER:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // The check runs on the after-celebrate interaction, not on state entry as
                        // in most other outcome states.
                        case (int)States.INTERACTION_AFTERCELEBRATE:                            
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            //how did we get here (it's a wrong answer)
                            if (!_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In ({1}) Answer mode (State: {0}) when Incorrect answer was given.", StateManager.State, _automation.TestMode));
                                // Nothing before the outro sets _passed back to true, so one
                                // mismatch here fails the whole run.
                                _passed = false;
                            }                            
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        //answer was incorrect - explanation, then try again
        [State((int)States.STATE_TUTORIALINCORRECT)]
        public void TutorialIncorrectState()
        {
            // Confirms that a wrong answer was expected, then gives a second wrong answer for the
            // tutorial.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.TutorialIncorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)DefaultStateInteractions.INTERACTION_STATEENTER:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            //how did we get here (it's the right answer)
                            if (_correctAnswerExpected)
                            {
                                // Reaching the incorrect state while a correct answer was expected
                                // means the activity judged the answer differently from the
                                // driver.
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In ({1}) answer mode (State: {0}) when Incorrect answer was expected.", StateManager.State, _automation.TestMode));
                                _passed = false;
                            }
                            break;
                        // This is the second attempt. Another incorrect answer is chosen, with one
                        // re-roll if the first pick is grayed out, so Answer mode ends in the
                        // force-correct state.
                        case (int)States.INTERACTION_CLICK:                            
                            //click on the check btn                            
                            if (!Test_checkBtn.IsEnabled)
                            {
                                // Worked example with three wrong answers where index 1 is grayed.
                                // A roll of 1 enters the loop once and rolls again; the break
                                // means that second roll is used whatever it is.
                                int rand = rnd.Next(0, Test_incorrectAnswers.Count);
                                while (Test_incorrectAnswers[rand].IsGrayed)
                                {
                                    rand = rnd.Next(0, Test_incorrectAnswers.Count);
                                    break;
                                }
                                if (printDebug)
                                {
                                    _logger.Warning(string.Format("STATE_TUTORIAL_INCORRECT ============ SECOND ATTEMPT --narrator word\t"));
                                    _logger.Warning(string.Format("STATE_TUTORIAL_INCORRECT ============ Click on the word: ({0})\t", Test_incorrectAnswers[rand].GetText()));
                                }
                                // The press and release may come from different rolls. The release
                                // half ignores the sprite passed, so it completes whichever press
                                // is outstanding.
                                clickOnASprite(Test_incorrectAnswers[rand]);
                            }
                            else
                            {
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _logger.Info("            ##################    Release mouse after clicking on the check button    #################", false);
                                    _automation.Controller.ReleaseMouseButton(0, true);
                                }
                                else
                                {
                                    _logger.Info("            ##################    Click on the check button    #################", false);
                                    _automation.Controller.ClickOnSprite(this.Test_checkBtn, true);
                                }
                            }       
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }

            }
        }

        //wrong chosen answer (in force correct mode)
        [State((int)States.STATE_TUTORIALFORCECORRECT)]
        public void TutorialForceCorrectState()
        {
            // Adds no input; the base force-correct state runs on its own. This only marks the
            // flow and logs interaction 4.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.TutorialForceCorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)DefaultStateInteractions.INTERACTION_STATEENTER:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        //Main Idea on screen
        [State((int)States.STATE_MAINIDEAINTRO)]
        public void MainIdeaIntroState()
        {
            // Clicks the main idea sprite and resets the flags and counter the passage relies on.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.MainIdeaIntroState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case (int)DefaultStateInteractions.INTERACTION_STATEENTER:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)States.INTERACTION_MAINIDEAVISITED:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            // The main idea sprite is clicked only while it is clickable. Its
                            // release sets the flag that stops the passage from clicking Play.
                            if (Test_mainIdeaSprite.IsClickable)
                            {
                                clickOnASprite(Test_mainIdeaSprite);
                                // Cleared on each tick the sprite is clickable. A true value left
                                // by the tutorial in ForceCorrect mode does not carry into
                                // question one.
                                _correctAnswerExpected = false;
                            }
                            // The flag and the counter are reset on every tick of this
                            // interaction, so the passage starts with Play not yet clicked.
                            _playAudioForMainIdea = false;
                            audioSwitchCount = 0;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        //Main Idea passage
        [State((int)States.STATE_MAINIDEAPASSAGE)]
        public void MainIdeaPassageState()
        {
            // Plays the passage audio, then makes one click on the slider once 4000 ms have passed
            // since the Play release.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.MainIdeaPassageState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Interaction 0 is where the flow is marked here, matching the ".0" keys
                        // registered in setFlow. The slider target is worked out on the same tick.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The slider click target sits at 85% of the backdrop width and 6
                            // pixels below its top. For example, a backdrop at X=100, Y=200 with
                            // width 400 gives (440, 206).
                            sliderlocation = new Point(Test_audioPlayer.SliderBackdrop.ScreenLocation.X + (Test_audioPlayer.SliderBackdrop.Width * 0.85), Test_audioPlayer.SliderBackdrop.ScreenLocation.Y + 6);
                            break;

                        case (int)States.INTERACTION_PLAYAUDIO:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                _logger.Warning(string.Format("\t\t\t@@@ DEBUG @@@ -- Click on the main idea (topic) of the presentation", StateManager.State, StateManager.Interaction));
                            }
                            // This flag stays false until a sprite click completes, so Play is
                            // pressed and released over two ticks before the slider branch runs.
                            if (!_playAudioForMainIdea)
                            {
                                if (printDebug)
                                {
                                    _logger.Warning(string.Format("\t\t\t@@@\tPlay the audio for the main idea presentation\t"));
                                }
                                // When Play's release completes, clickOnASprite sets
                                // _playAudioForMainIdea and restarts _startTime. The else branch
                                // then takes over and measures 4000 ms from that release.
                                clickOnASprite(Test_audioPlayer.PlayButton);                                
                            }
                            else
                            {
                                //pause between main idea choice and main idea presentation
                                if (printDebug)
                                {
                                    double iMyDelayTime = (_dateTime.Now - _startTime).TotalMilliseconds;
                                    if ((_dateTime.Now - _startTime).TotalMilliseconds < 4000)
                                    {
                                        // The value logged is in milliseconds, although the label
                                        // says seconds.
                                        _logger.Info(string.Format("\t\tTimer for main idea presentation:   ({0}) sec.", iMyDelayTime), false);
                                    }
                                }
                                //move the slider around once during the playing of the full sentence
                                if ((_dateTime.Now - _startTime).TotalMilliseconds > 4000 && !_audioSliderClickedAndReleased)
                                {
                                    // Worked example: if Play is released at 20.0 s, the first
                                    // tick after 24.0 s presses at sliderlocation and the
                                    // following tick releases it. After that the flag keeps this
                                    // call from running again.
                                    clickAndMoveTheSliderAround(sliderlocation);
                                }                                
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        //Question One
        [State((int)States.STATE_QUESTIONONE)]
        public void QuestionOneState()
        {
            // Answers the main idea question after a 2000 ms pause. In ForceCorrect mode it gives
            // the correct answer; in Answer mode, a random wrong one.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.QuestionOneState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // Entry for this state is interaction 0, written as a number here and in
                        // most of the states that follow.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The timer and the slider flag are reset on entry, so the 2000 ms
                            // pause before answering counts from the start of this state.
                            _startTime = _dateTime.Now;
                            _audioSliderClickedAndReleased = false;
                            break;
                        case (int)States.INTERACTION_INTROENTER:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% TestMode: ({0}) %%%%%%%%%%%%%%%%%%%%", _automation.TestMode));
                            }                            
                            //answer correct
                            if (_automation.TestMode == TestModes.ForceCorrect)
                            {
                                // Check being disabled is treated as "no answer selected yet".
                                // Once it is enabled, the branch switches to pressing and
                                // releasing Check.
                                if (!Test_checkBtn.IsEnabled)
                                {
                                    if (printDebug)
                                    {
                                        _logger.Warning(string.Format("STATE_QUESTION_ONE ============ Main Idea topic\t"));
                                        _logger.Warning(string.Format("STATE_QUESTION_ONE ============ Click on the main topic: ({0})\t", Test_correctAnswer));
                                    }
                                    //pause between click on main idea (topic) and answer
                                    if ((_dateTime.Now - _startTime).TotalMilliseconds > 2000)
                                    {
                                        // The release restarts _startTime inside clickOnASprite.
                                        // If Check is still disabled afterwards, the next press
                                        // waits another 2000 ms.
                                        clickOnASprite(Test_correctAnswer);                                        
                                        _correctAnswerExpected = true;
                                    }
                                }
                                else
                                {
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _logger.Info("STATE_QUESTION_ONE            ##################    Release mouse after clicking on the check button    #################", false);
                                        _automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    {
                                        _logger.Info("STATE_QUESTION_ONE            ##################    Click on the check button    #################", false);
                                        _automation.Controller.ClickOnSprite(this.Test_checkBtn, true);
                                    }
                                }                                
                            }
                            // The two mode tests are separate if statements rather than else-if.
                            // Only one can match, because TestMode holds one value.
                            if (_automation.TestMode == TestModes.Answer)
                            {
                                if (!Test_checkBtn.IsEnabled)
                                {
                                    // The index is rolled on every tick, including the ticks spent
                                    // waiting for the 2000 ms to pass. Only the roll on the tick
                                    // that clicks matters.
                                    int rand = rnd.Next(0, Test_incorrectAnswers.Count);
                                    if (printDebug)
                                    {
                                        _logger.Warning(string.Format("STATE_QUESTION_ONE ============ FIRST ATTEMPT --Main Idea topic\t"));
                                        _logger.Warning(string.Format("STATE_QUESTION_ONE ============ Click on the wrong main topic: ({0})\t", Test_incorrectAnswers[rand].GetText()));
                                    }
                                    //pause between click on main idea (topic) and wrong answer
                                    if (printDebug)
                                    {
                                        double iMyDelayTime = (_dateTime.Now - _startTime).TotalMilliseconds;
                                        if ((_dateTime.Now - _startTime).TotalMilliseconds < 2000)
                                        {
                                            _logger.Info(string.Format("\t\t----Timer:   ({0}) sec.", iMyDelayTime), false);
                                        }

                                    }
                                    if ((_dateTime.Now - _startTime).TotalMilliseconds > 2000)
                                    {
                                        // Worked example: entering at 30.0 s, the first tick after
                                        // 32.0 s presses a wrong answer. The next tick releases
                                        // it, restarts the timer and sets the expectation to
                                        // false.
                                        clickOnASprite(Test_incorrectAnswers[rand]);   
                                        _correctAnswerExpected = false;
                                    }
                                    
                                }
                                else
                                {
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _logger.Info("            ##################    Release mouse after clicking on the check button    #################", false);
                                        _automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    {
                                        _logger.Info("            ##################    Click on the check button    #################", false);
                                        _automation.Controller.ClickOnSprite(this.Test_checkBtn, true);
                                    }
                                }
                            }
                            // This flag is cleared on every tick here. Only a release inside
                            // clickOnASprite sets it again, so it does not carry over from the
                            // passage.
                            _playAudioForMainIdea = false;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        [State((int)States.STATE_Q1INCORRECT)]
        public void Q1IncorrectState()
        {
            // Second attempt at question one, which is wrong again, so that Answer mode reaches
            // the force-correct state.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Q1IncorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            break;
                        // Same two-phase shape as the tutorial's second attempt: pick and click a
                        // wrong answer while Check is disabled, then press and release Check.
                        case (int)States.INTERACTION_CLICK:                            
                            
                            if (!Test_checkBtn.IsEnabled)
                            {
                                // A grayed first pick gets one more roll. The break inside the
                                // loop means the loop body runs at most once per tick.
                                int rand = rnd.Next(0, Test_incorrectAnswers.Count);
                                while (Test_incorrectAnswers[rand].IsGrayed)
                                {
                                    rand = rnd.Next(0, Test_incorrectAnswers.Count);
                                    break;
                                }
                                if (printDebug)
                                {
                                    _logger.Warning(string.Format("STATE_QUESTION_ONE ============ SECOND ATTEMPT --Main Idea topic\t"));
                                    _logger.Warning(string.Format("STATE_QUESTION_ONE ============ Click on the wrong main topic: ({0})\t", Test_incorrectAnswers[rand].GetText()));
                                }                                
                                // clickOnASprite restarts _startTime on the release, though no
                                // timed wait in this state uses it.
                                clickOnASprite(Test_incorrectAnswers[rand]);
                            }
                            else
                            {
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _logger.Info("            ##################    Release mouse after clicking on the check button    #################", false);
                                    _automation.Controller.ReleaseMouseButton(0, true);
                                }
                                else
                                {
                                    _logger.Info("            ##################    Click on the check button    #################", false);
                                    _automation.Controller.ClickOnSprite(this.Test_checkBtn, true);
                                    // The expectation is set to incorrect when Check is pressed on
                                    // the second attempt, so the force-correct state that follows
                                    // is accepted.
                                    _correctAnswerExpected = false;
                                }
                            }                            
                            
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Checks the outcome on INTERACTION_CELEBTEXT. Reaching it while a wrong answer was
        /// expected fails the run.
        /// </summary>
        [State((int)States.STATE_Q1CORRECT)]
        public void Q1CorrectState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Q1CorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)States.INTERACTION_CELEBTEXT:                                                        
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            //how did we get here (it's a wrong answer)
                            if (!_correctAnswerExpected)
                            {
                                // The log names both the state and the test mode, so a failure can
                                // be traced to the branch that chose the answer.
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In ({1}) answer mode (State: {0}) when incorrect answer was given.", StateManager.State, _automation.TestMode));
                                _passed = false;
                            }                            
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Adds no input. It marks the flow on entry and logs the reveal interaction when debug
        /// output is on.
        /// </summary>
        [State((int)States.STATE_Q1FORECCORRECT)]
        public void Q1ForceCorrectState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Q1ForceCorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)States.INTERACTION_FORECORRECTREVEAL:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        /// <summary>
        /// Marks the flow and resets the expectation and step counter before the question word
        /// state.
        /// </summary>
        [State((int)States.STATE_FIRSTREWARD)]
        public void FirstRewardState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.FirstRewardState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);                            
                            break;
                        case (int)States.INTERACTION_CELEBTEXT2:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }                            
                            // The reward clears the expectation and rewinds the step counter, so
                            // the question word state starts by sorting the words again.
                            _correctAnswerExpected = false;
                            audioSwitchCount = 0;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        //Question Word
        [State((int)States.STATE_QUESTIONWORD)]
        public void QuestionWordState()
        {
            // Uses audioSwitchCount as a four-step machine to choose and click a word in the
            // sentence. Interaction 5 is the only one that sends input.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.QuestionWordState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);                            
                            break;
                        case 5:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% TestMode: ({0}) %%%%%%%%%%%%%%%%%%%%", _automation.TestMode));
                            }
                            //which stage do we continue 
                            switch (audioSwitchCount)
                            {
                                // Step 0 sorts the words, step 1 picks the word and its screen
                                // point, step 2 presses, and step 3 releases on each tick while a
                                // click is still being processed.
                                case 0:
                                    // setWordsToUse ends by setting the counter to 1, so the next
                                    // tick of this interaction picks the word.
                                    setWordsToUse();
                                    break;
                                case 1:                                    
                                    if (_automation.TestMode == TestModes.ForceCorrect)
                                    {
                                        if (printDebug)
                                        {
                                            _logger.Warning(string.Format("STATE_QUESTION_WORD ============ Question word: {0}\t", correctFirstWord));
                                        }
                                        // The word's position is relative to the text object, so
                                        // the text's screen location is added to get a click
                                        // point.
                                        _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selText.TextObject, correctFirstWord, 1) + Test_selText.TextObject.ScreenLocation;
                                        // The counter moves to 2 on the same tick the point is
                                        // found. The press therefore happens on the next tick, not
                                        // this one.
                                        audioSwitchCount = 2;
                                        _correctAnswerExpected = true;
                                    }
                                    // In Answer mode no expectation is set here, so
                                    // _correctAnswerExpected keeps the false value that the first
                                    // reward state left.
                                    if (_automation.TestMode == TestModes.Answer)
                                    {
                                        //pick a random incorrect word for the right answer(s)                                        
                                        foreach (string choice in Test_selText.GetChoices())
                                        {
                                            if (!Test_data.Questions[(int)Questions.WORD].ImportantWordsArray.Contains(choice) && choice != correctFirstWord)
                                            {
                                                // The loop keeps overwriting, so the last qualifying
                                                // choice wins. Example: choices "the", "cat", "ran"
                                                // with "cat" important and correct leave "ran".
                                                incorrectFirstWord = choice;
                                            }
                                        }
                                        if (printDebug)
                                        {
                                            _logger.Warning(string.Format("STATE_QUESTION_WORD ============ FIRST ATTEMPT --question word: {0}\t", incorrectFirstWord));
                                        }
                                        // If no choice qualified, incorrectFirstWord keeps its
                                        // earlier value and that word is looked up instead.
                                        _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selText.TextObject, incorrectFirstWord, 1) + Test_selText.TextObject.ScreenLocation;
                                        audioSwitchCount = 2;
                                    }
                                    break;
                                case 2:                                    
                                    if (printDebug)
                                    {
                                        _logger.Warning(string.Format("STATE_QUESTION_WORD ============ Mouse click\t", incorrectFirstWord));
                                    }
                                    // ClickOnPoint is given the combined screen point, with null
                                    // and 0 as its other arguments, the same call shape used for
                                    // every word click in this file.
                                    _automation.Controller.ClickOnPoint(_wordInSentence, null, 0);
                                    // The counter moves to 3 right after the press. The release
                                    // step then waits for the click to show as in progress.
                                    audioSwitchCount = 3;                                                                        
                                    break;
                                case 3:
                                    // Case 3 does not change the counter. It stays at 3 here until
                                    // a later state, such as QWordForceCorrectState, resets it.
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        if (printDebug)
                                        {
                                            _logger.Warning(string.Format("STATE_QUESTION_WORD ============ Release mouse click\t", incorrectFirstWord));
                                        }
                                        // The release passes false, unlike most releases in this
                                        // file, which pass true.
                                        _automation.Controller.ReleaseMouseButton(0, false);
                                    }
                                    break;
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        [State((int)States.STATE_QWORDINCORRECT)]
        public void QWordIncorrectState()
        {
            // Confirms a wrong answer was expected, then clicks a second wrong word in the
            // sentence.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.QWordIncorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // For this state the check is made on entry, interaction 0, before any
                        // second-attempt input.
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            //how did we get here (it's a right answer)
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In ({1}) answer mode (State: {0}) when correct answer was given.", StateManager.State, _automation.TestMode));
                                _passed = false;
                            }
                            break;
                        case (int)States.INTERACTION_INCORRECTCLICK:
                            // Starting from the first wrong word means that, if no other choice
                            // qualifies, the second attempt clicks that same word again.
                            string secondWord = incorrectFirstWord;
                            foreach (string choice in Test_selText.GetChoices())
                            {
                                // This takes the last unimportant choice that differs from both
                                // the correct word and the first wrong pick, so the second attempt
                                // clicks a different word. Index 2 is used here directly.
                                if (!Test_data.Questions[2].ImportantWordsArray.Contains(choice) && choice != correctFirstWord && choice != incorrectFirstWord)
                                {
                                    secondWord = choice;
                                }
                            }
                            // The point is recomputed on every tick of this interaction from the
                            // same choices, so the press and the release target the same word.
                            _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selText.TextObject, secondWord, 1) + Test_selText.TextObject.ScreenLocation;
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("STATE_QWORD_INCORRECT ============ SECOND ATTEMPT --question word:  {0}\t", secondWord));
                            }   
                            // This is a press on one tick and a release on the next. The point is
                            // recalculated on every tick from the same rule, so it stays the same.
                            if(_automation.Controller.IsMouseButtonPressed(0))
                            {
                                if (printDebug)
                                {
                                    _logger.Warning(string.Format(" STATE_QWORD_INCORRECT #=#=#=#=#=#=#=# Release the click for the point #=#=#=#=#=#=#=#\t"));
                                }
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            else
                            {
                                if (printDebug)
                                {
                                    _logger.Warning(string.Format(" STATE_QWORD_INCORRECT #=#=#=#=#=#=#=# Click on the point #=#=#=#=#=#=#=#\t"));
                                }
                                _automation.Controller.ClickOnPoint(_wordInSentence, null, 0);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Checks the outcome only. A wrong answer is flagged as a failure when a correct one was
        /// expected.
        /// </summary>
        [State((int)States.STATE_QWORDCORRECT)]
        public void QWordCorrectState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.QWordCorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            //how did we get here (it's a wrong answer)
                            if (!_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In ({1}) answer mode (State: {0}) when incorrect answer was given.", StateManager.State, _automation.TestMode));
                                _passed = false;
                            }                            
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Marks the flow and rewinds the step counter after the reveal. It sends no input.
        /// </summary>
        [State((int)States.STATE_QWORDFORCECORRECT)]
        public void QWordForceCorrectState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.QWordForceCorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)States.INTERACTION_FORCECORRECTREVEAL:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            // The step counter is rewound after the reveal, so the key word states
                            // begin with no step in progress.
                            audioSwitchCount = 0;
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        /// <summary>
        /// Clicks sentence words for the key words question. In ForceCorrect mode it works through
        /// the right words; in Answer mode it clicks one wrong word.
        /// </summary>
        [State((int)States.STATE_KEYWORDS)]
        public void KeyWordsState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.KeyWordsState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // On entry, the word lists, the chosen words and the expectation are
                            // cleared before the words are sorted again, because setWordsToUse
                            // only appends.
                            _correctAnswerExpected = false;
                            _wrongSelectableWords.Clear();
                            _rightSelectableWords.Clear();
                            incorrectFirstWord = "";
                            correctFirstWord = "";

                            // This flag lets a word be picked once per click cycle. The Answer
                            // branch clears it after choosing a wrong word.
                            _runMeOnce = true;

                            // The sort also sets the step counter to 1. This state does not read
                            // the counter, but later states that share it do.
                            setWordsToUse();                            
                            break;
                        case (int)States.INTERACTION_INTROENTER:                            
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            if (_automation.TestMode == TestModes.ForceCorrect)
                            {
                                if (_runMeOnce)
                                {
                                    // In ForceCorrect, the first right word is targeted. When the
                                    // list runs out, everything is reset and sorted again.
                                    if (_rightSelectableWords.Count != 0)
                                    {
                                        _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selText.TextObject, _rightSelectableWords[0], 1) + Test_selText.TextObject.ScreenLocation;
                                    }
                                    else
                                    {                                                                                
                                        //reset parameters for next state
                                        _wrongSelectableWords.Clear();
                                        _rightSelectableWords.Clear();
                                        incorrectFirstWord = "";
                                        correctFirstWord = "";
                                        // After this rebuild, _wordInSentence is not recomputed on
                                        // this tick. The press or release below uses the point
                                        // from the previous word, and the rebuilt list is used
                                        // from the next tick.
                                        setWordsToUse(); 
                                        
                                    }
                                }
                            }
                            if (_automation.TestMode == TestModes.Answer)
                            {
                                if (_runMeOnce)
                                {
                                    //pick a random incorrect word for the right answer(s)                                        
                                    foreach (string choice in Test_selText.GetChoices())
                                    {
                                        // The first choice that is in the wrong list is taken and
                                        // removed, so later wrong-word clicks use the remaining
                                        // wrong words.
                                        if (_wrongSelectableWords.Contains(choice))
                                        {
                                            incorrectFirstWord = choice;
                                            _wrongSelectableWords.Remove(choice);
                                            // With the flag cleared, later ticks skip the pick and
                                            // press and release the same point again. A state
                                            // entry sets the flag back.
                                            _runMeOnce = false;
                                            break;
                                        }
                                    }
                                    if (printDebug)
                                    {
                                        _logger.Warning(string.Format("STATE_KEY_WORDS ============ FIRST ATTEMPT --Important word(s): {0}\t", incorrectFirstWord));
                                    }
                                    // The point is computed inside the flag block, so only the
                                    // tick that chose the word updates it.
                                    _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selText.TextObject, incorrectFirstWord, 1) + Test_selText.TextObject.ScreenLocation;
                                }
                            }
                            // The press and release here are shared by both modes. Each tick
                            // either releases a click still in progress or presses the current
                            // point.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                if (printDebug)
                                {
                                    if (_automation.TestMode == TestModes.Answer)
                                    {
                                        _logger.Warning(string.Format("STATE_KEY_WORDS ===  @@@ DEBUG @@@\tRelease mouse click\t{0}", incorrectFirstWord));
                                    }
                                    if (_automation.TestMode == TestModes.ForceCorrect)
                                    {
                                        _logger.Warning(string.Format("STATE_KEY_WORDS ===  @@@ DEBUG @@@\tRelease mouse click\t{0}", correctFirstWord));
                                    }
                                }
                                _automation.Controller.ReleaseMouseButton(0, true);
                                // Every release removes the first right word, in both modes. In
                                // Answer mode the list still shrinks, even though a wrong word was
                                // clicked.
                                _rightSelectableWords.RemoveAt(0);
                            }
                            else
                            {
                                if (printDebug)
                                {
                                    _logger.Warning(string.Format("STATE_KEY_WORDS ===  @@@ DEBUG @@@\tMouse click\t"));
                                }
                                // The press has no clickability check, unlike clickOnASprite, so
                                // it is sent whether or not the sentence accepts input.
                                _automation.Controller.ClickOnPoint(_wordInSentence, null, 0);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        [State((int)States.STATE_KEYWORDSINCORRECT)]
        public void KeyIncorrectState()
        {
            // Clicks the remaining wrong words one by one. When none are left, it rebuilds the
            // lists and requests the correct key word state.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.KeyIncorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Setting the flag on entry makes the first tick of the next
                            // interaction compute a point from the wrong list.
                            _runMeOnce = true;
                            break;
                        case (int)States.INTERACTION_INTROENTER:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            // One wrong word is clicked per cycle. When the wrong list is empty,
                            // the lists are rebuilt and the driver jumps to the correct key word
                            // state.
                            if (_runMeOnce)
                            {
                                // Worked example with wrong words "the" and "ran". Press "the",
                                // release and remove it, press "ran", release and remove it. The
                                // next tick finds the list empty and requests the correct key word
                                // state.
                                if (_wrongSelectableWords.Count != 0)
                                {
                                    _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selText.TextObject, _wrongSelectableWords[0], 1) + Test_selText.TextObject.ScreenLocation;
                                }
                                else
                                { 
                                     //reset parameters for next state
                                     _wrongSelectableWords.Clear();
                                     _rightSelectableWords.Clear();
                                     incorrectFirstWord = "";
                                     correctFirstWord = "";
                                     // The lists are rebuilt before the jump, so KeyCorrectState
                                     // starts with a full right-word list.
                                     setWordsToUse();
                                     // The state change is requested directly, so the driver does
                                     // not wait for the activity to move on.
                                     StateManager.GoToState((int)States.STATE_KEYWORDSCORRECT);
                                     // This break leaves the switch, so no press is issued on the
                                     // tick that requests the state change.
                                     break;
                                }
                            }
                            if(_automation.Controller.IsMouseButtonPressed(0))
                            {
                                if (printDebug)
                                {
                                    // The debug line reads index 0 before the removal below. It
                                    // names the word being released.
                                    _logger.Warning(string.Format("STATE_KEY_INCORRECT ===  @@@ DEBUG @@@\tRelease mouse click: \t({0})", _wrongSelectableWords[0]));
                                    _logger.Warning(string.Format("  @@@ DEBUG @@@\t\t#=#=#=#=#=#=#=# _wrongSelectableWords.count   {0} #=#=#=#=#=#=#=#\t ", _wrongSelectableWords.Count));
                                }    
                                    _automation.Controller.ReleaseMouseButton(0, true);
                                    // The word is removed after its release, so the next cycle
                                    // targets the next wrong word. The flag is set again so the
                                    // point is recalculated.
                                    _wrongSelectableWords.RemoveAt(0);
                                    _runMeOnce = true;
                            }
                            else
                            {
                                // The press reuses the point computed while _runMeOnce was true.
                                // That flag is set again after each release, so every press
                                // targets the current first word.
                                _automation.Controller.ClickOnPoint(_wordInSentence, null, 0);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        [State((int)States.STATE_KEYWORDSCORRECT)]
        public void KeyCorrectState()
        {
            // Clicks every right word in turn. When the list is empty, it rebuilds the lists and
            // requests question two.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.KeyCorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Set on entry so that the first tick of the reveal interaction
                            // computes a point from the right list.
                            _runMeOnce = true;
                            break;
                        case (int)States.INTERACTION_KEYWORDSCORRECTREVEAL:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            if (_runMeOnce)
                            {
                                // Each right word is pressed and released in turn. When the list
                                // is empty, the lists are rebuilt and the driver jumps to question
                                // two.
                                if (_rightSelectableWords.Count != 0)
                                {
                                    // Each word gets a press on one tick and a release and removal
                                    // on the next. Three right words take six ticks, plus one more
                                    // to see the empty list.
                                    _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selText.TextObject, _rightSelectableWords[0], 1) + Test_selText.TextObject.ScreenLocation;
                                }
                                else
                                {
                                     //reset parameters for next state
                                     _wrongSelectableWords.Clear();
                                     _rightSelectableWords.Clear();
                                     incorrectFirstWord = "";
                                     correctFirstWord = "";
                                     setWordsToUse();
                                     // The lists are rebuilt before the state change, as in the
                                     // incorrect key word state.
                                     StateManager.GoToState((int)States.STATE_QUESTIONTWO);
                                     // Leaving the switch here means no press is sent on the tick
                                     // that requests question two.
                                     break;
                                  }
                            }
                            if(_automation.Controller.IsMouseButtonPressed(0))
                            {
                                if (printDebug)
                                {
                                    _logger.Warning(string.Format("STATE_KEY_CORRECT ===  @@@ DEBUG @@@\tRelease mouse click: \t({0})", _rightSelectableWords[0]));
                                    _logger.Warning(string.Format("  @@@ DEBUG @@@\t\t#=#=#=#=#=#=#=# _rightSelectableWords.count   {0} #=#=#=#=#=#=#=#\t ", _rightSelectableWords.Count));
                                }
                                    _automation.Controller.ReleaseMouseButton(0, true);
                                    // Removing after the release keeps index 0 pointing at the
                                    // word that was just pressed until its click is finished.
                                    _rightSelectableWords.RemoveAt(0);                                    
                                    _runMeOnce = true;
                            }
                            else
                            {
                                _automation.Controller.ClickOnPoint(_wordInSentence, null, 0);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        //Question Two
        [State((int)States.STATE_QUESTIONTWO)]
        public void QuestionTwoState()
        {
            // Answers question two. ForceCorrect clicks the correct answer with no wait; Answer
            // waits 2000 ms before a wrong pick.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.QuestionTwoState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Unlike question one, the entry does not reset _startTime. The wait
                            // below counts from the last sprite release or Play release.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);                                                        
                            break;
                        case (int)States.INTERACTION_INTROENTER:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            //answer (correct)
                            if (_automation.TestMode == TestModes.ForceCorrect)
                            {
                                // There is no delay in this branch. The correct answer is pressed
                                // on the first tick where Check is disabled.
                                if (!Test_checkBtn.IsEnabled)
                                {
                                    clickOnASprite(Test_correctAnswer);                                                                            
                                    _correctAnswerExpected = true;
                                }
                                else
                                {
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _logger.Info("STATE_QUESTION_TWO            ##################    Release mouse after clicking on the check button    #################", false);
                                        _automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    {
                                        _logger.Info("STATE_QUESTION_TWO           ##################    Click on the check button    #################", false);
                                        _automation.Controller.ClickOnSprite(this.Test_checkBtn, true);
                                    }
                                }
                            }
                            //answer (incorrect)
                            if (_automation.TestMode == TestModes.Answer)
                            {
                                if (!Test_checkBtn.IsEnabled)
                                {
                                    // The random index is rolled on every tick. Only the roll on
                                    // the tick that passes the wait is used for the click.
                                    int rand = rnd.Next(0, Test_incorrectAnswers.Count);
                                    if (printDebug)
                                    {
                                        _logger.Warning(string.Format("STATE_QUESTION_TWO ============ Click on the wrong main topic: ({0})\t", Test_incorrectAnswers[rand].GetText()));
                                    }
                                    //pause between click on main idea (topic) and wrong answer
                                    if (printDebug)
                                    {
                                        double iMyDelayTime = (_dateTime.Now - _startTime).TotalMilliseconds;
                                        if ((_dateTime.Now - _startTime).TotalMilliseconds < 2000)
                                        {
                                            _logger.Info(string.Format("\t\t----Timer:   ({0}) sec.", iMyDelayTime), false);
                                        }

                                    }
                                    // The 2000 ms wait counts from the last sprite release or
                                    // state entry that reset the timer. Before that, nothing is
                                    // clicked.
                                    if ((_dateTime.Now - _startTime).TotalMilliseconds > 2000)
                                    {
                                        clickOnASprite(Test_incorrectAnswers[rand]);                                        
                                        // The expectation is set on both halves of the click, so
                                        // it is false by the time Check is pressed.
                                        _correctAnswerExpected = false;
                                    }                                    
                                }
                                else
                                {
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _logger.Info("STATE_QUESTION_TWO            ##################    Release mouse after clicking on the check button    #################", false);
                                        _automation.Controller.ReleaseMouseButton(0, true);
                                    }
                                    else
                                    {
                                        _logger.Info("STATE_QUESTION_TWO            ##################    Click on the check button    #################", false);
                                        _automation.Controller.ClickOnSprite(this.Test_checkBtn, true);
                                    }
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        //incorrect answer was selected (in answer or forceincorrect mode)
        [State((int)States.STATE_Q2INCORRECT)]
        public void Q2IncorrectState()
        {
            // Second attempt at question two, which is wrong again, so that Answer mode ends in
            // the force-correct state.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Q2IncorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            break;
                        case (int)States.INTERACTION_CLICK:
                            if (!Test_checkBtn.IsEnabled)
                            {
                                // As in the other second attempts, a grayed first pick gets
                                // exactly one re-roll before the click.
                                int rand = rnd.Next(0, Test_incorrectAnswers.Count);
                                while (Test_incorrectAnswers[rand].IsGrayed)
                                {
                                    rand = rnd.Next(0, Test_incorrectAnswers.Count);
                                    break;
                                }
                                if (printDebug)
                                {
                                    _logger.Warning(string.Format("STATE_Q2_INCORRECT ============ Click on the wrong main topic: ({0})\t", Test_incorrectAnswers[rand].GetText()));
                                }
                                // Each call moves the answer click on by one half. Check becomes
                                // the target only after the answer leaves it enabled.
                                clickOnASprite(Test_incorrectAnswers[rand]);
                            }
                            else
                            {
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _logger.Info("            ##################    Release mouse after clicking on the check button    #################", false);
                                    _automation.Controller.ReleaseMouseButton(0, true);
                                }
                                else
                                {
                                    _logger.Info("            ##################    Click on the check button    #################", false);
                                    _automation.Controller.ClickOnSprite(this.Test_checkBtn, true);
                                    // The expectation is set to incorrect when Check is pressed,
                                    // which matches the force-correct state expected next.
                                    _correctAnswerExpected = false;
                                }
                            }                           
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        [State((int)States.STATE_Q2CORRECT)]
        public void Q2CorrectState()
        {
            // Checks the outcome on entry. It fails the run if a wrong answer was expected.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Q2CorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            //how did we get here (it's a wrong answer)
                            if (!_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In ({1}) answer mode (State: {0}) when incorrect answer was given.", StateManager.State, _automation.TestMode));
                                _passed = false;
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        //chosen answer was wrong (in force correct mode)
        [State((int)States.STATE_Q2FORECCORRECT)]
        public void Q2ForceCorrectState()
        {
            // Adds no input. It marks the flow on entry and logs the reveal when debug output is
            // on.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.Q2ForceCorrectState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)States.INTERACTION_FORCECORRECTREVEAL:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        [State((int)States.STATE_SECONDREWARD)]
        public void SecondRewardState()
        {
            // Only marks the flow and writes a debug line. The base reward logic runs as usual.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.SecondRewardState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        [State((int)States.STATE_OUTRO)]
        public void OutroState()
        {
            // Ends the run: it settles the pass result once, posts it, then hands control back to
            // the activity.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.OutroState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // All the ending work sits on the elements-exit interaction. Entry only
                        // marks the flow.
                        case (int)States.INTERACTION_ELEMENTSEXIT:
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            // The result is posted only once. On later ticks of this interaction,
                            // the else branch only advances the activity.
                            if (!posted)
                            {
                                // The flow check runs last, so a state that was never reached can
                                // still turn a run that passed so far into a failure.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                // posted is set before the log and the post. If posting throws,
                                // later ticks take the else branch instead of posting again.
                                posted = true;
                                if (printDebug)
                                {
                                    _logger.Info(string.Format("<><><><><><><><><><> Final state, exiting program - State: ({0}) Interaction: ({1})", StateManager.State, StateManager.Interaction), false);
                                }
                                // The data set and test mode are logged with the result, so each
                                // run's outcome can be told apart in the log.
                                _logger.Info(string.Format(" [*][*][*][*][*][*]  Final Result = ({0}), Dataset = ({1}), Test mode: ({2}) [*][*][*][*][*][*]", _passed, DataSet, _automation.TestMode.ToString()), false);
                                // This is the only call that reports the outcome. Its argument
                                // already includes the flow check.
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                // On every tick after posting, the activity is told to advance.
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Declared with new, so this hides the base RewardScreenState rather than overriding it. A
        /// call through a base-typed reference reaches the base version.
        /// </summary>
        [State((int)DefaultStates.STATE_REWARD)]
        new public void RewardScreenState()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.RewardScreenState();
                    }
                    catch (Exception e)
                    {
                        _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        // The driver only acts once the voice has completed. Earlier interactions
                        // of the reward screen pass through with just the base logic.
                        case (int)ReinforcementModels.INTERACTION_VOICECOMPLETED:
                            // After the reward voice finishes, the driver advances the activity
                            // itself, because no click is needed on the reward screen.
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
                }
            }
        }


        /// <summary>
        /// Fills _automation.Flow with the state keys this run must reach. The constructor calls it
        /// once, after TestMode is known.
        /// </summary>
        private void setFlow()
        {
            _logger.Info(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow <<<<<<<<<<<<<<<<<<<<<<<<<<", false);

            // Each entry is a "state.interaction" key marked as not yet seen. The states call
            // VerifyFlow on interaction 0, and VerifyFlowAtEnd at the outro checks the collected
            // flags.
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_INTRO), false);
            // Fourteen keys are common to both modes, the intro and outro among them. They cover
            // the tutorial, the main idea, questions one and two, the question word and the key
            // word steps.
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_CLICKTYPES), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_PLAYEXPLAIN), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_PLAYICONFIRSTTIME), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_TUTORIALPLAYPAUSE), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_TUTORIALSLIDER), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_MAINIDEAINTRO), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_MAINIDEAPASSAGE), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_QUESTIONONE), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_QUESTIONWORD), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_KEYWORDS), false);
            // The correct key word state is expected in every mode, because KeyIncorrectState
            // jumps to it directly when its wrong list runs out.
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_KEYWORDSCORRECT), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_QUESTIONTWO), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_OUTRO), false);

            // Which outcome states are expected depends on the test mode. ForceCorrect expects
            // only the correct states and rewards. Answer expects the incorrect and force-correct
            // states, because every first attempt there is wrong.
            if (_automation.TestMode == TestModes.ForceCorrect)
            {
                // ForceCorrect adds six keys, for twenty in total: the correct outcome states and
                // both rewards.
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_TUTORIALCORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_Q1CORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_FIRSTREWARD), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_QWORDCORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_Q2CORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_SECONDREWARD), false);
            }
            // Answer adds nine keys, for twenty-three in total. Modes other than these two
            // register only the common fourteen.
            if (_automation.TestMode == TestModes.Answer)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_TUTORIALINCORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_TUTORIALFORCECORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_Q1INCORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_Q1FORECCORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_QWORDINCORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_QWORDFORCECORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_KEYWORDSINCORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_Q2INCORRECT), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)States.STATE_Q2FORECCORRECT), false);
            }
        }



        //private methods to aide the state methods


        //click on a 3d sprite
        private void clickOnASprite(ISprite btnToClick)
        {
            // The button state is this helper's only memory. It does not check which sprite is
            // held, so a release completes whatever press is outstanding. Example: tick 1 presses
            // a sprite, and tick 2 releases it and restarts the timer.
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                if (printDebug)
                {
                    _logger.Warning(string.Format(" clickOnASprite #=#=#=#=#=#=#=# Release the click for the Sprite #=#=#=#=#=#=#=#\t"));
                }
                // Releasing here ends a click that an earlier tick started. The press and the
                // release happen on separate ticks, so each call to this method moves the click
                // forward by one half.
                _automation.Controller.ReleaseMouseButton(0, true); //releases the mouse behind the item (eg an answer choice), so the grader doesn't click twice
                // Restarting the timer here gives the later waits (2000 ms before answering, 4000
                // ms before touching the slider) a fresh starting point: the moment the last click
                // finished.
                _startTime = _dateTime.Now;
                // A completed release counts as "the play button was clicked", so the main idea
                // passage stops clicking Play and moves on to the slider step. Any completed
                // sprite click sets this flag, not only a click on Play.
                _playAudioForMainIdea = true;
                
                // A tile is marked as visited only when its release completes and the click came
                // from the tile loops. Otherwise the click would be credited to whatever sprite
                // the current caller passed in.
                if (_useMyDictionary)
                {
                    // The dictionary key is the sprite passed in, so the caller must pass the same
                    // tile on the press tick and the release tick. The tile loops do this by
                    // always picking the first unvisited entry.
                    _tilesToClickOn[btnToClick] = true;
                    // Clearing right after marking means a later non-tile click cannot mark a tile
                    // by accident.
                    _useMyDictionary = false;
                }
            }
            else
            {
                // A press is only issued on a clickable sprite. If the sprite is not clickable,
                // nothing happens this tick and the caller retries on the next interaction tick.
                if (btnToClick.IsClickable)
                {
                    // Example: a grayed or hidden answer that is not clickable gets no press. The
                    // next call checks again, so the click waits until the sprite can take it.
                    if (printDebug)
                    {
                        _logger.Warning(string.Format(" clickOnASprite #=#=#=#=#=#=#=# Click on the Sprite #=#=#=#=#=#=#=#\t"));
                    }
                    // The press leaves mouse button 0 held. That is how the next call recognises
                    // it should release.
                    _automation.Controller.ClickOnSprite(btnToClick, true);
                }                
            }
        }        


        //click on the audio player play button 
        private bool clickAudioPlayerPlayBtn(ISprite btnToClick)
        {
            // Same press-then-release rhythm as clickOnASprite, but with no clickability check. It
            // reports which half happened through its return value.
            if (printDebug)
            {
                _logger.Warning(string.Format("clickAudioPlayerPlayBtn ============ Press the play button\t"));
            }
            // This returns true only on the tick that releases the button. The caller uses that
            // result to advance from the press step to the timed pause step.
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                _automation.Controller.ReleaseMouseButton(0, true);
                if (printDebug)
                {
                    _logger.Warning(string.Format("clickAudioPlayerPlayBtn ============ Release the play button click\t"));
                }
                // The timer restarts on release, so the pause step in the tutorial measures 4000
                // ms from the end of the Play click.
                _startTime = _dateTime.Now;
                return true;
            }
            else
            {
                // Returning false on the press tick keeps the caller's counter at 0 until the
                // release.
                _automation.Controller.ClickOnSprite(btnToClick, true);
                return false;
            }            
        }


        //move the slider to the end of the slider bar
        private void walkSliderToTheEnd()
        {
            // The drag target sits 45 pixels short of the backdrop's right edge, at its top.
            // Example: a backdrop at X=100, Y=200 with width 400 gives (455, 200).
            if (printDebug)
            {
                _logger.Warning(string.Format("walkSliderToTheEnd ============ Drag the slider to the end \t"));
            }
            //walk the slider to the end position
            endOfsliderlocation = new Point(Test_audioPlayer.SliderBackdrop.ScreenLocation.X + (Test_audioPlayer.SliderBackdrop.Width - 45), Test_audioPlayer.SliderBackdrop.ScreenLocation.Y);
            // The initial press on the slider happens once. Its returned point is the position the
            // drag starts from, and WalkToPoint moves it toward the end on each following tick.
            if (!_showMeOnce)
            {
                //click for initial movement
                movedsliderlocation = _automation.Controller.ClickOnSprite(Test_audioPlayer.Slider, true);
                // Set right after the first press, so later calls skip the press and only continue
                // the drag.
                _showMeOnce = true;
            }
            if (printDebug)
            {
                _logger.Warning(string.Format("\t=========  @@  currentsliderlocation ({0}), movedsliderlocation ({1}), endOfsliderlocation ({2}) @@ ========= \t", currentsliderlocation, movedsliderlocation, endOfsliderlocation));
            }

            //drag the slider to the end point
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                // WalkToPoint moves the point by reference, a few steps per call. It returns true
                // only once the end point is reached, so the drag is spread over many ticks.
                if (_automation.Controller.WalkToPoint(ref movedsliderlocation, endOfsliderlocation, 2.0f, true))
                {
                    // The release waits for both the end of the walk and a click still in
                    // progress. If either is missing, the drag carries on or stays held.
                    if (_automation.Controller.IsProcessingClick)
                    {
                        if (printDebug)
                        {
                            _logger.Warning(string.Format("walkSliderToTheEnd ============ Release the mouse after dragging the slider \t"));
                        }
                        // After the drag is released, the counter moves to 3, which switches the
                        // slider tutorial to its "press Play and wait 1000 ms" branch. The timer
                        // restart sets the start of that wait.
                        _automation.Controller.ReleaseMouseButton(0, true);
                        // This flag stays set, so the slider is never pressed again. The same flag
                        // also stops the tutorial's pause step from pressing Play any further.
                        _showMeOnce = true;
                        audioSwitchCount = 3;
                        // Worked example: a drag released at 40.0 s lets the slider tutorial press
                        // Play on the first tick after 41.0 s.
                        _startTime = _dateTime.Now;
                    }
                }
            }
        }


        //click once on the slider bar
        private void clickAndMoveTheSliderAround(Point locationToclick)
        {
            // Called from the main idea passage only after 4000 ms. Its two halves are the press
            // at the given point and the release on the next call.
            if (printDebug)
            {
                _logger.Warning(string.Format("clickAndMoveTheSliderAround ============ Click to move the slider around\t"));
            }
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                if (printDebug)
                {
                    _logger.Warning(string.Format("clickAndMoveTheSliderAround ============ Release the slider click\t"));
                }
                // The flag is set before the release, so it is already true if the release throws.
                // Either way, the main idea passage makes only one press-and-release on the
                // slider.
                _audioSliderClickedAndReleased = true;
                _automation.Controller.ReleaseMouseButton(0, true);
            }
            else
            {
                // The click goes to a fixed point, not to the slider sprite. The audio position
                // jumps to wherever that point falls on the backdrop.
                _automation.Controller.ClickOnPoint(locationToclick, null, 0);
            }
            
        }


        //sort the selectable words of the sentence into right and wrong lists
        private void setWordsToUse()
        {
            // Sorts the sentence's selectable choices into right and wrong lists using the WORD
            // question's important words, and records the correct word.
            if (printDebug)
            {
                _logger.Warning(string.Format("setWordsToUse ============ Set the words to use \t"));
            }
            // The correct first word comes from the WORD question's data. The wrong and right word
            // lists come from the selectable choices, split by whether the choice is in that
            // question's important-word list.
            correctFirstWord = Test_data.Questions[(int)Questions.WORD].QuestionWord;
            // The sentence text is read only for the debug line below. The sorting works from
            // GetChoices, not from this string.
            paragraphTxt = Test_selText.TextObject.GetText();
            if (printDebug)
            {                
                _logger.Warning(string.Format("setWordsToUse ============ Full Sentence: ({0}) \t", paragraphTxt));
            }
            // The lists are filled in the order the choices appear. The key word states then click
            // and remove the first entry each time, so the words are clicked in sentence-choice
            // order.
            foreach (string choice in Test_selText.GetChoices())
            {
                // Worked example: choices "the", "cat", "ran" with important words ["cat"] give
                // wrong ["the", "ran"] and right ["cat"].
                if (!Test_data.Questions[(int)Questions.WORD].ImportantWordsArray.Contains(choice))
                {
                    if (printDebug)
                    {
                        _logger.Warning(string.Format("setWordsToUse ============ Word: ({0}) \t", choice));
                    }
                    // Words are appended, not replaced. A second call without clearing would add
                    // every choice again, which is why the key word states clear both lists before
                    // calling this.
                    _wrongSelectableWords.Add(choice);
                }
                else
                {
                    if (printDebug)
                    {
                        _logger.Warning(string.Format("setWordsToUse ============ Word: ({0}) \t", choice));
                    }
                    // A choice listed twice in GetChoices is added twice. The key word states
                    // would then click that word twice.
                    _rightSelectableWords.Add(choice);
                }
            }
            // Setting the counter to 1 moves the question word state from "sort the words" to
            // "pick a word to click" on the next tick.
            audioSwitchCount = 1;
        }


        //create a point to click on - ANSWER mode (first attempt = wrong answer)
        private void clickOnPoint(string clickMe)
        {
            // Presses the word given as clickMe and moves the shared step counter forward.
            if (printDebug)
            {
                _logger.Warning(string.Format("clickOnPoint ============ Create the point to click on \t"));
            }
            // The word's position is relative to the selectable text, so the text's location is
            // added to get a screen point.
            Point pointToClick = _automation.GetCenterOfFirstWordWithin(Test_selText.TextObject, clickMe, 1) + Test_selText.Location;
            if (printDebug)
            {                
                _logger.Warning(string.Format("clickOnPoint ============ Click on the point... \t"));
            }
            // Only the press half is sent here. No release follows within this helper.
            _automation.Controller.ClickOnPoint(pointToClick, null, 0);
            // Each call moves the shared step counter forward by one.
            audioSwitchCount++;
        }


        /// <summary>
        /// Does nothing unless a click is in progress. Otherwise it releases without the true flag
        /// and leaves the counter at 3.
        /// </summary>
        private void releaseMouse()
        {
            if (_automation.Controller.IsProcessingClick)
            {
                if (printDebug)
                {
                    _logger.Warning(string.Format("releaseMouse ============ Release mouse click for click on point \t"));
                }
                // After the release, the counter is set to 3 and the slider press flag is set.
                // This is the same end state that the slider drag reaches.
                _automation.Controller.ReleaseMouseButton(0, false);
                audioSwitchCount = 3;
                _showMeOnce = true;
            }
        }

    }
}
