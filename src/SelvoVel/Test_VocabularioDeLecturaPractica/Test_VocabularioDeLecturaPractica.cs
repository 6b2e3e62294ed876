/*
 * Drives the reading-vocabulary activity automatically and checks how it behaves. Each [State(n)]
 * method first asks the automation whether to end, and if so calls LetsGo and skips the rest.
 * Otherwise it runs the base activity's method for that state, then acts on the StateManager
 * interaction number it read before that call. In the question state it taps the target word and
 * question text, then picks wrong or right answers according to the test mode. In the run states
 * it queues spawned objects in groups and steers the player into the lane of the chosen object,
 * jumping where needed, while checking fruit count changes and elapsed run time. _automation.State
 * serves as a sub-step counter within an interaction, and exceptions thrown by the activity itself
 * are logged apart from exceptions thrown by the scripted steps, though both mark the test failed
 * and end it.
 */
using UnityEngine;
using ValneRex.Attributes;
using ValneRex.Sprites;
using ValneRex.Enum;
using QuaviTix;
using Uniject;
using ValneRex;
using ValneRex.Factory;
using Lanvania.Automation;
using System.Collections.Generic;
using ValneRex.Framework;
using ILogger = ValneRex.Framework.ILogger;
using KeyCode = QuaviTix.KeyCode;


namespace SelvoVel.Test_VocabularioDeLecturaPractica
{

    

    [AutomationMode(TestModes.M0_NotificationTestMode, Language.Span, true)]
    [AutomationMode(TestModes.M1_RandomTestMode, Language.Span, true)]
    [AutomationMode(TestModes.M3_FullPassThroughTestMode,Language.Span, true)]
    [AutomationMode(TestModes.M4_FullActivityMode, true)]
    [AutomationActivityTest]
    public class Test_VocabularioDeLecturaPractica : SelvoVel.VocabularioDeLecturaPractica.VocabularioDeLecturaPractica
    {
       
        /// <summary>
        /// Added to the Y of the player's projected screen point in GetBeginPoint, so every swipe
        /// starts 200 units off the player's position.
        /// </summary>
        const double OffsetY = 200.0;
        /// <summary>
        /// Distance of a swipe's end point from its begin point: a left swipe takes X from 100 to
        /// 85, a right swipe takes it to 115, and an up swipe takes Y from 100 to 85.
        /// </summary>
        const double SwipeDistance = 15.0;
        /// <summary>
        /// Upper tolerance on the measured run time: with test_runTime 30 a timer of 30.0 to 30.25
        /// passes, while 29.9 or 30.3 logs an error.
        /// </summary>
        const float TimeBuffer = 0.25f;

        /// <summary>
        /// Set once in the constructor and used by every state for clicks, keys, flow checks and
        /// the final result.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        
        /// <summary>
        /// Holds the StateManager interaction read at the start of each state method; it is -1
        /// until the first state runs.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Answer chosen in the random, full-activity, playback and pass-through modes; it is
        /// compared with test_correctChoice only to pick the log message.
        /// </summary>
        private IGraphic _selectedAnswer;
        /// <summary>
        /// Makes SelectAnswer alternate between tapping an answer and tapping the checkbox; it is
        /// cleared at question interaction 0.
        /// </summary>
        private bool _wasAnswerSelected = false;
        /// <summary>
        /// Set to 0 at check-state interaction 0 and copied from test_timesIncorrect at interaction
        /// 3; otherwise it is only logged.
        /// </summary>
        private int _incorrectCount = 0;
        /// <summary>
        /// Last spawner _spawnCnt seen; when it differs from the spawner's current value, a new
        /// group is queued.
        /// </summary>
        private int _spawnedCount;

        /// <summary>
        /// Spawned objects in the order they were seen; they are taken off in groups whose sizes
        /// are recorded below.
        /// </summary>
        private readonly Queue<GameObject> _spawnedQueue = new Queue<GameObject>();
        /// <summary>
        /// One entry per spawn count change, holding the spawner list's Count at that moment;
        /// _dequeueIndex walks these entries in order to size each dequeued group.
        /// </summary>
        private readonly List<int> _numberOfSpawnedObjectsToDequeue = new List<int>();
        private int _dequeueIndex = 0;
        /// <summary>
        /// Set when the current object is chosen: true for a Vocab word or a non-fruit obstacle,
        /// false for Fruit or Tiki.
        /// </summary>
        private bool _needToJump;
        /// <summary>
        /// True once a jump has been sent toward a Vocab object, so CheckFruitCount expects a gain
        /// of exactly 5; it is cleared each time a new current object is chosen.
        /// </summary>
        private bool _jumpForWord;
        /// <summary>
        /// Fruit count last seen on the player; the difference from the live value is what
        /// CheckFruitCount checks.
        /// </summary>
        private int _currentFruitCount;
        
