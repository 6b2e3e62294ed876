/*
 * Runs the vowel activity as an automated test. It subclasses the activity, and each method tagged
 * with State first runs the activity's own step for that state number. It then issues scripted
 * mouse presses and releases through _automation.Controller, chosen by the current
 * StateManager.Interaction. _automation.TestMode decides which answer box is pressed. The fields
 * incorrect, incorrectList, incorrectCount, randomCount, boxesCount and boxes carry that choice
 * from one state to the next and across questions. The constructor builds the expected set of
 * visited states in FlowState, each state's interaction 0 reports to VerifyFlow, and state 120
 * checks and posts the result once.
 */
using System;

using System.Collections.Generic;

using SelvoVel.VowelExplorer;

using Lanvania.Automation;

using ValneRex.Attributes;

using ValneRex.Factory;

using ValneRex.Framework;

using ValneRex.Primitives;

using ValneRex.Sprites;



namespace SelvoVel.Test_VowelExplorer

{
  
    /// <summary>
    /// Only Demo and RandomCorrect are named in these attributes. The handlers below also hold
    /// branches for TestModes.Random and TestModes.TeacherCorrect, and FlowState builds an expected
    /// path for all four modes.
    /// </summary>
    [AutomationActivityTest]
    [AutomationMode(TestModes.Demo, true)]
    [AutomationMode(TestModes.RandomCorrect, true)]
    
    public class Test_VowelExplorer : VowelExplorer.VowelExplorer
       
    {
        #region Data

        /// <summary>
        /// The single channel for all automated work: the test mode, the simulated mouse
        /// (Controller), flow bookkeeping, answer lookup for TeacherCorrect, and error logging. It
        /// is assigned once in the constructor and read by every state handler.
        /// </summary>
        private readonly IAutomation _automation;
        /// <summary>
        /// Has no storage of its own. Reading or writing it goes straight to _automation.EndTest,
        /// so its value is whatever the automation object currently holds.
        /// </summary>
        private bool _letsGo
        {
            get { return _automation.EndTest; }

            set { _automation.EndTest = value; }
        }

        /// <summary>
        /// Starts as true. State 120 passes it to VerifyFlowAtEnd and replaces it with the returned
        /// value before logging and posting it.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Guards the result post in state 120. The first entry at interaction 2 posts and sets it;
        /// every later entry at that interaction calls AutomationLetsGo instead.
        /// </summary>
        private bool posted = false;
        /// <summary>
        /// Stays -1 until a state handler with a switch first runs. Each such handler overwrites it
        /// from StateManager.Interaction before running its activity step.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Index into boxes of the right answer, read from test_multipleChoice.CorrectAnswer() just
        /// before each correct press. It is also used to leave that index out of incorrectList.
        /// </summary>
        private int correct;
        /// <summary>
        /// Index into boxes of the wrong answer to press. It is set to incorrectList[0] only while
        /// incorrectCount is 0, and to incorrectList[1] or incorrectList[2] by the incorrect-answer
        /// states. Otherwise it keeps its last value.
        /// </summary>
        private int incorrect;
        /// <summary>
        /// Every box index except correct, in ascending order. With four boxes and correct = 2, it
        /// becomes [0, 1, 3], so the first, second and third wrong presses hit boxes 0, 1 and 3. It
        /// is rebuilt from scratch each time a question state needs it.
        /// </summary>
        private List<int> incorrectList;
        /// <summary>
        /// Answer sprites from test_multipleChoice.Answers(). States 20-level questions (30, 40,
        /// 41, 50, 60) refresh it. States 42, 110 to 115 and 80 press into whatever list was stored
        /// last.
        /// </summary>
        private List<ISprite> boxes;
        private Dictionary<string, object> listScriptString = null;
        /// <summary>
        /// How many wrong presses have been made on the current question: 0 for none, then 1, 2 or
        /// 3 as each wrong box is pressed. It is reset to 0 when the right box is finally pressed,
        /// which lets the next question pick incorrectList[0] again.
        /// </summary>
        private int incorrectCount = 0;
        /// <summary>
        /// Position in the Random-mode cycle across questions, running 0, 1, 2, 3 and back to 0. It
        /// decides whether a question gets several wrong presses, one wrong press, or the right
        /// answer at once.
        /// </summary>
        private int randomCount = 0;
        /// <summary>
        /// Key passed to _automation.GetAnswer in TeacherCorrect mode: the question's Target joined
        /// with the question number. For example, a Target of "x" on question 2 gives "x2".
        /// </summary>
        private string AnswerLetterPlusNumber;
        /// <summary>
        /// Which answer box the Level2 demo presses next. It counts up from 0 through states 40 and
        /// 41, stops at 3, and is not reset anywhere in this class.
        /// </summary>
        private int boxesCount = 0;
        /// <summary>
        /// Taken from the dependencies. Used only to log the final pass result together with the
        /// DataSet number.
        /// </summary>
        private readonly ILogger _logger;


        #endregion



        #region Construction

        /// <summary>
        /// Default constructor for automation test class
        /// </summary>

        public Test_VowelExplorer(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IMultipleChoiceFactory multipleChoiceFactory, IProgressDotsFactory progressDotsFactory) :
            base(dependencies, multipleChoiceFactory, progressDotsFactory)
        {
            // Both are stored before SetupAutomation runs, so the automation object can call back
            // into this instance with _automation and _logger already in place.
            _automation = auto;
            _logger = dependencies.Logger;
            // FlowState reads _automation.TestMode and the inherited DataSet. It runs last so it
            // sees whatever values they hold after this setup call and after the base constructor
            // has run.
            _automation.SetupAutomation(this, true);

            // Intializing machine state

            _automation.State = 0;

            // Adding Flow

            FlowState();
        }



        #endregion



        #region State Machine

