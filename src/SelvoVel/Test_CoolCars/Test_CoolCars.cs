/*
 * A scripted automation test for the CoolCars activity, built as a subclass that wraps each base
 * state method. The constructor records which state/interaction screens the chosen test mode must
 * pass through in `_automation.Flow`. Each state method then runs the base behaviour and hands
 * control to `ProcessPage`. `ProcessPage` is a step machine keyed on `_automation.State`: it
 * clicks words, checkmarks, helper buttons and car parts; takes and compares a screenshot of the
 * finished car; then validates the flow and posts the result. Clicks park `State` at -1 until the
 * mouse is released, and `WaitForNextClick` spaces consecutive clicks more than a second apart.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System;
using System.Linq;
using System.Collections.Generic;
using SelvoVel;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Primitives;
using SelvoVel.CoolCars;
using Lanvania.Automation;

namespace SelvoVel.Test_CoolCars
{
    [AutomationActivityTest]
    [AutomationMode(TestModes.CorrectWords, 3, true)]
    [AutomationMode(TestModes.CorrectWords, 2, true)]
    [AutomationMode(TestModes.CorrectWords, 4, true)]
    [AutomationMode(TestModes.CorrectWords, 5, true)]
    [AutomationMode(TestModes.CorrectWords, 6, true)]
    [AutomationMode(TestModes.Incorrect, true)]
    [AutomationMode(TestModes.Correct, true)]
    [AutomationMode(TestModes.CorrectWordsFiveChoices, 7, true)]
    [AutomationMode(TestModes.CorrectWordsFourChoices, 7, true)]
    public class Test_CoolCars : CoolCars.CoolCars
    {
        /// <summary>
        /// Automation driver shared by every step; it holds the current script step (`State`), the
        /// test mode, the expected-screen `Flow` table and the input controller.
        /// </summary>
        readonly IAutomation _automation;
        readonly ValneRex.Framework.ILogger _logger;
        /// <summary>
        /// Injected clock, read only through `_dateTime.Now`, so click spacing is measured against
        /// this source and not the system clock directly.
        /// </summary>
        IDateTime _dateTime;

        /// <summary>
        /// Chosen in step 60 from the test mode, then appended to the last dot-separated segment of
        /// `ToString()` in `ScreenshotDone` to name the compared image.
        /// </summary>
        string _imageName;
        string _imageBeingCompared = string.Empty;
        /// <summary>
        /// Starts true and is cleared by a failed or unrecognised image compare; it is then passed
        /// through `VerifyFlowAtEnd` and posted by `PostFinalResult`.
        /// </summary>
        bool _passed = true;

        /// <summary>
        /// Interaction read from `StateManager` on entry to a state method, before the base call
        /// runs.
        /// </summary>
        int _currentInteraction = -1;
        /// <summary>
        /// Time of the last mouse release; left at the default `DateTime` until then, so the first
        /// `WaitForNextClick` check passes at once.
        /// </summary>
        DateTime _clicked;
        /// <summary>
        /// True only when the question being answered has advanced to the spoiler and the mode is
        /// CorrectWords; every wrong-answer step (2 to 7) is then skipped so the correct word is
        /// chosen directly.
        /// </summary>
        bool DoGraySpoiler
        {
            get
            {
                return _carPartQuestion == CarParts.Spoiler && _automation.TestMode == TestModes.CorrectWords;
            }
        }
        /// <summary>
        /// Rebuilt in step 1 of every question from `WordBackgrounds`, split by `CorrectWordIndex`;
        /// step 6 reads `_wrongWord[1]`, so the wrong-answer path expects at least two wrong words.
        /// </summary>
        IGraphic _correctWord;
        List<IGraphic> _wrongWord = new List<IGraphic>();
        /// <summary>
        /// Position in `HelperButtons` for the helper-button loop of steps 4 and 5; reset to 0 when
        /// the first wrong word is clicked.
        /// </summary>
        int _index = 0;
        /// <summary>
        /// When true, the wrong-answer steps are skipped and only the correct word is picked; step
        /// 1 can switch it off partway through a run.
        /// </summary>
        bool _allcorrect = false;
        bool _datadriven = false;
        /// <summary>
        /// Set only in data-driven mode from `GetAnswer`; otherwise it stays false and never causes
        /// the wrong-answer path to be skipped.
        /// </summary>
        bool _answerCorrect = false;
        /// <summary>
        /// Incremented at the start of each question and used as the key passed to `GetAnswer`.
        /// </summary>
        int _questionNumber = 0;
        /// <summary>
        /// Counts correct-word clicks (step 8), compared with `_wantedCorrectWord` to end the
        /// all-correct phase in the four- and five-choice modes.
        /// </summary>
        int _correctWordCount = 0;
        /// <summary>
        /// 2 for CorrectWordsFourChoices, 3 for CorrectWordsFiveChoices, 0 otherwise, where it is
        /// not consulted.
        /// </summary>
        int _wantedCorrectWord = 0;

        bool _letsGo { get { return _automation.EndTest; } set { _automation.EndTest = value; } }

        /// <summary>
        /// Car-part button clicked in step 50 for non-spoiler parts, derived from `DataSet` when
        /// `ChooseCarPart` reaches interaction 3.
        /// </summary>
        private int _partIndex;
        
        /// <summary>
        /// Counts car-part picks in step 50, one per pick; when it reaches `Spoiler` the next pick
        /// uses the spoiler button and it resets to `Color`.
        /// </summary>
        private CarParts _carPart = CarParts.Color;
        /// <summary>
        /// Reset to `Color` in step 0 and advanced by one at each final checkmark (step 9); after
        /// four questions it equals `Spoiler`, which turns on `DoGraySpoiler`.
        /// </summary>
        private CarParts _carPartQuestion = CarParts.Color;
        
        /// <summary>
        /// Only the endpoints are named; the values 1 to 3 between them are reached by adding 1 and
        /// are valid unnamed values of the enum.
        /// </summary>
        enum CarParts
        {
            Color = 0,
            Spoiler = 3 + 1
        }

        /// <summary>
        /// Attaches the automation driver to this activity, starts the script at step 0, and fills
        /// `Flow` with the screens the selected mode is expected to show.
        /// </summary>
        public Test_CoolCars(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automation.State = 0;


            // Number of questions answered correctly before the four- and five-choice modes switch
            // to the wrong-answer path.
            if (_automation.TestMode == TestModes.CorrectWordsFourChoices) _wantedCorrectWord = 2;
            else if (_automation.TestMode == TestModes.CorrectWordsFiveChoices) _wantedCorrectWord = 3;

            _dateTime = dateTime;

            //all test modes
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Intro, 0), false);
            // Flow keys are "state.interaction" strings, so state 5 with interaction 0 would be
            // "5.0"; each is added with the value false. The entries above this line are common to
            // every mode.
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.PresentQuestion, 0), false);

            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.PresentQuestionAudio, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.PresentQuestionVideo, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.WaitForAnswer, 0), false);

            // Interaction 1 of `WaitForAnswer` is where `ProcessPage` runs the word-clicking
            // steps.
            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.WaitForAnswer, 1), false);

            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.WordPressed, 0), false);

            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Correct, 0), false);

            _automation.Flow.Add(string.Format("{0}.{1}", (int)States.RewardTransition, 0), false);

            // The three CorrectWords modes go through both the wrong-answer screens and the
            // car-building screens.
            if (_automation.TestMode == TestModes.CorrectWords ||
                _automation.TestMode == TestModes.CorrectWordsFourChoices ||
                _automation.TestMode == TestModes.CorrectWordsFiveChoices)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Incorrect, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ForceCorrect, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.HelperVideo, 0), false);

                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ChooseCarPart, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ChooseCarPart, 4), false);
                
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ChooseCarPartPicked, 0), false);
                
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.CarShow, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.CarShow, 5), false);
            }

            // Incorrect mode expects the wrong-answer screens and `RewardTransition` interaction
            // 3, where validation starts; it adds no car-part screens.
            if (_automation.TestMode == TestModes.Incorrect)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Incorrect, 0), false);

                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ForceCorrect, 0), false);

                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.HelperVideo, 0), false);


                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.RewardTransition, 3), false);
            }

            // Correct mode adds only the car-building screens, since step 2 onward never chooses a
            // wrong word while `_allcorrect` holds.
            if (_automation.TestMode == TestModes.Correct)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ChooseCarPart, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ChooseCarPart, 4), false);

                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ChooseCarPartPicked, 0), false);

                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.CarShow, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.CarShow, 5), false);
            }

            // Correct starts all-correct for the whole run. The four- and five-choice modes start
            // all-correct only until `_wantedCorrectWord` correct answers have been given.
            _allcorrect = _automation.TestMode == TestModes.Correct || _automation.TestMode == TestModes.CorrectWordsFourChoices || _automation.TestMode == TestModes.CorrectWordsFiveChoices;
            _datadriven = _automation.TestMode == TestModes.DataDrivenQuestion;

            setupScripting();
        }

        [State((int)States.Intro)]
        public void Intro()
        {
            // Passes the base state method, with the current state and interaction, to
            // `EmptyAutomationState`; this state has no scripted steps of its own.
            _automation.EmptyAutomationState(base.Intro, StateManager.State, StateManager.Interaction);
        }
        
        [State((int)States.PresentQuestion)]
        public void PresentQuestion()
        {
            _automation.EmptyAutomationState(base.PresentQuestion, StateManager.State, StateManager.Interaction);
        }
        
        [State((int)States.PresentQuestionAudio)]
        public void PresentQuestionAudio()
        {
            _automation.EmptyAutomationState(base.PresentQuestionAudio, StateManager.State, StateManager.Interaction);
        }
        
        [State((int)States.PresentQuestionVideo)]
        public void PresentQuestionVideo()
        {
            _automation.EmptyAutomationState(base.PresentQuestionVideo, StateManager.State, StateManager.Interaction);
        }

        [State((int)States.WaitForAnswer)]
        public void WaitForAnswer()
        {
            // When the driver reports the run should end, `LetsGo` is called instead of running
            // the state and its scripted step.
            if (_automation.CheckToEndActivity())
                LetsGo();
            else
            {
                try
                {
                    // Captured before the base call so the switch below acts on the interaction
                    // present on entry, not on any value the base call leaves behind.
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        base.WaitForAnswer();
                    }
                    catch (Exception ex)
                    {
                        // Errors from the activity itself are logged separately and do not stop
                        // the scripted step that follows.
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    // Interaction 0 only records the screen in the flow; interaction 1 runs the
                    // script step machine.
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 1:
                            ProcessPage(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors raised by the script steps themselves are logged as automation errors
                    // rather than activity errors.
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        
        [State((int)States.WordPressed)]
        public void WordPressed()
        {
            _automation.EmptyAutomationState(base.WordPressed, StateManager.State, StateManager.Interaction); 	
        }
        
        [State((int)States.Correct)]
        public void Correct()
        {
            _automation.EmptyAutomationState(base.Correct, StateManager.State, StateManager.Interaction); 	       
        }
        
        [State((int)States.Incorrect)]
        public void Incorrect()
        {
            _automation.EmptyAutomationState(base.Incorrect, StateManager.State, StateManager.Interaction); 	
        }
        
        [State((int)States.ForceCorrect)]
        public void ForceCorrect()
        {
            _automation.EmptyAutomationState(base.ForceCorrect, StateManager.State, StateManager.Interaction); 	        
        }
        
        [State((int)States.HelperVideo)]
        public void HelperVideo()
        {
            _automation.EmptyAutomationState(base.HelperVideo, StateManager.State, StateManager.Interaction); 	        
        }
        
        [State((int)States.RewardTransition)]
        public void RewardTransition()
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
                        base.RewardTransition();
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

                        case 3:
                            // In data-driven mode this key is not added by the constructor, so it
                            // is added here once, guarded against repeats.
                            if (_datadriven)
                            {
                                if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", (int)States.RewardTransition, 3)))
                                    _automation.Flow.Add(string.Format("{0}.{1}", (int)States.RewardTransition, 3), false);
                            }
                            // Jumps the script to validation (step 100) unless it is already at or
                            // past it, so a later visit cannot move it backwards.
                            if (_automation.State < 100)
                                _automation.State = 100;
                            ProcessPage(StateManager.State, _currentInteraction);
                            break;
  
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        
        [State((int)States.ChooseCarPart)]
        public void ChooseCarPart()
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
                        base.ChooseCarPart();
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
                        case 3:
                            // The remainder keeps the index inside the button list; for example,
                            // `DataSet` 13 with 5 part buttons gives index 3.
                            _partIndex = DataSet % PartButtons.Count;
                            // Step 50 clicks a car part the next time `ProcessPage` runs, at
                            // interaction 4.
                            _automation.State = 50;
                            break;
                        case 4:
                            ProcessPage(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        
        [State((int)States.ChooseCarPartPicked)]
        public void ChooseCarPartPicked()
        {
            _automation.EmptyAutomationState(base.ChooseCarPartPicked, StateManager.State, StateManager.Interaction);
        }
        
        [State((int)States.CarShow)]
        public void CarShow()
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
                        base.CarShow();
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
                        
                        case 4:
                            // Step 60 takes the screenshot of the finished car when interaction 5
                            // calls `ProcessPage`.
                            _automation.State = 60;
                            break;
                        
                        case 5:
                            ProcessPage(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }
        
        /// <summary>
        /// Callback from `TakeScreenshot`; it builds the image name, advances `State`, and starts
        /// the comparison with `ImageCompareDone` as its callback.
        /// </summary>
        void ScreenshotDone(byte[] image)
        {
            if (_automation.Verbose) _logger.Info("Screenshot Done");
            // Keeps only the text after the last dot of `ToString()`; if it returned "A.B.C" with
            // `_imageName` "CarRight", the name would be "CCarRight".
            string[] words = Regex.Split(this.ToString(), "\\.");

            List<string> delimitedNames = new List<string>()
            {
                words[words.Length-1] + _imageName
            };

            // `State` is -4 while the screenshot is taken; `PreviousState` is called, then `State`
            // is advanced by one before the comparison starts.
            _automation.PreviousState();
            _automation.State += 1;
            _automation.CompareImage(image, delimitedNames, "CoolCars", DataSet, ImageCompareDone, 15);

        }

        void ImageCompareDone(string result)
        {
            if (_automation.Verbose) _logger.Info("Compare Image Done: " + result);
            // Compared in lower case, so any capitalisation of the result text matches. Only
            // "fail" and unrecognised results clear `_passed`; disabled or disconnected
            // comparisons still count as passing.
            switch (result.ToLower())
            {
                case "pass":
                    _logger.Info("Image compare passed for (" + _imageBeingCompared + ")!");
                    break;
                case "fail":
                    _logger.Error("Image compare failed for (" + _imageBeingCompared + ")!");
                    _passed = false;
                    break;
                case "pass - new image saved":
                    _logger.Warning("New baseline image saved.");
                    break;
                case "disabled":
                case "screenshots disabled":
                    _logger.Info("Image compare disabled.");
                    break;
                case "not connected to automation server":
                    _logger.Info("Not Connected to Automation Server.");
                    break;
                default:
                    _logger.Error("Unknown result returned from ImageCompare: " + result);
                    _passed = false;
                    break;
            }
            // Advanced for every result, so the script continues whether the comparison passed or
            // failed.
            _automation.State += 1;
        }

        /// <summary>
        /// Clicking the checkmark parks the script at -1 until the mouse-release step moves it on.
        /// </summary>
        void ClickOnCheckmark()
        {
            _automation.Controller.ClickOnSprite(CheckMark);
            _automation.State = -1;
        }

        private bool WaitForNextClick()
        {
            // Strictly more than 1000 ms must pass since the last release; a step that returns
            // early leaves `State` unchanged and is retried on the next call.
            return (_dateTime.Now - _clicked).TotalMilliseconds > 1000;
        }

        /// <summary>
        /// Runs one step of the script per call, chosen by `_automation.State`. Most steps either
        /// advance `State` by one or perform a click and set it to -1. Step 10 loops back to step 1
        /// for the next question; steps 50, 60 and 100 to 102 are entered from other states.
        /// </summary>
        private void ProcessPage(int state, int interaction)
        {
            // The current state/interaction is recorded in the flow before any step runs,
            // including the waiting steps.
            _automation.VerifyFlow(state, interaction);

            switch (_automation.State)
            {
                // Waiting for the screenshot and compare callbacks, which move `State` on
                // themselves; this step only logs.
                case -4:
                    _logger.Info("Screenshot spool");
                    break;
                    
                // Same as -1 except for the second argument passed to `ReleaseMouseButton`.
                case -2:
                    _automation.Controller.ReleaseMouseButton(0, true);
                    _clicked = _dateTime.Now;
                    _automation.PreviousState();
                    _automation.State += 1;
                    break;
                    
                // Every click sets `State` to -1. Here the button is released and the release time
                // stored for `WaitForNextClick`; `PreviousState` is called, then `State` is
                // advanced by one to continue the script.
                case -1:
                    _automation.Controller.ReleaseMouseButton(0, false);
                    _clicked = _dateTime.Now;
                    _automation.PreviousState();
                    _automation.State += 1;
                    break;
                    
                // Start of the run: the spoiler countdown restarts from `Color` before the first
                // question.
                case 0:
                    _automation.State += 1;
                    _carPartQuestion = CarParts.Color;
                    break;
                    
                    
                case 1:
                    _automation.State += 1;

                    // Per-question setup; the wrong-word list is cleared so words from the
                    // previous question are not clicked.
                    _questionNumber++;
                    _wrongWord.Clear(); 

                    _logger.Debug("@@@ Scripting @@@ question number: " + _questionNumber);

                    //pick which word is correct and which words are incorrect
                    for (int i = 0; i < CurrentWords.Count; i++)
                    {
                        // With 3 words and `CorrectWordIndex` 1, `_correctWord` is
                        // `WordBackgrounds[1]` and `_wrongWord` holds entries 0 and 2 in that
                        // order.
                        if (i == CorrectWordIndex)
                        {
                            _correctWord = WordBackgrounds[i];
                        }
                        else
                        {
                            _wrongWord.Add(WordBackgrounds[i]);
                        }
                    }

                    // For four choices (`_wantedCorrectWord` 2), questions 1 and 2 raise
                    // `_correctWordCount` to 2 at step 8. At question 3 this test is then true,
                    // and from then on the wrong-answer path is taken.
                    if ((_automation.TestMode == TestModes.CorrectWordsFourChoices || _automation.TestMode == TestModes.CorrectWordsFiveChoices) 
                        && 
                        _correctWordCount >= _wantedCorrectWord)
                    {
                        _allcorrect = false;
                    }

                    if (_automation.TestMode == TestModes.DataDrivenQuestion)
                    {
                        _allcorrect = false;
                    }

                    _logger.Info("Page Setup");
                    break;


                // Steps 2 to 7 form the wrong-answer path: wrong word, checkmark, helper buttons,
                // second wrong word, checkmark. Each step is skipped by advancing `State` when
                // all-correct, gray-spoiler or a correct data-driven answer applies.
                case 2: //chose incorrect
                    if (!WaitForNextClick())
                        return;
                    if (_datadriven)
                    {
                        // The answer for this question number decides which screens are added. A
                        // false answer adds the Incorrect, ForceCorrect and HelperVideo keys; a
                        // true answer adds the ChooseCarPart, ChooseCarPartPicked and CarShow
                        // keys.
                        _answerCorrect = _automation.GetAnswer(_questionNumber.ToString());
                        _logger.Debug("@@@ Scripting @@@ AllCorrect turned on: " + _allcorrect);
                        _logger.Debug("@@@ Scripting @@@ Answer to question: " + _answerCorrect);

                        if (!_answerCorrect)
                        {   //if it isn't the correct answer then add the incorrect answer screens
                            addCorrectFlow();
                        }
                        else
                        {   // if it is the correct answer then add the car part screens
                            addIncorrectFlow();
                        }
                    }
                    if (!_allcorrect && !DoGraySpoiler && !_answerCorrect)
                    {
                        _automation.Controller.ClickOnSprite(_wrongWord[0]);
                        _automation.State = -1;
                        // Restarts the helper-button loop at the first button for this question.
                        _index = 0;
                        _logger.Info("Wrong Word 1");
                    }
                    else
                    {
                        _automation.State += 1;
                    }
                    break;


                case 3: //click checkmark
                    if (!WaitForNextClick())
                        return;
                    if (!_allcorrect && !DoGraySpoiler && !_answerCorrect)
                    {
                        ClickOnCheckmark();
                        _logger.Info("Checkmark");
                    }
                    else
                    {
                        _automation.State += 1;
                    }
                    break;


                case 4: //click on helper buttons
                    if (!WaitForNextClick())
                        return;
                    if (!_allcorrect && !DoGraySpoiler && !_answerCorrect)
                    {
                        // When the word at `_index` is grayed, its helper button is skipped by
                        // moving on one place; only one grayed entry is skipped per call. For
                        // example, `_index` 0 with word 0 grayed clicks `HelperButtons[1]` and
                        // leaves `_index` at 2.
                        if (CurrentWords[_index].IsGrayed)
                        {
                            //CurrentWords is just used to check IsGrayed
                            _index++;
                        }
                        _logger.Info(string.Format("Clicking on HelperButtions[{0}] ({1})", _index, HelperButtons[_index].MediaName));
                        _automation.Controller.ClickOnSprite(HelperButtons[_index++]);
                        _automation.State = -1;
                    }
                    else
                    {
                        _automation.State += 1;
                    }
                    break;


                case 5: //back to clicking the next helper button
                    if (!WaitForNextClick())
                        return;
                    // Loops back to step 4 while helper buttons remain, so every button from
                    // `_index` on is clicked once, each click more than a second apart.
                    if (_index < HelperButtons.Count() && !_allcorrect && !DoGraySpoiler && !_answerCorrect)
                    {
                        _automation.State = 4;
                        _logger.Info("Repeat next helper button");
                    }
                    else
                    {
                        //continue to the next word.
                        _logger.Info("Moving on to next word.");
                        _automation.State += 1;
                    }

                    break;


                case 6: //click the other wrong word
                    if (!WaitForNextClick())
                        return;
                    if (!_allcorrect && !DoGraySpoiler && !_answerCorrect)
                    {
                        // Second wrong word for the same question, followed by another checkmark
                        // at step 7.
                        _automation.Controller.ClickOnSprite(_wrongWord[1]);
                        _automation.State = -1;
                        _logger.Info("Wrong Word 2");
                    }
                    else
                    {
                        _automation.State += 1;
                    }
                    break;


                case 7: //click checkmark
                    if (!WaitForNextClick())
                        return;
                    if (!_allcorrect && !DoGraySpoiler && !_answerCorrect)
                    {
                        ClickOnCheckmark();
                        _logger.Info("Checkmark");
                    }
                    else
                    {
                        _automation.State += 1;
                    }
                    break;


                case 8: //move on to choosing correct word
                    if (!WaitForNextClick())
                        return;
                    // Reached on every question, whichever path was taken, so `_correctWordCount`
                    // counts all questions answered.
                    _correctWordCount++; //screens for the correct words
                    _automation.Controller.ClickOnSprite(_correctWord);
                    _automation.State = -1;
                    _logger.Info("Correct Word");
                    break;

                case 9: //click checkmark
                    if (!WaitForNextClick())
                        return;
                    // Adding 1 to the enum moves through the unnamed values 1 to 3; after four
                    // questions it equals `Spoiler`.
                    _carPartQuestion = _carPartQuestion+1; //move to the next spoiler
                    ClickOnCheckmark();
                    _logger.Info("Checkmark");
                    break;
                    
                case 10: //go to next word
                    // Back to step 1 to set up the next question; the loop ends when a state
                    // method leaves for another screen.
                    _automation.State = 1;
                    _logger.Info("Next word");
                    break;
                    
                case 50: //click on a car part
                    // The first four picks click `PartButtons[_partIndex]`, raising `_carPart`
                    // from `Color` to `Spoiler`; the fifth pick takes the branch below.
                    if (_carPart != CarParts.Spoiler)
                    {
                        _logger.Info(string.Format("Selected Part {0}", _partIndex));
                        
                        _automation.Controller.ClickOnSprite(PartButtons[_partIndex]);
                        _automation.State = -1;
                        _carPart = _carPart+1;
                        _logger.Info("Car Part");
                    }
                    else
                    {
                        int partInt = 0;
                        //this will break if dataset changes
                        if(DataSet >= 7 && DataSet <= 11)
                        {
                            partInt = 1;
                        }
                        else if(DataSet >= 12 && DataSet <= 16)
                        {
                            partInt = 2;
                        }
                        else if(DataSet >= 17 && DataSet <= 21)
                        {
                            partInt = 3;
                        }
                        else if(DataSet >= 22 && DataSet <= 26)
                        {
                            partInt = 4;
                        }
                        
                        _logger.Info(string.Format("Selected Spoiler Part {0}", partInt));
                        
                        _automation.Controller.ClickOnSprite(PartButtons[partInt]);
                        _automation.State = -1;
                        // Resetting to `Color` lets the next car start the four-part sequence
                        // again.
                        _carPart = CarParts.Color;
                        _logger.Info("Car Part (Spolier)");
                    }
                    break;

                case 60: //screenshot of the finished car
                    // In data-driven mode this step does nothing, so `State` stays at 60 unless
                    // another state method changes it.
                    if (!_datadriven)
                    {
                        _logger.Info("Screenshot");
                        _automation.State = -4;
                        Rect area = new Rect(150f, 200f, 650f, 300f);
                        if (_automation.TestMode == TestModes.CorrectWords)
                            _imageName = "GrayWithSpoiler";
                        else if (_automation.TestMode == TestModes.CorrectWordsFourChoices)
                            _imageName = TestModes.CorrectWordsFourChoices.ToString();
                        else if (_automation.TestMode == TestModes.CorrectWordsFiveChoices)
                            _imageName = TestModes.CorrectWordsFiveChoices.ToString();
                        else if (!_allcorrect)
                            _imageName = "CarWrong";
                        else
                            _imageName = "CarRight";
                        // `State` was set to -4 above, so the script waits until `ScreenshotDone`
                        // and `ImageCompareDone` advance it.
                        _automation.TakeScreenshot(ScreenshotDone, area, null);
                    }
                    break;

                case 62:
                    // Skips straight to validation once the screenshot comparison has finished.
                    _automation.State = 100;
                    break;

                case 100:
                    _logger.Info("Validation");
                    // The flow check at the end can also turn `_passed` false; its result replaces
                    // the stored value before it is posted.
                    _passed = _automation.VerifyFlowAtEnd(_passed);
                    _automation.State += 1;
                    break;

                case 101:
                    _logger.Info("PostFinalResult");
                    // Posts the combined pass/fail from the image compare and the flow check.
                    _automation.PostFinalResult(_passed);
                    _automation.State += 1;
                    break;

                case 102:
                    // Last step: hands control back through `AutomationLetsGo`; `State` is not
                    // advanced here.
                    _automation.AutomationLetsGo(this);
                    break;
                
            }
        }

        private void setupScripting()
        {
        }

        /// <summary>
        /// Adds the ChooseCarPart (0 and 4), ChooseCarPartPicked and CarShow (0 and 5) keys; it is
        /// called from step 2 when `GetAnswer` returns true.
        /// </summary>
        private void addIncorrectFlow() //add the car part screens to the flow
        {
            // Every add is guarded because this runs once per data-driven question and the keys
            // may already exist.
            if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", (int)States.ChooseCarPart, 0)))
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ChooseCarPart, 0), false);

            if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", (int)States.ChooseCarPart, 4)))
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ChooseCarPart, 4), false);

            if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", (int)States.ChooseCarPartPicked, 0)))
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ChooseCarPartPicked, 0), false);

            if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", (int)States.CarShow, 0)))
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.CarShow, 0), false);

            if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", (int)States.CarShow, 5)))
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.CarShow, 5), false);
        }

        /// <summary>
        /// Adds the Incorrect, ForceCorrect and HelperVideo keys, each only if absent; it is called
        /// from step 2 when `GetAnswer` returns false.
        /// </summary>
        private void addCorrectFlow() //add the incorrect answer screens to the flow
        {
            if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", (int)States.Incorrect, 0)))
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.Incorrect, 0), false);

            if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", (int)States.ForceCorrect, 0)))
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.ForceCorrect, 0), false);

            if (!_automation.Flow.ContainsKey(string.Format("{0}.{1}", (int)States.HelperVideo, 0)))
                _automation.Flow.Add(string.Format("{0}.{1}", (int)States.HelperVideo, 0), false);
        }
    }
}