        /// <summary>
        /// Player and object coordinates captured for steering; only _objectX drives the lane
        /// choice, and Y and Z appear only in debug logs.
        /// </summary>
        private float _playerX;
        private float _objectX;
        private float _objectY;
        private float _objectZ;
        /// <summary>
        /// Screen points for the touch swipe; SwipePlayer moves _beginPoint toward _endPoint
        /// through its ref argument.
        /// </summary>
        private Point _beginPoint;
        private Point _endPoint;
        
        /// <summary>
        /// Lane indexes 0, 1 or 2 from GetLane; MoveTheMonkey treats the player as in place when
        /// the two match.
        /// </summary>
        private int _playersLane;
        private int _objectsLane;
        
        private int _spawnedTotal;
       
        /// <summary>
        /// Replaced whenever a new group is dequeued; a null value (including a destroyed Unity
        /// object, which compares equal to null) counts as passed and stops jump checks.
        /// </summary>
        private GameObject _currentObject = new GameObject();
        /// <summary>
        /// Group of objects most recently dequeued; it is cleared before each new dequeue.
        /// </summary>
        private List<GameObject> _spawnedList = new List<GameObject>();
        /// <summary>
        /// While true, MoveTheMonkey sends no steering input; it becomes true when the lanes match,
        /// when a touch swipe is released, or when the current object is a Tiki.
        /// </summary>
        private bool _playerInPosition = false;
        /// <summary>
        /// Starts true so the first group can be dequeued; it stays false from the dequeue until
        /// the object reaches the player's z.
        /// </summary>
        private bool _passedCurrentObject = true;

        /// <summary>
        /// Makes the word and question taps happen once per question; it is cleared only at
        /// interaction 0 of Run_State2.
        /// </summary>
        private bool _wordAndSentenceClickedDone = false;

        //RunTimer
        private float _runTimer;
        /// <summary>
        /// Keeps the run time check in question interaction 1 from running more than once; the run
        /// states clear it at interaction 0.
        /// </summary>
        private bool _runTimeChecked;

       
        /// <summary>
        /// Gates the extra per-object logging in the dequeue and selection code.
        /// </summary>
        private bool _debug = false;

        /// <summary>
        /// _posted makes the final result post only once; _passed is passed to VerifyFlowAtEnd and
        /// replaced by what it returns.
        /// </summary>
        private bool _posted = false;
        private bool _passed = true;

        /// <summary>
        /// Filled in the intro state from _automation.Script when a script exists and bit 2 of
        /// TestType is clear.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;

        /// <summary>
        /// Registers this instance with the automation, turns on verbose output, sets the sub-step
        /// counter to 0, and registers the expected flow entries.
        /// </summary>
        public Test_VocabularioDeLecturaPractica(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory, IKeyboard keyboard, ICameras cameras, IAudioSyncHighlighterFactory audioSyncHighlighterFactory, IAutomation automation)
            : base(dependencies, progressDotsFactory, keyboard, cameras, audioSyncHighlighterFactory)
        {
            _automation = automation;
            _logger = dependencies.Logger;

            _automation.SetupAutomation(this, true);
            _automation.Verbose = true;
            _automation.State = 0;
            
            SetFlow();

        }