        /// <summary>
        /// Intro
        /// </summary>

        [State(10)]
        public void State1()
        {
            // Has no scripted input. The activity's Intro step is handed over as a delegate
            // together with the current state and interaction, and EmptyAutomationState runs it.
            _automation.EmptyAutomationState
                (Intro, StateManager.State, StateManager.Interaction);
        }



        /// <summary>
        /// QuestionSetup
        /// </summary>

        [State(20)]
        public void State2()
        {
            // Like state 10, it issues no presses. QuestionSetup is handed over for
            // EmptyAutomationState to run with the current state and interaction.
            _automation.EmptyAutomationState
                (QuestionSetup, StateManager.State, StateManager.Interaction);
        }


        /// <summary>
        /// Demo State - Demo and Question
        /// </summary>

        [State(30)]
        public void State3()
        {
            // First check if the activity should end

            if (_automation.CheckToEndActivity())
            {
                // When the automation reports that the activity should end, LetsGo runs in place
                // of both the activity step and the scripted input for this state.
                LetsGo();
            }

            else
            {
                try
                {
                    // Captured before the activity step runs, so the switch below acts on the
                    // interaction number as it stood on entry, whatever the step does to
                    // StateManager.Interaction.
                    _currentInteraction = StateManager.Interaction;

                    // The activity step has its own try so that a failure inside the activity is
                    // logged as an activity error and the scripted input for this interaction
                    // still runs afterwards.
                    try
                    {
                        Demo();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    // Each case number is an interaction of this state. Interactions with no case
                    // get no scripted input, so the activity simply moves on by itself.
                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            // Interaction 0 reports this state to the flow check. FlowState
                            // registers "30.0" as expected, and state 120 compares the registered
                            // keys at the end.
                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion
                        case 15:

                            // Presses the question box first. If the controller still reports a
                            // click in progress, the press is released before any answer box is
                            // pressed.
                            _automation.Controller.ClickOnSprite(test_multipleChoice.QuestionBox);
                            
                            if (_automation.Controller.IsProcessingClick)
                            {
                               _automation.Controller.ReleaseMouseButton(0);
                            }

                            // Refreshed here because this is the first press on this question. The
                            // later incorrect-answer states reuse this list without fetching it
                            // again.
                            boxes = test_multipleChoice.Answers();
                            
                            // Demo and Random both press the right box straight away in this
                            // state. Random's multi-step cycle applies only to states 50 and 60.
                            if (_automation.TestMode == TestModes.Demo
                                || _automation.TestMode == TestModes.Random)
                            {
                                correct = test_multipleChoice.CorrectAnswer();
                                _automation.Controller.ClickOnSprite(boxes[correct]);
                                
                            }

                            // RandomCorrect presses a wrong box first. incorrectList holds every
                            // index but the right one, in ascending order.
                            if (_automation.TestMode == TestModes.RandomCorrect)
                            {
                                correct = test_multipleChoice.CorrectAnswer();

                                incorrectList = new List<int>();

                                for (var i = 0; i < boxes.Count; i++)
                                {
                                    if (correct != i)
                                    {
                                        incorrectList.Add(i);
                                    }
                                }

                                // A new wrong box is picked only at the start of a question. When
                                // incorrectCount is already 1 or more, the earlier value of
                                // incorrect is kept, because the press below sits outside this
                                // check.
                                if (incorrectCount == 0)
                                {
                                    incorrect = incorrectList[0];

                                    incorrectCount = 1;
                                }

                                _automation.Controller.ClickOnSprite(boxes[incorrect]);
                            }

                            if (_automation.TestMode == TestModes.TeacherCorrect)
                            {
                                // TeacherCorrect asks the automation whether this question should
                                // be answered correctly. The key is the question's Target with
                                // test_questionNumber appended.
                                AnswerLetterPlusNumber = test_vowelExplorerData.QuestionDatas[test_questionNumber].Target + test_questionNumber;

                                // GetAnswer is called once for each branch. A true result presses
                                // the right box; a false one presses the first wrong box, chosen
                                // the same way as in RandomCorrect.
                                if (_automation.GetAnswer(AnswerLetterPlusNumber))
                                {
                                    correct = test_multipleChoice.CorrectAnswer();
                                    _automation.Controller.ClickOnSprite(boxes[correct]);
                                }

                                if (!_automation.GetAnswer(AnswerLetterPlusNumber))
                                {
                                    correct = test_multipleChoice.CorrectAnswer();

                                    incorrectList = new List<int>();

                                    for (var i = 0; i < boxes.Count; i++)
                                    {
                                        if (correct != i)
                                        {
                                            incorrectList.Add(i);
                                        }
                                    }

                                    if (incorrectCount == 0)
                                    {
                                        incorrect = incorrectList[0];

                                        incorrectCount = 1;
                                    }

                                    _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                }
                            }
                            break;

                        case 16:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }

                            break;
                        

                    }

                    



                }

                catch (Exception exception)
                {                 
                    // Catches failures in the scripted input itself, such as a List index outside
                    // the number of answer boxes, and logs them against the current state and
                    // interaction.
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Level2Demo State
        /// </summary>

        [State(40)]
        public void State4()
        {
            // First check if the activity should end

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
                        Level2Demo();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion

                        // Level2 demo: at interaction 7 the box at boxesCount is pressed, starting
                        // at box 0 on the first pass. boxes is refreshed first.
                        case 7:

                            boxes = test_multipleChoice.Answers();
                            _automation.Controller.ClickOnSprite(boxes[boxesCount]);

                            
                            break;

                        case 8:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }

                            // The counter moves on only once the press has been released here, so
                            // state 41 starts with boxesCount = 1.
                            boxesCount = boxesCount + 1;

                            break;
                    }
                }

                catch (Exception exception)
                {                 
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }





        /// <summary>
        /// Level2DemoWordPressed State
        /// </summary>

