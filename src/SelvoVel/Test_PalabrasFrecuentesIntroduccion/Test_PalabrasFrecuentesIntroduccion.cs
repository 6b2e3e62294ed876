/*
 * Drives the Spanish frequent-words activity automatically: it subclasses the activity and, for
 * each numbered state, runs the base state method and then, at chosen interaction numbers, types
 * letters or clicks words through the automation controller. The test mode decides whether correct
 * or wrong letters and words are fed in, and setFlow records which states the run is expected to
 * reach so VerifyFlow and VerifyFlowAtEnd can judge the run. Shared fields carry the progress:
 * _wordNumber and _letterIndex pick the next letter from Test_WordTexts, _previousGuess keeps
 * wrong word picks from repeating, and _passed collects failures until state 11 posts the final
 * result. Press and release are split across successive calls, with _runMe and IsProcessingClick
 * tracking which half comes next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvania.Data;
using SelvoVel;
using ValneRex.UI;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Components;
using ValneRex.Attributes;
using ValneRex.Enum.Automation;
using ValneRex.Framework;
using ValneRex.Factory;
using ValneRex.Enum;
using QuaviTix;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix.Extensions;

namespace SelvoVel.Test_PalabrasFrecuentesIntroduccion
{
    //*************************** AUTOMATION TEST NAME ***********************************
    // This is the name of the activity class and the Automatic Test. It is important to 
    // give a meaningful name so that the Automation Library can find it. 
    //
    // AutomationActivityTest- This is required for all Automatic tests if the Activity is not for a UMAP
    //***************************************************************************************/
    [AutomationModeAttribute(TestModes.Incorrect, Language.Espanol)]
    [AutomationActivityTestAttribute]
    [AutomationModeAttribute(TestModes.Correct, Language.Espanol)]
    /******************************************************************************/
    
    public class Test_PalabrasFrecuentesIntroduccion : PalabrasFrecuentesIntroduccion.PalabrasFrecuentesIntroduccion
    {
        /// <summary>
        /// Wraps the automation object's EndTest flag, so reading or setting it reads or sets that
        /// shared flag directly.
        /// </summary>
        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }
        //******************* AUTOMATION VARIABLES ***********************************/
        #region Test Debugging variables
        private DateTime _started = DateTime.Now;
        const int TWO = 2;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Set from StateManager.Interaction at the top of each state method; -1 only until the
        /// first state runs.
        /// </summary>
        private int _currentInteraction = -1;
        private readonly IAutomationDetector _automationDetector;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Question number passed to log messages and, in IndividualLanvaniadRandom mode, used as
        /// the key for GetAnswer; it starts at 1.
        /// </summary>
        private int _questionNum = 1;
        private bool _passed = true;
        private bool _posted = false;
        private bool _debug = false;
        #endregion

        #region Stimuli / Activity Vars
        /// <summary>
        /// Index into Test_WordTexts of the word being typed and then found in the sentence; State9
        /// advances it.
        /// </summary>
        private int _wordNumber = 0;
        /// <summary>
        /// Position of the next letter in the current word; GetCorrectLetter advances it through a
        /// ref parameter and State9 resets it to 0.
        /// </summary>
        private int _letterIndex = 0;
        private int _currentSentence = 1;
        /// <summary>
        /// Media name of the last wrong word clicked, so GetIncorrectWord picks a different wrong
        /// word next time.
        /// </summary>
        private string _previousGuess = "";
        private string _letterToUse = "";
        /// <summary>
        /// Screen point chosen at one interaction and clicked at a later one, so the search and the
        /// click can happen on separate calls.
        /// </summary>
        private Point _pointToClick = new Point();
        /// <summary>
        /// Key sprite for the current letter; kept between calls so the release half of ClickOnKey
        /// works on the same key as the press.
        /// </summary>
        private IButtonSprite _keySpriteToUse;
        /// <summary>
        /// Candidate wrong letters, searched in insertion order by GetIncorrectLetter; the
        /// constructor fills it.
        /// </summary>
        private List<char> _vowelsAndMiscLetters = new List<char>();
        private DateTime _startTime;
        #endregion

        //******************* AUTOMATION SCRIPT VARIABLES ***********************************/

        private bool _runMe = true;
        private int waitTime = 1000;
        /// <summary>
        /// Stays null unless setupScripting finds a script and the test type lacks the FlowOnly
        /// flag.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;
        
        /// <summary>
        /// This constructor is used during automation testing.
        /// </summary>
        /// <param name="dependencies"></param>
        public Test_PalabrasFrecuentesIntroduccion(ActivityDependencies dependencies, IAutomationDetector automationDetector, IRandomFactory randomFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory, IProgressDotsFactory progressDotsFactory, IAutomation auto,IDateTime dateTime)
            : base(dependencies, randomFactory, audioSyncHighlighterFactory, progressDotsFactory)
        {
            // Must come before the next line, which reads the clock through _dateTime.
            _dateTime = dateTime;

            _started = _dateTime.Now;
            _automation = auto;
            _logger = dependencies.Logger;
            _automationDetector = automationDetector;
            // Registers this activity with the automation object before setFlow reads TestMode and
            // setupScripting reads Script.
            _automation.SetupAutomation(this);

            // The grid and mouse indicator are only drawn when _debug is on; it is false as
            // declared.
            if (_debug)
            {
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
            }

            setFlow();
            setupScripting();

            // Order matters: GetIncorrectLetter returns the first letter here that the word lacks,
            // so 'z' is tried first, then the vowels, then 'x' and 'v'.
            _vowelsAndMiscLetters.Add('z');
            _vowelsAndMiscLetters.Add('a');
            _vowelsAndMiscLetters.Add('e');
            _vowelsAndMiscLetters.Add('i');
            _vowelsAndMiscLetters.Add('o');
            _vowelsAndMiscLetters.Add('u');
            _vowelsAndMiscLetters.Add('x');
            _vowelsAndMiscLetters.Add('v');

        }


        /// <summary>
        /// States 1, 2 and 10 hand the base state method to EmptyAutomationState with the current
        /// state and interaction; no input is scripted for them.
        /// </summary>
        [State(1)]
        public void State1()
        {
            _automation.EmptyAutomationState(Initialize_State, StateManager.State, StateManager.Interaction);
        }

        [State(2)]
        public void State2()
        {
            _automation.EmptyAutomationState(Word_Intro_State, StateManager.State, StateManager.Interaction);
        }

        [State(3)]
        public void State3()
        {
            // When the automation asks to end, the activity is handed to LetsGo and neither the
            // base state nor any scripted input runs.
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            // The inner try logs an exception from the activity's own state code as an activity
            // error and still runs the scripted input below; the outer try logs failures in that
            // input as automation errors.
            try
            {
                _currentInteraction = StateManager.Interaction;

                try { Word_Typing_State(); }
                catch (Exception err) { _automation.LogActivityError(err, StateManager.State, StateManager.Interaction); }

                // Interaction 3 is where a letter is typed; FirstInteraction only checks the flow.
                switch (_currentInteraction)
                {
                    case FirstInteraction:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        if (IsTouchScreen)
                        {
                            // A new letter and key are looked up only when the previous press has
                            // been released (_runMe is true), so the press and release calls use
                            // the same key and the letter index advances once per keystroke.
                            if (_runMe)
                            {
                                // In Correct mode this advances _letterIndex by one; in Incorrect
                                // mode the index is left alone.
                                _letterToUse = FindLetterToType(_wordNumber, ref _letterIndex).ToString();
                                _keySpriteToUse = Test_keyboardSprite.GetKeyButton(_letterToUse[0].ToLanvaniaKeyCode());
                            }
                            if (_debug)
                            {
                                _logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Letter to use {0}", _letterToUse));
                                _logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Code Name to use {0}", _keySpriteToUse.Children[3].SpriteController.Name));
                                _logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Sprite to use {0}", _keySpriteToUse));
                            }
                            // On one call this presses the key and on a later call releases it,
                            // depending on IsProcessingClick.
                            ClickOnKey(_keySpriteToUse);
                        }
                        else
                        {
                            // Without a touch screen the letter is sent as a key event in a single
                            // call, with no separate release.
                            _automation.Controller.SendKey(FindLetterToType(_wordNumber, ref _letterIndex), KeyboardEvent.Changed);
                        }
                       break;

                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Reached after a wrong letter; interaction 4 types again with the same rules as State3.
        /// </summary>
        [State(4)]
        public void State4()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try { Incorrect_Letter_State(); }
                catch (Exception err) { _automation.LogActivityError(err, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case FirstInteraction:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Reaching the wrong-letter state in Correct mode counts as a failure;
                        // Random and the other modes are not checked here.
                        if(_automation.TestMode == TestModes.Correct)
                        {
                            _logger.Error(string.Format("@@@@ DEBUG @@@@ IncorrectLetterState -- FAILED -- TestMode: {0} -- An incorrect answer was picked and should not have been -- quesiton {1}", _automation.TestMode, _questionNum));
                            _passed = false;
                        }
                        break;

                    case 4:
                        if (IsTouchScreen)
                        {
                            if (_runMe)
                            {
                                _letterToUse = FindLetterToType(_wordNumber, ref _letterIndex).ToString();
                                _keySpriteToUse = Test_keyboardSprite.GetKeyButton(_letterToUse[0].ToLanvaniaKeyCode());
                            }
                            if (_debug)
                            {
                                _logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Letter to use {0}", _letterToUse));
                                _logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Code Name to use {0}", _keySpriteToUse.Children[3].SpriteController.Name));
                                _logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Sprite to use {0}", _keySpriteToUse));
                            }
                            ClickOnKey(_keySpriteToUse);
                        }
                        else
                        {
                            _automation.Controller.SendKey(FindLetterToType(_wordNumber, ref _letterIndex), KeyboardEvent.Changed);
                        }
                        break;



                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Reached after a correct letter; interaction 2 types the next letter of the word.
        /// </summary>
        [State(5)]
        public void State5()
        {

            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try { Correct_Letter_State(); }
                catch (Exception err) { _automation.LogActivityError(err, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case FirstInteraction:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Reaching the correct-letter state in Incorrect mode counts as a failure.
                        if (_automation.TestMode == TestModes.Incorrect)
                        {
                            _logger.Error(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- FAILED -- TestMode: {0} -- A correct answer was picked and should not have been -- question {1}", _automation.TestMode, _questionNum));
                            _passed = false;
                        }
                        break;

                    case 2:
                        if (IsTouchScreen)
                        {
                            if (_runMe)
                            {
                                _letterToUse = FindLetterToType(_wordNumber, ref _letterIndex).ToString();
                                _keySpriteToUse = Test_keyboardSprite.GetKeyButton(_letterToUse[0].ToLanvaniaKeyCode());
                            }
                            if (_debug)
                            {
                                _logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Letter to use {0}", _letterToUse));
                                _logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Code Name to use {0}", _keySpriteToUse.Children[3].SpriteController.Name));
                                _logger.Warning(string.Format("@@@@ DEBUG @@@@ CorrectLetterState -- Keyboard Sprite to use {0}", _keySpriteToUse));
                            }
                            ClickOnKey(_keySpriteToUse);
                        }
                        else
                        {
                            _automation.Controller.SendKey(FindLetterToType(_wordNumber, ref _letterIndex), KeyboardEvent.Changed);
                        }
                        break;
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }


        /// <summary>
        /// Sentence step: after the word is typed, interaction 4 finds the word to click and
        /// interaction 5 clicks it.
        /// </summary>
        [State(6)]
        public void State6()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try { Word_Sentence_State(); }
                catch (Exception err) { _automation.LogActivityError(err, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case FirstInteraction:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // State9 also increments this, so a word that passes through state 6 and
                        // then state 9 uses two question numbers, for example 1 for typing, 2 for
                        // the sentence and 3 for the next word.
                        _questionNum++;
                        break;
                    
                    case 4:
                        _pointToClick = FindWordToClick(_wordNumber, ref _previousGuess);
                        break;

                    case 5:
                        // ClickLocation returns true only on the release call, so the sentence is
                        // logged once per click; the post-increment logs the current count, for
                        // example 1, and then makes it 2.
                        if (ClickLocation(_pointToClick))
                            _logger.Info(string.Format("          @@@@@@@@@  ClickingWord in Sentence ({0})  @@@@@@@@", _currentSentence++), false);
                        break;
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Reached after a first wrong word pick in the sentence; interaction 1 chooses a word and
        /// interaction 2 clicks it.
        /// </summary>
        [State(7)]
        public void State7()
        {
             if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try { First_Incorrect_Sentence_State(); }
                catch (Exception err) { _automation.LogActivityError(err, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case FirstInteraction:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Wrong sentence picks count as failures only in Correct mode.
                        if (_automation.TestMode == TestModes.Correct)
                        {
                            _logger.Error(string.Format("@@@@ DEBUG @@@@ FirstIncorrectSentenceState -- FAILED -- TestMode: {0} -- An incorrect word was selected in the sentence and should not have been -- quesiton {1}", _automation.TestMode, _questionNum));
                            _passed = false;
                        }
                        break;

                    case 1:
                        _pointToClick = FindWordToClick(_wordNumber, ref _previousGuess);
                        break;

                    case 2:
                        ClickLocation(_pointToClick);
                        break;

                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Reached after a second wrong pick; here forcedCorrect is true, so the correct word is
        /// clicked whatever the test mode.
        /// </summary>
        [State(8)]
        public void State8()
        {
             if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try { Second_Incorrect_Sentence_State(); }
                catch (Exception err) { _automation.LogActivityError(err, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case FirstInteraction:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        if (_automation.TestMode == TestModes.Correct)
                        {
                            _logger.Error(string.Format("@@@@ DEBUG @@@@ SecondIncorrectSentenceState -- FAILED -- TestMode: {0} -- An incorrect word was selected in the sentence and should not have been -- quesiton {1}", _automation.TestMode, _questionNum));
                            _passed = false;
                        }
                        break;

                    case 2:
                        _pointToClick = FindWordToClick(_wordNumber, ref _previousGuess, true);
                        break;

                    case 3:
                        ClickLocation(_pointToClick);
                        break;

                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// On entry the test moves on to the next word: the question number rises, _wordNumber
        /// advances and typing starts again at letter 0.
        /// </summary>
        [State(9)]
        public void State9()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try { Correct_Sentence_State(); }
                catch (Exception err) { _automation.LogActivityError(err, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case FirstInteraction:
                    _automation.VerifyFlow(StateManager.State, _currentInteraction);
                    _questionNum++;
                    _wordNumber++;
                    _letterIndex = 0;
                    break;
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        [State(10)]
        public void State10()
        {
            _automation.EmptyAutomationState(Review_Word_State, StateManager.State, StateManager.Interaction);
        }

        /// <summary>
        /// End state: interaction 9 posts the result the first time it runs and hands off to
        /// AutomationLetsGo on any later run.
        /// </summary>
        [State(11)]
        public void State11()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try { End_State(); }
                catch (Exception err) { _automation.LogActivityError(err, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case FirstInteraction:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 9:
                        // _posted keeps the final result from being posted twice when interaction
                        // 9 runs more than once.
                        if (!_posted)
                        {
                            // VerifyFlowAtEnd receives the running pass flag and returns the final
                            // verdict that is logged and posted.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet + ", Ending Question Number = " + _questionNum, false);
                            _automation.PostFinalResult(_passed);
                        }
                        else { _automation.AutomationLetsGo(this); }
                        break;
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }


        /// <summary>
        /// Handles the reward screen; once the base reward screen reports the Finished interaction,
        /// control passes to AutomationLetsGo.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState()
        {

            if (_automation.CheckToEndActivity()) { LetsGo(); return; }

            try
            {
                _currentInteraction = StateManager.Interaction;

                // Runs the base activity's reward screen logic explicitly before the Finished
                // check.
                try { base.RewardScreenState(); }
                catch (Exception err) { _automation.LogActivityError(err, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case (int)RewardScreenInteractions.Finished:
                        _automation.AutomationLetsGo(this);
                          break;
                }
            }
            catch (Exception ex) { _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction); }
        }

        /// <summary>
        /// Sends the activity's exit through the automation object; the state methods call this
        /// when CheckToEndActivity is true.
        /// </summary>
        public override void LetsGo()
        {
            _automation.LetsGo(this);
        }


        
        /// <summary>
        /// Two-call click: with no click in progress it presses at the point and returns false; on
        /// the next call it releases and returns true.
        /// </summary>
        private bool ClickLocation(Point location)
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                _automation.Controller.ClickOnPoint(location);
                return false;
            }
            else
            {
                _automation.Controller.ReleaseMouseButton();
                return true;
            }

        }
        // Define Flow to test the state machine
        private void setFlow()
        {
            //Identify and use the flows you want to test
            _automation.Flow.Add(string.Format("{0}.0", 1), false); //State1
            // Flow keys have the form "state.0", for example "6.0" for state 6; these states are
            // expected in every mode.
            _automation.Flow.Add(string.Format("{0}.0", 2), false); //State2
            _automation.Flow.Add(string.Format("{0}.0", 3), false); //State3
            _automation.Flow.Add(string.Format("{0}.0", 6), false); //State6
            _automation.Flow.Add(string.Format("{0}.0", 9), false); //State9
            _automation.Flow.Add(string.Format("{0}.0", 10), false); //State10
            _automation.Flow.Add(string.Format("{0}.0", 11), false); //State11

            // Correct and Random runs are expected to reach the correct-letter state 5; Incorrect
            // runs are expected to reach the wrong-letter state 4 and the wrong-word states 7 and
            // 8. IndividualLanvaniadRandom adds its keys later, in FindLetterToType and
            // FindWordToClick.
            if (_automation.TestMode == TestModes.Correct || _automation.TestMode == TestModes.Random)
            {
                _automation.Flow.Add(string.Format("{0}.0", 5), false); //State5
            }
            if (_automation.TestMode == TestModes.Incorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 4), false); //State4
                _automation.Flow.Add(string.Format("{0}.0", 7), false); //State7
                _automation.Flow.Add(string.Format("{0}.0", 8), false); //State8
            }
        }

        /// <summary>
        /// If there is a script it populates the local Dictionary with all the scripted aspects of the system
        /// This allows us to use the scripts in the test
        /// </summary>
        private void setupScripting()
        {
            // The script is copied only when one exists and the run is not flow-only; otherwise
            // listScriptString stays null.
            if (_automation.Script != null && !_automation.TestType.HasFlag(TestTypes.FlowOnly))
            {
                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                listScriptString = _automation.Script;
            }
            else
                _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL");

            // Only logs the result; nothing here depends on the count.
            if (listScriptString == null)
            {
                _logger.Info("**** DEBUG **** listScriptString = null");
            }
            else if (listScriptString.Count >= 1)
            {
                _logger.Info("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")");
            }
        }

        /// <summary>
        /// Chooses a correct or wrong letter for the current word according to the test mode; only
        /// the correct path advances letterIndex.
        /// </summary>
        private char FindLetterToType(int wordNumber, ref int letterIndex)
        {
            if (_automation.TestMode == TestModes.Correct)
            {
                return GetCorrectLetter(wordNumber, ref letterIndex);
            }
            else if (_automation.TestMode == TestModes.Incorrect)
            {
                return GetIncorrectLetter(wordNumber);
            }
            else if(_automation.TestMode == TestModes.Random)
            {
                // Random mode picks correct when RandomFactory.Next(1) returns 0 and wrong
                // otherwise.
                if (RandomFactory.Next(1) == 0) return GetCorrectLetter(wordNumber, ref letterIndex);
                else return GetIncorrectLetter(wordNumber);
            }
            else if(_automation.TestMode == TestModes.IndividualLanvaniadRandom)
            {
                // In IndividualLanvaniadRandom mode the script decides per question number. The
                // flow entry for the state that answer should reach is added on first use, and
                // ContainsKey guards against a duplicate-key exception from Add.
                if (_automation.GetAnswer(_questionNum.ToString()))
                {
                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                    {
                        _automation.Flow.Add(string.Format("{0}.0", 5), false); 
                    }
                    return GetCorrectLetter(wordNumber, ref letterIndex);
                }
                else
                {
                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 4)))
                    {
                        _automation.Flow.Add(string.Format("{0}.0", 4), false); 
                    }
                    return GetIncorrectLetter(wordNumber);
                }

            }
            else
            {
                // An unknown test mode marks the run as failed and returns the null character.
                _passed = false;
                _logger.Error("Test mode was invalid. Didn't return a letter to type.");
                return '\0';
            }

        }

        /// <summary>
        /// Returns the letter at letterIndex in the word's media name and then advances the index,
        /// for example "sol" with index 1 gives 'o' and leaves index 2; an index past the end
        /// throws, and the state's outer catch logs it.
        /// </summary>
        private char GetCorrectLetter(int wordNumber, ref int letterIndex)
        {
            string wordToEval = Test_WordTexts[wordNumber].MediaName;
            char letterToUse = wordToEval[letterIndex];

            if(_debug)
            {
                _logger.Warning(string.Format("@@@@ DEBUG @@@@ Keyboard Position A {0}", Test_keyboardSprite.GetKeyButton(wordToEval[letterIndex].ToLanvaniaKeyCode())));
            }

            letterIndex++;
            return letterToUse;
        }
        
        /// <summary>
        /// Returns the first letter of _vowelsAndMiscLetters that the word does not contain, using
        /// case-sensitive ordinal matching; for "zapato" 'z' and 'a' are present, so 'e' is
        /// returned. If the word holds every candidate, i stays 0 and 'z' is returned.
        /// </summary>
        private char GetIncorrectLetter(int wordNumber)
        {
            string wordToEvaluate = Test_WordTexts[wordNumber].MediaName;
            int i = 0;

            for(int idx = 0; idx < _vowelsAndMiscLetters.Count; idx++)
            {
                if(!wordToEvaluate.Contains(_vowelsAndMiscLetters[idx].ToString()))
                {
                    i = idx;
                    break;
                }
            }

            // i is still 0 when no candidate is missing from the word, so index 0 is always valid
            // while the list is non-empty.
            return _vowelsAndMiscLetters[i];
        }
        /// <summary>
        /// Press and release of an on-screen key are split across calls; _runMe tells the state
        /// methods whether the next call starts a new keystroke.
        /// </summary>
        private void ClickOnKey(ISprite skey)
        {
            if (_automation.Controller.IsProcessingClick)
            {
                if (_debug)
                {
                    // In debug mode the key is held for more than 200 ms after the press before it
                    // is released; otherwise it is released on the next call.
                    if ((_dateTime.Now - _startTime).TotalMilliseconds > 200)
                    {
                        _automation.Controller.ReleaseMouseButton();
                        _runMe = true;
                    }
                        
                }
                else
                {
                    _automation.Controller.ReleaseMouseButton();
                    _runMe = true;
                }
            }
            else
            {
                // The press time is recorded so the debug-mode hold can be measured.
                _automation.Controller.ClickOnSprite(skey);
                _runMe = false;
                _startTime = _dateTime.Now;
            }
        }

        /// <summary>
        /// Returns the center of the sentence word to click; forcedCorrect overrides the test mode
        /// and always selects the correct word.
        /// </summary>
        private Point FindWordToClick(int wordNumber, ref string previousGuess, bool forcedCorrect = false)
        {
            if (_automation.TestMode == TestModes.Correct || forcedCorrect)
            {
                return GetCorrectWord(wordNumber);
            }
            else if (_automation.TestMode == TestModes.Incorrect)
            {
                return GetIncorrectWord(wordNumber, ref previousGuess);
            }
            else if (_automation.TestMode == TestModes.Random)
            {
                if (RandomFactory.Next(1) == 0) return GetCorrectWord(wordNumber);
                else return GetIncorrectWord(wordNumber, ref previousGuess);
            }
            else if (_automation.TestMode == TestModes.IndividualLanvaniadRandom)
            {
                if (_automation.GetAnswer(_questionNum.ToString()))
                {
                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 5)))
                    {
                        _automation.Flow.Add(string.Format("{0}.0", 5), false);
                    }
                    return GetCorrectWord(wordNumber);
                }
                else
                {
                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 4)))
                    {
                        _automation.Flow.Add(string.Format("{0}.0", 4), false);
                    }
                    return GetIncorrectWord(wordNumber, ref previousGuess);
                }

            }
            else
            {
                _passed = false;
                _logger.Error("Test mode was invalid. Didn't return a letter to type.");
                return new Point();
            }
        }

        /// <summary>
        /// Returns the screen center of the sentence word whose media name matches the current
        /// word, for example a word at (100, 200) sized 40 by 20 gives (120, 210).
        /// </summary>
        private Point GetCorrectWord(int wordNumber)
        {
            Point wordLocation = new Point(0, 0);
            Point currentPos = new Point(0, 0);

            //If testing on a touchscreen aspect, properly put the words into the correct position for in their sentences
            if(!_automationDetector.IsGUIMode)
            {
                // Outside GUI mode the words are first laid out left to right from (0, 0) with an
                // 11-unit gap and set flashing; this pass also leaves wordLocation at the last
                // word's center before the search below.
                foreach (IText word in Test_SentenceWords)
                {
                    // A period or comma is pulled back by the gap so it sits against the word
                    // before it: after words of width 40 and 30 at X 0 and 51, a "." goes at 81
                    // rather than 92.
                    if (word.GetText() == "." || word.GetText() == ",")
                    {
                        currentPos.X -= 11;
                    }
                    word.Location = currentPos;

                    // The next word starts at this word's right edge plus 11, on the same row.
                    currentPos = new Point(word.X + word.Width + 11, word.Y);
                    word.StartFlashing();

                    wordLocation = word.ScreenLocation;
                    wordLocation.X = wordLocation.X + (word.Width * 0.5);
                    wordLocation.Y = wordLocation.Y + (word.Height * 0.5);

                    _logger.Info(string.Format("          @@@@@@@@@  Word In Current Sentence ({0}), WordLocation = {1}, (Width,Height) = ({2},{3})  @@@@@@@@", word.MediaName, wordLocation, word.Width, word.Height), false);
                }
            }
            

            // The first word whose media name matches the target wins; its center replaces any
            // value left by the layout pass.
            foreach (IText word in Test_SentenceWords)
            {
                if (word.MediaName == Test_WordTexts[wordNumber].MediaName)
                {
                    wordLocation = word.ScreenLocation;
                    wordLocation.X = wordLocation.X + (word.Width * 0.5);
                    wordLocation.Y = wordLocation.Y + (word.Height * 0.5);

                    _logger.Info(string.Format("          @@@@@@@@@  CorrectWord to Click ({0}), wordNumber = ({1}), PointToClick = {2}  @@@@@@@@", word.MediaName, wordNumber, wordLocation), false);
                    break;
                }
            }

            // A location still at the origin, which can happen in GUI mode when no word matched,
            // marks the run as failed.
            if (wordLocation == new Point(0, 0))
            {
                _passed = false;
                _logger.Error("Couldn't find correct word to click");
            }

            return wordLocation;
        }

        /// <summary>
        /// Returns the center of a sentence word that is neither the target nor the previous wrong
        /// pick, and stores that word in previousGuess. The layout pass for non-GUI mode is the
        /// same as in GetCorrectWord.
        /// </summary>
        private Point GetIncorrectWord(int wordNumber, ref string previousGuess)
        {
            Point wordLocation = new Point(0, 0);
            Point currentPos = new Point(0, 0);

            //If testing on a touchscreen aspect, properly put the words into the correct position for in their sentences
            if (!_automationDetector.IsGUIMode)
            {
                foreach (IText word in Test_SentenceWords)
                {
                    if (word.GetText() == "." || word.GetText() == ",")
                    {
                        currentPos.X -= 11;
                    }
                    word.Location = currentPos;

                    currentPos = new Point(word.X + word.Width + 11, word.Y);
                    word.StartFlashing();

                    wordLocation = word.ScreenLocation;
                    wordLocation.X = wordLocation.X + (word.Width * 0.5);
                    wordLocation.Y = wordLocation.Y + (word.Height * 0.5);

                    if(_debug) _logger.Info(string.Format("          @@@@@@@@@  Word In Current Sentence ({0}), WordLocation = {1}, (Width,Height) = ({2},{3})  @@@@@@@@", word.MediaName, wordLocation, word.Width, word.Height), false);
                }
            }

            // With words "el", "gato", "come", target "gato" and previousGuess "el", "el" and
            // "gato" are skipped and "come" is picked; with previousGuess empty, "el" is picked.
            foreach (IText word in Test_SentenceWords)
            {
                if (word.MediaName != Test_WordTexts[wordNumber].MediaName &&
                    word.MediaName != previousGuess)
                {
                    // Updating the ref argument lets the next call skip this word, so two wrong
                    // picks in a row land on different words where the sentence has enough of
                    // them.
                    previousGuess = word.MediaName;
                    if (_debug)
                    {
                        _logger.Warning(string.Format("@@@@ DEBUG @@@@ IncorrectWord to click -- {0}", word.MediaName));
                    }

                    wordLocation = word.ScreenLocation;
                    wordLocation.X = wordLocation.X + (word.Width * 0.5);
                    wordLocation.Y = wordLocation.Y + (word.Height * 0.5);
                    break;
                }
            }

            // A location still at the origin means no wrong word was found in GUI mode, and the
            // run is marked as failed.
            if (wordLocation == new Point(0, 0))
            {
                _passed = false;
                _logger.Error("Couldn't find incorrect word to click");
            }

            return wordLocation;
        }
    }
}
