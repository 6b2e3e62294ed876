/*
 * Runs the Vocabulario de Lectura Introduccion activity as an automated test by subclassing it.
 * Each [State(n)] method runs the matching activity step, then sends mouse clicks or keystrokes
 * for chosen interactions. The test mode decides the expected path through states 8 and 9. In
 * AllManual and MouseKeyboard modes the script types each letter of the word correctly and expects
 * CorrectLetter. In Keyboard, Mouse and MouseKeyboardG1 modes it types a wrong letter and expects
 * IncorrectLetter. SetFlow registers the matching flow. A letter of the wrong kind clears _passed,
 * which CloseBottle sends through VerifyFlowAtEnd and posts once. Exceptions go to two loggers,
 * and both end the test.
 */
using System;
using System.Collections.Generic;
using SelvoVel.VocabularioDeLecturaIntroduccion;
using Lanvania.Automation;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Automation;
using ValneRex.Enum.Automation;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.Test_VocabularioDeLecturaIntroduccion
{
/// <summary>
/// Common Phase script automation test for Vocabulario de Lectura Introduccion
/// </summary>
    [AutomationModeAttribute(TestModes.Keyboard, Language.Spanish, true)]
    [AutomationModeAttribute(TestModes.MouseKeyboard, Language.Spanish, false)]
    [AutomationModeAttribute(TestModes.MouseKeyboardG1, Language.Spanish, false)]
    [AutomationModeAttribute(TestModes.Mouse, false)]
    [AutomationActivityTest]
    [AutomationModeAttribute(TestModes.AllManual, Language.Spanish, true)]
    public class Test_VocabularioDeLecturaIntroduccion : Activities.VocabularioDeLecturaIntroduccion.VocabularioDeLecturaIntroduccion
    {
        #region private fields
        /// Test_VocabularioDeLecturaIntroduccion Class provides an Automation Test for Vocabulario de Lectura Introduccion

        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        // OVERRIDE IsTouchScreen
        private readonly Boolean _isTouchScreen;


        /// <summary>
        /// Overrides the activity's touch-screen flag with the value fixed in the constructor.
        /// TypeOrPressChar reads it to choose between clicking an on-screen key and sending a key
        /// event, and any activity code that reads the virtual property gets this value too.
        /// </summary>
        public override bool IsTouchScreen
        {
            get { return _isTouchScreen; }
        }

        // Service variables
        private int _currentInteraction = -1;
        /// <summary>
        /// Index into test_wordSprite's text of the next letter to type. It is reset to 0 at
        /// interaction 0 of OpenBottle and advanced only when correct letters are typed or a space
        /// is skipped.
        /// </summary>
        private int _currentWordChar = 0;
        /// <summary>
        /// Counts the words logged in Typing. It starts at 1 and is post-incremented, so the first
        /// word logs as 1 and the counter then holds 2. It is never reset during the run.
        /// </summary>
        private int wordNum = 1;
        /// <summary>
        /// Set once the final result is posted in CloseBottle, interaction 107. After that, the
        /// same interaction calls AutomationLetsGo.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Cleared when the letter state reached does not match the kind of letter typed. It goes
        /// through VerifyFlowAtEnd before being posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Set by TypeOrPressChar on every pass that sends a character: true when a word letter was
        /// sent, false when a wrong letter was sent. CorrectLetter and IncorrectLetter each check
        /// it on entry.
        /// </summary>
        private bool _expectedCorrectLetter = true;

        /// <summary>
        /// Filled from _automation.Script in Intro only when a script exists and the test type
        /// lacks the Script flag.
        /// </summary>
        private Dictionary<string, Object> listScriptString = null;

        #endregion

        public Test_VocabularioDeLecturaIntroduccion(ActivityDependencies dependencies, IAudioSyncHighlighterFactory audioSyncHighlighterFactory, IAutomation automation)
            : base(dependencies, audioSyncHighlighterFactory)
        {
            _automation = automation;
            _logger = dependencies.Logger;

            // Binds the automation to this instance. The next line then sets the automation's
            // State to 0 before the flow list is built.
            _automation.SetupAutomation(this, true);

            _automation.State = 0;
            // SetFlow reads _automation.TestMode, so it must run after SetupAutomation.
            SetFlow();
            // MouseKeyboard and MouseKeyboardG1 force the touch path, so letters are clicked on
            // test_keyboardSprite. Every other mode keeps whatever the base activity reports.
            if (_automation.TestMode == TestModes.MouseKeyboard || _automation.TestMode == TestModes.MouseKeyboardG1)
                _isTouchScreen = true;
            else
                _isTouchScreen = base.IsTouchScreen;
        }

        #region Script States
        [State(1)]
        public void Intro()
        {
            // When CheckToEndActivity returns true, LetsGo is called and neither the step nor the
            // scripted input runs. Every state below opens the same way.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // The interaction is captured before the base step runs, and the switch acts
                    // on that captured value.
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        // A failure inside the activity step is logged as a product error by
                        // LogActivityError, and the switch below still runs.
                        base.Intro();
                    }
                    catch (Exception e)
                    {
                        LogActivityError(e);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The bitwise test is true when the Script bit is not set in TestType.
                            // Together with a non-null Script, only that combination copies the
                            // script.
                            if (_automation.Script != null &&
                                ((_automation.TestType & TestTypes.Script) != TestTypes.Script))
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                                listScriptString = _automation.Script;
                            }
                            else
                            {
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                            }
                            break;
     
                    }
                }
                catch (Exception e)
                {
                    LogAutomationError(e);
                }
            }
        }
        [State(2)]
        public void OpenBottle()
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
                        base.OpenBottle();
                    }
                    catch (Exception e)
                    {
                        LogActivityError(e);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The character index restarts whenever OpenBottle is entered, so the
                            // word shown afterwards is read from its first character.
                            _currentWordChar = 0;
                            break;

                        // This click is a two-pass action. If a click is still being processed,
                        // the pass releases the button; otherwise it clicks the bottle. The case
                        // therefore needs two passes to complete the click.
                        case 7:
                            if(_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton(0, true);
                            else
                                _automation.Controller.ClickOnSprite(test_bottleRectangleSprite, true);
                            break;
                            
                    }
                }
                catch (Exception e)
                {
                    LogAutomationError(e);
                }
            }
        }
        [State(3)]
        public void ShowWord()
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
                        base.ShowWord();
                    }
                    catch (Exception e)
                    {
                        LogActivityError(e);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 7:
                            if(_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton(0, true);
                            else
                                _automation.Controller.ClickOnSprite(test_wordSprite, true);
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogAutomationError(e);
                }
            }
        }
        [State(4)]
        public void ShowDefinition()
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
                        base.ShowDefinition();
                    }
                    catch (Exception e)
                    {
                        LogActivityError(e);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogAutomationError(e);
                }
            }
        }
        [State(5)]
        public void ShowInSentence()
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
                        base.ShowInSentence();
                    }
                    catch (Exception e)
                    {
                        LogActivityError(e);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // The sentence text is clicked with the same press-then-release pattern.
                        case 6:
                            if(_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton(0, true);
                            else
                                _automation.Controller.ClickOnSprite(test_sentenceText, true);
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogAutomationError(e);
                }
            }
        }
        [State(6)]
        public void Typing()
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
                        base.Typing();
                    }
                    catch (Exception e)
                    {
                        LogActivityError(e);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        // The word is logged with the current word number before the first
                        // character is sent.
                        case 4:
                            _logger.Info(string.Format("@@@@@@  Spelling word - ({0}), WordNumber ({1})  @@@@@@", test_wordSprite.GetText(), wordNum++));
                            TypeOrPressChar();
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogAutomationError(e);
                }
            }
        }


        [State(7)]
        public void UnlockTheCrate()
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
                        base.UnlockTheCrate();
                    }
                    catch (Exception e)
                    {
                        LogActivityError(e);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // UnlockTheCrate sends its character at interaction 2 through the same
                        // helper.
                        case 2:
                            TypeOrPressChar();
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogAutomationError(e);
                }
            }
        }
        [State(8)]
        public void CorrectLetter()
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
                        base.CorrectLetter();
                    }
                    catch (Exception e)
                    {
                        LogActivityError(e);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // Reaching CorrectLetter after a deliberately wrong letter fails the
                            // test. The run continues, and the failure shows up in the posted
                            // result.
                            if (!_expectedCorrectLetter)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In Correct Letter State when Incorrect Letter was typed.");
                                _passed = false;
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogAutomationError(e);
                }
            }
        }
        [State(9)]
        public void IncorrectLetter()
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
                        base.IncorrectLetter();
                    }
                    catch (Exception e)
                    {
                        LogActivityError(e);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The mirror check: IncorrectLetter must only follow a wrong letter
                            // typed in Keyboard, Mouse or MouseKeyboardG1 mode.
                            if (_expectedCorrectLetter)
                            {
                                _logger.Error("**AUTOMATION TEST FAILED** - In Incorrect Letter State when Correct Letter was typed.");
                                _passed = false;
                            }
                            break;
                        // At interaction 6 another character is sent so the activity can move on
                        // from the incorrect letter.
                        case 6:
                            TypeOrPressChar();
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogAutomationError(e);
                }
            }
        }
        [State(10)]
        public void CloseBottle()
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
                        base.CloseBottle();
                    }
                    catch (Exception e)
                    {
                        LogActivityError(e);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        // Interaction 3 clicks the check mark using the press-then-release
                        // pattern.
                        case 3:
                            if(_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton(0, true);
                            else
                                _automation.Controller.ClickOnSprite(test_checkMarkButtonGraphic, true);
                            break;
                        // Interaction 107 posts the result on the first pass only. Later passes
                        // hand control back through AutomationLetsGo.
                        case 107:
                            if (!_posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _posted = true;
                                // VerifyFlowAtEnd's return value replaces _passed, so the logged
                                // and posted result is the value it returned, together with the
                                // mode and DataSet.
                                _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogAutomationError(e);
                }
            }
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Builds the expected visit list in the "&lt;state&gt;.0" form. For example, Keyboard mode
        /// yields 1.0 to 7.0, then 9.0, then 10.0, while AllManual yields 1.0 to 8.0, then 10.0. A
        /// mode in neither condition expects neither 8 nor 9.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add(String.Format("{0}.0", 1));
            _automation.Flow.Add(String.Format("{0}.0", 2));
            _automation.Flow.Add(String.Format("{0}.0", 3));
            _automation.Flow.Add(String.Format("{0}.0", 4));
            _automation.Flow.Add(String.Format("{0}.0", 5));
            _automation.Flow.Add(String.Format("{0}.0", 6));
            _automation.Flow.Add(String.Format("{0}.0", 7));
            // These are the modes in which TypeOrPressChar sends the word's real letters, so
            // CorrectLetter (state 8) is expected.
            if (_automation.TestMode == TestModes.AllManual ||
                _automation.TestMode == TestModes.MouseKeyboard)
                _automation.Flow.Add(String.Format("{0}.0", 8));
            // These are the modes in which a wrong letter is sent, so IncorrectLetter (state 9) is
            // expected.
            if (_automation.TestMode == TestModes.Keyboard || 
                _automation.TestMode == TestModes.Mouse ||
                _automation.TestMode == TestModes.MouseKeyboardG1)
                _automation.Flow.Add(String.Format("{0}.0", 9));
            _automation.Flow.Add(String.Format("{0}.0", 10));
        }

        /// <summary>
        /// Sends one character per click cycle. If a click is still being processed, the pass only
        /// releases the mouse button. Otherwise it picks a character and either clicks its
        /// on-screen key or sends it as a key event. An index past the end of the word's text
        /// throws, and the calling state's outer catch logs it as a script error and ends the test.
        /// </summary>
        private void TypeOrPressChar()
        {

            char c = 'x';

            if (_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ReleaseMouseButton(0, true);
            }
            else
            {
                // A single space at the current index is skipped, so the next letter is sent
                // instead. Two spaces in a row would not both be skipped.
                if (test_wordSprite.GetText()[_currentWordChar] == ' ')
                    _currentWordChar++;

                if (_automation.TestMode == TestModes.AllManual ||
                    _automation.TestMode == TestModes.MouseKeyboard)
                {
                    // In these modes the next letter of the word is sent, and the index moves past
                    // it.
                    _expectedCorrectLetter = true;
                    c = test_wordSprite.GetText()[_currentWordChar++];
                    // Characters with codes 243, 225, 233, 237, 250 and 252 are replaced by 'o',
                    // 'a', 'e', 'i', 'u' and 'u'. For example, a letter with code 233 is sent as
                    // 'e'. Any other character is sent unchanged.
                    if (c == 243)
                        c = 'o';
                    if (c == 225)
                        c = 'a';
                    if (c == 233)
                        c = 'e';
                    if (c == 237)
                        c = 'i';
                    if (c == 250 || c == 252)
                        c = 'u';

                }
                else
                {
                    // In the other modes the letter sent must differ from the one the activity
                    // expects at test_currentLetterIndex. The script uses 'x', or 'z' when the
                    // expected letter is 'x'.
                    _expectedCorrectLetter = false;
                    c = 'x';
                    if (test_wordSprite.GetText()[test_currentLetterIndex] == c)
                        c = 'z';
                }

                // The log shows the character along with its numeric code.
                _logger.Info("             @@@@@@@@@@   IsTouchScreen = (" + IsTouchScreen + "), character is (" + c + "," + (decimal)c + ")   @@@@@@@@@");

                // On the touch path the character is converted with ToLanvaniaKeyCode to find its
                // key on test_keyboardSprite, which is then clicked. Otherwise the character goes
                // straight through SendKey.
                if (IsTouchScreen)
                    _automation.Controller.ClickOnSprite(test_keyboardSprite.GetKeyButton(c.ToLanvaniaKeyCode()), true);
                else
                    _automation.Controller.SendKey(c, KeyboardEvent.Changed);
                
            }
        }

        #endregion

        #region Private Error Loggers
        /// <summary>
        /// Handles exceptions thrown by the activity's own steps. It logs the state, interaction,
        /// message and stack trace, clears Passed on the automation and sets EndTest.
        /// </summary>
        private void LogActivityError(Exception e)
        {
            _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State,
                                  StateManager.Interaction, e.Message));
            _logger.Error(e.StackTrace);
            _automation.Passed = false;
            _automation.EndTest = true;
        }

        /// <summary>
        /// Handles exceptions in the test's scripted input. It marks the automation the same way as
        /// LogActivityError, but also logs the automation state, placed before the message in the
        /// output even though it is passed last.
        /// </summary>
        private void LogAutomationError(Exception e)
        {
            _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State,
                       StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
            _automation.Passed = false;
            _automation.EndTest = true;
        }
        #endregion
    }
}