        [State(41)]
        public void State5()
        {
            // First check if the activity should end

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
                        Level2DemoWordPressed();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion

                        case 2:

                            // Runs in all four modes. Any other TestModes value skips the press
                            // but still reaches the release in case 3.
                            if (_automation.TestMode == TestModes.Demo
                                || _automation.TestMode == TestModes.RandomCorrect
                                || _automation.TestMode == TestModes.Random
                                || _automation.TestMode == TestModes.TeacherCorrect)
                            { 
                               

                                boxes = test_multipleChoice.Answers();

                                // Walks boxes 1, 2 and 3 over successive entries to interaction 2.
                                // Starting from 1, the presses go to box 1 (count becomes 2), then
                                // box 2 (becomes 3), then box 3 on every later entry, because the
                                // count stops at 3.
                                if (boxesCount == 1)
                                {
                                   
                                    _automation.Controller.ClickOnSprite(boxes[boxesCount]);

                                    boxesCount = boxesCount + 1;
                                }

                                else if (boxesCount == 2)
                                {
                                    _automation.Controller.ClickOnSprite(boxes[boxesCount]);

                                    boxesCount = boxesCount + 1;
                                }

                                else if (boxesCount == 3)
                                {
                                    _automation.Controller.ClickOnSprite(boxes[boxesCount]);

                                   
                                }
                            }
                            break;

                        case 3:

                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }

