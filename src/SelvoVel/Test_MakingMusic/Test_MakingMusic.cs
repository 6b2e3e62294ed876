/*
 * Plays through a music-making activity automatically by subclassing it and overriding its state
 * methods. Each full override runs the base state in its own try/catch and then acts on the
 * interaction number it read before that call. Fields shared across states hold the progress of
 * each question: which sound option is correct, which one was clicked, and how many right and
 * wrong answers were given. Later states check these values, log failures and clear _passed. The
 * constructor registers the flow keys expected for the chosen test mode, and State10 posts the
 * final result once. ClickItem presses on one call and releases on the next, so callers keep its
 * result in a flag and call it again until it returns true.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using SelvoVel.MakingMusic;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.UI;

namespace SelvoVel.Test_MakingMusic
{
	/// <summary>
	/// Test_MakingMusic
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.CorrectResponse, true)]
	[AutomationMode(TestModes.Sequence, true)]
	[AutomationMode(TestModes.IncorrectResponse, true)]
	public class Test_MakingMusic : MakingMusic.MakingMusic
	{
		/// <summary>
		/// Automation service used by every state for flow checks, clicks, error logging, script
		/// answers and posting the final result.
		/// </summary>
		private readonly IAutomation _automation;
		private readonly IAutomationDetector _automationDetector;
		private readonly ILogger _logger;
		/// <summary>
		/// Copy of StateManager.Interaction taken before the base state runs, so each switch acts
		/// on the interaction the state was entered with even if the base call changes it; -1 until
		/// the first full state runs.
		/// </summary>
		private int _currentInteraction = -1;
        /// <summary>
        /// Number of correct answers Sequence mode gives before it starts answering wrong; State1
        /// interaction 6 sets it to 1, 2 or 3 from DataSet.
        /// </summary>
        private int numExpectedRight = -1;
        /// <summary>
        /// Correct answers the automation counts itself as giving; State4 raises and lowers it, and
        /// State10 compares it with the entries set in test_correctlyChosen.
        /// </summary>
        private int currentRight = 0;
        /// <summary>
        /// Index, 0 to 2, into test_chooseCorrectSound.Options that the next sound click targets.
        /// </summary>
        private int soundToClick = 0;
        private int musicTypeToClick = 0;
        /// <summary>
        /// Index of the option found correct in State4 interaction 13; State5 compares soundToClick
        /// against it.
        /// </summary>
        private int correctSoundOption = 0;
        /// <summary>
        /// Wrong answers on the current question; State6 expects 1, State7 expects 2 and then
        /// resets it to 0.
        /// </summary>
        private int wrongAnswerCount = 0;
		/// <summary>
		/// Index of the next speaker button to click in State4 interaction 14; reset to 0 once the
		/// sound click phase begins.
		/// </summary>
		private int speakerButtonCount = 0;
		/// <summary>
		/// True while no press is outstanding; ClickItem flips it on every call, which splits each
		/// click into a press call and a release call.
		/// </summary>
		private bool _mouseReleased = true;
		/// <summary>
		/// Each click flag turns true only when ClickItem finishes a release, so a finished click
		/// is not repeated on later calls of the same interaction.
		/// </summary>
		private bool clickedMusicStyle = false;
		private bool clickedOnMouth = false;
		private bool clickedOnMouthAgain = false;
		private bool clickedOnSound = false;
		private bool clickedOnInstument = false;
		private bool clickedOnPlayMusic = false;
		private bool selectedAllSpeakersDone = false;
		/// <summary>
		/// Whether the sound chosen in State4 was meant to be correct; in Sequence mode State5,
		/// State6 and State7 log a failure when the path taken disagrees with it.
		/// </summary>
		private bool expectingCorrectAnswer = true;
		/// <summary>
		/// Overall result; any failed check clears it, and State10 passes it through
		/// VerifyFlowAtEnd before posting it.
		/// </summary>
		private bool _passed = true;
		/// <summary>
		/// Makes State10 interaction 17 post the result only once; later calls there hand control
		/// back through AutomationLetsGo instead.
		/// </summary>
		private bool posted = false;

        /// <summary>
        /// Question counter raised in State4 interaction 0, so the first question is 1; its string
        /// form is the key GetAnswer is asked for in scripted mode.
        /// </summary>
        private int questionNumber = 0;
        /// <summary>
        /// Script taken from the automation in setupScripting; within this class it is only logged.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;

		public Test_MakingMusic(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector)
			: base(dependencies)
		{
			_automation = auto;
			_automationDetector = automationDetector;
			_logger = dependencies.Logger;

			// Registers this activity with the automation before the Flow list is filled and
			// before TestMode is read below.
			_automation.SetupAutomation(this, true);

			// Add to Flow List
			_automation.Flow.Add("1.0", false);
			// These entries are added in every mode, each starting at false; VerifyFlow and
			// VerifyFlowAtEnd work against the set built here.
			_automation.Flow.Add("2.0", false);
			_automation.Flow.Add("3.0", false);
			_automation.Flow.Add("4.0", false);
			_automation.Flow.Add("5.0", false);
			_automation.Flow.Add("9.0", false);
			_automation.Flow.Add("10.0", false);
			_automation.Flow.Add("11.0", false);
			_automation.Flow.Add("13.0", false);
			_automation.Flow.Add("14.0", false);
			// CorrectResponse and Sequence also expect 8.0 and 12.0, and IncorrectResponse and
			// Sequence also expect 6.0 and 7.0, so Sequence expects all fourteen keys and each of
			// the other two modes expects twelve; ScriptedTest starts with ten and State4 adds
			// more per answer.
			if (_automation.TestMode == TestModes.CorrectResponse ||
			    _automation.TestMode == TestModes.Sequence)
			{
				_automation.Flow.Add("8.0", false);
				_automation.Flow.Add("12.0", false);
			}
			if (_automation.TestMode == TestModes.IncorrectResponse ||
			    _automation.TestMode == TestModes.Sequence)
			{
				_automation.Flow.Add("6.0", false);
				_automation.Flow.Add("7.0", false);
			}

            // Runs last, once _automation and _logger are assigned.
            setupScripting();
		}

		[State(1)]
		public void State1()
		{
            // Every full state override has this shape: when CheckToEndActivity returns true,
            // LetsGo leaves the activity; otherwise the base state runs and the automation then
            // acts on the captured interaction.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // Read before the base call so the switch below is keyed on the interaction
                    // the state began with.
                    _currentInteraction = StateManager.Interaction;
                    // The inner try keeps base state errors apart, sending them to
                    // LogActivityError, and lets the switch still run after the base state throws.
                    try
                    {
                        base.State1();
                    }
                    catch (Exception ex)
                    {
                        // Activity errors are logged with the current state and interaction and
                        // are not rethrown.
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            // Interaction 0 of each state is where the flow entry for that state
                            // is verified.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            // Disables the nav bar at interaction 1 if it is showing.
                            if (((INavBar)UtilBar).IsShowing == true)
                            {
                                _logger.Info("**** DEBUG **** -- Disable the UtilBar!",false);
                                ((INavBar)UtilBar).Disable();
                            }
                            break;
                        case 6:
                            // DataSet picks the music type and the Sequence target: DataSet 3
                            // gives option 0 and 1 right answer, DataSet 7 gives option 1 and 2,
                            // and DataSet 11 or more gives option 2 and 3.
                            if (DataSet < 6)
                            {
                                musicTypeToClick = 0;
                                numExpectedRight = 1;
                            }
                            else if (DataSet > 5 && DataSet < 11)
                            {
                                musicTypeToClick = 1;
                                numExpectedRight = 2;
                            }
                            else
                            {
                                musicTypeToClick = 2;
                                numExpectedRight = 3;
                            }

                            // Waits until the chosen option is enabled before pressing, and the
                            // flag stops the click from repeating once released.
                            if (clickedMusicStyle == false && test_chooseMusicType.Options[musicTypeToClick].Media.IsEnabled == true)
                                clickedMusicStyle = ClickItem(test_chooseMusicType.Options[musicTypeToClick].Media);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors in the automation's own steps are logged separately from activity
                    // errors.
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
		}

		[State(2)]
		public void State2()
		{
			// States 2, 11, 12 and 14 need no input; EmptyAutomationState is handed the base
			// method together with the state and interaction numbers.
			_automation.EmptyAutomationState(base.State2, StateManager.State, StateManager.Interaction);
		}

		[State(3)]
		public void State3()
		{
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.State3();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:

                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            break;
                        case 1:
                            // Clears the instrument flag so State8 interaction 7 clicks the
                            // instrument again on the next pass.
                            clickedOnInstument = false;
                            break;
                        case 6:
                            if (clickedOnMouth == false)
                                clickedOnMouth = ClickItem(test_miscGraphics.MouthStill);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
		}

		[State(4)]
		public void State4()
		{
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.State4();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:

                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Clears the first mouth flag so State3 interaction 6 clicks it again,
                            // and counts a new question.
                            clickedOnMouth = false;
                            questionNumber++;

                            break;
                        case 13:

                            _logger.Debug($"@@@ Scripting @@@ question number: {questionNumber}");
                            // The first option flagged correct wins; when neither option 0 nor 1
                            // is correct, option 2 is taken as correct without checking it.
                            if (test_chooseCorrectSound.Options[0].IsCorrect)
                                correctSoundOption = 0;
                            else if (test_chooseCorrectSound.Options[1].IsCorrect)
                                correctSoundOption = 1;
                            else
                                correctSoundOption = 2;

                            if (_automation.TestMode == TestModes.CorrectResponse)
                            {
                                // CorrectResponse always takes the correct option and counts it as
                                // right.
                                soundToClick = correctSoundOption;
                                expectingCorrectAnswer = true;
                                currentRight++;
                            }
                            else if (_automation.TestMode == TestModes.IncorrectResponse)
                            {
                                // A wrong choice is the next option round the three: correct 0
                                // gives 1, 1 gives 2, and 2 gives 0.
                                if (correctSoundOption == 0)
                                    soundToClick = 1;
                                else if (correctSoundOption == 1)
                                    soundToClick = 2;
                                else if (correctSoundOption == 2)
                                    soundToClick = 0;
                                wrongAnswerCount++;
                                expectingCorrectAnswer = false;
                            }
                            else if (_automation.TestMode == TestModes.Sequence)
                            {
                                // Sequence answers correctly while currentRight is below
                                // numExpectedRight; with a target of 2 and currentRight at 1 it
                                // picks the correct option and reaches 2, and after that it picks
                                // the wrong one.
                                if (currentRight < numExpectedRight)
                                {
                                    soundToClick = correctSoundOption;
                                    currentRight++;
                                    expectingCorrectAnswer = true;
                                }
                                else
                                {
                                    if (correctSoundOption == 0)
                                        soundToClick = 1;
                                    else if (correctSoundOption == 1)
                                        soundToClick = 2;
                                    else if (correctSoundOption == 2)
                                        soundToClick = 0;
                                    wrongAnswerCount++;
                                    expectingCorrectAnswer = false;
                                }
                            }
                            else if (_automation.TestMode == TestModes.ScriptedTest)
                            {
                                // ScriptedTest asks the script for this question number; a true
                                // answer also registers 8.0 and 12.0 and a false answer registers
                                // 6.0 and 7.0, so the expected flow grows with the answers given,
                                // and the ContainsKey checks keep each key added once.
                                if (_automation.GetAnswer(questionNumber.ToString()))
                                {
                                    _logger.Debug("@@@ Scripting @@@ Choosing correct answer");
                                    soundToClick = correctSoundOption;
                                    expectingCorrectAnswer = true;
                                    currentRight++;
                                    if (!_automation.Flow.ContainsKey("8.0"))
                                        _automation.Flow.Add("8.0", false);
                                    if (!_automation.Flow.ContainsKey("12.0"))
                                        _automation.Flow.Add("12.0", false);

                                }
                                else
                                {
                                    _logger.Debug("@@@ Scripting @@@ Choosing incorrect answer");
                                    if (correctSoundOption == 0)
                                        soundToClick = 1;
                                    else if (correctSoundOption == 1)
                                        soundToClick = 2;
                                    else if (correctSoundOption == 2)
                                        soundToClick = 0;
                                    _logger.Debug($"@@@ Scripting @@@ pre-inc wrongAnswerCount: {wrongAnswerCount}");
                                    // Assigned 1 rather than increased, so each question scripted
                                    // as wrong starts its count at 1, the value State6 checks.
                                    wrongAnswerCount = 1;
                                    _logger.Debug($"@@@ Scripting @@@ post-inc wrongAnswerCount: {wrongAnswerCount}");
                                    expectingCorrectAnswer = false;
                                    if (!_automation.Flow.ContainsKey("6.0"))
                                        _automation.Flow.Add("6.0", false);
                                    if (!_automation.Flow.ContainsKey("7.0"))
                                        _automation.Flow.Add("7.0", false);
                                }
                            }
                            else
                            {
                                // Any other mode answers correctly without changing the counts.
                                soundToClick = correctSoundOption;
                                expectingCorrectAnswer = true;
                            }
                            break;

                        // click mouth twice
                        case 14: 
                            // Interaction 14 works in three phases over successive calls: the
                            // second mouth click, then each speaker button in turn, then the
                            // chosen sound.
                            if (clickedOnMouthAgain == false)
                            {
                                // The assignment inside the condition makes the body run only on
                                // the call that completes the release.
                                if (clickedOnMouthAgain = ClickItem(test_miscGraphics.MouthStill))
                                {

                                    // Takes back one currentRight except when the script answered
                                    // this question wrong; in CorrectResponse and
                                    // IncorrectResponse modes wrongAnswerCount is also lowered by
                                    // one.
                                    if (_automation.TestMode != TestModes.ScriptedTest || _automation.GetAnswer(questionNumber.ToString()))
                                        currentRight--;
                                    if (_automation.TestMode != TestModes.Sequence && _automation.TestMode != TestModes.ScriptedTest)
                                        wrongAnswerCount--;
                                }
                            }
                            else if (selectedAllSpeakersDone == false)
                            {
                                // After each finished button click the index moves on and the flag
                                // is set back to false, so this phase continues until the index
                                // passes the last button, which sets the flag true.
                                if (speakerButtonCount < test_currentScene.SpeakerButtons.Length)
                                {
                                    selectedAllSpeakersDone = ClickItem(test_currentScene.SpeakerButtons[speakerButtonCount]);
                                    if (selectedAllSpeakersDone)
                                    {
                                        speakerButtonCount++;
                                        selectedAllSpeakersDone = false;
                                    }
                                }
                                else
                                {
                                    selectedAllSpeakersDone = true;
                                }
                            }
                            else
                            {
                                // Resets the speaker index for the next pass, then presses and
                                // releases the option picked in interaction 13.
                                speakerButtonCount = 0;
                                if (clickedOnSound == false)
                                    clickedOnSound = ClickItem(test_chooseCorrectSound.Options[soundToClick].Media);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
		}

		[State(5)]
		public void State5()
		{
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State5();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Clearing the flag lets the next sound click run on the following
                            // question.
                            clickedOnSound = false;
                            // Reaching State5 fails the test when the clicked option was not the
                            // correct one, or when Sequence mode meant this answer to be wrong.
                            if (soundToClick != correctSoundOption)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In correct response when the incorrect sound was clicked.  Clicked Sound (" + soundToClick + "), Correct Sound (" + correctSoundOption + ")");
                                _passed = false;
                            }
                            else if (_automation.TestMode == TestModes.Sequence && !expectingCorrectAnswer)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In correct response when the incorrect sound was clicked.  Clicked Sound (" + soundToClick + "), Correct Sound (" + correctSoundOption + ")");
                                _passed = false;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
		}

		[State(6)]
		public void State6()
		{
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State6();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:

                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Clearing the flag lets interaction 10 click a second sound.
                            clickedOnSound = false;
                            // The first wrong response must see exactly one wrong answer counted.
                            if (wrongAnswerCount != 1)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In First Incorrect response when the incorrect answer count is (" + wrongAnswerCount + "), and should be (1).");
                                _passed = false;
                            }
                            if (_automation.TestMode == TestModes.Sequence && expectingCorrectAnswer)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In Incorrect response when the correct sound was clicked.  Clicked Sound (" + soundToClick + "), Correct Sound (" + correctSoundOption + ")");
                                _passed = false;
                            }

                            break;
                        case 9:

                            // Counts the second wrong answer and moves to the one option that is
                            // neither correct nor already clicked; correct 0 and clicked 1 gives
                            // 2, correct 2 and clicked 0 gives 1.
                            wrongAnswerCount++;

                            if ((correctSoundOption == 0 && soundToClick == 1) || (correctSoundOption == 1 && soundToClick == 0))
                                soundToClick = 2;
                            else if ((correctSoundOption == 0 && soundToClick == 2) || (correctSoundOption == 2 && soundToClick == 0))
                                soundToClick = 1;
                            else if ((correctSoundOption == 1 && soundToClick == 2) || (correctSoundOption == 2 && soundToClick == 1))
                                soundToClick = 0;

                            break;
                        case 10:

                            // Clicks the newly chosen wrong option over two calls.
                            if (clickedOnSound == false)
                                clickedOnSound = ClickItem(test_chooseCorrectSound.Options[soundToClick].Media);

                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
		}

		[State(7)]
		public void State7()
		{
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.State7();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:

                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Clearing the flag lets interaction 3 click the correct sound.
                            clickedOnSound = false;
                            // The second wrong response must see exactly two wrong answers
                            // counted.
                            if (wrongAnswerCount != 2)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In Second Incorrect response when the incorrect answer count is (" + wrongAnswerCount + "), and should be (2).");
                                _passed = false;
                            }
                            if (_automation.TestMode == TestModes.Sequence && expectingCorrectAnswer)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In Incorrect response when the correct sound was clicked.  Clicked Sound (" + soundToClick + "), Correct Sound (" + correctSoundOption + ")");
                                _passed = false;
                            }
                            break;
                        case 2:
                            
                            // After two wrong answers the counter restarts and the next click
                            // targets the correct option.
                            wrongAnswerCount = 0;
                            soundToClick = correctSoundOption;
                            expectingCorrectAnswer = true;

                            break;
                        case 3: // select the correct answer

                            // Clicks the correct option over two calls; the flag is cleared again
                            // at State5 interaction 0.
                            if (clickedOnSound == false)
                                clickedOnSound = ClickItem(test_chooseCorrectSound.Options[soundToClick].Media);

                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
		}

		[State(8)]
		public void State8()
		{
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State8();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:

                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            break;
                        case 7:

                            // Clicks the instrument once per pass; State3 interaction 1 clears the
                            // flag for the next pass.
                            if (clickedOnInstument == false)
                                clickedOnInstument = ClickItem(test_mainInstrument.InstrumentType);

                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
		}

		[State(9)]
		public void State9()
		{
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State9();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 5:
                            // Presses and then releases the playback on button, once.
                            if (clickedOnPlayMusic == false)
                                clickedOnPlayMusic = ClickItem(test_playbackGraphics.OnButton);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
		}

		[State(10)]
		public void State10()
		{
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.State10();

                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:

                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Interaction 0 also registers the extra audio files listed in
                            // AccountForSpecialAudioFilesThatAreNotUsedYet.
                            AccountForSpecialAudioFilesThatAreNotUsedYet();
                            break;
                        case 16:
                            
                            // verify all the right songs are unlocked
                            var numCorrectClubStyle = 0;

                            // Counts the entries of test_correctlyChosen that are true; the
                            // automation's own right count must match this number.
                            for (var i = 0; i < test_correctlyChosen.Length; i++)
                            {
                                if (test_correctlyChosen[i] == true)
                                {
                                    numCorrectClubStyle++;
                                }
                            }
                            
                            // A count of -1 is treated as 0 before the comparison.
                            if (currentRight == -1)
                                currentRight = 0;
                            if (currentRight != numCorrectClubStyle)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - Automation correct count is (" + currentRight + "), and should be (" + numCorrectClubStyle + ").");
                                _passed = false;
                            }

                            break;
                        case 17: // this is the last interaction in this activity / transition to reward screen

                            if (posted == false)
                            {
                                // VerifyFlowAtEnd can turn a pass into a fail before the result is
                                // posted.
                                _passed = _automation.VerifyFlowAtEnd(_passed);

                                posted = true;
                                _logger.Info("Automation Posting Final Results", false);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                                _automation.AutomationLetsGo(this);
                            
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
		}

		[State(11)]
		public void State11()
		{
			_automation.EmptyAutomationState(base.State11, StateManager.State, StateManager.Interaction);
		}

		[State(12)]
		public void State12()
		{
			_automation.EmptyAutomationState(base.State12, StateManager.State, StateManager.Interaction);
		}

		[State(13)]
		public void State13()
		{
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.State13();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 13:
                            // No flag guards this click, so each call at interaction 13 alternates
                            // between press and release through ClickItem.
                            ClickItem(test_styleButton);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
		}

		[State(14)]
		public void State14()
		{
			_automation.EmptyAutomationState(base.State14, StateManager.State, StateManager.Interaction);
		}

		[State(-9999)]
		public void RewardScreenState()
		{
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.RewardScreenState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }
                    switch (_currentInteraction)
                    {
                        case 53:
                            // Interaction 53 of the reward screen hands control back to the
                            // activity.
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
		}

        private void setupScripting()
        {
            // The script is taken only when it is set and TestType does not include the Sequence
            // flag, tested with a bitwise AND.
            if (_automation.Script != null &&
                (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence)
            {
                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL",false);
                listScriptString = _automation.Script;
            }
            else
                _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL",false);
            
            // Logs the script entry count when the script is present and has at least one entry.
            if (listScriptString != null)
            {
                if (listScriptString.Count >= 1)
                {
                    _logger.Info("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")",false);
                }
            }
            else
                _logger.Info("**** DEBUG **** listScriptString = null",false);

        }
        /// <summary>
        /// Simulate a mouse click by pressing and releasing the mouse button.
        /// </summary>
        /// <param name="currentSprite"></param>
        /// <returns></returns>
		public bool ClickItem(ISprite currentSprite)
		{
			// The first call presses on the sprite and returns false; the second call releases and
			// returns true, so one click needs two calls.
			if (_mouseReleased)
			{
				_mouseReleased = false;
				_automation.Controller.ClickOnSprite(currentSprite);
				return false;
			}
			
			// The release is not tied to a sprite; it ends whichever press is outstanding.
			_mouseReleased = true;
			_automation.Controller.ReleaseMouseButton();
			return true;
		}

		private void AccountForSpecialAudioFilesThatAreNotUsedYet()
		{
            // Runs only outside GUI mode.
            if (!_automationDetector.IsGUIMode)
            {
                var styleList = new List<string>
                {
                    "Alligator", "Bike", "Bucket", "Button",
                    "Chair", "Dinosaur", "Doll", "Envelope",
                    "Faucet", "Fork", "Fox", "Iguana", "Kite",
                    "Kitten", "Marble", "Newspaper", "Ostrich",
                    "Rooster", "Sandwich", "Shell", "Ship", "Thursday",
                    "Tiger", "Tomato", "Violin", "Walrus", "Whistle", "Yak", "Yawn"
                };

                var styleList2 = new List<string>
                {
                    "backing1",
                    "backing2",
                    "backing3",
                    "backing4",
                    "bassline1",
                    "bassline2",
                    "bassline3",
                    "bassline4",
                    "lead1",
                    "lead2",
                    "lead3",
                    "lead4",
                    "perc1",
                    "perc2",
                    "perc3",
                    "perc4"
                };

                var coolFileName = new List<string>
                {
                    "coolMusic3",
                    "coolMusic4"
                };

                // Registers 29 voice files named Booster_ plus each entry of styleList.
                for (var i = 0; i < styleList.Count; i++)
                {
                    var fileName = $"Booster_{styleList[i]}";
                    InitializeAudio(fileName, AudioType.Voice, AudioRequirement.Required, true);
                }

                // Each of the 16 names in styleList2 is registered under the club_, urban_ and
                // rock_ prefixes, 48 music files in all.
                for (var i = 0; i < styleList2.Count; i++)
                {
                    var fileName1 = $"club_{styleList2[i]}";
                    var fileName2 = $"urban_{styleList2[i]}";
                    var fileName3 = $"rock_{styleList2[i]}";
                    InitializeAudio(fileName1, AudioType.Music, AudioRequirement.Required, true);
                    InitializeAudio(fileName2, AudioType.Music, AudioRequirement.Required, true);
                    InitializeAudio(fileName3, AudioType.Music, AudioRequirement.Required, true);
                }

                // Registers the two voice files built from coolFileName with their fixed prefix,
                // bringing the total to 79 files.
                for (var i = 0; i < coolFileName.Count; i++)
                {
                    var fileName = $"Lily_{coolFileName[i]}";
                    InitializeAudio(fileName, AudioType.Voice, AudioRequirement.Required, true);
                }
            }
		}
	}

}
