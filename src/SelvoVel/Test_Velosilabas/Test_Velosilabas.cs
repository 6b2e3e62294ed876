/*
 * Drives the syllable game by overriding its five states. Each handler lets the game's own state
 * method run, then on chosen interactions clicks moving objects and checks the game's counters. In
 * state 3, FindObjectToClick inspects birds one by one through _currBalloonIndex and chooses
 * correct or wrong ones by test mode, while State3 counts its own correct picks in
 * _automationCorrectCount. That count is trimmed when it runs ahead of the game's
 * test_numCorrectClicks, compared with it at state 5 interaction 4, and the verdict is posted over
 * several calls at state 5 interaction 5. _currBalloonIndex returns to 0 each time state 4 runs.
 */
using SelvoVel.Velosilabas;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;
using ValneRex.Static;
using System;
using System.Linq;

namespace SelvoVel.Test_Velosilabas
{
    /// <summary>
    /// Lists the test modes this test is registered for; the mode checks in State3 and
    /// FindObjectToClick decide whether each mode gets correct or wrong picks.
    /// </summary>
    [AutomationMode( TestModes.Correct, Language.English, true )]
    [AutomationMode( TestModes.RandomWithLoss, 1, Language.English, true )]
    [AutomationMode( TestModes.CorrectAtTime, 1, true )]
    [AutomationActivityTest]
    [AutomationMode( TestModes.CorrectWithLoss, false )]
    [AutomationMode( TestModes.Random, Language.English, true )]
    [AutomationMode( TestModes.RandomWithLossAtTime, 1, true )]
    [AutomationMode( TestModes.WrongWithLoss, 1, true )]
    [AutomationMode( TestModes.RandomAtTimeWithLoss, false )]
    [AutomationMode( TestModes.Wrong, false )]
    public class Test_Velosilabas : Velosilabas.Velosilabas
    {
        #region SpecialCases

        /// <summary>
        /// In RandomWithLoss, RandomWithLossAtTime and RandomAtTimeWithLoss the automation picks
        /// correct objects only while the game has fewer than this many correct clicks, then
        /// switches to wrong ones: at 5 correct clicks it still picks a correct bird, and at 6 it
        /// picks a wrong one.
        /// </summary>
        private const int SPECIALCASE1Totalcorrect = 6;

        #endregion

        #region Properties

        /// <summary>
        /// Correct picks made by the automation, raised in State3 each time a correct-mode click is
        /// made. State 2 interaction 2 and the mouse release in state 5 lower it by one when it is
        /// ahead of test_numCorrectClicks, and it must equal that count at state 5 interaction 4.
        /// </summary>
        private int _automationCorrectCount;
        readonly IAutomation _automation;
        readonly ILogger _logger;
        /// <summary>
        /// Becomes true at the last posting step, after which visits to state 5 interaction 5 only
        /// call AutomationLetsGo.
        /// </summary>
        bool _posted;
        /// <summary>
        /// The object found on the current search in state 3 and used as the click target.
        /// </summary>
        IGraphic _objectGraphic;
        /// <summary>
        /// Index into test_movingBirds of the next bird FindObjectToClick will inspect; it advances
        /// once per bird that enters the screen window and is reset when state 4 runs.
        /// </summary>
        private int _currBalloonIndex;
        /// <summary>
        /// Starts at -1 and is overwritten at the top of every state handler with the interaction
        /// current on entry.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Test-level verdict: a count mismatch sets it to false and nothing sets it back;
        /// exceptions mark _automation.Passed instead.
        /// </summary>
        private bool _passed = true;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dependencies">Activity Dependencies</param>
        /// <param name="auto">The automation</param>
        /// <param name="progressTimerFactory">The progress timer factory</param>
        /// <param name="rewardFactory">The Reward factory</param>
        public Test_Velosilabas( ActivityDependencies dependencies, IAutomation auto,
            IProgressTimerFactory progressTimerFactory, ISpanishRewardScreenFactory rewardFactory )
            : base( dependencies, progressTimerFactory, rewardFactory )
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // The automation is attached to this activity before the expected flow points are
            // declared.
            _automation.SetupAutomation( this, true );
            // Declares the expected flow as "state.interaction" keys 1.0 through 5.0, each
            // starting as false; the VerifyFlow calls at interaction 0 of each state refer to the
            // same pairs, and VerifyFlowAtEnd is called on them before posting.
            _automation.Flow.Add( string.Format( "{0}.{1}", 1, 0 ), false );
            _automation.Flow.Add( string.Format( "{0}.{1}", 2, 0 ), false );
            _automation.Flow.Add( string.Format( "{0}.{1}", 3, 0 ), false );
            _automation.Flow.Add( string.Format( "{0}.{1}", 4, 0 ), false );
            _automation.Flow.Add( string.Format( "{0}.{1}", 5, 0 ), false );
            // Marks the start of a run in the log with the student's first language and the active
            // test mode.
            _logger.Info( string.Format( "             @@@@@@@@@@@@@@@  Language = ({0}), TestMode = ({1})  @@@@@@@@@@@@@@",
                Student.L1, _automation.TestMode ), false );
        }
        #endregion

