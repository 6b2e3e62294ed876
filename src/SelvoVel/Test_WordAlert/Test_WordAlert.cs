/*
 * Drives the WordAlert activity as an automated test. It clicks each word button and each context
 * video, checks that states are entered in the expected order and that videos play, and posts one
 * pass or fail result. Each state method hides the base one, runs it first, and then acts on the
 * interaction captured on entry. The states share _states_index into the States array of expected
 * _automation.State values, while _words and _videos pick the next sprite to click. A click waits
 * more than waitTime milliseconds after a timestamp set one interaction earlier, then presses on
 * one call and releases on a later one.
 */
using System;
using System.Linq;
using ValneRex.Attributes;
using UnityEngine;
using System.Diagnostics;
using QuaviTix;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ILogger = ValneRex.Framework.ILogger;

namespace SelvoVel.Test_WordAlert
{
    [AutomationActivityTest()]
    public class Test_WordAlert : WordAlert.WordAlert
    {
        private readonly IAutomation _automation;

        private readonly ILogger _logger;

        /// <summary>
        /// Timestamp taken from _dateTime at the delay interaction; the click interactions wait
        /// until more than waitTime has elapsed since it.
        /// </summary>
        private DateTime _startTime;
        private readonly IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;

        private bool _passed = true;
        private bool _posted = false;
        private int _currentInteraction = -1;
        /// <summary>
        /// Stops a word or video from being clicked twice; reset to false at the delay interaction
        /// before each click.
        /// </summary>
        private bool _clicked = false;
        /// <summary>
        /// Index into test_wordButtons of the next word to click; it advances on each word-click
        /// release.
        /// </summary>
        private int _words = 0;
        /// <summary>
        /// Index into test_contextVids of the next video to click; reset to 0 whenever a new word
        /// is clicked.
        /// </summary>
        private int _videos = 0;
        /// <summary>
        /// Expected order of tracked states: 1, then word state 2, then three rounds of context
        /// states 3 and 4, another 2 with three more rounds, then 5. Index 0 is never compared
        /// because _states_index is incremented before each check.
        /// </summary>
        private int[] States = new int[] { 0, 1, 2, 3, 4, 3, 4, 3, 4, 2, 3, 4, 3, 4, 3, 4, 5 };
        
        /// <summary>
        /// Advanced once per tracked state entered; entering more than the 16 checked states makes
        /// States[_states_index] throw, which the outer catch logs as an automation error.
        /// </summary>
        private int _states_index = 0;
        private int waitTime = 1500; // this is the amount of millis that have to pass before we can start and end a click in the automation test. This makes sure that the animations have finished already. 

        public Test_WordAlert(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector) : base(dependencies)
        {
            _dateTime = dateTime;
            _automationDetector = automationDetector;
            //Setup for automation test
            _automation = auto;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);

            // Flow keys run from "1.0" to "5.0" in state order, each added with false.
            _automation.Flow.Add(string.Format("{0}{1}", 1, ".0"), false);
            _automation.Flow.Add(string.Format("{0}{1}", 2, ".0"), false);
            _automation.Flow.Add(string.Format("{0}{1}", 3, ".0"), false);
            _automation.Flow.Add(string.Format("{0}{1}", 4, ".0"), false);
            _automation.Flow.Add(string.Format("{0}{1}", 5, ".0"), false);
            //End setup
        } //end ctor

        [State(1)]
        public void State1()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction; 