                            break;

                    }
                }

                catch (Exception exception)
                {                 
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }


        /// <summary>
        /// Level2DemoFinsh State
        /// </summary>

        [State(42)]
        public void State6()
        {
            // First check if the activity should end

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
                        Level2DemoFinsh();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion

                        case 2:

                            // Releases any press still held over from the box walk of state 41
                            // before the answer press at interaction 5.
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            break;

                        // Does not refresh boxes. It presses into the list stored by state 40 or
                        // 41, using the same per-mode rules as state 30.
                        case 5:

                            if (_automation.TestMode == TestModes.Demo
                                || _automation.TestMode == TestModes.Random)
                            {
                                correct = test_multipleChoice.CorrectAnswer();
                                _automation.Controller.ClickOnSprite(boxes[correct]);

                            }

                            if (_automation.TestMode == TestModes.RandomCorrect)
                            {
                                correct = test_multipleChoice.CorrectAnswer();

                                incorrectList = new List<int>();

                                for (var i = 0; i < boxes.Count; i++)
                                {
                                    if (correct != i)
                                    {
                                        incorrectList.Add(i);
                                    }
                                }

                                if (incorrectCount == 0)
                                {
                                    incorrect = incorrectList[0];

                                    incorrectCount = 1;
                                }

                                _automation.Controller.ClickOnSprite(boxes[incorrect]);
                            }

                            if (_automation.TestMode == TestModes.TeacherCorrect)
                            {
                                // Unlike states 30 and 50, the key here is the question's Target
                                // alone, with no question number appended.
                                if (_automation.GetAnswer(test_vowelExplorerData.QuestionDatas[test_questionNumber].Target))
                                {
                                    correct = test_multipleChoice.CorrectAnswer();
                                    _automation.Controller.ClickOnSprite(boxes[correct]);
                                }

                                if (!_automation.GetAnswer(test_vowelExplorerData.QuestionDatas[test_questionNumber].Target))
                                {
                                    correct = test_multipleChoice.CorrectAnswer();

                                    incorrectList = new List<int>();

                                    for (var i = 0; i < boxes.Count; i++)
                                    {
                                        if (correct != i)
                                        {
                                            incorrectList.Add(i);
                                        }
                                    }

                                    if (incorrectCount == 0)
                                    {
                                        incorrect = incorrectList[0];

                                        incorrectCount = 1;
                                    }

                                    _automation.Controller.ClickOnSprite(boxes[incorrect]);
                                }
                            }

                            break;

                        case 6:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }

                            break;

                    }
                }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }




        /// <summary>
        /// QuestionBasic State
        /// </summary>

        [State(50)]
        public void State7()
        {
            // First check if the activity should end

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
                        QuestionBasic();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion
                        // Same opening as state 30: press the question box, release it if still
                        // held, then refresh boxes before pressing any answer.
                        case 7:

                            _automation.Controller.ClickOnSprite(test_multipleChoice.QuestionBox);
                            

                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            
                            boxes = test_multipleChoice.Answers();

                            if (_automation.TestMode == TestModes.Demo)
                            {
                                // Demo fetches the answers a second time and presses the right box
                                // at once. Random has its own branch below instead of joining Demo
                                // here.
                                boxes = test_multipleChoice.Answers();
                                correct = test_multipleChoice.CorrectAnswer();
                                _automation.Controller.ClickOnSprite(boxes[correct]);
                            
                            }
                            if (_automation.TestMode == TestModes.RandomCorrect)
                            {
                                correct = test_multipleChoice.CorrectAnswer();

                                incorrectList = new List<int>();

                                for (var i = 0; i < boxes.Count; i++)
                                {
                                    if (correct != i)
                                    {
                                        incorrectList.Add(i);
                                    }
                                }

                                // Here the wrong press sits inside the check. If incorrectCount is
                                // already nonzero on entry, RandomCorrect makes no press in this
                                // state.
                                if (incorrectCount == 0)
                                {
                                    incorrect = incorrectList[0];

                                    _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                    incorrectCount = 1;
                                }
                            }

                            // Random cycles over questions. At count 0 a question gets two wrong
                            // presses and then the right one (finished in state 110). At count 1
                            // it gets one wrong press, then the right one. At count 3 the right
                            // box is pressed at once and the cycle restarts.
                            if (_automation.TestMode == TestModes.Random)
                            {
                                if (randomCount == 0)
                                {
                                    correct = test_multipleChoice.CorrectAnswer();

                                    incorrectList = new List<int>();

                                    for (var i = 0; i < boxes.Count; i++)
                                    {
                                        if (correct != i)
                                        {
                                            incorrectList.Add(i);
                                        }
                                    }

                                    if (incorrectCount == 0)
                                    {
                                        incorrect = incorrectList[0];

                                        _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                        incorrectCount = 1;
                                    }
                                }

                                // At count 1, incorrectCount has been reset to 0 by state 110, so
                                // the first wrong box is pressed and the count moves to 2. State
                                // 110 then presses the right box and moves the count to 3.
                                if (randomCount == 1)
                                {
                                    correct = test_multipleChoice.CorrectAnswer();

                                    incorrectList = new List<int>();

                                    for (var i = 0; i < boxes.Count; i++)
                                    {
                                        if (correct != i)
                                        {
                                            incorrectList.Add(i);
                                        }
                                    }

                                    if (incorrectCount == 0)
                                    {
                                        incorrect = incorrectList[0];


                                        _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                        incorrectCount = 1;

                                        randomCount = 2;
                                    }
                                }

                                // Third question of the cycle: any held press is released, the
                                // right box is pressed, and both counters return to 0 so the next
                                // question starts the cycle again.
                                if (randomCount == 3)
                                {
                                    // Realease ...
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _automation.Controller.ReleaseMouseButton(0);
                                    }

                                    correct = test_multipleChoice.CorrectAnswer();
                                    _automation.Controller.ClickOnSprite(boxes[correct]);
                                    incorrectCount = 0;
                                    randomCount = 0;
                                }
                            } 

                            if (_automation.TestMode == TestModes.TeacherCorrect)
                            {
                                // The key is rebuilt here and again inside the false branch. Both
                                // produce the same string, since Target and test_questionNumber do
                                // not change in between.
                                AnswerLetterPlusNumber = test_vowelExplorerData.QuestionDatas[test_questionNumber].Target + test_questionNumber;

                                if (_automation.GetAnswer(AnswerLetterPlusNumber))
                                {
                                    boxes = test_multipleChoice.Answers();

                                    correct = test_multipleChoice.CorrectAnswer();

                                    _automation.Controller.ClickOnSprite(boxes[correct]);
                                }

                                if (!_automation.GetAnswer(AnswerLetterPlusNumber))
                                {
                                    AnswerLetterPlusNumber = test_vowelExplorerData.QuestionDatas[test_questionNumber].Target + test_questionNumber;

                                    correct = test_multipleChoice.CorrectAnswer();

                                    incorrectList = new List<int>();

                                    for (var i = 0; i < boxes.Count; i++)
                                    {
                                        if (correct != i)
                                        {
                                            incorrectList.Add(i);
                                        }
                                    }

                                    if (incorrectCount == 0)
                                    {
                                        incorrect = incorrectList[0];

                                        _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                        incorrectCount = 1;
                                    }
                                }
                            }

                            break;

                        // Releases the answer press made at interaction 7 if the controller still
                        // shows it as held.
                        case 8:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }

                            break;

                    }
                }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }





        /// <summary>
        /// QuestionAdvanced State
        /// </summary>

        [State(60)]
        public void State8()
        {
            // First check if the activity should end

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
                        QuestionAdvanced();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion

                        // Advanced question: same opening as state 50, at interaction 6 instead of
                        // 7, with the release at interaction 7.
                        case 6:

                            _automation.Controller.ClickOnSprite(test_multipleChoice.QuestionBox);
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            boxes = test_multipleChoice.Answers();

                            if (_automation.TestMode == TestModes.Demo)
                            {
                                correct = test_multipleChoice.CorrectAnswer();
                                _automation.Controller.ClickOnSprite(boxes[correct]);
                            }
                            if (_automation.TestMode == TestModes.RandomCorrect)
                            {
                                correct = test_multipleChoice.CorrectAnswer();

                                incorrectList = new List<int>();

                                for (var i = 0; i < boxes.Count; i++)
                                {
                                    if (correct != i)
                                    {
                                        incorrectList.Add(i);
                                    }
                                }

                                if (incorrectCount == 0)
                                {
                                    incorrect = incorrectList[0];

                                    _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                    incorrectCount = 1;
                                }
                            }

                            // Random at count 0 makes the first wrong press and moves the count to
                            // 1. States 112, 113 and 114 then add the second and third wrong
                            // presses and the right press, and move the count to 2.
                            if (_automation.TestMode == TestModes.Random)
                            {
                                if (randomCount == 0)
                                {
                                    correct = test_multipleChoice.CorrectAnswer();

                                    incorrectList = new List<int>();

                                    for (var i = 0; i < boxes.Count; i++)
                                    {
                                        if (correct != i)
                                        {
                                            incorrectList.Add(i);
                                        }
                                    }

                                    if (incorrectCount == 0)
                                    {
                                        incorrect = incorrectList[0];

                                        _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                        incorrectCount = 1;

                                        randomCount = 1;
                                    }
                                }

                                // At count 2 the first wrong box is pressed, but the count is left
                                // at 2. State 111 or 112 then presses the right box, and 112 moves
                                // the count to 3.
                                if (randomCount == 2)
                                {
                                    correct = test_multipleChoice.CorrectAnswer();

                                    incorrectList = new List<int>();

                                    for (var i = 0; i < boxes.Count; i++)
                                    {
                                        if (correct != i)
                                        {
                                            incorrectList.Add(i);
                                        }
                                    }

                                    if (incorrectCount == 0)
                                    {
                                        incorrect = incorrectList[0];

                                        _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                        incorrectCount = 1;

                                        randomCount = 2;
                                    }
                                }

                                // At count 3 the right box is pressed at once and both counters
                                // reset, closing the cycle before the next advanced question.
                                if (randomCount == 3)
                                {
                                    correct = test_multipleChoice.CorrectAnswer();
                                    _automation.Controller.ClickOnSprite(boxes[correct]);
                                    randomCount = 0;
                                    incorrectCount = 0;
                                }
                            }

                            if (_automation.TestMode == TestModes.TeacherCorrect)
                            {
                                // Uses the Target alone as the key, as in state 42. A false answer
                                // starts the wrong-answer sequence that states 111 to 114 carry
                                // on.
                                if (_automation.GetAnswer(test_vowelExplorerData.QuestionDatas[test_questionNumber].Target))
                                {
                                    boxes = test_multipleChoice.Answers();

                                    correct = test_multipleChoice.CorrectAnswer();

                                    _automation.Controller.ClickOnSprite(boxes[correct]);
                                }

                                if (!_automation.GetAnswer(test_vowelExplorerData.QuestionDatas[test_questionNumber].Target))
                                {
                                    correct = test_multipleChoice.CorrectAnswer();

                                    incorrectList = new List<int>();

                                    for (var i = 0; i < boxes.Count; i++)
                                    {
                                        if (correct != i)
                                        {
                                            incorrectList.Add(i);
                                        }
                                    }

                                    if (incorrectCount == 0)
                                    {
                                        incorrect = incorrectList[0];

                                        _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                        incorrectCount = 1;
                                    }
                                }
                            }
                            break;

                        case 7:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }

                            break;

                    }
                }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }




        /// <summary>
        /// AnswerSelected State
        /// </summary>

        [State(80)]
        public void State9()
        {
            // First check if the activity should end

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
                        AnswerSelected();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0


                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion

                        case 3:

                            // After an answer has been picked, the check mark is pressed at
                            // interaction 3 to submit it, and released at interaction 4.
                            _automation.Controller.ClickOnSprite(test_checkMark);
                            
                            break;

                        case 4:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            break;
                    }
                }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }

            }
        }




        /// <summary>
        /// AnswerSubmitted State
        /// </summary>

        [State(90)]
        public void State10()
        {


            // No scripted input. AnswerSubmitted is handed to EmptyAutomationState with the
            // current state and interaction.
            _automation.EmptyAutomationState
                (AnswerSubmitted, StateManager.State, StateManager.Interaction);
        }


        /// <summary>
        /// Correct State
        /// </summary>

        [State(100)]
        public void State11()
        {
            // No scripted input. The Correct step is handed to EmptyAutomationState in the same
            // way.
            _automation.EmptyAutomationState
                (Correct, StateManager.State, StateManager.Interaction);
        }




        /// <summary>
        /// IncorrectBasic State
        /// </summary>

        [State(110)]
        public void State12()
        {
            // First check if the activity should end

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
                         IncorrectBasic();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion

                        case 5:

                            if (_automation.TestMode == TestModes.Demo
                                || _automation.TestMode == TestModes.RandomCorrect)
                            {
                                // This state is entered once per wrong answer. The first entry
                                // (count 1) presses incorrectList[1]. The next entry (count 2)
                                // releases, presses the right box and resets. With four boxes and
                                // correct = 2, the presses over the whole question are 0, then 1,
                                // then 2.
                                if (incorrectCount == 1)
                                {
                                    // Needs at least three answer boxes. With only two,
                                    // incorrectList has one entry, the indexer throws
                                    // ArgumentOutOfRangeException, and the outer catch logs it.
                                    incorrect = incorrectList[1];

                                    _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                    incorrectCount = 2;
                                }

                                else if (incorrectCount == 2)
                                {
                                    // Realease ...
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _automation.Controller.ReleaseMouseButton(0);
                                    }

                                    correct = test_multipleChoice.CorrectAnswer();
                                    _automation.Controller.ClickOnSprite(boxes[correct]);
                                    incorrectCount = 0;
                                }

                            }

                            

                            // Random follows the same two-step pattern, but only at count 0, where
                            // finishing the question moves the count to 1. At count 2 the right
                            // box is pressed at once and the count moves to 3.
                            if (_automation.TestMode == TestModes.Random)
                            {
                                if (randomCount == 0)
                                {
                                    if (incorrectCount == 1)
                                    {
                                        incorrect = incorrectList[1];

                                        _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                        incorrectCount = 2;
                                    }

                                    else if (incorrectCount == 2)
                                    {
                                        // Realease ...
                                        if (_automation.Controller.IsProcessingClick)
                                        {
                                            _automation.Controller.ReleaseMouseButton(0);
                                        }

                                        correct = test_multipleChoice.CorrectAnswer();
                                        _automation.Controller.ClickOnSprite(boxes[correct]);
                                        incorrectCount = 0;
                                        randomCount = 1;

                                    }


                                }

                                // This check comes after the count-0 block, which can set the
                                // count to 1 but never to 2. So both blocks never act on the same
                                // entry.
                                if (randomCount == 2)
                                {
                                    correct = test_multipleChoice.CorrectAnswer();
                                    _automation.Controller.ClickOnSprite(boxes[correct]);

                                    randomCount = 3;
                                }

                            }

                            if (_automation.TestMode == TestModes.TeacherCorrect)
                            {

                                AnswerLetterPlusNumber = test_vowelExplorerData.QuestionDatas[test_questionNumber].Target + test_questionNumber;

                                // TeacherCorrect acts only when the answer lookup for this
                                // question's key is false. A true lookup leaves this state with no
                                // press.
                                if (!_automation.GetAnswer(AnswerLetterPlusNumber))
                                {
                                    if (incorrectCount == 1)
                                    {
                                        incorrect = incorrectList[1];

                                        _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                        incorrectCount = 2;
                                    }

                                    else if (incorrectCount == 2)
                                    {
                                        // Realease ...
                                        if (_automation.Controller.IsProcessingClick)
                                        {
                                            _automation.Controller.ReleaseMouseButton(0);
                                        }

                                        correct = test_multipleChoice.CorrectAnswer();
                                        _automation.Controller.ClickOnSprite(boxes[correct]);
                                        incorrectCount = 0;

                                    }

                                }
                            }

                            break;

                        case 6:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            break;

                    }
                }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }






        /// <summary>
        /// IncorrectAdvanced State
        /// </summary>
        
        [State(111)]
        public void State13()
        {
            // First check if the activity should end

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
                        IncorrectAdvanced();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion

                        case 3:

                            // RandomCorrect presses the second wrong box and releases it in the
                            // same interaction. Case 4 releases again only if the controller still
                            // reports a held click.
                            if (_automation.TestMode == TestModes.RandomCorrect)
                            {
                                incorrect = incorrectList[1];

                                _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                // Realease ...
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton(0);
                                }
                            }

                            if (_automation.TestMode == TestModes.Random)
                            {
                                // Random picks by cycle position. At count 1 it presses the second
                                // wrong box. At count 2 it presses the right box and leaves
                                // randomCount unchanged.
                                if (randomCount == 1)
                                {
                                    incorrect = incorrectList[1];

                                    _automation.Controller.ClickOnSprite(boxes[incorrect]);


                                    // Realease ...
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _automation.Controller.ReleaseMouseButton(0);
                                    }
                                }

                                if (randomCount == 2)
                                {
                                    correct = test_multipleChoice.CorrectAnswer();
                                    _automation.Controller.ClickOnSprite(boxes[correct]);
                                }
                            }

                            // Same as RandomCorrect: the second wrong box is pressed and released
                            // at once. No branch here checks the answer lookup.
                            if (_automation.TestMode == TestModes.TeacherCorrect)
                            {
                                incorrect = incorrectList[1];

                                _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                // Realease ...
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton(0);
                                }

                            }
                            break;

                        case 4:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }

                            break;

                    }
                }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }








        /// <summary>
        /// IncorrectAdvanced1Incorrect State
        /// </summary>
        
        [State(112)]
        public void State14()
        {
            // First check if the activity should end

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
                        IncorrectAdvanced1Incorrect();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion

                        // The second wrong press of an advanced question. The change from 1 to 2
                        // lets state 113 know the third wrong box is next.
                        case 4:

                            if (_automation.TestMode == TestModes.RandomCorrect)
                            {

                                if (incorrectCount == 1)
                                {
                                    incorrect = incorrectList[1];

                                    _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                    incorrectCount = 2;
                                }
                            }

                            if (_automation.TestMode == TestModes.Random)
                            {
                                // At count 1 this is the second wrong press of the cycle's first
                                // question. At count 2 the right box is pressed and the count
                                // moves to 3, so the next advanced question is answered at once.
                                if (randomCount == 1)
                                {
                                    if (incorrectCount == 1)
                                    {
                                        incorrect = incorrectList[1];

                                        _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                        incorrectCount = 2;
                                    }
                                }

                                if (randomCount == 2)
                                {
                                    correct = test_multipleChoice.CorrectAnswer();
                                    _automation.Controller.ClickOnSprite(boxes[correct]);

                                    randomCount = 3;
                                }
                            }

                            if (_automation.TestMode == TestModes.TeacherCorrect)
                            {
                                if (incorrectCount == 1)
                                {
                                    incorrect = incorrectList[1];

                                    _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                    incorrectCount = 2;
                                }

                            }

                            break;

                        case 5:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                            break;
                    }
                }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }



        /// <summary>
        /// IncorrectAdvanced1Incorrect State
        /// </summary>
        
        [State(113)]
        public void State15()
        {
            // First check if the activity should end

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
                        IncorrectAdvanced1Incorrect();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion

                        case 4:

                            if (_automation.TestMode == TestModes.RandomCorrect)
                            {

                                if (incorrectCount == 2)
                                {
                                    // Realease ...
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _automation.Controller.ReleaseMouseButton(0);
                                    }

                                    // Needs at least four answer boxes, since incorrectList then
                                    // has three entries. With four boxes and correct = 0, the
                                    // presses over the question are 1, 2, then 3, and state 114
                                    // presses 0.
                                    incorrect = incorrectList[2];

                                    _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                    incorrectCount = 3;
                                }
                            }

                            if (_automation.TestMode == TestModes.Random)
                            {
                                // Only the first question of the Random cycle (count 1) reaches a
                                // third wrong press. The count stays at 1 so state 114 can finish
                                // it.
                                if (randomCount == 1)
                                {
                                    if (incorrectCount == 2)
                                    {
                                        // Realease ...
                                        if (_automation.Controller.IsProcessingClick)
                                        {
                                            _automation.Controller.ReleaseMouseButton(0);
                                        }

                                        incorrect = incorrectList[2];

                                        _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                        incorrectCount = 3;
                                    }
                                }
                            }

                            if (_automation.TestMode == TestModes.TeacherCorrect)
                            {
                                if (incorrectCount == 2)
                                {
                                    // Realease ...
                                    if (_automation.Controller.IsProcessingClick)
                                    {
                                        _automation.Controller.ReleaseMouseButton(0);
                                    }

                                    incorrect = incorrectList[2];

                                    _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                    incorrectCount = 3;
                                }

                            }

                            break;

                        case 5:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }

                            break;
                }
            }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }






        /// <summary>
        /// IncorrectAdvanced3Incorrect State
        /// </summary>
        
        [State(114)]
        public void State16()
        {
            // First check if the activity should end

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
                        IncorrectAdvanced3Incorrect();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            // Unlike the other states, the right box is pressed at interaction 0,
                            // right after the flow check, and the release follows at interaction
                            // 1. boxes still holds the list from state 60.
                            if (_automation.TestMode == TestModes.RandomCorrect)
                            {
                                correct = test_multipleChoice.CorrectAnswer();
                                _automation.Controller.ClickOnSprite(boxes[correct]);
                                incorrectCount = 0;
                            }

                            if (_automation.TestMode == TestModes.Random)
                            {
                                // Random presses the right box only at count 1, then moves the
                                // count to 2. At any other count this state makes no press.
                                if (randomCount == 1)
                                {
                                    correct = test_multipleChoice.CorrectAnswer();
                                    _automation.Controller.ClickOnSprite(boxes[correct]);
                                    incorrectCount = 0;
                                    randomCount = 2;
                                }
                            }

                            if (_automation.TestMode == TestModes.TeacherCorrect)
                            {
                                correct = test_multipleChoice.CorrectAnswer();
                                _automation.Controller.ClickOnSprite(boxes[correct]);
                                incorrectCount = 0;

                            }

                            break;

                            #endregion

                        case 1:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }



                            break;

                    }
                }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }






        /// <summary>
        /// IncorrectDemo State - Demo on incorrect answer
        /// </summary>

        [State(115)]
        public void State17()
        {
            // First check if the activity should end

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
                        IncorrectDemo();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion

                        case 5:


                            // Runs in every mode, with the same two-step pattern as state 110. The
                            // first entry presses the second wrong box, the second releases,
                            // presses the right box and resets. At incorrectCount 0 nothing is
                            // pressed.
                            if (incorrectCount == 1)
                            {
                                incorrect = incorrectList[1];

                                _automation.Controller.ClickOnSprite(boxes[incorrect]);

                                incorrectCount = 2;
                            }

                            else if (incorrectCount == 2)
                            {
                                // Realease ...
                                if (_automation.Controller.IsProcessingClick)
                                {
                                    _automation.Controller.ReleaseMouseButton(0);
                                }

                                correct = test_multipleChoice.CorrectAnswer();
                                _automation.Controller.ClickOnSprite(boxes[correct]);
                                incorrectCount = 0;
                            }

                            break;

                        case 6:

                            // Realease ...
                            if (_automation.Controller.IsProcessingClick)
                            {
                                _automation.Controller.ReleaseMouseButton(0);
                            }

                            break;
                    }
                }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }




        /// <summary>
        /// ActivityComplete State
        /// </summary>

        [State(120)]
        public void State18()
        {
            // First check if the activity should end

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
                        ActivityComplete();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {

                            #region Interaction 0

                        // Verify expected and actual flow of activity

                        case 0:

                            _automation.VerifyFlow
                                (StateManager.State, _currentInteraction);

                            break;

                            #endregion

                        // Posting happens once, at interaction 2. The flow check sees _passed, the
                        // logger records the result and the dataset, and the result is sent. Later
                        // entries at this interaction hand off to AutomationLetsGo.
                        case 2:

                            // Post results for activity

                            if (!posted)
                            {
                                // The value returned by VerifyFlowAtEnd replaces _passed, so the
                                // logged line and the posted result are the same value.
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                posted = true;
                                _logger.Info("Final result: " + _passed + " Dataset: " + DataSet, false);
                                _automation.PostFinalResult(_passed);


                            }

                            else
                                _automation.AutomationLetsGo(this);

                            break;
                    }
                }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }

        #endregion


        /// <summary>
        /// RewardScreenState State
        /// </summary>
        
        [State(-9999)]
        public void RewardScreenState()
        {
            // First check if the activity should end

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
                        // The base reward screen step runs first, with the same error handling as
                        // the numbered states. The attribute ties this method to state -9999.
                        base.RewardScreenState();
                    }
                    catch (Exception exception)
                    {
                        _automation.LogActivityError
                            (exception, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction)
                    {
                      
                        // The only scripted input on the reward screen: at interaction 53 control
                        // goes to AutomationLetsGo with this instance.
                        case 53:

                            _automation.AutomationLetsGo(this);

                            break;

                    }
                }

                catch (Exception exception)
                {
                    _automation.LogAutomationError
                        (exception, StateManager.State, StateManager.Interaction);
                }
            }
        }


        #region Methods


        /// <summary>
        /// Basic Flow to be tested 
        /// </summary>

        public void FlowState()
        {

            // Intro, question setup and activity complete are expected in every mode and dataset.
            _automation.Flow.Add(string.Format("{0}.0", 10), false);
            _automation.Flow.Add(string.Format("{0}.0", 20), false);
            _automation.Flow.Add(string.Format("{0}.0", 120), false);


            // Demo expects the answer to be selected, submitted and marked correct. It never
            // expects 110, because Demo presses the right box on the first try in states 30, 42,
            // 50 and 60.
            if (_automation.TestMode == TestModes.Demo)
            {
                _automation.Flow.Add(string.Format("{0}.0", 80), false);
                _automation.Flow.Add(string.Format("{0}.0", 90), false);
                _automation.Flow.Add(string.Format("{0}.0", 100), false);

            }

            if (_automation.TestMode == TestModes.TeacherCorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 80), false);
                _automation.Flow.Add(string.Format("{0}.0", 90), false);
                _automation.Flow.Add(string.Format("{0}.0", 100), false);
                _automation.Flow.Add(string.Format("{0}.0", 110), false);

            }

            // DataSet 1 expects the demo state 30 and basic questions 50 in every mode. Only the
            // extra incorrect states differ per mode in the blocks below.
            if (DataSet == 1 && _automation.TestMode == TestModes.Demo)
            {
                _automation.Flow.Add(string.Format("{0}.0", 30), false);
                _automation.Flow.Add(string.Format("{0}.0", 50), false);
            }

            if (DataSet == 1 && _automation.TestMode == TestModes.TeacherCorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 30), false);
                _automation.Flow.Add(string.Format("{0}.0", 50), false);
            }

            // RandomCorrect on DataSet 1 also expects IncorrectDemo (115) and IncorrectBasic
            // (110), because its scripted wrong presses start in state 30 and continue in state
            // 50.
            if (DataSet == 1 && _automation.TestMode == TestModes.RandomCorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 30), false);
                _automation.Flow.Add(string.Format("{0}.0", 50), false);
                _automation.Flow.Add(string.Format("{0}.0", 115), false);
                _automation.Flow.Add(string.Format("{0}.0", 110), false);
            }

            // Random on DataSet 1 expects 110 but not 115. Its wrong presses begin only in state
            // 50, since state 30 presses the right box in Random.
            if (DataSet == 1 && _automation.TestMode == TestModes.Random)
            {
                _automation.Flow.Add(string.Format("{0}.0", 30), false);
                _automation.Flow.Add(string.Format("{0}.0", 50), false);
                _automation.Flow.Add(string.Format("{0}.0", 110), false);
            }

            // DataSets 2 through 5 expect only basic questions, so state 30 is not registered
            // there.
            if (DataSet > 1 && DataSet < 6)
            {
                _automation.Flow.Add(string.Format("{0}.0", 50), false);
            }

             if (DataSet > 1 && DataSet < 6 && _automation.TestMode == TestModes.RandomCorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 110), false);
            }


            // DataSet 6 expects the Level2 demo states 40, 41 and 42, advanced questions (60), and
            // all four advanced incorrect states.
            if (DataSet == 6 && _automation.TestMode == TestModes.RandomCorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 40), false);
                _automation.Flow.Add(string.Format("{0}.0", 41), false);
                _automation.Flow.Add(string.Format("{0}.0", 42), false);
                _automation.Flow.Add(string.Format("{0}.0", 60), false);
                _automation.Flow.Add(string.Format("{0}.0", 112), false);
                _automation.Flow.Add(string.Format("{0}.0", 113), false);
                _automation.Flow.Add(string.Format("{0}.0", 114), false);
                _automation.Flow.Add(string.Format("{0}.0", 111), false);
            }

            // && binds tighter than ||, so this reads as (DataSet 6 and Random) or (DataSet 6 and
            // TeacherCorrect). Both get the same states as RandomCorrect above.
            if (DataSet == 6 && _automation.TestMode == TestModes.Random || DataSet == 6 && _automation.TestMode == TestModes.TeacherCorrect)
             {
                _automation.Flow.Add(string.Format("{0}.0", 40), false);
                _automation.Flow.Add(string.Format("{0}.0", 41), false);
                _automation.Flow.Add(string.Format("{0}.0", 42), false);
                _automation.Flow.Add(string.Format("{0}.0", 60), false);
                _automation.Flow.Add(string.Format("{0}.0", 112), false);
                _automation.Flow.Add(string.Format("{0}.0", 113), false);
                _automation.Flow.Add(string.Format("{0}.0", 114), false);
                _automation.Flow.Add(string.Format("{0}.0", 111), false);
            }

            // Demo on DataSet 6 gets the Level2 demo and advanced questions but no incorrect
            // states, since it never presses a wrong box.
            if (DataSet == 6 && _automation.TestMode == TestModes.Demo)
            {
                _automation.Flow.Add(string.Format("{0}.0", 40), false);
                _automation.Flow.Add(string.Format("{0}.0", 41), false);
                _automation.Flow.Add(string.Format("{0}.0", 42), false);
                _automation.Flow.Add(string.Format("{0}.0", 60), false);
            }

            // TeacherCorrect gets 80, 90 and 100 from the TeacherCorrect block near the top of
            // this method.
            if (_automation.TestMode == TestModes.RandomCorrect)
            {
                _automation.Flow.Add(string.Format("{0}.0", 80), false);
                _automation.Flow.Add(string.Format("{0}.0", 90), false);
                _automation.Flow.Add(string.Format("{0}.0", 100), false);
            }

            // Same precedence as the DataSet 6 check: DataSet 7 or above in RandomCorrect or
            // Random expects advanced questions and states 111 to 114. TeacherCorrect has no block
            // for DataSet 7 and above.
            if (DataSet >= 7 && _automation.TestMode == TestModes.RandomCorrect || DataSet >= 7 && _automation.TestMode == TestModes.Random)
            {
                _automation.Flow.Add(string.Format("{0}.0", 60), false);
                _automation.Flow.Add(string.Format("{0}.0", 111), false);
                _automation.Flow.Add(string.Format("{0}.0", 112), false);
                _automation.Flow.Add(string.Format("{0}.0", 113), false);
                _automation.Flow.Add(string.Format("{0}.0", 114), false);
            }

            // Demo on DataSet 7 or above expects only the advanced question state on top of its
            // shared states.
            if (DataSet >= 7 && _automation.TestMode == TestModes.Demo)
            {
                _automation.Flow.Add(string.Format("{0}.0", 60), false);
                
            }

            // Random gets its answer-selected, submitted and correct states here, after the
            // dataset blocks. Every key is added once per run, so no key is registered twice.
            if (_automation.TestMode == TestModes.Random)
            {
                _automation.Flow.Add(string.Format("{0}.0", 80), false);
                _automation.Flow.Add(string.Format("{0}.0", 90), false);
                _automation.Flow.Add(string.Format("{0}.0", 100), false);
            }

            // Random on DataSets 2 through 5 expects IncorrectBasic, which its first cycle
            // question reaches in state 50. For example, Random with DataSet 3 ends up with 10,
            // 20, 120, 50, 80, 90, 100 and 110.
            if (DataSet > 1 && DataSet < 6  && _automation.TestMode == TestModes.Random)
            {
                _automation.Flow.Add(string.Format("{0}.0", 110), false);
            }

        }



        #endregion

    }

}
