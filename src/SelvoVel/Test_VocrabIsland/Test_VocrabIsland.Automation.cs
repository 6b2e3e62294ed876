/*
 * Drives the vocabulary activity through an automated run by extending it. Each method tagged with
 * a State number runs once per tick: it first calls the activity's own method for that state, then
 * acts on the interaction number captured just before that call, clicking or releasing sprites
 * through the automation controller according to the current TestMode. The constructor registers
 * with the automation and fills the expected flow of states for the mode, which the closing state
 * checks and posts. Fields such as _answerSelected, _clickState and the KeepWorking flags carry
 * progress between ticks and are reset at interaction 0 of the state that uses them.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.VocrabIsland;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Point = QuaviTix.Point;

#endregion

namespace SelvoVel.Test_VocrabIsland
{
    /// <summary>
    /// The attributes list four test modes for this class; the switches below also handle
    /// WrongAnswersOnly and GUI, which are not listed here.
    /// </summary>
    [AutomationMode( TestModes.RandomFail_20, true )]
    [AutomationMode( TestModes.RandomFail_40, true )]
    [AutomationActivityTest]
    [AutomationMode( TestModes.Pass, true )]
    [AutomationMode( TestModes.Fail, true )]
    public class Test_VocrabIsland : VocrabIsland.VocrabIsland
    {
        /// <summary>
        /// Passes the activity's own dependencies to the base class, then wires the automation.
        /// _automation must be assigned before SetFlow runs, because SetFlow reads
        /// _automation.TestMode to choose the expected flow.
        /// </summary>
        public Test_VocrabIsland( ActivityDependencies dependencies, IMultipleChoiceFactory multipleChoiceFactory, ILogger logger, ISelectableTextFactory sentencFactory, IAutomation automation, IAutomationDetector automationDetector, IDateTime dateTime )
            : base( dependencies, multipleChoiceFactory, logger, sentencFactory )
        {
            _automation = automation;
            _automationDetector = automationDetector;
            // The logger kept for automation messages comes from dependencies.Logger, not from the
            // logger parameter, which only goes to the base class.
            _logger = dependencies.Logger;
            automation.SetupAutomation( this, true );
            _dateTime = dateTime;
            // SetFlow runs last, after registration, so the expected flow follows the TestMode the
            // automation reports at construction time.
            SetFlow();
        }

        #region Constants & Private Fields

        /// <summary>
        /// Milliseconds that SendToTeacher holds each click before releasing it and moving on; 2000
        /// means about two seconds per step.
        /// </summary>
        private const int WaitTimeBeforeAction = 2000;
        private readonly IAutomation _automation;
        private readonly IAutomationDetector _automationDetector;
        private readonly ILogger _logger;
        /// <summary>
        /// Set by SelectAnAnswer once a quiz answer is clicked; while true, the quiz states click
        /// the check mark instead of choosing again. Cleared at interaction 0 of states 5 and 11.
        /// </summary>
        private bool _answerSelected;
        /// <summary>
        /// Becomes true once WriteSentenceState14 has filled the input box, so a later tick clicks
        /// the check mark instead of writing again.
        /// </summary>
        private bool _sentenceWritten;
        /// <summary>
        /// Starts at -1 so no switch case can match before the first state tick copies
        /// StateManager.Interaction into it.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Step counter for SendToTeacher: 0 to 3 select the four clicks, and at 4 no case matches
        /// so SendToTeacher does nothing. Reset at interaction 0 of state 15.
        /// </summary>
        private int _clickState = 0;
        /// <summary>
        /// _noKeepWorkingPressed, _yesPressedSansCheckedOff and _sendToTeacher record KeepWorking's
        /// progress: No pressed, then Yes pressed, then handing over to SendToTeacher. All three
        /// are cleared at interaction 0 of state 13.
        /// </summary>
        private bool _noKeepWorkingPressed;
        private bool _yesPressedSansCheckedOff;
        private bool _sendToTeacher;
        /// <summary>
        /// Counts mouse releases in WriteSentenceState14; after three, a click still in progress is
        /// no longer released there.
        /// </summary>
        private int _clickCount = 0;
        /// <summary>
        /// Screen point of the last word clicked in the sentence state: the word's center within
        /// the text plus the sprite's screen location.
        /// </summary>
        Point _wordInSentence;

        #endregion

        #region Automation Code

        #region Purpose

        //This class simulates / Automates the activity from start to finish.  
        //The Activity Spec added to the project will tell the Application what state 
        //it's in and will call the appropriate methods.  This allows us to simulate 
        //user interaction, make decisions based on the xml file that the player is 
        //loaded with and will produce a report file with the result data in it.

        #endregion

        #region DEBUG

#pragma warning disable 0219, 0414
        private bool _debug = false;
#pragma warning restore 0219, 0414

        #endregion

        #region States

        /// <summary>
        /// Hands the activity's Intro method and the current state and interaction numbers to
        /// EmptyAutomationState; this state makes no automated clicks of its own.
        /// </summary>
        [State( 1 )]
        public void IntroState1()
        {
            _automation.EmptyAutomationState( Intro, StateManager.State, StateManager.Interaction );
        }

        /// <summary>
        /// Per-tick handler for the bottle state. The same pattern repeats in the other active
        /// states: end the activity if the automation says so, otherwise run the activity's own
        /// method and then act on the interaction number.
        /// </summary>
        [State( 2 )]
        public void OpenBottleState2()
        {
            // When CheckToEndActivity reports true, the base LetsGo runs and no automation step is
            // taken on this tick.
            if( _automation.CheckToEndActivity() ) LetsGo();
            else
            {
                try
                {
                    // The interaction is captured before OpenBottle runs, so the switch acts on
                    // the value from the start of the tick even if the activity's method changes
                    // StateManager.Interaction.
                    _currentInteraction = StateManager.Interaction;
                    // The inner try keeps a failure in the activity's own method apart from
                    // automation failures: it is logged as an activity error and the automation
                    // step below still runs.
                    try
                    {
                        OpenBottle();
                    }
                    catch( Exception e )
                    {
                        _automation.LogActivityError( e, StateManager.State, StateManager.Interaction );
                    }

                    switch( _currentInteraction )
                    {
                        #region Interaction 0

                        case 0:
                            // At interaction 0 each state calls VerifyFlow with its own state
                            // number; SetFlow lists the same states as "N.0" entries.
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );

                            break;

                        #endregion

                        #region Interaction 6

                        // Interaction 6 alternates across ticks. With no click in progress it
                        // presses on the bottle sprite; on the next tick, while IsProcessingClick
                        // is true, it releases the button.
                        case 6:
                            if( _automation.Controller.IsProcessingClick )
                                _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );

                            else
                                _automation.Controller.ClickOnSprite( test_bottleSprite, true, Point.LeftClick );

                            break;

                        #endregion
                    }
                }
                catch( Exception e )
                {
                    // Errors raised by the automation steps themselves are logged as automation
                    // errors, separate from the activity errors caught above.
                    _automation.LogAutomationError( e, StateManager.State, StateManager.Interaction );
                }
            }
        }

        [State( 3 )]
        public void ShowWordState3()
        {
            // ShowWord gets no automated input; only the state and interaction numbers are passed
            // along with it.
            _automation.EmptyAutomationState( ShowWord, StateManager.State, StateManager.Interaction );
        }

        /// <summary>
        /// Recognition state; the yes or no click made here decides which group of states the
        /// expected flow follows.
        /// </summary>
        [State( 4 )]
        public void RecognizeWordState4()
        {
            if( _automation.CheckToEndActivity() ) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        RecognizeWord();
                    }
                    catch( Exception e )
                    {
                        _automation.LogActivityError( e, StateManager.State, StateManager.Interaction );
                    }

                    switch( _currentInteraction )
                    {
                        #region Interaction 0

                        case 0:
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );
                            break;

                        #endregion

                        #region Interaction 6

                        // Interaction 6 answers the yes/no prompt. Pass and RandomFail_40 click
                        // yes and their flows continue to state 5. Fail and RandomFail_20 click no
                        // and their flows go from 4 straight to 8.
                        case 6:
                            //because this is a repeating interaction we need to 
                            //check the state of the controller we have to test 
                            //the Boolean IsProcessingClick if true that means the 
                            //for_screen_transition_objects_on has started, and different 
                            //action needs to take place - the code has to test for every 
                            //action that occurs in an interaction that has a state of the controller 
                            if( _automation.Controller.IsProcessingClick )

                                _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );

                            else

                                switch( _automation.TestMode )
                                {
                                    case TestModes.Pass:
                                    case TestModes.RandomFail_40:
                                        _automation.Controller.ClickOnSprite( test_yesBoxSprite, true, Point.LeftClick );
                                        break;

                                    case TestModes.Fail:
                                    case TestModes.RandomFail_20:
                                        _automation.Controller.ClickOnSprite( test_noBoxSprite, true, Point.LeftClick );
                                        break;

                                    case TestModes.WrongAnswersOnly:
                                        // WrongAnswersOnly asks GetAnswer, keyed by the current
                                        // word number as text, whether to click yes or no for this
                                        // word; word 3, for example, is looked up as "3".
                                        if( _automation.GetAnswer( test_currentWord.ToString() ) )
                                            _automation.Controller.ClickOnSprite( test_yesBoxSprite, true, Point.LeftClick );
                                        else
                                            _automation.Controller.ClickOnSprite( test_noBoxSprite, true, Point.LeftClick );
                                        break;

                                    // GUI mode clicks nothing here, and no other mode outside the
                                    // listed cases does either.
                                    case TestModes.GUI:
                                        break;
                                }

                            break;

                        #endregion
                    }
                }
                catch( Exception e )
                {
                    _automation.LogAutomationError( e, StateManager.State, StateManager.Interaction );
                }
            }
        }

        /// <summary>
        /// First quiz state; the answer picked here separates the Pass flow, which goes to state 6,
        /// from the RandomFail_40 flow, which goes to state 7.
        /// </summary>
        [State( 5 )]
        public void Quiz1State5()
        {
            if( _automation.CheckToEndActivity() ) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        Quiz1();
                    }
                    catch( Exception e )
                    {
                        _automation.LogActivityError( e, StateManager.State, StateManager.Interaction );
                    }

                    switch( _currentInteraction )
                    {
                        #region Interaction 0

                        case 0:
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );
                            // Clearing _answerSelected at interaction 0 makes interaction 5 pick
                            // an answer before it clicks the check mark, so a true value left from
                            // an earlier quiz cannot skip the choice.
                            _answerSelected = false;
                            break;

                        #endregion

                        #region Interaction 5

                        // Interaction 5 runs over several ticks. It releases any click in
                        // progress; otherwise it picks one answer; once an answer is selected, it
                        // clicks the check mark.
                        case 5:
                            //because this is a repeating interaction we need to 
                            //check the state of the controller we have to test 
                            //the Boolean IsProcessingClick if true that means the 
                            //for_screen_transition_objects_on has started, and different 
                            //action needs to take place - the code has to test for every 
                            //action that occurs in an interaction that has a state of the controller 
                            if( _automation.Controller.IsProcessingClick )

                                _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );
                            else if( !_answerSelected )
                            {
                                // Answers gives the answer sprites in order and CorrectAnswer
                                // gives the index of the right one; both go to SelectAnAnswer or
                                // SelectWrongAnswer.
                                var answers = test_multipleChoice.Answers();
                                var correctAnswer = test_multipleChoice.CorrectAnswer();
                                // Only Pass, RandomFail_40 and WrongAnswersOnly choose an answer
                                // here; in other modes _answerSelected stays false and nothing is
                                // clicked. The Fail and RandomFail_20 flows in SetFlow do not
                                // include state 5.
                                switch( _automation.TestMode )
                                {
                                    case TestModes.Pass:
                                        SelectAnAnswer( answers, correctAnswer );
                                        break;

                                    // RandomFail_40 picks a wrong answer here, which matches its
                                    // flow going from state 5 to 7 rather than 6.
                                    case TestModes.RandomFail_40:
                                        SelectWrongAnswer( answers, correctAnswer );
                                        break;

                                    case TestModes.WrongAnswersOnly:
                                        if( _automation.GetAnswer( test_currentWord.ToString() ) )
                                            SelectAnAnswer( answers, correctAnswer );
                                        else
                                            SelectWrongAnswer( answers, correctAnswer );
                                        break;
                                }
                            }
                            else
                            {
                                // With an answer already chosen, the next tick without a click in
                                // progress submits it through the check mark.
                                _automation.Controller.ClickOnSprite( test_checkMarkButton, true, Point.LeftClick );
                            }

                            break;

                        #endregion
                    }
                }
                catch( Exception e )
                {
                    _automation.LogAutomationError( e, StateManager.State, StateManager.Interaction );
                }
            }
        }

        [State( 6 )]
        public void Quiz1CorrectState6()
        {
            // Quiz1Correct and Quiz1Wrong are result states with no automated input; the flows
            // list 6 for Pass and 7 for RandomFail_40.
            _automation.EmptyAutomationState( Quiz1Correct, StateManager.State, StateManager.Interaction );
        }

        [State( 7 )]
        public void Quiz1WrongState7()
        {
            _automation.EmptyAutomationState( Quiz1Wrong, StateManager.State, StateManager.Interaction );
        }

        [State( 8 )]
        public void ReadWordState8()
        {
            _automation.EmptyAutomationState( ReadWord, StateManager.State, StateManager.Interaction );
        }

        [State( 9 )]
        public void ShowInSentenceState9()
        {
            if( _automation.CheckToEndActivity() ) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        ShowSentence();
                    }
                    catch( Exception e )
                    {
                        _automation.LogActivityError( e, StateManager.State, StateManager.Interaction );
                    }

                    switch( _currentInteraction )
                    {
                        #region Interaction 0

                        case 0:
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );
                            break;

                        #endregion

                        #region Interaction 5

                        // Interaction 5 clicks the current vocabulary word inside the displayed
                        // sentence, or releases a click still in progress.
                        case 5:
                            //because this is a repeating interaction we need to 
                            //check the state of the controller we have to test 
                            //the Boolean IsProcessingClick if true that means the 
                            //for_screen_transition_objects_on has started, and different 
                            //action needs to take place - the code has to test for every 
                            //action that occurs in an interaction that has a state of the controller 
                            if( _automation.Controller.IsProcessingClick )
                                _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );
                            else
                            {
                                // test_currentWord is used as a 1-based number here: word 1 reads
                                // test_sentenceWord[0].
                                var clickString = test_sentenceWord[test_currentWord - 1].WordInSentence;
                                var sentence = test_sentenceText.TextObject;

                                // When the stored word has several parts, one part is chosen at
                                // random to click; a single word passes through unchanged.
                                clickString = CheckForDoubleVocabWord( clickString );

                                // Dataset 8 with the word "tinged" uses its own position
                                // calculation instead of GetCenterOfFirstWordWithin.
                                if( DataSet == 8 && clickString == "tinged" )
                                {
                                    // The character index is the first occurrence of the word plus
                                    // a quarter of its length in integer division; for "tinged"
                                    // that is 6 / 4 = 1, so the point comes from the second
                                    // letter. ConvertPositionToLocation gives a point relative to
                                    // the text, and the component's Location is added to it.
                                    var point = sentence.ConvertPositionToLocation( sentence.GetText().IndexOf( clickString ) + clickString.Length / 4 ) + ( (IVisibleComponent)test_sentenceText ).Location;
                                    // The point is then moved 15 units down in Y before the click,
                                    // and the final coordinates are logged.
                                    var newPoint = new Point( point.X, point.Y + 15 );
                                    _logger.Info( string.Format( "@@@@@@@@ INFO @@@@@@@@ - Click Point (X, Y): ({0}, {1}", newPoint.X, newPoint.Y ), false );
                                    _automation.Controller.ClickOnPoint( newPoint );
                                }
                                else
                                {
                                    // Other words use the center of their first match in the
                                    // sentence text, offset by the sprite's ScreenLocation; the
                                    // result is kept in _wordInSentence.
                                    _wordInSentence = _automation.GetCenterOfFirstWordWithin( sentence, clickString ) + ( (ISprite)sentence ).ScreenLocation;
                                    _automation.Controller.ClickOnPoint( _wordInSentence );
                                }
                            }

                            break;

                        #endregion
                    }
                }
                catch( Exception e )
                {
                    _automation.LogAutomationError( e, StateManager.State, StateManager.Interaction );
                }
            }
        }

        [State( 10 )]
        public void AnimationState10()
        {
            if( _automation.CheckToEndActivity() ) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        Animation();
                    }
                    catch( Exception e )
                    {
                        _automation.LogActivityError( e, StateManager.State, StateManager.Interaction );
                    }

                    switch( _currentInteraction )
                    {
                        #region Interaction 0

                        case 0:
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );

                            break;

                        #endregion

                        #region Interaction 6

                        // Interaction 6 only releases a click in progress; this state starts no
                        // click of its own.
                        case 6:
                            //because this is a repeating interaction we need to 
                            //check the state of the controller we have to test 
                            //the Boolean IsProcessingClick if true that means the 
                            //for_screen_transition_objects_on has started, and different 
                            //action needs to take place - the code has to test for every 
                            //action that occurs in an interaction that has a state of the controller 
                            if( _automation.Controller.IsProcessingClick )
                                _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );


                            break;

                        #endregion
                    }
                }
                catch( Exception e )
                {
                    _automation.LogAutomationError( e, StateManager.State, StateManager.Interaction );
                }
            }
        }

        /// <summary>
        /// Second quiz state. Unlike Quiz1, every non-GUI mode picks an answer here, and all four
        /// listed modes include states 11 and 12 in their flows.
        /// </summary>
        [State( 11 )]
        public void Quiz2State11()
        {
            if( _automation.CheckToEndActivity() ) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        Quiz2();
                    }
                    catch( Exception e )
                    {
                        _automation.LogActivityError( e, StateManager.State, StateManager.Interaction );
                    }

                    switch( _currentInteraction )
                    {
                        #region Interaction 0

                        case 0:
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );
                            // As in Quiz1, the flag is cleared so interaction 6 chooses a fresh
                            // answer before submitting.
                            _answerSelected = false;
                            break;

                        #endregion

                        #region Interaction 6

                        // Interaction 6 has its own try, so an automation error here is logged at
                        // this level and does not reach the outer catch.
                        case 6:
                            try
                            {
                                //because this is a repeating interaction we need to 
                                //check the state of the controller we have to test 
                                //the Boolean IsProcessingClick if true that means the 
                                //for_screen_transition_objects_on has started, and different 
                                //action needs to take place - the code has to test for every 
                                //action that occurs in an interaction that has a state of the controller 
                                if( _automation.Controller.IsProcessingClick )

                                    _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );

                                else if( !_answerSelected )
                                {
                                    var answers = test_multipleChoice.Answers();
                                    var correctAnswer = test_multipleChoice.CorrectAnswer();
                                    // Here Pass and RandomFail_20 answer correctly, Fail and
                                    // RandomFail_40 answer wrongly, and WrongAnswersOnly follows
                                    // GetAnswer for the current word.
                                    switch( _automation.TestMode )
                                    {
                                        case TestModes.Pass:
                                        case TestModes.RandomFail_20:
                                            SelectAnAnswer( answers, correctAnswer );
                                            break;

                                        case TestModes.Fail:
                                        case TestModes.RandomFail_40:
                                            SelectWrongAnswer( answers, correctAnswer );
                                            break;

                                        case TestModes.WrongAnswersOnly:
                                            if( _automation.GetAnswer( test_currentWord.ToString() ) )
                                                SelectAnAnswer( answers, correctAnswer );
                                            else
                                                SelectWrongAnswer( answers, correctAnswer );
                                            break;

                                        case TestModes.GUI:
                                            break;
                                    }
                                }
                                else
                                {
                                    _automation.Controller.ClickOnSprite( test_checkMarkButton, true, Point.LeftClick );
                                }
                            }
                            catch( Exception e )
                            {
                                _automation.LogAutomationError( e, StateManager.State, StateManager.Interaction );
                            }

                            break;

                        #endregion
                    }
                }
                catch( Exception e )
                {
                    _automation.LogAutomationError( e, StateManager.State, StateManager.Interaction );
                }
            }
        }

        [State( 12 )]
        public void Quiz2ResultState12()
        {
            _automation.EmptyAutomationState( Quiz2Result, StateManager.State, StateManager.Interaction );
        }

        [State( 13 )]
        public void FlashWordsState13()
        {
            if( _automation.CheckToEndActivity() ) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        FlashWords();
                    }
                    catch( Exception e )
                    {
                        _automation.LogActivityError( e, StateManager.State, StateManager.Interaction );
                    }

                    // Only interaction 0 is handled; other interactions of this state get no
                    // automated input.
                    switch( _currentInteraction )
                    {
                        #region Interaction 0

                        case 0:
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );
                            // State 13 resets the three KeepWorking flags so state 15 starts its
                            // No, Yes, submit sequence from the beginning.
                            _noKeepWorkingPressed = false;
                            _yesPressedSansCheckedOff = false;
                            _sendToTeacher = false;

                            break;

                            #endregion
                    }
                }
                catch( Exception e )
                {
                    _automation.LogAutomationError( e, StateManager.State, StateManager.Interaction );
                }
            }
        }

        [State( 14 )]
        public void WriteSentenceState14()
        {
            if( _automation.CheckToEndActivity() ) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        WriteSentence();
                    }
                    catch( Exception e )
                    {
                        _automation.LogActivityError( e, StateManager.State, StateManager.Interaction );
                    }

                    switch( _currentInteraction )
                    {
                        #region Interaction 0

                        case 0:
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );
                            // Clearing the flag on entry makes interaction 5 write the sentence
                            // again for this visit before it submits.
                            _sentenceWritten = false;
                            _clickCount = 0; //safety if two WriteSentenceState14 interactions appears
                            break;

                        #endregion

                        #region Interaction 5

                        // Interaction 5 runs across ticks: release a held click up to three times,
                        // then click into the first input and fill it, then click the check mark
                        // on a later tick.
                        case 5:
                            //because this is a repeating interaction we need to 
                            //check the state of the controller we have to test 
                            //the Boolean IsProcessingClick if true that means the 
                            //for_screen_transition_objects_on has started, and different 
                            //action needs to take place - the code has to test for every 
                            //action that occurs in an interaction that has a state of the controller 
                            if( _automation.Controller.IsProcessingClick && _clickCount < 3 )
                            {
                                // A release counts only when a click was in progress; once
                                // _clickCount reaches 3, the tick falls through to writing or
                                // submitting even if a click is still being processed.
                                _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );
                                _clickCount++;
                            }
                            else if( !_sentenceWritten )
                            {
                                // The click lands 10 units right and 10 units down from the first
                                // input's Location, inside the box rather than on its corner.
                                var answerLocation = new Point( ( (IVisibleComponent)test_userInputs[0] ).Location.X + 10, ( (IVisibleComponent)test_userInputs[0] ).Location.Y + 10 );
                                _automation.Controller.ClickOnPoint( answerLocation );
                                // The sentence is assigned to the input's Text directly instead of
                                // being typed through the controller; the flag then makes the next
                                // eligible tick submit it.
                                test_userInputs[0].Text = "This is the sentence to send to my teacher.";
                                _sentenceWritten = true;
                            }

                            else
                                _automation.Controller.ClickOnSprite( test_checkMarkButton, true, Point.LeftClick );

                            break;

                        #endregion
                    }
                }
                catch( Exception e )
                {
                    _automation.LogAutomationError( e, StateManager.State, StateManager.Interaction );
                }
            }
        }

        /// <summary>
        /// Submit state; which click sequence runs depends on TestMode, and both sequences share
        /// _clickState through SendToTeacher.
        /// </summary>
        [State( 15 )]
        public void SubmitToTeacherState15()
        {
            if( _automation.CheckToEndActivity() ) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        SubmitToTeacher();
                    }
                    catch( Exception e )
                    {
                        _automation.LogActivityError( e, StateManager.State, StateManager.Interaction );
                    }

                    switch( _currentInteraction )
                    {
                        #region Interaction 0

                        case 0:
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );
                            // _clickState restarts at 0 so SendToTeacher begins with its first
                            // checkbox each time this state is entered.
                            _clickState = 0;
                            // Outside GUI mode the rubric graphic is set to 268 by 196 before the
                            // submit steps run.
                            if( !_automationDetector.IsGUIMode )
                            {
                                ( (ISprite)test_rubricGraphic ).Height = 196;
                                ( (ISprite)test_rubricGraphic ).Width = 268;
                            }
                            break;

                        #endregion

                        #region Interaction 5

                        #region Interaction 6

                        // Interactions 5 and 6 are handled the same way. Pass and Fail go straight
                        // to the four-click submit sequence, while the random-fail modes and
                        // WrongAnswersOnly first press No and Yes through KeepWorking, which then
                        // hands over to SendToTeacher.
                        case 5:
                        case 6:
                            //because this is a repeating interaction we need to 
                            //check the state of the controller we have to test 
                            //the Boolean IsProcessingClick if true that means the 
                            //for_screen_transition_objects_on has started, and different 
                            //action needs to take place - the code has to test for every 
                            //action that occurs in an interaction that has a state of the controller 
                            switch( _automation.TestMode )
                            {
                                case TestModes.Pass:
                                case TestModes.Fail:
                                    SendToTeacher();
                                    break;

                                case TestModes.RandomFail_20:
                                case TestModes.RandomFail_40:
                                    KeepWorking();
                                    break;

                                case TestModes.WrongAnswersOnly:
                                    KeepWorking();
                                    break;

                                case TestModes.GUI:
                                    break;
                            }

                            break;
                            #endregion

                            #endregion
                    }
                }
                catch( Exception e )
                {
                    _automation.LogAutomationError( e, StateManager.State, StateManager.Interaction );
                }
            }
        }

        /// <summary>
        /// Closing state; besides interaction 0, only interaction 7 acts, and it reports the final
        /// result of the run.
        /// </summary>
        [State( 16 )]
        public void CloseBottleState16()
        {
            if( _automation.CheckToEndActivity() ) LetsGo();
            else
            {
                try
                {
                    _currentInteraction = StateManager.Interaction;
                    try
                    {
                        CloseBottle();
                    }
                    catch( Exception e )
                    {
                        _automation.LogActivityError( e, StateManager.State, StateManager.Interaction );
                    }

                    switch( _currentInteraction )
                    {
                        #region Interaction 0

                        case 0:
                            _automation.VerifyFlow( StateManager.State, _currentInteraction );

                            break;

                        #endregion

                        #region Interaction 7

                        // Interaction 7 finishes the run over several ticks, one step per tick,
                        // using _automation.State as the step counter: check the flow, log the
                        // result, post it, then mark it posted.
                        case 7:
                            if( !_posted )
                            {
                                // _automation.State is not reset in this method, so the steps
                                // start from whatever value it holds when interaction 7 first
                                // runs.
                                switch( _automation.State )
                                {
                                    case 0:
                                        // VerifyFlowAtEnd receives the current _passed value, and
                                        // its return value replaces it.
                                        _passed = _automation.VerifyFlowAtEnd( _passed );
                                        _automation.State++;
                                        break;

                                    case 1:
                                        // The log line carries the result, the test mode and the
                                        // DataSet number.
                                        _logger.Info( "Final result: " + _passed + " TestMode: " + _automation.TestMode + ", Dataset: " + DataSet, false );
                                        _automation.State++;
                                        break;

                                    case 2:
                                        _automation.PostFinalResult( _passed );
                                        _automation.State++;
                                        break;

                                    case 3:
                                        // Once _posted is true, later ticks take the else branch
                                        // instead of this switch.
                                        _posted = true;
                                        break;
                                }
                            }
                            else
                            {
                                // After posting, every tick in this interaction calls
                                // AutomationLetsGo with this activity.
                                _automation.AutomationLetsGo( this );
                            }

                            break;

                            #endregion
                    }
                }
                catch( Exception e )
                {
                    _automation.LogAutomationError( e, StateManager.State, StateManager.Interaction );
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the word unchanged when it has no space, including an empty string. Otherwise it
        /// splits on single spaces and returns one part chosen by a new Random; for "look up" the
        /// result is "look" or "up". A null argument throws at Contains, and the calling state
        /// catches and logs that.
        /// </summary>
        static String CheckForDoubleVocabWord( string theWord )
        {
            if( !theWord.Contains( ' ' ) ) return theWord;

            var random = new Random();
            string[] words = theWord.Split( ' ' );
            int randomWord = random.Next( 0, words.Length );
            theWord = words[randomWord];
            return theWord;
        }

        /// <summary>
        /// Picks the answer after the correct one, wrapping to the first. With 4 answers and
        /// correct index 1 it selects 2; with correct index 3, 4 is not below the count, so it
        /// selects 0.
        /// </summary>
        private void SelectWrongAnswer( List<ISprite> answers, int theCorrectAnswer )
        {
            var newAnswer = theCorrectAnswer + 1;
            if( !( newAnswer < answers.Count ) ) newAnswer = 0;

            SelectAnAnswer( answers, newAnswer );
        }

        /// <summary>
        /// Logs the chosen answer's text, clicks its sprite and sets _answerSelected, so the quiz
        /// state's next tick without a click in progress clicks the check mark. answer must be a
        /// valid index into answers.
        /// </summary>
        void SelectAnAnswer( List<ISprite> answers, int answer )
        {
            _automation.AutomationInfo( string.Format( "@@@@@@@@ INFO @@@@@@@@ - Selected Answer: {0}", test_multipleChoice.GetAnswerText( answer ).GetText()) );
            _automation.Controller.ClickOnSprite( answers[answer], true, Point.LeftClick );

            _answerSelected = true;
        }

        /// <summary>
        /// _startTime marks when SendToTeacher last pressed a sprite; it is compared with
        /// _dateTime.Now to hold the click for WaitTimeBeforeAction.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Clock read for those waits, taken from the injected IDateTime.
        /// </summary>
        private readonly IDateTime _dateTime;

        /// <summary>
        /// _posted ends the final result steps in state 16; _passed starts true and is replaced by
        /// VerifyFlowAtEnd.
        /// </summary>
        private bool _posted = false;
        private bool _passed = true;

        /// <summary>
        /// Clicks four sprites in order, one per _clickState value: the use, spell and say
        /// checkboxes, then the yes button. For each one, a tick with no click in progress presses
        /// the sprite and stamps _startTime. Later ticks with the click still in progress release
        /// it only once more than WaitTimeBeforeAction ms have passed, then advance _clickState. A
        /// press at 0 ms is released on the first tick after 2000 ms. At _clickState 4 no case
        /// matches.
        /// </summary>
        void SendToTeacher()
        {
            switch( _clickState )
            {
                case 0:
                    if( _automation.Controller.IsProcessingClick )
                    {
                        if( (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction )
                        {
                            _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );
                            _clickState++;
                        }
                    }
                    else
                    {
                        _automation.Controller.ClickOnSprite( test_useCheckBoxSprite, true, Point.LeftClick );
                        _startTime = _dateTime.Now;
                    }
                    break;

                case 1:
                    if( _automation.Controller.IsProcessingClick )
                    {
                        if( (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction )
                        {
                            _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );
                            _clickState++;
                        }
                    }
                    else
                    {
                        _automation.Controller.ClickOnSprite( test_spellCheckBoxSprite, true, Point.LeftClick );
                        _startTime = _dateTime.Now;
                    }
                    break;

                case 2:
                    if( _automation.Controller.IsProcessingClick )
                    {
                        if( (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction )
                        {
                            _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );
                            _clickState++;
                        }
                    }
                    else
                    {
                        _automation.Controller.ClickOnSprite( test_sayCheckBoxSprite, true, Point.LeftClick );
                        _startTime = _dateTime.Now;
                    }
                    break;

                case 3:
                    if( _automation.Controller.IsProcessingClick )
                    {
                        if( (_dateTime.Now - _startTime).TotalMilliseconds > WaitTimeBeforeAction )
                        {
                            _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );
                            _clickState++;
                        }
                    }
                    else
                    {
                        _automation.Controller.ClickOnSprite( test_yesButtonGraphic, true, Point.LeftClick );
                        _startTime = _dateTime.Now;
                    }
                    break;
            }
        }

        /// <summary>
        /// Works over ticks to press No, then Yes, then hand over to SendToTeacher. Tick 1 presses
        /// No, tick 2 releases it, tick 3 presses Yes, and tick 4 releases it and, with both flags
        /// set, sets _sendToTeacher. From tick 5 the first branch is skipped and each call goes to
        /// SendToTeacher, which then handles its own releases.
        /// </summary>
        void KeepWorking()
        {
            if( _automation.Controller.IsProcessingClick && !_sendToTeacher )
            {
                _automation.Controller.ReleaseMouseButton( Point.LeftClick, true );

                // _sendToTeacher is set only on the release that follows the Yes press, so both
                // earlier presses are released before the handover.
                if( _noKeepWorkingPressed && _yesPressedSansCheckedOff )
                {
                    _sendToTeacher = true;
                }
            }
            else if( !_noKeepWorkingPressed )
            {
                _automation.Controller.ClickOnSprite( test_noButtonGraphic, true, Point.LeftClick );
                _noKeepWorkingPressed = true;
            }
            else if( !_yesPressedSansCheckedOff )
            {
                _automation.Controller.ClickOnSprite( test_yesButtonGraphic, true, Point.LeftClick );
                _yesPressedSansCheckedOff = true;
            }
            else
            {
                SendToTeacher();
            }
        }

        /// <summary>
        /// Builds the expected sequence of states for the current mode. Each entry reads "N.0" for
        /// state N at interaction 0, such as "13.0", mirroring the state and interaction pair each
        /// state passes to VerifyFlow at interaction 0. Entries are added in state order.
        /// </summary>
        private void SetFlow()
        {
            switch( _automation.TestMode )
            {
                // Pass answers Quiz1 correctly, so its flow goes through 5 and 6 and then jumps to
                // 13, leaving out states 7 to 12.
                case TestModes.Pass:
                {
                    _automation.Flow.Add( string.Format( "{0}.0", 1 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 2 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 3 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 4 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 5 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 6 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 13 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 14 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 15 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 16 ) , false);
                    break;
                }
                // RandomFail_40 takes the wrong-answer result 7 after Quiz1 and then runs through
                // every state from 8 to 16.
                case TestModes.RandomFail_40:
                {
                    _automation.Flow.Add( string.Format( "{0}.0", 1 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 2 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 3 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 4 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 5 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 7 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 8 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 9 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 10 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 11 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 12 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 13 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 14 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 15 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 16 ) , false);
                    break;
                }
                // Fail and RandomFail_20 share one flow that goes from state 4 to 8, leaving out
                // Quiz1 and both of its result states.
                case TestModes.Fail:
                case TestModes.RandomFail_20:
                {
                    _automation.Flow.Add( string.Format( "{0}.0", 1 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 2 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 3 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 4 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 8 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 9 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 10 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 11 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 12 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 13 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 14 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 15 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 16 ) , false);
                    break;
                }
                // WrongAnswersOnly lists every state from 1 to 16.
                case TestModes.WrongAnswersOnly:
                {
                    _automation.Flow.Add( string.Format( "{0}.0", 1 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 2 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 3 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 4 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 5 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 6 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 7 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 8 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 9 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 10 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 11 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 12 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 13 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 14 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 15 ) , false);
                    _automation.Flow.Add( string.Format( "{0}.0", 16 ) , false);
                    break;
                }
                // GUI mode adds nothing to the flow.
                case TestModes.GUI:
                {
                    break;
                }
            }
        }
        #endregion

        #endregion
    }
}