                try
                {
                    base.State1();
                }
                catch (Exception error) { _automation.LogActivityError(error, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                     
                        break;

                    case 1:
                        #region Intro Video state

                        // Records the current state on the automation, then compares it with the
                        // next expected entry; on this first entry, _states_index becomes 1 and
                        // States[1] is 1.
                        _automation.State = 1;
                        _states_index++;

                        if (States[_states_index] != _automation.State)
                        {
                            _logger.Error("Shouldn't be in State " + _automation.State + " right now. Should be in State " + States[_states_index]);
                            _passed = false;
                        }

                        // The video check applies only in GUI mode, so a run outside GUI mode
                        // cannot fail on it.
                        if (!test_introVid.IsPlaying && _automationDetector.IsGUIMode)
                        {
                            _logger.Error("Introduction video did not play!");
                            _passed = false;
                            
                        }

                        #endregion
                        break;

                }//end switch (_currentInteraction)

            }
            catch (Exception error) { _automation.LogAutomationError(error, StateManager.State, StateManager.Interaction); }
        } //end State1();

        [State(2)]
        public void State2()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State2();
                }
                catch (Exception error) { _automation.LogActivityError(error, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 1:
                        #region Describing word state

                        _automation.State = 2;
                        _states_index++;

                        if (States[_states_index] != _automation.State)
                        {
                            _logger.Error("Shouldn't be in State " + _automation.State + " right now. Should be in State " + States[_states_index]);
                            _passed = false;
                        }

                        #endregion
                        break;

                    case 2:
                        #region Delay before clicking word #1
                        // Resets the one-click guard and starts the delay timer for the word click
                        // at interaction 3.
                        _clicked = false;
                        _startTime = _dateTime.Now;
                        #endregion
                        break;

                    case 3:
                        #region Click on the next word button
                        // Example: with the start at t=0, a call at 900 ms does nothing, a call at
                        // 1600 ms presses the word button, and a later call with the click still
                        // processing releases it, sets _clicked and moves _words on.
                        if (!_clicked && (_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
                        {
                            if (!_automation.Controller.IsProcessingClick)
                            {
                                _logger.Info("***DEBUG*** - Starting Click");
                                ClickOnSprite(test_wordButtons[_words]);
                            }
                            else
                            {
                                _logger.Info("***DEBUG*** - Releasing Click");
                                _clicked = true;
                                // A new word resets _videos, so its context videos are clicked
                                // from index 0.
                                _videos = 0;
                                _words++;
                                _automation.Controller.ReleaseMouseButton(0, false);

                            }
                        }

                        #endregion
                        break;
                }//end switch (_currentInteraction)

            } catch (Exception error) { _automation.LogAutomationError(error, StateManager.State, StateManager.Interaction); }
        } //end State2();

        [State(3)]
        public void State3()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return; 
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State3();
                }
                catch (Exception error) { _automation.LogActivityError(error, StateManager.State, StateManager.Interaction); }
                   
                    switch (_currentInteraction)
                {
                    case 0: 
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    // Interaction 13 is where entry into state 3 is recorded and checked against
                    // States.
                    case 13:
                        #region State 3: Waiting to find contest state 
                        _automation.State = 3;
                        _states_index++;

                        if (States[_states_index] != _automation.State)
                        {
                            _logger.Error("Shouldn't be in State " + _automation.State + " right now. Should be in State " + States[_states_index]);
                            _passed = false;
                        }

                        #endregion
                        break;

                    case 16:
                        #region Message correct delay before clicking context video #1

                        // Starts the delay and clears the guard before the context-video click at
                        // interaction 17.
                        _startTime = _dateTime.Now;
                        _clicked = false;

                        #endregion
                        break;

                    case 17:
                        #region Click on context video

                        // Same delay and press-then-release pattern as the word click, aimed at
                        // test_contextVids[_videos].
                        if (!_clicked && (_dateTime.Now - _startTime).TotalMilliseconds > waitTime)
                        {
                            if (!_automation.Controller.IsProcessingClick)    //then... It's time to click.
                            {
                                _logger.Info("***DEBUG*** - Starting Click");
                                ClickOnSprite(test_contextVids[_videos]);
                            }
                            else
                            {
                                _logger.Info("***DEBUG*** - Releasing Click");
                                _videos++;
                                _clicked = true;
                                _automation.Controller.ReleaseMouseButton(0, false);
                            }

                        }

                        #endregion
                        break;

                    // Interactions 14 and 15 take no test action.
                    case 14:
                        break;

                    case 15:
                        break;

                }//end switch (_currentInteraction)

            }
            catch (Exception error) { _automation.LogAutomationError(error, StateManager.State, StateManager.Interaction); }
        } //end State3();

        [State(4)]
        public void State4()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State4();
                }
                catch (Exception error) { _automation.LogActivityError(error, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 1:
                        #region State 4: Context Video state - Each of 3 context videos will play in this state

                        _automation.State = 4;
                        _states_index++;
                        // word is the current word with its spaces removed, and the context
                        // video's MediaName must contain it.
                        string word = test_currentData.Word;
                        // For a word such as "ice cream", MediaName must contain "icecream".
                        if (word.Contains(" ")) word = word.Replace(" ", "");
                        if (!test_contextVid.MediaName.Contains(word))
                        {
                            // _videos is the number of context videos clicked so far for this
                            // word, so the message reports that count.
                            _logger.Error("Video #" + _videos + " (of 3) is the wrong context video for the current word *" + test_currentData.Word + "*");
                            _passed = false;
                        }

                        if (States[_states_index] != _automation.State)
                        {
                            _logger.Error("Shouldn't be in State " + _automation.State + " right now. Should be in State " + States[_states_index]);
                            _passed = false;
                        }

                        if (!test_contextVid.IsPlaying && _automationDetector.IsGUIMode)
                        {
                            _logger.Error("Video #" + _videos + " for the word *" + test_currentData.Word + "* didn't play.");
                            _passed = false;
                        }

                        #endregion
                        break;

                }//end switch (_currentInteraction)

            }
            catch (Exception error) { _automation.LogAutomationError(error, StateManager.State, StateManager.Interaction); }
        } //end State4();

        [State(5)]
        public void State5()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    base.State5();
                }
                catch (Exception error) { _automation.LogActivityError(error, StateManager.State, StateManager.Interaction); }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 1:
                        #region Final (game over) state

                        _automation.State = 5;
                        _states_index++;

                        if (States[_states_index] != _automation.State)
                        {
                            _logger.Error("Shouldn't be in State " + _automation.State + " right now. Should be in State " + States[_states_index]);
                            _passed = false;
                        }
                        // Interaction 1 folds the flow check into _passed; the result is posted
                        // later, at interaction 3.
                        _passed = _automation.VerifyFlowAtEnd(_passed);

                        #endregion
                        break;

                    case 3:
                        #region Repeat nothing - for execution flow tolerance
                        // Posts once; further calls at interaction 3 call AutomationLetsGo
                        // instead.
                        if (!_posted)
                        {
                            _posted = true;
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }

                        #endregion
                        break;

                }//end switch (_currentInteraction)

            }
            catch (Exception error) { _automation.LogAutomationError(error, StateManager.State, StateManager.Interaction); }
        } //end State5();
        #region clickingEvents
        /// <summary>
        /// Attaches press handlers before asking the controller to click; center defaults to true
        /// and is passed through unchanged.
        /// </summary>
        private void ClickOnSprite(ISprite s, bool center = true)
        {
            s.PressBegan += button_PressBegan;
            s.PressEnded += button_PressEnded;
            _automation.Controller.ClickOnSprite(s, center);
        }
        #endregion
        #region end of click events
        /// <summary>
        /// Removes itself from the sender on its first call, so it runs once per subscription made
        /// in ClickOnSprite; it only logs in Verbose mode.
        /// </summary>
        private void button_PressEnded(object sender, PressEventArgs e)
        {
            if (_automation.Verbose) _logger.Debug("Click Ended");
            var s = (ISprite)sender;

            s.PressEnded -= button_PressEnded;
        }
        #endregion
        #region beginning of click events
        /// <summary>
        /// Like button_PressEnded, it removes itself on its first call and only logs in Verbose
        /// mode.
        /// </summary>
        private void button_PressBegan(object sender, PressEventArgs e)
        {
            if (_automation.Verbose) _logger.Debug("Click Began");
            var s = (ISprite)sender;
            
            s.PressBegan -= button_PressBegan;
        }
        #endregion

    } //end class Test_WordAlert : WordAlert

} //end namespace SelvoVel.Test_WordAlert     
