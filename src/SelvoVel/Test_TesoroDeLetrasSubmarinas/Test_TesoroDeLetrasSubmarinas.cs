/*
 * Drives the underwater letter game by overriding its five state handlers. Each handler first lets
 * the game's own state logic run, then on chosen interactions clicks bubbles and checks the game's
 * counters against what those clicks should produce. The first game clicks only non-target letters
 * and is expected to lose with no treasure. When state 5 reaches interaction 2 the first time, it
 * sets _clickTargetLetterOnly, clears the clicked-letter record and replays, so the second game
 * clicks only target letters and should win with 30 treasures. Check failures accumulate in
 * _passed, which is posted once when state 5 reaches interaction 2 again.
 */
using SelvoVel.UnderwaterAdventure;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Static;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.Test_TesoroDeLetrasSubmarinas
{
    /// <summary>
    /// Registers the class as an automation activity test and lists the test modes it may be run
    /// under; the arguments go to the automation framework as written.
    /// </summary>
    [AutomationMode( TestModes.Correct, Language.English, true )]
    [AutomationMode( TestModes.RandomWithLoss, 1, true )]
    [AutomationMode( TestModes.CorrectAtTime, false )]
    [AutomationActivityTest]
    public class Test_TesoroDeLetrasSubmarinas : SelvoVel.TesoroDeLetrasSubmarinas.TesoroDeLetrasSubmarinas
    {
        #region Members / Properties

        /// <summary>
        /// False for the first game, so bubbles are picked among wrong letters and a loss is
        /// expected; state 5 sets it to true for the replay that should win. Nothing sets it back
        /// to false, so the next visit to state 5 interaction 2 takes the posting branch instead of
        /// replaying again.
        /// </summary>
        private bool _clickTargetLetterOnly;
        readonly IAutomation _automation;
        readonly ILogger _logger;
        /// <summary>
        /// Becomes true after the final result is posted, so any later visit to state 5 interaction
        /// 2 only calls AutomationLetsGo.
        /// </summary>
        bool _posted;
        /// <summary>
        /// Starts at -1 and is overwritten at the top of every state handler with the interaction
        /// current on entry.
        /// </summary>
        int _currentInteraction = -1;
        /// <summary>
        /// Test-level verdict: each failed check sets it to false and nothing sets it back, so one
        /// failure in either game fails the run. Exceptions mark _automation.Passed instead.
        /// </summary>
        bool _passed = true;
        /// <summary>
        /// Distinct letters of the bubbles chosen by FindBubbleToClickOn; cleared when the replay
        /// starts, so by the win in state 3 it holds only letters picked while targeting.
        /// </summary>
        List<string> _lettersClicked = new List<string>();
        /// <summary>
        /// Distinct target letters of the current dataset, gathered in state 1 at interaction 5 and
        /// compared with _lettersClicked after a win.
        /// </summary>
        List<string> _originalTargetLetters = new List<string>();

        #endregion

        #region Constructor and Initialize
        /// <summary>
        /// Constructor and Initialize
        /// </summary>
        /// <param name="dependencies">Activity Dependencies</param>
        /// <param name="auto">The Automation handler</param>
        public Test_TesoroDeLetrasSubmarinas( ActivityDependencies dependencies, IAutomation auto )
            : base( dependencies )
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // The automation is attached to this activity before the expected flow points are
            // declared.
            _automation.SetupAutomation( this, true );
            // Declares the expected flow as "state.interaction" keys 1.0 through 5.0, each
            // starting as false; the VerifyFlow calls at interaction 0 of each state refer to the
            // same state and interaction pairs, and VerifyFlowAtEnd is called on them before
            // posting.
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
        #endregion Constructor

        #region State 1
        /// <summary>
        /// Initialize State
        /// </summary>
        [State( 1 )]
        public void State1()
        {
            // Every handler starts the same way: once the automation says the activity should end,
            // it only calls LetsGo and skips both the game logic and the checks.
            if ( _automation.CheckToEndActivity() )
            {
                LetsGo(); // ending test
            }
            else
            {
                try
                {
                    // Captured before State1Initialize runs, so the switch below acts on the
                    // interaction current on entry even if the game moves it on.
                    _currentInteraction = StateManager.Interaction;

                    //Let the activity run first 
                    try
                    {
                        // The game's own state logic runs first; an exception from it is logged as
                        // a product failure and ends the test, yet the switch below still runs in
                        // this same call.
                        State1Initialize();
                    }
                    catch ( Exception ex )
                    {
                        _logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, ex.Message ) );
                        _logger.Error( ex.StackTrace );
                        _automation.Passed = false; // Indicate we found an error and the test needs to stop
                        _automation.EndTest = true;
                    }

                    // Only interactions 0 and 5 do test work in this state; every other
                    // interaction just lets the game run.
                    switch ( _currentInteraction )
                    {
                        case 0:
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );

                            // The utility bar is switched off once, at interaction 0 of the first
                            // state, before any bubble is clicked in state 2.
                            if ( UtilBar.IsShowing == true )
                            {
                                _logger.Info( "**** DEBUG **** -- Disable the UtilBar!" );
                                UtilBar.Disable();
                            }
                            break;

                        case 5:
                            {
                                // Cleared first so a repeated visit does not keep letters from an
                                // earlier dataset; duplicates are skipped, so letter sets with
                                // targets a, b, a yield [a, b].
                                _originalTargetLetters.Clear();
                                foreach ( UnderwaterAdventureLetterSetData set in CurrDataset.LetterSets )
                                {
                                    if ( !_originalTargetLetters.Contains( set.TargetLetter ) )
                                        _originalTargetLetters.Add( set.TargetLetter );
                                }
                            }
                            break;

                        default:
                            break;
                    }
                }
                catch ( Exception exception )
                {
                    // A failure in the test's own code is logged with the automation sub-state and
                    // also ends the test as failed.
                    _logger.Error( string.Format( "Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
                        StateManager.State, StateManager.Interaction, exception.Message, _automation.State ) );
                    _logger.Error( exception.StackTrace );
                    _automation.Passed = false; // Indicate we found an error and the test needs to stop
                    _automation.EndTest = true;
                }
            } // end of State if
        }
        #endregion State 1

        #region State 2

        /// <summary>
        /// User clicks on Creatures until loss or wins
        /// </summary>
        [State( 2 )]
        public void State2()
        {
            if ( _automation.CheckToEndActivity() )
            {
                LetsGo(); // ending test
            }
            else
            {
                try
                {
                    // Captured before the game's play loop runs, as in state 1.
                    _currentInteraction = StateManager.Interaction;

                    //Let the activity run first 
                    try
                    {
                        // Lets the game advance its play loop for this tick before any click is
                        // attempted.
                        State2GameLoop();
                    }
                    catch ( Exception exc )
                    {
                        _logger.Error( string.Format( "Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}", StateManager.State, StateManager.Interaction, exc.Message ) );
                        _logger.Error( exc.StackTrace );
                        _automation.Passed = false; // Indicate we found an error and the test needs to stop
                        _automation.EndTest = true;
                    }

                    IGraphic bubble;

                    switch ( _currentInteraction )
                    {
                        case 0:

                            _automation.VerifyFlow( StateManager.State, _currentInteraction );

                            // _automation.State forms a two-step cycle here: any value other than
                            // -1 means find and click a bubble, -1 means a click was made and the
                            // mouse must be released.
                            switch ( _automation.State )
                            {
                                case -1:
                                    //This releases the mouse.
                                    if ( _automation.Controller.IsMouseButtonPressed( 0 ) )
                                    {
                                        // Once the button is released, PreviousState steps the
                                        // sub-state back from -1, so the next tick searches for
                                        // another bubble; while the button is not pressed the
                                        // handler just waits at -1.
                                        _automation.Controller.ReleaseMouseButton( 0, false );
                                        _automation.PreviousState();
                                    }
                                    break;

                                default:
                                    //Find the target letter bubble and pop it!
                                    bubble = FindBubbleToClickOn( _clickTargetLetterOnly );
                                    // The is-check also rejects null, so nothing is clicked when
                                    // no bubble qualified on this tick.
                                    if ( bubble is ISprite && ( ( ISprite ) bubble ).ElementVisible )
                                    {
                                        // Set before the click so the next tick goes to the
                                        // release branch instead of clicking again.
                                        _automation.State = -1; // stay here until we get the success
                                        _automation.Controller.ClickOnSprite( ( ISprite ) bubble, true );
                                    }
                                    // Runs on every tick of this branch, clicked or not, so the
                                    // counter checks repeat throughout play.
                                    VerifyAfterClick();
                                    break;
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
        #endregion State2

        /// <summary>
        /// Scans the creatures in order and returns the first visible bubble that fits the mode, or
        /// null. With clickCorrect it takes the first bubble whose text equals the current target
        /// letter; otherwise it needs a non-target letter that is not grayed, and only once
        /// IsAudioFinishedPlaying is true. For example, with target m and visible bubbles p then m,
        /// correct mode returns the m bubble and the other mode returns the p bubble if it is not
        /// grayed. The chosen letter is recorded before returning.
        /// </summary>
        private IGraphic FindBubbleToClickOn( bool clickCorrect )
        {
            IGraphic bubble = null;
            string bubbleLetter;

            foreach ( UnderwaterAdventure.UnderwaterAdventure.Creature c in SCreatures )
            {
                if ( c.BubbleGraphic.ElementVisible )
                {
                    bubbleLetter = c.BubbleText.GetText();
                    if ( ( clickCorrect && bubbleLetter == CurrLetterSet.TargetLetter ) ||
                         ( !clickCorrect && bubbleLetter != CurrLetterSet.TargetLetter && !c.BubbleText.IsGrayed && IsAudioFinishedPlaying )
                    )
                    {
                        RecordLetterClicked( bubbleLetter );
                        bubble = c.BubbleGraphic;
                        break;
                    }
                }
            }

            return bubble;
        }

        /// <summary>
        /// Keeps the list distinct, so clicking the same letter many times adds a single entry.
        /// </summary>
        private void RecordLetterClicked( string letter )
        {
            if ( !_lettersClicked.Contains( letter ) )
            {
                _lettersClicked.Add( letter );
            }
        }

        /// <summary>
        /// Compares the game's counters with the expected outcome of the current pass. In the
        /// target-only pass every click is on a target, so the treasure count _posCorrect must
        /// equal CorrectClicks; in the first pass both must stay at 0. A failure only logs and
        /// clears _passed, and the game keeps running.
        /// </summary>
        private void VerifyAfterClick()
        {
            if ( _clickTargetLetterOnly )
            {
                if ( !( STreasure._posCorrect == CorrectClicks ) )
                {
                    _logger.Error( "**AUTOMATION TEST FAILED** - Treasure Count = (" + STreasure._posCorrect + "), CorrectClick Count = (" + CorrectClicks + "), They should be equal!" );
                    _passed = false;
                }

            }
            else
            {
                if ( STreasure._posCorrect != 0 )
                {
                    _logger.Error( "**AUTOMATION TEST FAILED** - Treasure Count increased and it was not supposed to.  Count = (" + STreasure._posCorrect + ")" );
                    _passed = false;
                }

                if ( CorrectClicks != 0 )
                {
                    _logger.Error( "**AUTOMATION TEST FAILED** - Correct Clicks Count increased and it was not supposed to.  Count = (" + CorrectClicks + ")" );
                    _passed = false;
                }
            }
        }

        #region State 3

        /// <summary>
        /// Player wins and charts the win
        /// </summary>
        [State( 3 )]
        public void State3()
        {
            if ( _automation.CheckToEndActivity() )
            {
                LetsGo(); // ending test
            }
            else
            {
                try
                {
                    // Captured before the game handles the win, as in the other states.
                    _currentInteraction = StateManager.Interaction;

                    //Let the activity run first 
                    try
                    {
                        // The game records and shows the win before the checks read its counters.
                        this.State3PlayerWon();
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
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );

                            // A full win with target-only clicks must leave exactly 30 treasures;
                            // the count is checked once, at interaction 0.
                            if ( STreasure._posCorrect != 30 )
                            {
                                _logger.Error( "**AUTOMATION TEST FAILED** - Treasure Count = (" + STreasure._posCorrect + "), It should be (" + 30 + ")" );
                                _passed = false;
                            }
                            else
                                _logger.Info( "**AUTOMATION TEST PASSED** - Treasure Count = (" + STreasure._posCorrect + "), It should be (" + 30 + ")" );

                            // Both lists are sorted and joined into one string each, so click
                            // order does not matter: clicked [s, m] and targets [m, s] both become
                            // "(m,s,)". The trailing comma appears on both sides, so it does not
                            // affect the comparison, and both lists are already distinct.
                            _originalTargetLetters.Sort();
                            _lettersClicked.Sort();
                            string lettersClicked = "(" + _lettersClicked.Aggregate( "", ( current, t ) => current + t + "," );
                            lettersClicked += ")";
                            string originalLetterSet = "(" + _originalTargetLetters.Aggregate( "", ( current, t ) => current + t + "," );
                            originalLetterSet += ")";
                            if ( lettersClicked != originalLetterSet )
                            {
                                _logger.Error( "**AUTOMATION TEST FAILED** - Letters asked for " + lettersClicked + ", It should be " + originalLetterSet );
                                _passed = false;
                            }
                            else
                                _logger.Info( "**AUTOMATION TEST PASSED** - Letters asked for " + lettersClicked + ", It should be " + originalLetterSet );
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

        #region State 4
        /// <summary>
        /// Player loses
        /// </summary>
        [State( 4 )]
        public void State4()
        {
            if ( _automation.CheckToEndActivity() )
            {
                LetsGo(); // ending test
            }
            else
            {
                try
                {
                    // Captured before the game handles the loss.
                    _currentInteraction = StateManager.Interaction;

                    //Let the activity run first 
                    try
                    {
                        // The game processes the loss first, then the result is judged against the
                        // current pass.
                        this.State4_PlayerLost();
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
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );

                            // A loss in the target-only pass fails the run on its own; in the
                            // first pass a loss is expected and only the treasure count is
                            // checked, which must still be 0.
                            if ( _clickTargetLetterOnly )
                            {
                                _logger.Error( "**AUTOMATION TEST FAILED** - Expected to win when clicking target letters only, but lost (Scored " + STreasure._posCorrect + ")" );
                                _passed = false;
                            }
                            else if ( STreasure._posCorrect != 0 )
                            {
                                _logger.Error( "**AUTOMATION TEST FAILED** - Treasure Count = (" + STreasure._posCorrect + "), It should be (0)" );
                                _passed = false;
                            }
                            else
                                _logger.Info( "**AUTOMATION TEST PASSED** - Treasure Count = (" + STreasure._posCorrect + "), It should be (0)" );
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
        /// <summary>
        /// This last state runs the final verify flow and releases the mouse if it is still held.
        /// After the first game it replays the game clicking only target letters, and after that
        /// second game it posts the final result as either a pass or a fail.
        /// </summary>
        [State( 5 )]
        public void State5()
        {
            if ( _automation.CheckToEndActivity() )
            {
                LetsGo(); // ending test
            }
            else
            {
                try
                {
                    // Captured before the game's final state logic runs.
                    _currentInteraction = StateManager.Interaction;

                    //Let the activity run first 
                    try
                    {
                        // The game's final state logic runs before the test decides whether to
                        // replay or post.
                        State5Final();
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
                                    // Releases any button still held from the last click; unlike
                                    // state 2, the sub-state is not stepped back here.
                                    _automation.Controller.ReleaseMouseButton( 0, false );
                                }
                            }
                            break;
                        // Interaction 2 is handled twice per run: the first visit starts the
                        // target-only replay and the second ends the run.
                        case 2:     // This case starts the test of clicking only target letters
                            {
                                //Start the special case test
                                if ( !_clickTargetLetterOnly )
                                {
                                    // The flag, the cleared letter record and sub-state 0 are all
                                    // set before the replay starts, so state 2 begins by searching
                                    // for a bubble rather than waiting to release the mouse, and
                                    // state 3 compares only letters from the replay.
                                    _clickTargetLetterOnly = true;
                                    _lettersClicked.Clear();
                                    _automation.State = 0;
                                    OnPlayAgainButton();
                                }
                                else              // This case finishes the test
                                {
                                    //Make sure we don't re-post the final score in External Mode
                                    //This is for the Assessment Platform
                                    if ( _posted == false )
                                    {
                                        // The flow check is folded into the verdict before
                                        // posting; _posted is set afterwards, so later visits only
                                        // hand control back.
                                        _passed = _automation.VerifyFlowAtEnd( _passed );

                                        _posted = true;
                                        _automation.PostFinalResult( _passed ); // Use this if product code doesn't automatically post the final result
                                    }
                                    else
                                        _automation.AutomationLetsGo( this );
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
        #endregion State5

    }
}
