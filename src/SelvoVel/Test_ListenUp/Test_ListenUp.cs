/*
 * Drives the ListenUp activity automatically as a test by subclassing it. Each [State(n)] method
 * runs the base activity's own state code first. At chosen interaction numbers it then acts: it
 * checks the flow, stamps a start time, picks an answer sprite, clicks it, or posts the result.
 * The states share mutable fields: the question count, the tried-all flag, the chosen sprite, the
 * click timer and the audio-playing flag. An earlier interaction must call SetResult to fill
 * _spriteToClick before a later interaction clicks it. The constructor registers through setFlow
 * the states the run is expected to visit, keyed "n.0".
 */
using Lanvania.Automation;
using ValneRex.Attributes;
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Framework;
using SelvoVel.ListenUp;

namespace SelvoVel.Test_ListenUp
{
    //set up Automation, Flow, and Scripting
    [AutomationActivityTest]

    //designate test mode for every state of this activity
    [AutomationModeAttribute(TestModes.Correct, true)]
    [AutomationModeAttribute( TestModes.Incorrect, true )]
    public class Test_ListenUp : ListenUp.ListenUp
    {
        //define constants used in this activity
        private const int TWO = 2;
        /// <summary>
        /// SIX is both the question limit and the dataset cutoff between graphic and text answers,
        /// TEN is the question limit for datasets above six, and TWO is the exclusive upper bound
        /// that makes the random choice 0 or 1.
        /// </summary>
        private const int SIX = 6;
        private const int TEN = 10;

        //define Automation Object
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Stays -1 until a state method copies StateManager.Interaction into it.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is replaced by whatever VerifyFlowAtEnd returns in State12, just before
        /// the final result is posted.
        /// </summary>
        private bool _passed = true;        
        /// <summary>
        /// Set once the final result is posted, so a revisit of State12 interaction 3 moves on
        /// instead of posting again.
        /// </summary>
        private bool _posted = false;

        //define random int to use for random answers
        private readonly Random _randomInt = new Random();

        //define  scripting constants
        private int _questionCount = 0;
        /// <summary>
        /// Filled by SetResult at an earlier interaction and clicked at a later one; it is null
        /// until SetResult runs.
        /// </summary>
        private ISprite _spriteToClick = null;
        private Point _checkmarkLocation;
        /// <summary>
        /// Toggled by AudioStarted and AudioStopped; ClickPic does nothing while it is true, so
        /// answers are not clicked during playback.
        /// </summary>
        private bool _audioPlaying = false;
        /// <summary>
        /// Becomes true in CheckAndIncreaseQuestionCount once the count reaches its limit, which
        /// makes ChooseIncorrect switch to the first distractor.
        /// </summary>
        private bool _triedAllQuestionsOnce = false;
        /// <summary>
        /// Holds the default DateTime until first assigned, so the elapsed time is then very large
        /// and the first ClickPic timing check passes.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Tracks the two-step answer-then-checkmark click in State5: false means the answer sprite
        /// is next, true means the checkmark is next.
        /// </summary>
        private bool _answerSelected = false;
        private readonly IDateTime _dateTime;
        /// <summary>
        /// Minimum gap in milliseconds between clicks, and the length of the pause in State6.
        /// </summary>
        private int waitTime = 1000;
        /// <summary>
        /// Assigned only in setupScripting, from _automation.Script.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;

        //constructor - defined by activity requirements, do not remove
        public Test_ListenUp(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IProgressDotsFactory progressDotsFactory) 
            : base(dependencies, progressDotsFactory)
        {
            // _automation must be assigned before SetupAutomation, setFlow and setupScripting run,
            // because all three read it.
            _dateTime = dateTime;
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            // setFlow reads DataSet and _automation.TestMode to decide which states are expected.
            setFlow();
            setupScripting();
        }

        [State(1)]
        public void State1()
        {
            // Runs the base Introduction_State through EmptyAutomationState, with no scripted
            // actions.
            _automation.EmptyAutomationState(Introduction_State, StateManager.State, StateManager.Interaction);
        }

        [State(2)]
        public void State2()
        {
            // When the automation reports the activity should end, LetsGo replaces the normal
            // work. Otherwise the base state runs inside its own try, so its exceptions are logged
            // as activity errors and kept apart from automation errors.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // The interaction is stored before the base state runs, and the switch below
                    // acts on this stored value.
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        this.ModelingPart1_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError( ex, StateManager.State, StateManager.Interaction );
                    }

