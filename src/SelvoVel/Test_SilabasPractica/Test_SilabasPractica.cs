/*
 * Runs the syllable practice activity under automated test by subclassing it and hiding each state
 * handler with one that calls the base handler and then acts on the interaction number it was
 * entered with. The constructor registers the state.interaction keys the chosen test mode should
 * reach, each handler reports its interaction 0 to VerifyFlow, and state 7 passes the shared
 * _passed flag through VerifyFlowAtEnd. In state 2 the test collects the non-target tile indexes
 * and clicks either the target or the first of those, depending on mode. States 3 and 4 clear
 * _passed when the run lands in the branch its mode should not reach. State 1 takes a screenshot
 * whose comparison callback can also clear _passed, and state 7 logs and posts the verdict once
 * before handing control back with AutomationLetsGo.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SelvoVel.SilabasPractica;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using UnityEngine;

namespace SelvoVel.Test_SilabasPractica
{
    /// <summary>
    /// The Syllable Practice activity presents a board of tiles. A syllable is read to the student,
    /// based on which the student is then required to identify the right tile.
    /// </summary>
    
    // This Automation specific code is provided by the production team so that
    // a Test developer has a baseline to start from. It is the responsibility of
    // the Test Developer to determine how modes are to be executed.
    [AutomationMode((ValneRex.Attributes.TestModes.AllTiles), Language.Spanish, true)]
    [AutomationMode((ValneRex.Attributes.TestModes.LetsGo), false)]
    [AutomationActivityTest]
    [AutomationMode((ValneRex.Attributes.TestModes.CorrectTile), Language.Spanish, true)]
    [AutomationMode((ValneRex.Attributes.TestModes.IncorrectTile), 1, true)]
    public class Test_SilabasPractica : SilabasPractica.SilabasPractica
    {
        /// <summary>
        /// Automation harness that holds the test mode, the Flow keys, the State step counter and
        /// the controller used for clicks; every handler reads it.
        /// </summary>
        readonly IAutomation _automation;
        /// <summary>
        /// Only read in the constructor, to leave LastGameTime untouched in GUI mode.
        /// </summary>
        readonly IAutomationDetector _automationDetector;

        /// <summary>
        /// Taken from the activity dependencies; product and script exceptions, click counts,
        /// comparison results and the final verdict are all written through it.
        /// </summary>
        private readonly ValneRex.Framework.ILogger _logger;
        /// <summary>
        /// Set just before the screenshot is taken and appended to the last segment of the class
        /// name in ScreenshotDone to form the baseline image name.
        /// </summary>
        private string _imageName;
        /// <summary>
        /// Indexes of the tiles in use that are not the current target, rebuilt at state 2
        /// interaction 5 and read at interaction 6 in CorrectTile and IncorrectTile modes.
        /// </summary>
        private List<int> detractorLetter { get; set; }
        /// <summary>
        /// Becomes true only after the final result is posted at state 7 interaction 3; while false
        /// that interaction steps through logging and posting, and once true it hands off with
        /// AutomationLetsGo.
        /// </summary>
        bool posted = false;
        /// <summary>
        /// Copy of StateManager.Interaction taken before the base handler runs, so the switch that
        /// follows acts on the interaction the handler was entered with even if the base call moves
        /// StateManager on; the starting -1 matches no case.
        /// </summary>
        private int _currentInteraction = -1;
        private string _imageBeingCompared = string.Empty;
        /// <summary>
        /// Overall verdict, starting true; set false by a failed or unrecognised image comparison
        /// or by reaching the wrong branch in states 3 and 4, and replaced by the return of
        /// VerifyFlowAtEnd before it is posted.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Increased inside the log message at state 2 interaction 6 each time a held click is
        /// released, so removing that log line would also stop the count.
        /// </summary>
        private int _numTilesClicked = 0;

        /// <summary>
        /// Standard constructor for Activity, no spec changes.
        /// </summary>
        /// <param name="dependencies"></param>
        /// <param name="auto"></param>
        public Test_SilabasPractica(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector)
            : base(dependencies)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            
            // This method call is required for the automation to function with the test harness.
            _automation.SetupAutomation(this, true);

            // Starts the automation step counter at 0; the screenshot steps in state 1 and the
            // posting steps in state 7 both branch on this value.
            _automation.State = 0;

            // This section is for disabling time in GUI mode
            if (DataSet == 2 && (_automation.TestMode == TestModes.AllTiles || _automation.TestMode == TestModes.LetsGo) && !_automationDetector.IsGUIMode)
            {
                // Only DataSet 2 in AllTiles or LetsGo outside GUI mode gets here; the same value
                // is written whether or not the key exists, and checking first keeps Add from
                // being called for a key already present.
                if (ActivitySpecific.ContainsKey("LastGameTime"))
                    ActivitySpecific["LastGameTime"] = "01,01,01";
                else
                    ActivitySpecific.Add("LastGameTime", "01,01,01");
            }

            // Created empty here so state 2 interaction 5 can Clear it without a null check.
            detractorLetter = new List<int>();

            // This builds the path through the script, these correspond to the state.interaction that are passed in as the key to VerifyFlow
            // this will be the way we II verify that you are where you are supposed to be. Based on the TestMode that is running, 
            // the type of b path will be different as not all interactions will be hit.
            _automation.Flow.Add(string.Format("{0}.{1}", 1, 0), false);
            // string.Format with 2 and 0 yields "2.0"; each key pairs a state with interaction 0,
            // matching the StateManager.State and interaction that each handler passes to
            // VerifyFlow, and every key starts false.
            _automation.Flow.Add(string.Format("{0}.{1}", 2, 0), false);
            _automation.Flow.Add(string.Format("{0}.{1}", 7, 0), false);
            // AllTiles and LetsGo expect the correct-tile state 3 and the blackout state 5, while
            // CorrectTile and IncorrectTile expect state 4 and state 6 instead; the two conditions
            // cannot both hold, so no key is added twice.
            if (_automation.TestMode == TestModes.AllTiles || _automation.TestMode == TestModes.LetsGo)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 3, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 5, 0), false);
            }
            if (_automation.TestMode == TestModes.CorrectTile || _automation.TestMode == TestModes.IncorrectTile)
            {
                _automation.Flow.Add(string.Format("{0}.{1}", 4, 0), false);
                _automation.Flow.Add(string.Format("{0}.{1}", 6, 0), false);
            }
        }

        #region State1

        /// <summary>
        /// First screen, taking the screenshot.
        /// Once the screen appears automatically advance, or exit if done.
        /// </summary>
        [State(1)]
        public new void State1()
        {
            // Checked at the top of every handler; when it reports the run should end, LetsGo is
            // called and neither the base handler nor the test steps run for this call.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;

                    // The inner try separates product failures from script failures: an exception
                    // from the base handler posts a failed result but still lets the switch below
                    // run, while the outer catch handles errors in the test's own steps.
                    try
                    {
                        base.State1();
                    }
                    catch(Exception e)
                    {
                        // Arguments go in as message, state, interaction, but the indexed
                        // placeholders print state and interaction first.
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
						_automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case 0:
                            // Reports entry to the state at interaction 0; here the pair is state
                            // 1 and 0, matching the "1.0" key registered in the constructor.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 1: // screenshot
                            // Interaction 1 is driven by _automation.State across repeated calls:
                            // 1 starts the screenshot, -1 and 0 wait, 2 presses and 3 releases,
                            // with the press and release each moving the counter one step.
                            switch (_automation.State)
                            {
                                case -1: // Waiting for Screenshot and Compare
                                    break;

                                case 0: // Taking screenshot
                                    break;

                                case 1: // Starting screenshot
                                    // Setting state to -1 to wait for Screenshot callback
                                    _automation.State = -1;

                                    var screenshotResolution = new UnityEngine.Rect(0, 0, 695f, 600f); //overlap of deviceTouchPoints in test mode

                                    _imageName = "TestImage";
                                    // State is set to -1 before this call so later calls wait;
                                    // within this class only ScreenshotDone changes State again,
                                    // by calling PreviousState and then incrementing it.
                                    _automation.TakeScreenshot(ScreenshotDone, screenshotResolution);
                                    break;

                                case 2: // Clicking to start
                                    // Press at point (1,1) on this call and release on the next,
                                    // so the press and release are split across two calls of the
                                    // handler.
                                    _automation.Controller.ClickOnPoint(new Point(1, 1));
                                    _automation.State++;
                                    break;

                                case 3: // Releasing click
                                    _automation.Controller.ReleaseMouseButton();
                                    _automation.State++;
                                    break;
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Placeholders are numbered out of argument order: {3} prints the automation
                    // State and {2} the exception message.
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction,
                                               e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
                }
            }
        }

        #endregion

        #region State2
        /// <summary>
        /// This is where we read the word and target Tile.
        /// </summary>
        [State(2)]
        public new void NextLetter()                                                                                
        {                                                                                                                   
            // Same end check and two-level error handling as State1; only the interaction switch
            // differs.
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
                        base.NextLetter();                                                                                  
                    }                                                                                                       
                    catch(Exception e)                                                                                  
                    {                                                                                                   
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));                                   
                        _logger.Error(e.StackTrace);                                                                    
						_automation.PostFinalResult(false);                                                                
                    }                                                                                                   
                    switch (_currentInteraction)                                                                        
                    {                                                                                                   
                        case 0: // Started State                                                                        
                            _automation.VerifyFlow(StateManager.State, _currentInteraction); 
                            break;

                        case 5:    // In the modes that click an incorrect tile, collect the incorrect tiles.
                            if (_automation.TestMode == TestModes.CorrectTile || _automation.TestMode == TestModes.IncorrectTile)
                            {
                                //Populate the list of incorrect Tiles.
                                detractorLetter.Clear();
                                // Rebuilt for each round: Clear drops the previous round's
                                // indexes, then every index in use except the target is kept in
                                // board order; with indexes 0, 2, 3, 5 and target 3, the list
                                // becomes 0, 2, 5.
                                foreach (var validTileIndex in test_gameBoard.test_currentlyUsingIndexes)
                                {
                                    if (validTileIndex != test_gameBoard.test_CurrentTargetIndex) //Make sure it ain't the corect tile index.
                                    {
                                        detractorLetter.Add(validTileIndex);
                                    }
                                }
                            }
                            break;

                        case 6:
                            if (_automation.TestMode == TestModes.LetsGo || _automation.TestMode == TestModes.AllTiles)
                            {
                                // Interaction 6 alternates across calls: with no click in progress
                                // it clicks the target tile's sprite, and on a later call while
                                // the click is still held it releases it and counts one click.
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    // The += inside the interpolation both increments
                                    // _numTilesClicked and prints the new value, so the first
                                    // release logs 1 and the third logs 3.
                                    _logger.Info($"---********---- Tile Clicked Count = ({_numTilesClicked += 1})---********");
                                    _automation.Controller.ReleaseMouseButton();
                                }
                                else
                                {
                                    _logger.Info("---********---- State 2.6 Click the correct tile ---********---- " + test_gameBoard.Tiles[test_gameBoard.test_CurrentTargetIndex].TileText);
                                    // The sprite clicked is TileWithTarget of the tile at
                                    // test_CurrentTargetIndex, the same index that interaction 5
                                    // leaves out of detractorLetter.
                                    _automation.Controller.ClickOnSprite(test_gameBoard.Tiles[test_gameBoard.test_CurrentTargetIndex].TileWithTarget);
                                }
                            }
                            else
                            {
                                // CorrectTile and IncorrectTile both land in this branch and click
                                // a non-target tile, using the same press-then-release pattern as
                                // the branch above.
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _logger.Info($"---********---- Tile Clicked Count = ({_numTilesClicked += 1})---********");
                                    _automation.Controller.ReleaseMouseButton();
                                }
                                else
                                {
                                    _logger.Info("---********---- State 2.6 The correct tile is: " + test_gameBoard.Tiles[test_gameBoard.test_CurrentTargetIndex].TileText);
                                    _logger.Info("---********---- State 2.6 Click the incorrect tile ---********---- " + test_gameBoard.Tiles[detractorLetter[0]].TileText);
                                    // Uses the first entry gathered at interaction 5, so that
                                    // interaction must have run for this round; with an empty list
                                    // the index throws and the outer catch posts a failed result.
                                    _automation.Controller.ClickOnSprite(test_gameBoard.Tiles[detractorLetter[0]].TileWithTarget);
                                }
                            }
                            break;
                    }                                                                                                   
                }                                                                                                           
                catch(Exception e)                                                                                      
                {                                                                                                       
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction,
                                                e.Message, _automation.State));
                    _logger.Error(e.StackTrace);                                                                        
                    _automation.PostFinalResult(false);                                                                    
                }                                                                                                       
            }
        }
        #endregion
        
        #region State3

        /// <summary>
        /// This is where the tile is traced.
        /// </summary>
        [State(3)]
        public new void State3()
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
                        base.State3();
                    }
                    catch(Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
						_automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // Started State
                            _automation.VerifyFlow(StateManager.State, _currentInteraction); 
                            break;

                        case 3: // Clicked correct answer.
                            // Reaching interaction 3 of state 3 in CorrectTile mode sets _passed
                            // false; AllTiles and LetsGo click the target, so for them this
                            // interaction is expected.
                            if (_automation.TestMode == TestModes.CorrectTile)
                            {
                                _logger.Error("********** In state 3.3 **********");
                                _logger.Error("********** This failure is because the test mode is set to incorrect but the test selected the correct answer. **********");
                                _passed = false;
                            }
                            break;
                             
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction,
                                               e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
                }
            }
        }

        #endregion

        #region State4

        /// <summary>
        /// This is where the tile incorrectly traced.
        /// </summary>
        [State(4)]
        public new void State4()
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
                        base.State4();
                    }
                    catch(Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
						_automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // Started State
                            _automation.VerifyFlow(StateManager.State, _currentInteraction); 
                            break;

                        case 5: // Clicked incorrect answer.
                            // Reaching interaction 5 of state 4 is a failure only in AllTiles and
                            // LetsGo, which click the target; the other modes click a non-target
                            // tile, so landing here is expected for them.
                            if (_automation.TestMode == TestModes.AllTiles || _automation.TestMode == TestModes.LetsGo)
                            {
                                _logger.Error("********** In state 4.5 **********");
                                _logger.Error("********** This failure is because the test mode is set to 'correct' and the incorrect answer was selected. **********");
                                _passed = false;
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction,
                                               e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
                }
            }
        }

        #endregion

        #region State5

        /// <summary>
        /// This is the placeholder for the black out, no real interaction needs to occur.
        /// </summary>
        [State(5)]
        public new void Blackout()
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
                        base.Blackout();
                    }
                    catch(Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
						_automation.PostFinalResult(false);
                    }

                    // Only interaction 0 is checked; later interactions of the blackout run the
                    // base handling with no test action.
                    switch (_currentInteraction)
                    {
                        case 0: // Started State
                            _automation.VerifyFlow(StateManager.State, _currentInteraction); 
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction,
                                               e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
                }
            }
        }
        #endregion

        #region State6

        /// <summary>
        /// This is the placeholder for the back to Index, no real interaction needs to occur.
        /// </summary>
        [State(6)]
        public new void State6()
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
                        base.State6();
                    }
                    catch(Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
						_automation.PostFinalResult(false);
                    }

                    // As in the blackout state, only entry is reported; any later interactions are
                    // left entirely to the base handler.
                    switch (_currentInteraction)
                    {
                        case 0: // Started State
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction,
                                               e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
                }
            }
        }
        #endregion

        #region State7
        //State7 -- This is where the activity is complete
        [State(7)]
        public new void ActivityComplete()
        {
            // Every mode reaches this state, since the "7.0" key is registered unconditionally in
            // the constructor.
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
                        // The base method called is EspanolActivityComplete, not a base method
                        // named after this handler.
                        base.EspanolActivityComplete();
                    }
                    catch(Exception e)
                    {
                        _logger.Error(string.Format("Test FAILED due to Product exception - State: {1} Interaction: {2} Message: {0}", e.Message, StateManager.State, StateManager.Interaction));
                        _logger.Error(e.StackTrace);
						_automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction)
                    {
                        case 0: // Started State
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 1:  // Final interaction, ok to do things that require the next activity not be fully loaded like PostFinalResult
                            // _passed is passed through VerifyFlowAtEnd and replaced by its
                            // return, so the flow check is folded into the verdict before it is
                            // posted at interaction 3.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            break;

                        case 3:
                            // Interaction 3 runs over several calls: with State 0 it logs the
                            // verdict, with 1 it posts it, with 2 it sets posted, one step per
                            // call; only on a call after posted is true does AutomationLetsGo run.
                            if (!posted)
                            {
                                switch (_automation.State)
                                {
                                    case 0:
                                        // Post the final result true/false
                                        _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
                                       _automation.State++;
                                        break;

                                    case 1:
                                        _automation.PostFinalResult(_passed);
                                        _automation.State++;
                                        break;

                                    case 2:
                                        posted = true;
                                        break;
                                }
                                break;
                            }
                            else  // End of activity
                            {
                                // Reached on each call at interaction 3 once posted is true, after
                                // the verdict has been logged and posted.
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                    
                }
                catch (Exception e)
                {
                    _logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", StateManager.State, StateManager.Interaction,
                                               e.Message, _automation.State));
                    _logger.Error(e.StackTrace);
					_automation.PostFinalResult(false);
                }
            }
        }
        #endregion

        #region screenshot, comparison
        /// <summary>
        /// Callback for TakeScreenshot in state 1 interaction 1; it builds the baseline name,
        /// requests a comparison with "Test_Template" and the current DataSet, and names
        /// ImageCompareDone to receive the result.
        /// </summary>
        private void ScreenshotDone(byte[] image)
        {
            if (_automation.Verbose)
                _logger.Info("Screenshot Done");

            // Get a list of strings representing the names of images in the MetaData list to compare with
            var parse = Regex.Split(ToString(), @"\.");
            List<string> compareNames;
            // Splitting on dots keeps the last segment of ToString; if that returns the full type
            // name "SelvoVel.Test_SilabasPractica.Test_SilabasPractica", the single name compared
            // is "Test_SilabasPracticaTestImage".
            compareNames = new List<string>() {parse[parse.Length-1] + _imageName};
            _automation.CompareImage(image, compareNames, "Test_Template", DataSet, ImageCompareDone);
            // The comparison result arrives later through ImageCompareDone, so these two calls run
            // right after the request is sent, not after the result is known.
            _automation.PreviousState();
            _automation.State++;
        }

        /// <summary>
        /// Maps the comparison result text to a log entry and clears _passed for a failure or any
        /// unrecognised text; a null result would throw at ToLower.
        /// </summary>
        private void ImageCompareDone(string result)
        {
            
            if (_automation.Verbose)
                _logger.Info("Compare Image Done: " + result);
            // ToLower makes the match case-insensitive, so "PASS" and "Pass" both reach the "pass"
            // case.
            switch (result.ToLower())
            {
                case "pass":
                    _logger.Info("Image compare passed for (" + _imageBeingCompared + ")!");
                    break;
                case "fail":
                    _logger.Error("Image compare failed for (" + _imageBeingCompared + ")!");
                    _passed = false;
                    break;
                // A new baseline, a disabled comparison and no server connection are only logged
                // and leave _passed unchanged.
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
                // Any other text, including near variants of the known results, is treated as a
                // failed comparison.
                default:
                    _logger.Error("Unknown result returned from ImageCompare: " + result);
                    _passed = false;
                    break;
            }
        }
        #endregion
    }
}