        #region Intro
        /// <summary>
        /// Intro State
        /// </summary>
        [State( 1 )]
        public new void State1()
        {
            // Once the automation says the activity should end, the handler only calls LetsGo and
            // skips the game logic and checks.
            if ( _automation.CheckToEndActivity() )
            {
                LetsGo(); // ending test
            }
            else
            {
                try
                {
                    // Captured before Intro runs, so the switch acts on the interaction current on
                    // entry.
                    _currentInteraction = StateManager.Interaction;
                    //Let the activity run first 
                    try
                    {
                        // An exception from the game's intro is logged as a product failure and
                        // ends the test, but the switch below still runs in this call.
                        Intro();
                    }
                    catch ( Exception exc )
                    {
                        _logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exc.Message ) );
                        _logger.Error( exc.StackTrace );
                        _automation.Passed = false; // Indicate we found an error and the test needs to stop
                        _automation.EndTest = true;
                    }

                    switch ( _currentInteraction )
                    {
                        case 0:
                            {
                                _automation.VerifyFlow( StateManager.State, _currentInteraction );

                                // The utility bar is switched off once, at interaction 0 of the
                                // intro, before any clicking in state 3.
                                if ( UtilBar.IsShowing == true )
                                {
                                    _logger.Info( "**** DEBUG **** -- Disable the UtilBar!" );
                                    UtilBar.Disable();
                                }
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch ( Exception exception )
                {
                    _logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exception.Message, _automation.State ) );
                    _logger.Error( exception.StackTrace );
                    _automation.Passed = false; // Indicate we found an error and the test needs to stop
                    _automation.EndTest = true;
                }
            } // end of State if
        }
        #endregion Intro

        /// <summary>
        /// Starts the next word
        /// </summary>
        [State( 2 )]
        public new void State2()
        {
            if ( _automation.CheckToEndActivity() )
            {
                //showdown initiated do the actual End Test behavior IF IT IS SAFE
                LetsGo(); // ending test
            }
            else
            {
                try
                {
                    // Captured before NextWord runs.
                    _currentInteraction = StateManager.Interaction;

                    //Let the activity run first 
                    try
                    {
                        // The game sets up the next word before the counts are adjusted below.
                        NextWord();
                    }
                    catch ( Exception exc )
                    {
                        _logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exc.Message ) );
                        _logger.Error( exc.StackTrace );
                        _automation.Passed = false; // Indicate we found an error and the test needs to stop
                        _automation.EndTest = true;
                    }

                    switch ( _currentInteraction )
                    {
                        case 0:
                            {
                                _automation.VerifyFlow( StateManager.State, _currentInteraction );
                            }
                            break;
                        case 2:
                            {
                                // Pulls the automation count back by one when it is ahead of the
                                // game's count, so the two stay comparable for the check in state
                                // 5; it lowers by at most one per visit, so 7 against 5 becomes 6.
                                if ( _automationCorrectCount > test_numCorrectClicks ) _automationCorrectCount--;
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch ( Exception exception )
                {
                    _logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exception.Message, _automation.State ) );
                    _logger.Error( exception.StackTrace );
                    _automation.Passed = false; // Indicate we found an error and the test needs to stop
                    _automation.EndTest = true;
                }
            } // end of State if
        }





        #region State3
        /// <summary>
        /// The main game play state.  
        /// </summary>
        [State( 3 )]
        public new void State3()
        {
            if ( _automation.CheckToEndActivity() )
            {
                LetsGo(); // ending test
            }
            else
            {
                try
                {
                    // Captured before the game loop runs.
                    _currentInteraction = StateManager.Interaction;

                    //Let the activity run first 
                    try
                    {
                        // The game advances its birds and scoring for this tick before the
                        // automation looks for one to click.
                        GameLoopState();
                    }
                    catch ( Exception exc )
                    {
                        _logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exc.Message ) );
                        _logger.Error( exc.StackTrace );
                        _automation.Passed = false; // Indicate we found an error and the test needs to stop
                        _automation.EndTest = true;
                    }

                    switch ( _currentInteraction )
                    {
                        case 0:
                            {
                                _automation.VerifyFlow( StateManager.State, _currentInteraction );

                                // Sub-state -1 means a click was made and the mouse must be
                                // released, 0 means search and click; any other value does nothing
                                // here.
                                switch ( _automation.State )
                                {
                                    case -1:
                                        {
                                            //This releases the mouse.


                                            if ( _automation.Controller.IsMouseButtonPressed( 0 ) )
                                            {
                                                // Once the button is released, PreviousState steps
                                                // the sub-state back from -1 so the next tick
                                                // searches again; while the button is not pressed
                                                // the handler waits at -1.
                                                _automation.Controller.ReleaseMouseButton( 0, true );
                                                _automation.PreviousState();
                                            }
                                        }
                                        break;

                                    //Find and select the object!
                                    case 0:
                                        {
                                            // Can return null when the current bird is outside the
                                            // screen window or does not fit the mode; the search
                                            // index may still have advanced.
                                            _objectGraphic = FindObjectToClick();

                                            //We found one
                                            if ( _objectGraphic != null && _objectGraphic.ElementVisible == true && _objectGraphic.IsEnabled == true )
                                            {
                                                // Because && binds tighter than ||, this reads: any
                                                // of the three Correct modes, or any of the three
                                                // loss modes while the game has fewer than
                                                // SPECIALCASE1Totalcorrect correct clicks. It is the
                                                // same test FindObjectToClick uses, so the count
                                                // rises for the same picks that method chose as
                                                // correct birds.
                                                if ( _automation.TestMode == TestModes.Correct || _automation.TestMode == TestModes.CorrectAtTime || _automation.TestMode == TestModes.CorrectWithLoss
                                                    || ( _automation.TestMode == TestModes.RandomWithLoss || _automation.TestMode == TestModes.RandomWithLossAtTime
                                                    || _automation.TestMode == TestModes.RandomAtTimeWithLoss ) && test_numCorrectClicks < SPECIALCASE1Totalcorrect )
                                                {
                                                    _logger.Info( string.Format( "       ##########  SELECTING THE CORRECT OBJECT - AutomationClicks ({0}), GameClicks - ({1}) #########", _automationCorrectCount, test_numCorrectClicks ), false );
                                                    _automationCorrectCount++;
                                                }

                                                // Set before the click so the next tick goes to the
                                                // release branch instead of clicking again.
                                                _automation.State = -1; // stay here until we get the success

                                                // The last two arguments are 5% of the graphic's
                                                // width and half its height, for example 10 and 40
                                                // for a 200 by 80 image.
                                                _automation.Controller.ClickOnSprite( _objectGraphic, false, 0, ( float ) ( _objectGraphic.Width * 0.05 ), ( float ) ( _objectGraphic.Height * 0.5 ) );
                                            }

                                        } break;
                                }
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch ( Exception exception )
                {
                    _logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exception.Message, _automation.State ) );
                    _logger.Error( exception.StackTrace );
                    _automation.Passed = false; // Indicate we found an error and the test needs to stop
                    _automation.EndTest = true;
                }
            } // end of State if
        }
        #endregion State3

        #region State4
        /// <summary>
        /// FadeOut State
        /// </summary>
        [State( 4 )]
        public new void State4()
        {
            if ( _automation.CheckToEndActivity() )
            {
                //showdown initiated do the actual End Test behavior IF IT IS SAFE
                LetsGo(); // ending test
            }
            else
            {
                try
                {
                    // Reset on every visit to state 4, before the game's fade-out, so the next
                    // word's birds are inspected from the first one.
                    _currBalloonIndex = 0;
                    _currentInteraction = StateManager.Interaction;

                    //Let the activity run first 
                    try
                    {
                        // The game's fade-out runs before the flow is checked at interaction 0.
                        FadeOutState();
                    }
                    catch ( Exception exc )
                    {
                        _logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exc.Message ) );
                        _logger.Error( exc.StackTrace );
                        _automation.Passed = false; // Indicate we found an error and the test needs to stop
                        _automation.EndTest = true;
                    }
                    switch ( _currentInteraction )
                    {
                        case 0:
                            {
                                _automation.VerifyFlow( StateManager.State, _currentInteraction );
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch ( Exception exception )
                {
                    _logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exception.Message, _automation.State ) );
                    _logger.Error( exception.StackTrace );
                    _automation.Passed = false; // Indicate we found an error and the test needs to stop
                    _automation.EndTest = true;
                }
            } // end of State if
        }
        #endregion State4

        #region State5
        ///<summary>
        /// conclusion State
        /// </summary>
        [State( 5 )]
        public new void State5()
        {
            if ( _automation.CheckToEndActivity() )
            {
                //showdown initiated do the actual End Test behavior IF IT IS SAFE
                LetsGo(); // ending test
            }
            else
            {
                try
                {
                    // Captured before the game's conclusion logic runs.
                    _currentInteraction = StateManager.Interaction;

                    //Let the activity run first 
                    try
                    {
                        // The game finishes its conclusion step before the test releases the
                        // mouse, compares counts or posts.
                        ConclusionState();
                    }
                    catch ( Exception exc )
                    {
                        _logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exc.Message ) );
                        _logger.Error( exc.StackTrace );
                        _automation.Passed = false; // Indicate we found an error and the test needs to stop
                        _automation.EndTest = true;
                    }

                    switch ( _currentInteraction )
                    {
                        case 0:
                            {
                                _automation.VerifyFlow( StateManager.State, _currentInteraction );


                                //This releases the mouse.

                                if ( _automation.Controller.IsMouseButtonPressed( 0 ) )
                                {
                                    // Releasing here also trims the automation count by one when
                                    // it is ahead, as state 2 does at interaction 2.
                                    _automation.Controller.ReleaseMouseButton( 0, true );

                                    if ( _automationCorrectCount > test_numCorrectClicks ) _automationCorrectCount--;

                                }
                            }
                            break;

                        case 4:
                            {
                                // At interaction 4 the automation's correct picks must equal the
                                // game's correct clicks; a mismatch fails the run but does not
                                // stop it.
                                if ( _automationCorrectCount != test_numCorrectClicks )
                                {
                                    _passed = false;
                                    _logger.Error( string.Format( "FAIL - Number of automation correct clicks {0} NOT equal to the number activity correct clicked {1}.",
                                        _automationCorrectCount, test_numCorrectClicks ) );
                                }
                            }
                            break;

                        case 5:      // This case finishes the test
                            {
                                //Make sure we don't re-post the final score in External Mode
                                //This is for the Assessment Platform
                                if ( _posted == false )
                                {
                                    // Posting is spread over four calls, one step per call:
                                    // sub-state 0 folds the flow check into the verdict, 1 logs
                                    // the result with mode and dataset, 2 posts it and 3 marks it
                                    // posted. Any other sub-state value does nothing here.
                                    switch ( _automation.State )
                                    {
                                        case 0:
                                            _passed = _automation.VerifyFlowAtEnd( _passed );
                                            _automation.State += 1;
                                            break;

                                        case 1:
                                            _logger.Info( "Final result: " + _passed + ", TestMode: " + _automation.TestMode.ToString() + ", Dataset: " + DataSet );
                                            _automation.State += 1;
                                            break;

                                        case 2:
                                            _automation.PostFinalResult( _passed ); // Use this if product code doesn't automatically post the final result
                                            _automation.State += 1;
                                            break;

                                        case 3:
                                            // From now on this interaction only hands control back
                                            // through AutomationLetsGo.
                                            _posted = true;
                                            break;
                                    }
                                }
                                else
                                    _automation.AutomationLetsGo( this );
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch ( Exception exception )
                {
                    _logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exception.Message, _automation.State ) );
                    _logger.Error( exception.StackTrace );
                    _automation.Passed = false; // Indicate we found an error and the test needs to stop
                    _automation.EndTest = true;
                }
            } // end of State if
        }
        #endregion State5

        /// <summary>
        /// Finds the object to click
        /// </summary>
        /// <returns></returns>
        public IGraphic FindObjectToClick()
        {
            // Only the bird at _currBalloonIndex is examined; once the index passes the end of
            // test_movingBirds, the result stays null.
            IGraphic result = null;

            //Check the next balloon
            if ( _currBalloonIndex < test_movingBirds.Count )
            {
                // A bird counts only while its background image's X lies strictly between 25 and
                // 650. Inside that window it is either returned or skipped for good, because the
                // index advances either way: in Correct mode a wrong bird at X 300 is passed over,
                // and the next call looks at the following bird.
                if ( test_movingBirds[_currBalloonIndex].BackgroundImage.X < 650d && test_movingBirds[_currBalloonIndex].BackgroundImage.X > 25d )
                {
                    // Same mode test as in State3: the Correct modes, or the loss modes below six
                    // game-counted correct clicks, accept only correct birds.
                    if ( _automation.TestMode == TestModes.Correct || _automation.TestMode == TestModes.CorrectAtTime || _automation.TestMode == TestModes.CorrectWithLoss
                        || ( _automation.TestMode == TestModes.RandomWithLoss || _automation.TestMode == TestModes.RandomWithLossAtTime
                        || _automation.TestMode == TestModes.RandomAtTimeWithLoss ) && test_numCorrectClicks < SPECIALCASE1Totalcorrect )
                    {
                        if ( test_movingBirds[_currBalloonIndex].IsCorrect )
                            result = test_movingBirds[_currBalloonIndex].BackgroundImage;

                    }
                    else
                    {
                        // All other modes, including Random, Wrong, WrongWithLoss and the loss
                        // modes after six correct clicks, accept only wrong birds.
                        if ( !test_movingBirds[_currBalloonIndex].IsCorrect )
                            result = test_movingBirds[_currBalloonIndex].BackgroundImage;
                    }
                    _currBalloonIndex++;
                }
            }

            // Null means nothing suitable is on screen at this index yet; State3 then leaves the
            // sub-state at 0 and searches again on the next tick.
            return result;
        }




    }
}