        /// <summary>
        /// Intro state; this method and every other state method share the same shape: an end
        /// check, the base call guarded on its own, and then the scripted steps.
        /// </summary>
        [State(1)]
        public void IntroState1()
        {

            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // Read before the base Intro_State1 runs, so the switch below acts on the
                // interaction this frame started in even if the base call moves it on.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    Intro_State1();
                }
                catch (System.Exception e)
                {
                    // An exception from the activity itself is logged as a product failure, and
                    // the scripted steps below still run.
                    LogActivityError(e);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // The mask tests the bit worth 2: TestType 3 gives 3 & 2 = 2, so the
                        // script is not kept, while TestType 1 gives 0, so it is.
                        if (_automation.Script != null && ((int)_automation.TestType & 2) != 2)
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
                            listScriptString = _automation.Script;
                        }
                        else
                        {
                            _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
                        }
                        break;
                }
            }
            catch (System.Exception e)
            {
                LogAutomationError(e);
            }
        }


        /// <summary>
        /// Question state: interaction 0 resets the answer toggle, interaction 1 checks the run
        /// timer from the previous run, and interaction 4 taps the prompts and then the answers.
        /// </summary>
        [State(2)]
        public void QuestionState2()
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
                    Question_State2();
                }
                catch (System.Exception e)
                {
                    LogActivityError(e);
                }

                switch (_currentInteraction)
                {
                    case 0: //Play intro and target word audio
                        // Clearing the toggle and the automation sub-state here lets the taps in
                        // interaction 4 start from their first step.
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _wasAnswerSelected = false;
                        _automation.State = 0;
                        break;

                    case 1: //Check since started and confirmed enough time elapsed     
                        _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Check Run Time, _incorrectCount: {_incorrectCount}");
                        if (!_runTimeChecked)
                        {
                            // A pass needs test_runTime <= _runTimer <= test_runTime + TimeBuffer;
                            // with an expected 20, a timer of 20.1 passes, while 19.8 or 20.3 logs
                            // an error.
                            if (((_runTimer > test_runTime + TimeBuffer) || (_runTimer < test_runTime)))
                            {
                                _logger.Error($"Actual run time {_runTimer}, did not match expected run time {test_runTime}");
                            }
                            else
                            {
                                _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Run time PASSED! Actual: {_runTimer}, Expected: {test_runTime}");
                            }
                            // Set even on a mismatch, so the error is logged only once per run.
                            _runTimeChecked = true;
                        }
                        break;

                    // Runs every frame of interaction 4; while a click is still held, the frame is
                    // spent releasing it, so each tap takes a press frame and a release frame.
                    case 4: //Tap word and sentence to play audio, then select the answers

                        //Check if we need to release mouse button
                        if (_automation.Controller.IsProcessingClick)
                        {
                            _automation.Controller.ReleaseMouseButton();
                        }
                        else
                        { //Click on the targetWord text and questionRectangle to play audio, this ensures nothing is going on with the activity when trying to slap the answer later
                            if (!_wordAndSentenceClickedDone)
                            {
                                // Sub-step 0 taps the target word and moves to 1; sub-step 1 taps
                                // the question rectangle and sets the done flag, after which the
                                // answer branch takes over.
                                switch (_automation.State)
                                {
                                    case 0:
                                        _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Selecting Target Word Text to play audio.  @@@@@@@@@");
                                        _automation.Controller.ClickOnSprite((ISprite)test_targetWord);
                                        _automation.State++;
                                        break;

                                    case 1:
                                        _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Selecting Question Text to play audio.  @@@@@@@@@");
                                        _automation.Controller.ClickOnSprite((ISprite)test_questionRectangleToClickOn);
                                        _wordAndSentenceClickedDone = true;
                                        break;
                                }
                            }
                            else
                            {//Now that the audio is done, select the necessary answers
                                switch (_automation.TestMode)
                                {
                                    case TestModes.M0_NotificationTestMode:
                                        _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Selecting the correct answer");
                                        SelectAnswer(test_correctChoice);
                                        break;
                                    case TestModes.M1_RandomTestMode:
                                    case TestModes.M4_FullActivityMode:
                                        // Stays on wrong answers while test_timesIncorrect is
                                        // below 2, so two wrong submissions come before the
                                        // correct one.
                                        _selectedAnswer = ((test_timesIncorrect < 2) ? GetNextIncorrectAnswer() : test_correctChoice);
                                        _logger.Info((_selectedAnswer == test_correctChoice) ? $"@@@@@@@@ INFO @@@@@@@@ - Selecting the correct answer" : $"@@@@@@@@ INFO @@@@@@@@ - Selecting an incorrect answer");
                                        SelectAnswer(_selectedAnswer);
                                        break;
                                    case TestModes.M14_PlaybackTestMode:
                                        // The recorded playback answer is looked up by the current
                                        // pass count as a string; true replays a correct answer,
                                        // and false follows the same wrong-then-right rule as
                                        // random mode.
                                        if (_automation.GetAnswer(test_timesThru.ToString()))
                                        {
                                            _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Selecting the correct answer");
                                            SelectAnswer(test_correctChoice);
                                        }
                                        else
                                        {
                                            _selectedAnswer = ((test_timesIncorrect < 2) ? GetNextIncorrectAnswer() : test_correctChoice);
                                            _logger.Info((_selectedAnswer == test_correctChoice) ? $"@@@@@@@@ INFO @@@@@@@@ - Selecting the correct answer" : $"@@@@@@@@ INFO @@@@@@@@ - Selecting an incorrect answer");

                                            SelectAnswer(_selectedAnswer);
                                        }
                                        break;
                                    case TestModes.M3_FullPassThroughTestMode:
                                        // Get first wrong, second right
                                        _selectedAnswer = ((test_timesIncorrect < 1) ? GetNextIncorrectAnswer() : test_correctChoice);
                                        _logger.Info((_selectedAnswer == test_correctChoice) ? $"@@@@@@@@ INFO @@@@@@@@ - Selecting the correct answer" : $"@@@@@@@@ INFO @@@@@@@@ - Selecting an incorrect answer");
                                        SelectAnswer(_selectedAnswer);
                                        break;

                                    case TestModes.M2_RecordTestMode:
                                        // Should not be routed here
                                        break;
                                }
                            }//End of selecting correct and incorrect answers

                        }//End of word and sentence tap for audio
                        break;
                }
            }
            catch (System.Exception e)
            {
                LogAutomationError(e);
            }
        }

        /// <summary>
        /// Every call does one tap: if no answer is pending and the given one is enabled it taps
        /// that answer, otherwise it taps the checkbox and clears the flag; a disabled answer
        /// therefore leads straight to a checkbox tap.
        /// </summary>
        private void SelectAnswer(IGraphic answer)
        {
            //Tap the answer button
            if (!_wasAnswerSelected && ((ISprite)answer).IsEnabled)
            {
                _automation.Controller.ClickOnSprite((ISprite)answer);
                
                _wasAnswerSelected = true;
            }
            else
            {
                //if the answer was already clicked, tap the checkbox to get to the next state
                _automation.Controller.ClickOnSprite((ISprite)test_checkBox);
                
                _wasAnswerSelected = false;
            }
        }

        /// <summary>
        /// Scans test_choiceButtons in array order and returns the first one that is neither the
        /// correct choice nor disabled, or null if none qualifies.
        /// </summary>
        private IGraphic GetNextIncorrectAnswer()
        {
            IGraphic nextIncorrect = null;

            for (int x = 0; x < test_choiceButtons.Length; x++)
            {
                if (test_choiceButtons[x] != test_correctChoice && ((ISprite)test_choiceButtons[x]).IsEnabled)
                {
                    nextIncorrect = test_choiceButtons[x];
                    break;
                }
            }

            return nextIncorrect;
        }

        /// <summary>
        /// First run state: interaction 0 resets the tracking fields, and interactions 4 and 5 run
        /// the per-frame steering pipeline.
        /// </summary>
        [State(3)]
        public void RunState3()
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
                    Run_State3();
                }
                catch (System.Exception e)
                {
                    LogActivityError(e);
                }

                switch (_currentInteraction)
                {
                    case 0: //Press Play Button
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Initialize variables");
                        
                        // The swipe origin is taken from where the player stands at the start of
                        // the run.
                        GetBeginPoint();
                        _passedCurrentObject = true;
                        _playerInPosition = false;
                        _needToJump = false;
                        _jumpForWord = false;
                        _spawnedCount = 0;
                        _spawnedQueue.Clear();
                        _numberOfSpawnedObjectsToDequeue.Clear();
                        _dequeueIndex = 0;
                        _currentFruitCount = 0;
                        // Seeds the player's lane; with no object chosen yet, _objectX is whatever
                        // value the last run left.
                        _playersLane = GetLane(test_myPlayer.transform.position.x);
                        _runTimer = 0.0f;
                        _runTimeChecked = false;
                        break;
                    case 4:
                    case 5:
                        if (_currentInteraction == 4)
                            _runTimer += Time.deltaTime;    //Increment runTimer during interaction 4
                        
                        // Order matters: the fruit check compares with the previous frame's count,
                        // a newly spawned group is queued before the dequeue can pick it, and the
                        // passed check at the end frees the next dequeue for the following frame.
                        CheckFruitCount();
                        CheckToQueueNewSpawnedObjects();
                        CheckToDequeueNextSpawnedObjects();
                        MoveTheMonkey();
                        CheckIfMonkeyNeedsToJump();
                        CheckIfMonkeyHasPassedCurrentObject();
                        break;
                }
            }
            catch (System.Exception e)
            {
                LogAutomationError(e);
            }

        }


        /// <summary>
        /// Returns at once if the count is unchanged. A drop from 3 or more must be exactly 3 (7 to
        /// 4 passes, 7 to 5 logs an error), and any drop from below 3 is accepted (2 to 0). A rise
        /// counts only after a jump for a word and must be exactly 5 (4 to 9 passes), while other
        /// rises are recorded without checks.
        /// </summary>
        private void CheckFruitCount()
        {
            if (_currentFruitCount == test_myPlayer._fruit)
                return;
            
            if(test_myPlayer._fruit < _currentFruitCount)
            {
                if (_currentFruitCount >= 3 && (_currentFruitCount - test_myPlayer._fruit != 3))
                {
                    _logger.Error($"Fruit count did not decrease by 3 when hitting object: Player {test_myPlayer._fruit}, Current {_currentFruitCount}");
                }
                else
                    _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - ** Fruit decreased correctly hitting object **");
            }
            else if (_jumpForWord)
            {
                if (!(test_myPlayer._fruit - _currentFruitCount == 5))
                {
                    _logger.Error($"Fruit count did not increase by 5 when hitting Vocab word: Player {test_myPlayer._fruit}, Current {_currentFruitCount}");
                }
                else
                    _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - ** Fruit increased correctly jumping for word **");
            }

            _currentFruitCount = test_myPlayer._fruit;
            _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Current fruit count: {_currentFruitCount}");
        }

        /// <summary>
        /// Maps a world x to a lane: -2.0 gives 0, 0.4 gives 1 and 3.0 gives 2; both -1.5 and 1.5
        /// lie outside the open centre range and also give 2.
        /// </summary>
        private int GetLane(float xPosition)
        {
            int lane = 1; //center lane 0.0;

            if (xPosition > -1.5 && xPosition < 1.5)
            {
                return lane;
            }

            if (xPosition < -1.5)
            {
                return 0; 
            }

            return 2;
        }

        /// <summary>
        /// Marks the object as passed once its z is above 0 and no greater than the player's z, or
        /// once it is null; that lets the next group be dequeued.
        /// </summary>
        private void CheckIfMonkeyHasPassedCurrentObject()
        {
            if(_currentObject != null)
            {
                //Only work with z axis on positive z, below 0 is off the screen and irrelevant to comparing to monkey
                if(_currentObject.transform.position.z > 0.0f && (_currentObject.transform.position.z <= test_myPlayer.transform.position.z))
                {
                    _passedCurrentObject = true;
                }
            }
            else
            {
                _passedCurrentObject = true;
            }
        }

        /// <summary>
        /// Sends a jump only when one is needed, the player is not already in the air, and the
        /// object's z is within 10 to 20; since this runs every frame, inputs repeat inside that
        /// window until IsJumping turns true.
        /// </summary>
        private void CheckIfMonkeyNeedsToJump()
        {
            if (_currentObject == null)
                return;

            if (_needToJump && !test_myPlayer.IsJumping)
            {   //If we need to jump, check to see if we're within a certain range of the object
                if(_currentObject.transform.position.z >= 10.0f && _currentObject.transform.position.z < 20.0f)
                {   //Object is within 20 to 10...try to jump
                    // On touch screens the jump is a swipe that needs a press frame and later
                    // frames to walk and release; elsewhere one key press is enough.
                    if (Application.IsTouchScreen)
                    {
                        SwipePlayer((int)MoveDirection.Up);
                    }
                    else
                    {
                        _automation.Controller.SendKey(KeyCode.UP);
                    }
                    
                    // The object's name, as given by ToString, marks a word jump, so the fruit
                    // gain of 5 is expected; the immediate CheckFruitCount returns early if
                    // nothing has changed yet.
                    if(_currentObject.ToString().Contains("Vocab"))
                    {
                        _jumpForWord = true;
                        CheckFruitCount();
                    }
                }
            }
        }

        /// <summary>
        /// Sends at most one lane change per call, and none while the player is still moving; after
        /// each step the lanes are compared again on a later frame until they match and
        /// _playerInPosition is set.
        /// </summary>
        private void MoveTheMonkey()
        {
            if (_playerInPosition)
                return;

            if (test_myPlayer.IsMoving)
                return;

            _playerX = test_myPlayer.transform.position.x;
            _playersLane = GetLane(_playerX);

            if (_objectX < _playerX && _playersLane != _objectsLane)
            {
                if (Application.IsTouchScreen)
                {
                    SwipePlayer((int)MoveDirection.Left);
                    // This overrides the true that SwipePlayer sets on release, so on touch
                    // screens only the lane comparison below can end the steering.
                    _playerInPosition = false;
                }
                else
                {
                    _automation.Controller.SendKey(KeyCode.LEFT);
                }
            }
            else if (_objectX > _playerX && _playersLane != _objectsLane)
            {
                if (Application.IsTouchScreen)
                {
                    SwipePlayer((int)MoveDirection.Right);
                    _playerInPosition = false;
                }
                else
                {
                    _automation.Controller.SendKey(KeyCode.RIGHT);
                }
            }
            else
            {
                _playerInPosition = true;
            }
        }

        /// <summary>
        /// Used by the tutorial: a keyboard move sends one key and reports success at once, while a
        /// touch move reports success only on a call where _playerInPosition is found set after the
        /// swipe step, and it clears that flag.
        /// </summary>
        private bool MoveTheMonkey2(MoveDirection DirectionToMove)
        {
            if (test_myPlayer.IsMoving)
                return false;

           

            if (Application.IsTouchScreen)
            {
                SwipePlayer((int)DirectionToMove);
                if (_playerInPosition)
                {
                    _playerInPosition = false;
                    return true;
                }
            }
            else
            {
                if(DirectionToMove == MoveDirection.Left)
                    _automation.Controller.SendKey(KeyCode.LEFT);
                else if(DirectionToMove == MoveDirection.Right)
                    _automation.Controller.SendKey(KeyCode.RIGHT);
                else if (DirectionToMove == MoveDirection.Up)
                    _automation.Controller.SendKey(KeyCode.UP);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs only when objects are waiting and the current one has been passed; it takes the
        /// next recorded group size, picks the object to steer toward, and blocks further dequeues
        /// until that object is passed.
        /// </summary>
        private void CheckToDequeueNextSpawnedObjects()
        {
            if (_spawnedQueue.Count > 0 && _passedCurrentObject)
            {
                _spawnedList.Clear();
                if (_numberOfSpawnedObjectsToDequeue.Count > 0)
                {
                    if(_debug) _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Dequeue next objects");
                    // Each group consumes one recorded size in order; for example, recorded sizes
                    // [3, 2] dequeue three objects first and then two.
                    _spawnedList = DequeueNextObjects(_numberOfSpawnedObjectsToDequeue[_dequeueIndex]);
                    _dequeueIndex++;

                    if (_spawnedList.Count > 0)
                    {
                        if (_debug)
                        {
                            foreach (GameObject spawnedObject in _spawnedList)
                            {
                                _logger.Info($"@@@@@@@@ INFO @@@@@@@@ -    {spawnedObject}");
                            }
                        }
                        _currentObject = GetNextSpawnedObjectToInteractWith(_spawnedList);

                        if (_currentObject != null)
                        {
                            _objectX = _currentObject.transform.position.x;
                            _objectY = _currentObject.transform.position.y;
                            _objectZ = _currentObject.transform.position.z;
                            _objectsLane = GetLane(_objectX);
                            _passedCurrentObject = false;
                            // A Tiki is marked as already in position, so no steering happens
                            // toward it and the player stays in its current lane.
                            _playerInPosition = (GetCurrentObjectName(_currentObject).Equals("Tiki"));

                            if (_debug)
                            {
                                _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Current Object: {GetCurrentObjectName(_currentObject)} X, Y, Z = {_objectX},{_objectY},{_objectZ}");
                                _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Player X = {test_myPlayer.transform.position.x}");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the spawner's count changes: it queues every non-null entry in spawnedObjects
        /// and records the list's full Count, nulls included, as the next group size.
        /// </summary>
        private void CheckToQueueNewSpawnedObjects()
        {
            if (_spawnedCount != test_mySpawner._spawnCnt)
            {
                _spawnedCount = test_mySpawner._spawnCnt;

                foreach (GameObject spawnedObject in test_mySpawner.spawnedObjects)
                {
                    if (spawnedObject == null) continue;
                    _spawnedQueue.Enqueue(spawnedObject);
                }
                _spawnedTotal = test_mySpawner.spawnedObjects.Count;
                _numberOfSpawnedObjectsToDequeue.Add(_spawnedTotal);
            }
        }

        /// <summary>
        /// Picks one object from a group. The first Vocab (jump) or Tiki (no jump) is returned at
        /// once. Otherwise the last Fruit wins with no jump, and with no Fruit the last other
        /// obstacle wins with a jump. So [Rock, Fruit] and [Fruit, Rock] both give Fruit, [Rock,
        /// Stump] gives Stump with a jump, and [Rock, Vocab] gives Vocab.
        /// </summary>
        private GameObject GetNextSpawnedObjectToInteractWith(List<GameObject> currentSpawnedObjects)
        {
            GameObject spawnedObject;

            if (_debug)
            {
                _logger.Info($"@@@@@@@@ INFO @@@@@@@@");
                _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - List of {currentSpawnedObjects.Count} next spawned object");
                foreach (GameObject spawnedObject1 in currentSpawnedObjects)
                {
                    spawnedObject = spawnedObject1;
                    _logger.Info($"@@@@@@@@ INFO @@@@@@@@ -    {spawnedObject}");
                }
            }

            GameObject spawnedObjectForJump = new GameObject();
            bool foundFruit = false;

            // Cleared here so a fruit change is only checked as a word gain after a new jump
            // toward a Vocab object.
            _jumpForWord = false;
            foreach (GameObject spawnedObject1 in currentSpawnedObjects)
            {
                spawnedObject = spawnedObject1;
                if (spawnedObject.ToString().Contains("Vocab"))
                {
                    _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Vocab word, _needToJump (true)");
                    _needToJump = true;
                    return spawnedObject;
                }
                else if (spawnedObject.ToString().Contains("Tiki"))
                {
                    _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Tiki is next, so run into it to test losing fruit, _needToJump (false)");
                    _needToJump = false;
                    return spawnedObject;
                }
                else if ((spawnedObject.ToString().Contains("Fruit")))
                {
                    _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Fruit is next, don't _needToJump (false)");
                    _needToJump = false;
                    spawnedObjectForJump = spawnedObject;
                    foundFruit = true;
                    continue; //look for the first Vocab or Tiki instead of returning the first Fruit
                }
                else
                {
                    // A non-fruit obstacle found after a Fruit never replaces it or sets the jump
                    // flag back to true.
                    if (foundFruit) continue; //Don't change things if Fruit was found
                    _needToJump = true;
                    spawnedObjectForJump = spawnedObject;
                }
            }
            if (!foundFruit)
                _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - _needToJump (true) obstacle: {spawnedObjectForJump}");

            return spawnedObjectForJump;
        }

        /// <summary>
        /// Removes up to nextSpawnedTotal objects in queue order; if the queue empties first the
        /// list is shorter, and a count of 0 or less gives an empty list.
        /// </summary>
        private List<GameObject> DequeueNextObjects(int nextSpawnedTotal)
        {
            List<GameObject> dequeuedList = new List<GameObject>();

            for (int dequeueCount = 0; dequeueCount < nextSpawnedTotal; dequeueCount++)
            {
                if (_spawnedQueue.Count > 0)
                {
                    dequeuedList.Add(_spawnedQueue.Dequeue());
                }
            }
            return dequeuedList;
        }

        /// <summary>
        /// Two-phase swipe. With no click held, it sets the end point from the direction and
        /// presses at the begin point. On later calls while the click is held, WalkToPoint moves
        /// the begin point toward the end in steps of 2.0; once the end is reached it releases,
        /// marks the player in position and re-anchors on the player.
        /// </summary>
        private void SwipePlayer(int direction)
        {

            //Check if we need to release mouse button
            if(_automation.Controller.IsProcessingClick)
            {
                //check if begin and end are the same, release mouse button
                if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 2.0f))
                {
                    _logger.Info("@@@@@@@@ INFO @@@@@@@@ - Release Mouse Button");
                    _automation.Controller.ReleaseMouseButton();
                    _playerInPosition = true;
                    GetBeginPoint();
                }
            }
            else
            {
                // While the click is held the direction argument is ignored, and a value other
                // than 0, 1 or 2 leaves the previous end point in place.
                switch (direction)
                {
                    case 0: //left
                        _endPoint = _beginPoint;
                        _endPoint.X = _endPoint.X - SwipeDistance;
                        break;
                    case 1: //right
                        _endPoint = _beginPoint;
                        _endPoint.X = _endPoint.X + SwipeDistance;
                        break;
                    case 2: //up
                        _endPoint = _beginPoint;
                        _endPoint.Y = _endPoint.Y - SwipeDistance;
                        break;
                }

                _logger.Info("@@@@@@@@ INFO @@@@@@@@ - Click on Mouse Button");
                _automation.Controller.ClickOnPoint(_beginPoint);
            }
        }

        /// <summary>
        /// Projects the player's world position to a screen point with Translator.ToPoint, then
        /// adds OffsetY to Y to get the swipe origin.
        /// </summary>
        private void GetBeginPoint()
        {
            _beginPoint = Translator.ToPoint(test_myPlayer.transform.position);
            _beginPoint.Y = _beginPoint.Y + OffsetY;
        }


        /// <summary>
        /// Classifies an object by substrings of its ToString text, checked in this order, so a
        /// name containing both Fruit and Tiki is reported as Fruit; unmatched objects give
        /// "Unknown:" followed by the object.
        /// </summary>
        private string GetCurrentObjectName(GameObject currentObject)
        {
            if (currentObject.ToString().Contains("Fruit"))
            {
                return "Fruit";
            }
            else if (currentObject.ToString().Contains("Vocab"))
            {
                return "Vocab";
            }
            else if (currentObject.ToString().Contains("Stump"))
            {
                return "Stump";
            }
            else if (currentObject.ToString().Contains("Rock"))
            {
                return "Rock";
            }
            else if (currentObject.ToString().Contains("Tiki"))
            {
                return "Tiki";
            }
            else
                return $"Unknown: {currentObject}";
        }

        /// <summary>
        /// Check state: interaction 0 clears the incorrect count and interaction 3 copies the
        /// activity's count for logging.
        /// </summary>
        [State(4)]
        public void CheckState4()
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
                    Check_State4();
                }
                catch (System.Exception e)
                {
                    LogActivityError(e);
                }

                switch (_currentInteraction)
                {
                    case 0: //Show result text and bouncing checkbox
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _incorrectCount = 0;
                        break;
                    case 3://Check the incorrect answer count
                        _incorrectCount = test_timesIncorrect;
                        _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Answered Incorrect count: {_incorrectCount}");
                        break;
                }
            }
            catch (System.Exception e)
            {
                LogAutomationError(e);
            }
        }

        /// <summary>
        /// Finish state: on the first frame of interaction 4 it verifies the whole flow and posts
        /// the result, and on later frames of that interaction it hands control back through
        /// AutomationLetsGo.
        /// </summary>
        [State(5)]
        public void FinishState5()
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
                    Fin_State5();
                }
                catch (System.Exception e)
                {
                    LogActivityError(e);
                }

                switch (_currentInteraction)
                {
                    case 0: //Animate stars
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                       break;
                    case 4: //Show particle and play victoryAudio
                        if(!_posted)
                        {
                            // _passed is passed to VerifyFlowAtEnd and replaced by what it returns
                            // before the result is posted.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _posted = true;
                            _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
                            _automation.PostFinalResult(_passed);
                        }
                        else
                        {
                            _automation.AutomationLetsGo(this);
                        }
                        break;
                }
            }
            catch (System.Exception e)
            {
                LogAutomationError(e);
            }
        }

        /// <summary>
        /// Tutorial state; it calls the base class's method of the same name, then at interaction 5
        /// uses the automation sub-state to perform left, right and up moves in turn.
        /// </summary>
        [State(6)]
        public void Tutorial_State()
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
                    base.Tutorial_State();
                }
                catch (System.Exception e)
                {
                    LogActivityError(e);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    case 5: //Swipe left, swipe right, jump
                        switch (_automation.State)
                        {
                            // The sub-state advances only when MoveTheMonkey2 reports success, so
                            // a touch move keeps being retried until its swipe completes; after 3
                            // nothing more is sent.
                            case 0: //Monkey Left
                                if (MoveTheMonkey2(MoveDirection.Left))
                                    _automation.State++;
                                break;
                            case 1: //Monkey Right
                                if (MoveTheMonkey2(MoveDirection.Right))
                                    _automation.State++;
                                break;
                            case 2: //Monkey Up
                                if (MoveTheMonkey2(MoveDirection.Up))
                                    _automation.State++;
                                break;
                        }
                        break;
                }
            }
            catch (System.Exception e)
            {
                LogAutomationError(e);
            }

        }

        /// <summary>
        /// Second run state; it matches RunState3 except that the timer counts during interaction
        /// 3, no steering happens until the first object is chosen, and the word and question tap
        /// flag is reset for the next question.
        /// </summary>
        [State(7)]
        public void Run_State2()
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
                    Run2_State();
                }
                catch (System.Exception e)
                {
                    LogActivityError(e);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _logger.Info($"@@@@@@@@ INFO @@@@@@@@ - Initialize variables");

                        GetBeginPoint();
                        _passedCurrentObject = true;
                        // Starting true keeps MoveTheMonkey idle until a dequeued object resets
                        // the flag from its own lane.
                        _playerInPosition = true; 
                        _needToJump = false;
                        _jumpForWord = false;
                        _spawnedCount = 0;
                        _spawnedQueue.Clear();
                        _numberOfSpawnedObjectsToDequeue.Clear();
                        _dequeueIndex = 0;
                        _currentFruitCount = 0;

                        _playersLane = GetLane(test_myPlayer.transform.position.x);

                        _runTimer = 0.0f;
                        _runTimeChecked = false;

                        // Clearing this lets the next question state tap the target word and
                        // question text again.
                        _wordAndSentenceClickedDone = false;
                        break;
                    case 3: //Allow monkey to move around freely
                    case 4:
                        // Only frames in interaction 3 add to the timer here, while interaction 4
                        // still runs the pipeline without timing.
                        if (_currentInteraction == 3)
                            _runTimer += Time.deltaTime;    //Increment runTimer during interaction 3

                        CheckFruitCount();
                        CheckToQueueNewSpawnedObjects();
                        CheckToDequeueNextSpawnedObjects();
                        MoveTheMonkey();
                        CheckIfMonkeyNeedsToJump();
                        CheckIfMonkeyHasPassedCurrentObject();
                        break;
                }
            }
            catch (System.Exception e)
            {
                LogAutomationError(e);
            }

        }

        /// <summary>
        /// Registers the expected flow keys "1.0" to "7.0", one for each state number 1 to 7, all
        /// set to false; each state calls VerifyFlow with its state number at interaction 0.
        /// </summary>
        private void SetFlow()
        {
            _automation.Flow.Add($"{1}.0", false);
            _automation.Flow.Add($"{2}.0", false);
            _automation.Flow.Add($"{3}.0", false);
            _automation.Flow.Add($"{4}.0", false);
            _automation.Flow.Add($"{5}.0", false);

            _automation.Flow.Add($"{6}.0", false);
            _automation.Flow.Add($"{7}.0", false);
        }
        /// <summary>
        /// Used when the base activity's own state method throws: it logs the state, interaction
        /// and stack trace, marks the test failed and asks it to end.
        /// </summary>
        private void LogActivityError(System.Exception e)
        {
            _logger.Error($"Test FAILED in State:Interaction {StateManager.State}:{StateManager.Interaction} due to Product exception : {e.Message}");
            _logger.Error(e.StackTrace);
            _automation.Passed = false;
            _automation.EndTest = true;
        }

        /// <summary>
        /// Used when a scripted step throws: it also logs the automation sub-state, then marks the
        /// test failed and asks it to end, the same way as a product error.
        /// </summary>
        private void LogAutomationError(System.Exception e)
        {
            _logger.Error($"Script error in State: {StateManager.State} Interaction: {StateManager.Interaction} Automation State {_automation.State} : {e.Message}");
            _logger.Error(e.StackTrace);
            _automation.Passed = false;
            _automation.EndTest = true;
        }

    }
}
