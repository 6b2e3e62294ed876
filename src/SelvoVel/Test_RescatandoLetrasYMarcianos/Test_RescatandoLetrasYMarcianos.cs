/*
 * Drives the RescatandoLetrasYMarcianos activity through three states, letting each base state run
 * before acting on the interaction. In the game loop it presses aliens whose door letter matches
 * CorrectLetter by firing their Pressed event directly. A handler subscribed in state 1 counts
 * those presses in _automationTally while nextClickCorrect is set. Once the tally passes the
 * per-dataset quota from _datasetCorrect, it fires only wrong-letter aliens, and state 3 compares
 * the tally with the activity's Tally before posting the result once. Any exception posts a failed
 * result at once and sets _automationLetsGo, after which each state only calls LetsGo through
 * CheckLetsGo.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using SelvoVel.FreeTheAliens;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;


namespace SelvoVel.Test_RescatandoLetrasYMarcianos
{
    [AutomationActivityTest]
    [AutomationMode(TestModes.LOOP_LETS_GO, 1, true)]
    [AutomationMode(TestModes.EXPERIENCE_LETS_GO, false)]
    [AutomationMode(TestModes.EXPERIENCE_LETS_GO, Language.SPANISH, true)]

    public class Test_RescatandoLetrasYMarcianos : Activities.RescatandoLetrasYMarcianos.RescatandoLetrasYMarcianos
    {
        #region Private Fields
        readonly IAutomation _automation;                           // The automation subsystem
        readonly ILogger _logger;
        readonly ITimeOutManager _timeOutManager;
        int _currentInteraction = -1;                               // Interaction index
        /// <summary>
        /// As a set, it stores the media name of an alien pressed twice only once, while
        /// _automationTally counts both presses.
        /// </summary>
        HashSet<string> _freedAliens = new HashSet<string>();         // Media names of freed aliens
        bool posted = false;
        /// <summary>
        /// Lets State 3 jump to interaction 0 on its first call only.
        /// </summary>
        bool _endPlayed = false;
        /// <summary>
        /// Set just before each FirePressed so that AlienOnPressed, raised by that event, knows
        /// whether to count the press.
        /// </summary>
        bool nextClickCorrect = false;
        /// <summary>
        /// Maps a dataset number to its quota of correct presses.
        /// </summary>
        Dictionary<int, int> _datasetCorrect = new Dictionary<int, int>();
        /// <summary>
        /// Once true, CheckLetsGo hands every state to LetsGo and the state code is skipped.
        /// </summary>
        bool _automationLetsGo = false;
        bool _passed = true;
        int _automationTally = 0;
        #endregion

        public Test_RescatandoLetrasYMarcianos(ActivityDependencies dependencies, IAutomation automation, ITimeOutManager timeOutManager)
            : base(dependencies)
        {
            _logger = dependencies.Logger;

            _automation = automation;
            _automation.SetupAutomation(this, true);
            _automation.Controller.EnableAutomation();
            _timeOutManager = timeOutManager;

            // Datasets 0 to 33 get a quota equal to their own number, and 34 to 56 start over; for
            // example, dataset 40 gets 6. A dataset outside 0 to 56 has no entry, so the indexer
            // in State 2 throws KeyNotFoundException and the catch there posts a failed result.
            for (int i = 0; i < 57; i++)
            {
                if (i < 34) _datasetCorrect.Add(i, i);
                else _datasetCorrect.Add(i, i - 34);
            }
            // Only checkpoints 1.0 to 3.0 are listed, even though State 2 calls VerifyFlow on
            // every tick whatever the interaction.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _logger.Info(string.Format("             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@", Student.L1, _automation.TestMode));
        }

        #region Automation Overrides

        #region State 1 Introduction
            [State(1)]           //Introduction
        public void State1_Introduction()
        {
            CheckLetsGo();
            if (_automationLetsGo == true) { return; }

            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State1_Introduction();
                }
                catch (Exception e)
                {
                    // A failure posts a false result at once and flags _automationLetsGo, yet the
                    // switch below still runs on this tick.
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error("StackTrace: " + e.StackTrace);
                    _automation.PostFinalResult(false);
                    _automationLetsGo = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        if (UtilBar.IsShowing == true)
                        {
                            _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                            UtilBar.Disable();
                        }
                        break;
                    case 5:
                        // Handlers are attached at interaction 5, so presses fired before then are
                        // not counted.
                        Doors.ForEach(d =>
                            {
                                d.Alien.Pressed += AlienOnPressed;
                            });
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction, e.Message, _automation.State));
                _logger.Error(e.StackTrace);
                _automation.PostFinalResult(false);
                _automationLetsGo = true;
            }
        }

        /// <summary>
        /// Counts only presses fired while nextClickCorrect is true, so wrong-letter presses from
        /// State 2 leave the tally unchanged.
        /// </summary>
        private void AlienOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            if (nextClickCorrect)
            {
                _automationTally++;
                _freedAliens.Add(((ISprite)sender).MediaName);
            }
        }
        #endregion

        #region State 2 GameLoop
        [State(2)]          //Game Loop
        public void State2_GameLoop()
        {
            CheckLetsGo();
            if (_automationLetsGo == true) { return; }
            
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.State2_GameLoop();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error("StackTrace: " + e.StackTrace);
                    _automation.PostFinalResult(false);
                    _automationLetsGo = true;
                }
                _automation.Controller.CreateMouseIndicator(this);
                _automation.Controller.CreateGrid(this);
                _automation.VerifyFlow(StateManager.State, _currentInteraction);  //Just check what state is on flow
                // If button 0 is still held, this tick only releases it; otherwise it scans the
                // doors.
                if (!_automation.Controller.IsMouseButtonPressed(0)) // if mouse button is not pressed
                        {
                            //Searches of correct aliens based on current letter.
                    if (_automation.Verbose) _logger.Debug("Searching for : " + CorrectLetter);
                    foreach (DoorWithAlien d in Doors)
                    {
                        if (d.Alien.IsClickable)
                        {
                            var idx = d.Index;
                            var clickLetter = Doors[idx].GetText();
                            var sprite = new ISprite[] { d.Alien };
                            // For example, DataSet 2 has a quota of 2. With a tally of 0, 1 or 2,
                            // the loop presses the first clickable correct alien and stops, so the
                            // tally reaches 3. From then on it presses every clickable wrong alien
                            // and skips the correct ones.
                            if (_automationTally > _datasetCorrect[DataSet])
                            {
                                if (clickLetter != CorrectLetter)
                                {
                                    _logger.Info("Click on WRONG alien");
                                    nextClickCorrect = false;
                                    d.Alien.FirePressed(d.Alien, new PressEventArgs 
                                                        {
                                                            SpritesUnderPoint = new SpritesUnderPoint(sprite),
                                                            Point = d.Alien.ScreenRect.Center});
                                }
                            }
                            else if (clickLetter == CorrectLetter)
                            {
                                    _logger.Info("Click on correct alien, door: " + d.Index);
                                    nextClickCorrect = true;
                                    d.Alien.FirePressed(d.Alien, new PressEventArgs
                                                        {
                                                            SpritesUnderPoint = new SpritesUnderPoint(sprite),
                                                            Point = d.Alien.ScreenRect.Center});
                                    break;
                            }
                            // Runs once for each clickable alien the loop reaches; the
                            // correct-alien branch breaks out before getting here.
                            _timeOutManager.Restart();
                        }
                    }
                }
                else
                {
                    _automation.Controller.ReleaseMouseButton(0);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Script Error in State 2: " + e.Message);
                _logger.Error("StackTrace: " + e.StackTrace);
                _automation.PostFinalResult(false);
                _automationLetsGo = true;
            }
        }

        #endregion

        #region State 3 End
        [State(3)]          //Ending
        public void State3_End()
        {
            CheckLetsGo();
            if (_automationLetsGo == true) { return; }
            
                // Read before the jump to interaction 0, so the switch below acts on the
                // interaction the state was entered with.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    if(!_endPlayed)
                    {   
                        //advance interaction to Tally
                        StateManager.GoToInteraction(0);
                        _endPlayed = true;
                    }
                    base.State3_End();
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, e.Message));
                    _logger.Error("StackTrace: " + e.StackTrace);
                    _automation.PostFinalResult(false);
                    _automationLetsGo = true;
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 9:
                        if (!posted)
                        {
                            posted = true;
                            // The strict bounds accept a tally within 4 of Tally: with a Tally of
                            // 10, tallies 6 to 14 pass while 5 and 15 fail.
                            if(_automationTally > Tally - 5 && _automationTally < Tally + 5)
                                _logger.Info(string.Format("PASS - Number of aliens saved {0} is within a (5 count threshhold) to the number clicked {1}", Tally, _automationTally));
                            else
                            {
                                _passed = false;
                                _logger.Error(string.Format("FAIL - Number of aliens saved {0} not equal to the number clicked {1}", Tally, _automationTally));
                            }
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            // Later ticks at interaction 9 hand control back through
                            // AutomationLetsGo instead of posting again.
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                    default:
                        break;
            }
            }
        #endregion
        
        #endregion Automation Overrides

        /// <summary>
        /// Called first in each state, so once _automationLetsGo is set every later state entry
        /// goes straight to LetsGo.
        /// </summary>
        public void CheckLetsGo()
        {
            if (_automationLetsGo) LetsGo();
        }       
    }
}