                    //Interaction-specific code
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 4:
                            // Stamping the time at interaction 4 makes the click at interaction 5
                            // wait at least waitTime milliseconds.
                            _startTime = _dateTime.Now;
                            break;
                        case 5:
                            // The return value is ignored here. A click only happens once the wait
                            // has passed and no audio is playing.
                            ClickPic(Test_TargetGraphic);
                            break;
                    } //end interaction-specific code
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError( ex, StateManager.State, StateManager.Interaction );
                }
            }
        }

        [State(3)]
        public void State3()
        {
            _automation.EmptyAutomationState(ModelingCorrectClicked_State, StateManager.State, StateManager.Interaction);
        }

        [State(4)]
        public void State4()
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
                        this.ListenAndAnswerDatasets1To6_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError( ex, StateManager.State, StateManager.Interaction );
                    }
                    // interaction-specific code
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 3:
                            // The count is advanced before the answer is chosen, so SetResult sees
                            // the updated tried-all flag and question number.
                            CheckAndIncreaseQuestionCount(ref _questionCount, ref _triedAllQuestionsOnce);
                            // The handlers are attached each time interaction 3 runs; they keep
                            // _audioPlaying current so the click at interaction 6 waits until the
                            // sentence audio stops.
                            Test_SentenceAudio.Started += new AudioEventHandler(AudioStarted);
                            Test_SentenceAudio.Stopped += new AudioEventHandler(AudioStopped);
                            _spriteToClick = SetResult(_triedAllQuestionsOnce);
                            break;
                        case 6:
                            ClickPic(_spriteToClick);
                            break;
                    }
                    //end interaction-specific code
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError( ex, StateManager.State, StateManager.Interaction );
                }
            }
        }

        [State(5)]
        public void State5()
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
                        this.ListenAndAnswerDatasets7To9State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError( ex, StateManager.State, StateManager.Interaction );
                    }
                    // interaction-specific code

                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 14:
                            CheckAndIncreaseQuestionCount(ref _questionCount, ref _triedAllQuestionsOnce);
                            _spriteToClick = SetResult(_triedAllQuestionsOnce);
                            break;
                        case 15:
                            // ClickPic returns true only on the call that releases the mouse, so
                            // _answerSelected flips only after a full press-and-release on the
                            // answer.
                            if (!_answerSelected)
                            {
                                if (ClickPic(_spriteToClick))
                                {
                                    _answerSelected = true;
                                }

                            }
                            else
                            {
                                // The checkmark is clicked at a fixed offset from the chosen
                                // sprite; a sprite at (100, 200) gives the point (176, 211).
                                _checkmarkLocation = new Point(_spriteToClick.Location.X + 76, _spriteToClick.Location.Y + 11);
                                if (ClickLocation(_checkmarkLocation))
                                {
                                    // Resetting the flag after the checkmark release lets the next
                                    // question start again with the answer click.
                                    _answerSelected = false;
                                }
                            }
                            break;
                    }
                    //end interaction-specific code
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError( ex, StateManager.State, StateManager.Interaction );
                }
            }
        }

        [State(6)]
        public void State6()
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
                        this.CorrectState();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError( ex, StateManager.State, StateManager.Interaction );
                    }
                    // interaction-specific code
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The time is stamped on entry so that interaction 1 can pause.
                            _startTime = _dateTime.Now;
                            break;
                        case 1:
                            // The interaction repeats until waitTime has passed; for example, 400
                            // ms after the stamp it repeats, and after 1000 ms it goes on.
                            if ((_dateTime.Now - _startTime).TotalMilliseconds < waitTime)
                                StateManager.RepeatInteraction();
                            break;
                    }
                    //end interaction-specific code
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError( ex, StateManager.State, StateManager.Interaction );
                }
            }
        }

        [State(7)]
        public void State7()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                int state;
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    // The state number is captured locally and passed to VerifyFlow.
                    state = StateManager.State;
                    try
                    {
                        this.ForceCorrectDatasets1To6_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError( ex, StateManager.State, StateManager.Interaction );
                    }
                    //Interaction-specific code
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow( state, _currentInteraction );
                            // _audioPlaying is set by the start of Test_SentenceAudio and cleared
                            // by the stop of Test_SentenceAudioStressed.
                            Test_SentenceAudio.Started += new AudioEventHandler(AudioStarted);                            
                            Test_SentenceAudioStressed.Stopped += new AudioEventHandler(AudioStopped);
                            // forcedCorrect = true makes SetResult return the correct sprite
                            // whatever the test mode is.
                            _spriteToClick = SetResult(_triedAllQuestionsOnce, true);
                            break;
                        case 7:
                            ClickPic(_spriteToClick);
                            break;
                    }
                    //end interaction-specific code
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError( ex, StateManager.State, StateManager.Interaction );
                }
            }
        }
        [State(8)]
        public void State8()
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
                        this.ForceCorrectDatasets7To9_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError( ex, StateManager.State, StateManager.Interaction );
                    }
                    // interaction-specific code
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            // The correct sprite is chosen at interaction 0 and clicked at
                            // interaction 4.
                            _spriteToClick = SetResult(_triedAllQuestionsOnce , true);
                            break;
                        case 4:
                            ClickPic(_spriteToClick);
                            break;
                    }
                    //end interaction-specific code
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError( ex, StateManager.State, StateManager.Interaction );
                }
            }
        }

        [State(9)]
        public void State9()
        {
            _automation.EmptyAutomationState(Reward_State, StateManager.State, StateManager.Interaction);
        }
        [State(10)]
        public void State10()
        {
            _automation.EmptyAutomationState(Animation_State, StateManager.State, StateManager.Interaction);
        }
        [State(11)]
        public void State11()
        {
            _automation.EmptyAutomationState(Animation_State, StateManager.State, StateManager.Interaction);
        }
        [State(12)]
        public void State12()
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
                        this.Finale_State();
                    }
                    catch (Exception ex)
                    {
                        _automation.LogActivityError( ex, StateManager.State, StateManager.Interaction );
                    }
                    // interaction-specific code
                    switch (_currentInteraction)
                    {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case 3:
                            // The first visit to interaction 3 checks the flow and posts the
                            // result; any later visit calls AutomationLetsGo.
                            if (!_posted)
                            {
                                // The flow check at the end can turn _passed false, and that value
                                // is what gets posted.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _logger.Info("Final result posted", false);
                                _posted = true;
                                _automation.PostFinalResult(_passed);
                            }
                            else
                                _automation.AutomationLetsGo(this);
                            break;
                    }
                    //end interaction-specific code
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError( ex, StateManager.State, StateManager.Interaction );
                }
            }
        }
        /// <summary>
        /// Wraps the base RewardScreenState in the same end-check and error handling, and at
        /// interaction 53 calls AutomationLetsGo.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState()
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
                    catch (Exception ex)
                    {
                        _automation.LogActivityError( ex, StateManager.State, StateManager.Interaction );
                    }
                    // interaction-specific code
                    switch (_currentInteraction)
                    {
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                    //end interaction-specific code
                }
                catch (Exception ex)
                {
                    _automation.LogAutomationError( ex, StateManager.State, StateManager.Interaction );
                }
            }
        }

        #region Helper Methods
        /// <summary>
        /// Random.Next excludes max, so RandomHelper(r, TWO) yields 0 or 1.
        /// </summary>
        private int RandomHelper(Random range, int max, int min = 0)
        {
            return range.Next(min, max);
        }

        /// <summary>
        /// Clicking takes two calls. The first call, made after waitTime with no audio playing and
        /// no click in progress, presses on the sprite and returns false. A later call, while the
        /// click is still processing, releases the button, restamps _startTime and returns true.
        /// That restamp forces the next click to wait again.
        /// </summary>
        private bool ClickPic(ISprite IGraphic, bool centered = true)
        {
            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTime && !_audioPlaying)
            {
                if (!_automation.Controller.IsProcessingClick)
                {
                    _automation.Controller.ClickOnSprite(IGraphic, centered);
                    return false;

                }
                else
                {
                    _automation.Controller.ReleaseMouseButton(0, true);
                    _startTime = _dateTime.Now;
                    return true;

                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same press-then-release protocol as ClickPic, but with no wait or audio check,
        /// and it clicks a screen point instead of a sprite.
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
                _automation.Controller.ReleaseMouseButton(0, true);
                return true;

            }
        }

        /// <summary>
        /// Each expected state is registered as "n.0" with the value false. For DataSet 3 in
        /// Incorrect mode this gives states 1, 6, 9, 10, 12, 2, 3, 4 and 7. ChooseIncorrect can add
        /// state 11 later.
        /// </summary>
        private void setFlow()
        {
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 6), false);
            _automation.Flow.Add(string.Format("{0}.0", 9), false);
            _automation.Flow.Add(string.Format("{0}.0", 10), false);
            _automation.Flow.Add(string.Format("{0}.0", 12), false);
            

            //Specific to datasets 1, 3, and 5
            if (DataSet == 1 || DataSet == 3 || DataSet == 5)
            {
                // Only datasets 1, 3 and 5 are expected to pass through states 2 and 3.
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);                
            }

            //Datasets 1-6
            if (DataSet < 7)
            {
                // Datasets 1 to 6 answer in state 4, and datasets 7 and up answer in state 5.
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
            }

            //Datasets 7-9
            else
            {
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
            }

            //only include the force correct states for TestModes.Incorrect
            if (_automation.TestMode == TestModes.Incorrect)
            {
                //only include state 7 for datasets 1-6
                if (DataSet < 7)
                { 
                    // The ContainsKey check keeps the key from being added twice.
                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 7)))
                        _automation.Flow.Add(string.Format("{0}.0", 7), false);
                }
                //only include state 8 for datasets 7-9
                else
                {
                    if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 8)))
                        _automation.Flow.Add(string.Format("{0}.0", 8), false);
                }
            }
        }

        private void setupScripting()
        {
            // The script is taken only when it exists and TestType lacks the Sequence flag;
            // otherwise listScriptString stays null.
            if ((_automation.Script != null) && !_automation.TestType.HasFlag(TestTypes.Sequence))
            {
                _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL", false);
                listScriptString = _automation.Script;
            }
            else
                _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL", false);
            if (listScriptString != null)
            {
                if (listScriptString.Count >= 1)
                {
                    _logger.Info("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")", false);
                }
            }
            else
                _logger.Info("**** DEBUG **** listScriptString = null", false);
        }

        /// <summary>
        /// The choice depends on the test mode. Correct mode, or forcedCorrect, gives the correct
        /// sprite, and Incorrect mode gives a distractor. CorrectIncorrect asks GetAnswer using the
        /// question number as text, for example "3". Any other mode picks at random, half and half.
        /// </summary>
        private ISprite SetResult(bool triedAllQuestionsOnce, bool forcedCorrect = false)
        {
            _logger.Debug("@@@ Scripting @@@ question count: " + _questionCount);
            if (_automation.TestMode == TestModes.Correct || forcedCorrect)
            {
                return ChooseCorrect();
            }
            else if (_automation.TestMode == TestModes.Incorrect )
            {
                return ChooseIncorrect(triedAllQuestionsOnce);
            }
            else if (_automation.TestMode == TestModes.CorrectIncorrect)
            {
                if (_automation.GetAnswer(_questionCount.ToString()))
                {
                    return ChooseCorrect();
                }
                else
                {
                    return ChooseIncorrect(triedAllQuestionsOnce);
                }
            }
            else
            {
                if (RandomHelper(_randomInt, TWO) == 0)
                    return ChooseCorrect();
                else
                    return ChooseIncorrect(triedAllQuestionsOnce);
            }
        }

        private ISprite ChooseCorrect()
        {
            // Datasets up to six answer with graphics, and higher datasets answer with text
            // sprites.
            if (DataSet <= SIX)
                return Test_TargetGraphic;
            else
                return Test_TargetAnswerText;
        }

        private ISprite ChooseIncorrect(bool triedAllQuestionsOnce)
        {
            // Any incorrect choice adds state 11 to the expected flow, once only.
            if (!_automation.Flow.ContainsKey(string.Format("{0}.0", 11)))
                _automation.Flow.Add(string.Format("{0}.0", 11), false);
            // Until every question has been tried, the second distractor is used; after that, the
            // first distractor.
            if (triedAllQuestionsOnce)
            {
                if (DataSet <= SIX)
                    return Test_DistractorGraphic;
                else
                    return Test_Distractor1Text;
            }
            else
            {
                //still have Test_DistractorGraphic2/Test_Distractor2Text available
                if (DataSet <= SIX)
                    return Test_DistractorGraphic2;
                else
                    return Test_Distractor2Text;
            }
        }

        /// <summary>
        /// The limit is 6 for datasets up to six and 10 otherwise. With DataSet 2, a count of 5
        /// becomes 6; on the next call, 6 equals the limit, so the flag is set and the count stays
        /// at 6.
        /// </summary>
        private void CheckAndIncreaseQuestionCount(ref int questionCount, ref bool triedAllQuestionsOnce)
        {
            int maxQuestionCount = 0;
            if (DataSet <= SIX)
                maxQuestionCount = SIX;
            else
                maxQuestionCount = TEN;

            if (questionCount == maxQuestionCount)
                triedAllQuestionsOnce = true;
            else
                questionCount = questionCount + 1;
        }

        private void AudioStarted(object sender, AudioEventArgs e)
        {
            // Raised by the subscribed audio's Started event; it blocks ClickPic until the
            // matching Stopped handler runs.
            _audioPlaying = true;
        }

        private void AudioStopped(object sender, AudioEventArgs e)
        {
            // Clears the flag so that ClickPic may click again once the wait time has also passed.
            _audioPlaying = false;
        }
        #endregion
    }
}
